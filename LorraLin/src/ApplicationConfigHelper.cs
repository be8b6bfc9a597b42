/*
 * Reads and writes simple key=value properties files as UTF-8 text. ReadPropertiesFile parses a
 * file into a dictionary. CreatePropertiesFile replaces a file with the whole contents of a
 * dictionary. WriteToPropertiesFile sets one key by rereading the file, dropping that key's lines
 * and appending the new pair. All three use one static lock, so within this process a read never
 * sees a file that another of these methods has deleted but not yet recreated.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace LorraLin
{
    public class ApplicationConfigHelper
    {
        /// <summary>
        /// Shared by all three methods, so at most one of them touches a properties file at a time
        /// within this process.
        /// </summary>
        static object m_SyncLock = new Object();

        /// <summary>
        /// Returns null instead of throwing when anything fails, including a missing file, so
        /// callers must check for null before use.
        /// </summary>
        public static IDictionary<string, string> ReadPropertiesFile(string fileName)
        {
            MeetMeLogger m_MeetMeLogger = MeetMeLogger.GetInstance();
            try
            {
                m_MeetMeLogger.LogEvent("ApplicationConfigHelper::ReadPropertiesFile", "Enter", "", LogType.log_debug);
                lock (m_SyncLock)
                {
                    IDictionary<string, string> Properties = new Dictionary<string, string>();
                    // A line is kept only if it is non-empty, contains '=', and does not begin
                    // with ';', '#' or an apostrophe as its very first character.
                    foreach (string line in File.ReadAllLines(fileName, new UTF8Encoding()))
                    {
                        if ((!string.IsNullOrEmpty(line)) &&
                            (!line.StartsWith(";")) &&
                            (!line.StartsWith("#")) &&
                            (!line.StartsWith("'")) &&
                            (line.Contains("=")))
                        {                            
                            // Splits on the first '=' only, so "url = a=b" gives key "url" and
                            // value "a=b"; both sides are trimmed.
                            int index = line.IndexOf('=');
                            string key = line.Substring(0, index).Trim();
                            string value = line.Substring(index + 1).Trim();

                            if ((value == null))
                            {
                                value = "";
                            }
                            
                            // Strips one matching pair of outer quotes: "\"abc\"" and "'abc'" both
                            // become "abc". Mixed quotes such as "\"abc'", and a lone quote, are
                            // kept as written.
                            if (value.Length > 1 && ((value.StartsWith("\"") && value.EndsWith("\"")) ||
                                (value.StartsWith("'") && value.EndsWith("'"))))
                            {
                                value = value.Substring(1, value.Length - 2);
                            }
                            m_MeetMeLogger.LogEvent("ApplicationConfigHelper::ReadPropertiesFile", "Add Key value to dictionary", key, LogType.log_debug);
                            // On a duplicate key the first occurrence wins: Add throws
                            // ArgumentException for later ones, which are logged as warnings and
                            // skipped.
                            try
                            {
                                Properties.Add(key, value);
                            }
                            catch (ArgumentException)
                            {
                                m_MeetMeLogger.LogEvent("ApplicationConfigHelper::ReadPropertiesFile", "ArgumentException", key, LogType.log_warning);
                            }
                        }
                    }

                    m_MeetMeLogger.LogEvent("ApplicationConfigHelper::ReadPropertiesFile", "Return dictionary", "", LogType.log_debug);
                    return Properties;
                }
            }
            catch (Exception e)
            {
                m_MeetMeLogger.LogEvent("ApplicationConfigHelper::ReadPropertiesFile", "Exception: ", e.Message, LogType.log_error);
                return null;
            }
        }

        /// <summary>
        /// Returns false without touching the file when Properties is null.
        /// </summary>
        public static Boolean CreatePropertiesFile(IDictionary<string, string> Properties, string fileName)
        {
            lock (m_SyncLock)
            {
                MeetMeLogger m_MeetMeLogger = MeetMeLogger.GetInstance();
                if (Properties != null)
                {
                    string strPropertiesString = "";
                    // Lines come out in the dictionary's enumeration order, each ending with
                    // Environment.NewLine; values are written as they are, with no quotes added.
                    foreach (string key in Properties.Keys)
                    {
                        strPropertiesString += key + "=" + Properties[key] + Environment.NewLine;
                    }

                    try
                    {
                        m_MeetMeLogger.LogEvent("ApplicationConfigHelper::CreatePropertiesFile", "Deleting file", fileName, LogType.log_debug);
                        // File.Delete does not throw when the file is absent, so creating a new
                        // file works; a locked or read-only file makes it fail and return false.
                        File.Delete(fileName);
                    }
                    catch (Exception e)
                    {
                        m_MeetMeLogger.LogEvent("ApplicationConfigHelper::CreatePropertiesFile", "Exception while deleting file", e.Message, LogType.log_error);
                        return false;
                    }

                    try
                    {
                        m_MeetMeLogger.LogEvent("ApplicationConfigHelper::CreatePropertiesFile", "Creating file", fileName, LogType.log_debug);
                        using (FileStream fs = File.Create(fileName))
                        {
                            UTF8Encoding encoding = new UTF8Encoding();
                            // GetBytes emits no byte order mark, so the file holds only the
                            // encoded text.
                            Byte[] bytes = encoding.GetBytes(strPropertiesString);
                            fs.Write(bytes, 0, bytes.Length);
                            fs.Flush();
                            fs.Close();
                        }
                        m_MeetMeLogger.LogEvent("ApplicationConfigHelper::CreatePropertiesFile", "Leave", "", LogType.log_debug);
                        return true;
                    }
                    catch (Exception e)
                    {
                        m_MeetMeLogger.LogEvent("ApplicationConfigHelper::CreatePropertiesFile", "Exception while creating file", e.Message, LogType.log_error);
                        return false;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Replaces or adds a single entry; an empty or null name returns false without reading the
        /// file, and a null val is stored as an empty value.
        /// </summary>
        public static Boolean WriteToPropertiesFile(string fileName, string name, string val)
        {
            MeetMeLogger m_MeetMeLogger = MeetMeLogger.GetInstance();
            lock (m_SyncLock)
            {
                m_MeetMeLogger.LogEvent("ApplicationConfigHelper::WriteToPropertiesFile", "Enter", "", LogType.log_debug);
                if ((name == null) || (name.Length == 0))
                {
                    m_MeetMeLogger.LogEvent("ApplicationConfigHelper::WriteToPropertiesFile", "name or value is null. Return false", "", LogType.log_warning);
                    return false;
                }

                string strPropertiesString = "";
                if (val == null)
                {
                    val = "";
                }
                // This read sits outside the try blocks, so an error reading the file propagates
                // to the caller rather than returning false.
                foreach (string line in File.ReadAllLines(fileName))
                {
                    if ((!string.IsNullOrEmpty(line)) &&
                        (!line.StartsWith(";")) &&
                        (!line.StartsWith("#")) &&
                        (!line.StartsWith("'")) &&
                        (line.Contains("=")))
                    {
                        int index = line.IndexOf('=');
                        string key = line.Substring(0, index).Trim();
                        string value = line.Substring(index + 1).Trim();

                        // Matches on the trimmed key, so " a =1" is treated as key "a" and removed
                        // when name is "a"; every line with that key is dropped.
                        if (key.CompareTo(name) != 0)
                        {
                            // Kept lines are copied verbatim, untrimmed and with any quotes
                            // intact.
                            strPropertiesString += line + Environment.NewLine;
                        }
                    }
                }
                // The new pair goes last and has no trailing newline: for a file "a=1" and "b=2",
                // setting a to 9 writes "b=2", a newline, then "a=9".
                strPropertiesString += name + "=" + val;

                try
                {
                    m_MeetMeLogger.LogEvent("ApplicationConfigHelper::WriteToPropertiesFile", "Deleting file", fileName, LogType.log_debug);
                    // Delete and create happen in two steps, so if creation fails the old contents
                    // are already gone and the method returns false.
                    File.Delete(fileName);
                }
                catch (Exception e)
                {
                    m_MeetMeLogger.LogEvent("ApplicationConfigHelper::WriteToPropertiesFile", "Exception while deleting file", e.Message, LogType.log_error);
                    return false;
                }

                try
                {
                    m_MeetMeLogger.LogEvent("ApplicationConfigHelper::WriteToPropertiesFile", "Creating file", fileName, LogType.log_debug);
                    
                    System.Threading.Thread.Sleep(50);
                    
                    // File.Create overwrites the file if it exists by the time this runs.
                    using (FileStream fs = File.Create(fileName))
                    {
                        UTF8Encoding encoding = new UTF8Encoding();
                        Byte[] bytes = encoding.GetBytes(strPropertiesString);
                        fs.Write(bytes, 0, bytes.Length);
                        fs.Flush();
                        fs.Close();
                    }
                    m_MeetMeLogger.LogEvent("ApplicationConfigHelper::WriteToPropertiesFile", "Leave", "", LogType.log_debug);
                    return true;
                }
                catch (Exception e)
                {
                    m_MeetMeLogger.LogEvent("ApplicationConfigHelper::WriteToPropertiesFile", "Exception while creating file", e.Message, LogType.log_error);
                    return false;
                }
            }
        }
    }
}
