using System;
using System.IO;
using System.Reflection;

namespace LorraLin.Properties
{
    /// <summary>
    /// The add-in's compiled-in resources. meetmeUI is the ribbon XML for appointment windows,
    /// embedded from Properties/meetmeUI.xml (see LorraLin.csproj).
    /// </summary>
    internal static class Resources
    {
        internal static string meetmeUI
        {
            get
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("LorraLin.Properties.meetmeUI.xml"))
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
