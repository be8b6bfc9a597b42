using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BWOci
{
    /// <summary>
    /// Turns an OCIMessage into one line of wire XML and back. Every command carries its
    /// xsi:type, so the receiver builds the command's own class.
    /// </summary>
    public class OCISerializer
    {
        // One XmlSerializer for the process: building it is slow, and it is thread-safe once built.
        private static readonly XmlSerializer s_Serializer = new XmlSerializer(typeof(OCIMessage),
            typeof(OCICommand).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(OCICommand))).ToArray());

        /// <summary>
        /// All names share one wire format, so the name only tells callers apart.
        /// </summary>
        public OCISerializer(string name)
        {
        }

        /// <summary>
        /// The document has no line breaks: the reader frames messages by newline, so any newline
        /// inside a value is written as a character reference.
        /// </summary>
        public string SerializeToString(OCIMessage message)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = false;
            settings.NewLineHandling = NewLineHandling.None;
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    s_Serializer.Serialize(writer, message);
                }
                return Encoding.UTF8.GetString(stream.ToArray()).Replace("\r", "&#xD;").Replace("\n", "&#xA;");
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the XML is not a valid document.
        /// </summary>
        public OCIMessage Deserialize(string xml, bool validate)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (OCIMessage)s_Serializer.Deserialize(reader);
            }
        }
    }

    /// <summary>
    /// Hands out one serializer per name.
    /// </summary>
    public class OCISerializerFactory
    {
        private static readonly OCISerializerFactory s_Instance = new OCISerializerFactory();

        private Dictionary<string, OCISerializer> m_Serializers = new Dictionary<string, OCISerializer>();

        public static OCISerializerFactory GetInstance()
        {
            return s_Instance;
        }

        public OCISerializer GetSerializer(string name)
        {
            lock (m_Serializers)
            {
                OCISerializer serializer;
                if (!m_Serializers.TryGetValue(name, out serializer))
                {
                    serializer = new OCISerializer(name);
                    m_Serializers[name] = serializer;
                }
                return serializer;
            }
        }
    }
}
