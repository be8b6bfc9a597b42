/*
 * Wraps log4net in a lazily created singleton that writes to a size-rolled log file. On every
 * call, GetInstance reads the install folder from the registry and makes sure a logs folder exists
 * under the user's application-data folder. It then reconfigures log4net at debug level through
 * Initialize. Initialize takes an XML config from disk, or the embedded template when the file
 * cannot be opened, fills in the level and file placeholders and passes the text to log4net.
 * LogEvent and LogEventMT write only after Initialize has set the shared static flag, and their
 * failures are swallowed.
 */
using System;
using System.IO;
using log4net;
using log4net.Config;
using log4net.Util;

namespace BWNet
{
    internal class BWNetLogger
    {
        /// <summary>
        /// Fallback config template: LOG_LEVEL and LOG_FILE_LOCATION are plain text placeholders
        /// that Initialize replaces. The appender appends to one fixed-name file, which rolls by
        /// size at 10MB and keeps 3 backups.
        /// </summary>
        private static String sLoggerConfig = @"<?xml version=""1.0"" encoding=""utf-8"" ?><configuration> <configSections> <section name=""log4net"" type=""log4net.Config.Log4NetConfigurationSectionHandler,Log4net""/></configSections>  <log4net> <root> <level value=""LOG_LEVEL"" /> <appender-ref ref=""LogFileAppender"" /> </root><appender name=""LogFileAppender"" type=""log4net.Appender.RollingFileAppender"" ><param name=""File"" value=""LOG_FILE_LOCATION"" /> <param name=""AppendToFile"" value=""true"" /> <rollingStyle value=""Size"" /><maxSizeRollBackups value=""3"" />  <maximumFileSize value=""10MB"" />  <staticLogFileName value=""true"" /> <layout type=""log4net.Layout.PatternLayout""><param name=""ConversionPattern"" value=""%-5p%d{yyyy-MM-dd HH:mm:ss} %m%n"" /> </layout> </appender> </log4net> </configuration>";
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("LorraLin");
        private static BWNetLogger m_This = null;
        /// <summary>
        /// Static and set only by Initialize, so every caller shares it; LogEvent and LogEventMT
        /// write nothing while it is false.
        /// </summary>
        private static bool m_bInitialized = false;

        /// <summary>
        /// Lets LogEventMT reach LogEvent through an invocation list; GetInstance subscribes
        /// OnLogEvent once, when it creates the singleton.
        /// </summary>
        private delegate void LogEventDelegate(string Source, string Description, string LogData,
                                                 LogType logType);

        private LogEventDelegate m_LogEvent = null;
        private LogType         m_CurrentLogLevel;
        /// <summary>
        /// Serializes LogEvent calls made from different threads on this instance.
        /// </summary>
        private Object m_LockObject = new Object();

        public static BWNetLogger GetInstance()
        {
            // Creation and the delegate wiring happen only when no instance exists yet; later
            // calls reuse the same object.
            if (m_This == null)
            {
                m_This = new BWNetLogger();
                m_This.m_LogEvent += new BWNetLogger.LogEventDelegate(m_This.OnLogEvent);
            }
            // This block runs on every call, not only the first, so each GetInstance call
            // re-applies the configuration at debug level.
            try
            {
                Microsoft.Win32.RegistryKey regKey;
                // The native key is tried first, then the 32-bit view under Wow6432Node. When
                // neither key exists, or the value is missing, a fixed default install path is
                // used.
                regKey = (Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\DorlaVex\\DalsaDex Conferencing Outlook Plugin"));
                if (regKey == null)
                    regKey = (Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\DorlaVex\\DalsaDex Conferencing Outlook Plugin"));
                string installPath = (string)(regKey != null ? regKey.GetValue("installPath", @"C:\Program Files\DorlaVex\DalsaDex Conferencing Outlook Plugin") : @"C:\Program Files\DorlaVex\DalsaDex Conferencing Outlook Plugin");
                if (regKey != null)
                    regKey.Close();
                
                string logConfigFile = Path.Combine(installPath, @"resources\conf\logger.config");

                // ApplicationData is the per-user roaming folder, so the logs live in the current
                // user's profile and not under the install path.
                string programdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                String tempFolder = Path.Combine(programdata, @"DorlaVex\DalsaDex Conferencing Outlook Plugin");
                
                String tempLogFolder = Path.Combine(tempFolder, "logs");

                if (!Directory.Exists(tempLogFolder))
                    Directory.CreateDirectory(tempLogFolder);

                // Any failure above, such as a registry or folder error, is swallowed and the
                // instance is still returned, possibly not initialized.
                BWNetLogger.Initialize(logConfigFile, tempLogFolder, LogType.log_debug);
            }
            catch (Exception e) { }
            return m_This;
        }

        /// <summary>
        /// Must succeed before any log line is written. The config comes from logConfigFile when
        /// that file can be opened, and from the embedded template otherwise. Either text needs the
        /// same placeholders for the level and the file to be set.
        /// </summary>
        public static void Initialize(String logConfigFile, String logFolder, LogType logType)
        {
            StreamReader strmRdr = null;
            try
            {
                // A missing or unreadable file leaves strmRdr null, which selects the embedded
                // template below.
                strmRdr = File.OpenText(logConfigFile);
            }
            catch (Exception e) { }

            try
            {
                String loggerConfigLine = "";
                if (strmRdr != null)
                    loggerConfigLine = strmRdr.ReadToEnd();
                else
                    loggerConfigLine = sLoggerConfig;
                if (strmRdr != null)
                    strmRdr.Close();

                // Maps the requested level to a log4net level name; any value outside the four
                // handled cases falls back to INFO. For example, log_warning turns LOG_LEVEL into
                // WARN.
                switch (logType)
                {
                    case LogType.log_error:
                        loggerConfigLine = loggerConfigLine.Replace("LOG_LEVEL", "ERROR");
                        break;
                    case LogType.log_warning:
                        loggerConfigLine = loggerConfigLine.Replace("LOG_LEVEL", "WARN");
                        break;
                    case LogType.log_information:
                        loggerConfigLine = loggerConfigLine.Replace("LOG_LEVEL", "INFO");
                        break;
                    case LogType.log_debug:
                        loggerConfigLine = loggerConfigLine.Replace("LOG_LEVEL", "DEBUG");
                        break;

                    default:
                        loggerConfigLine = loggerConfigLine.Replace("LOG_LEVEL", "INFO");
                        break;
                }
                // The file is meetme.log inside logFolder, and every LOG_FILE_LOCATION occurrence
                // is replaced with that full path.
                String logFile = Path.Combine(logFolder, "meetme.log");
                loggerConfigLine = loggerConfigLine.Replace("LOG_FILE_LOCATION", logFile);

                Stream logStrm = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(loggerConfigLine));

                // Only a configuration that log4net accepts without throwing marks the logger
                // initialized; an exception leaves the flag as it was.
                XmlConfigurator.Configure(logStrm);
                m_bInitialized = true;
            }
            catch (Exception)
            {

            }
          }

        /// <summary>
        /// Goes through the delegate instead of calling LogEvent directly; exceptions from the
        /// invocation are swallowed.
        /// </summary>
        public void LogEventMT(String Source, String Description, String LogData,
                                LogType logType)
        {
            if (m_bInitialized == false)
                return;

            try
            {
                m_LogEvent(Source, Description, LogData, logType);
            }
            catch (Exception e)
            {
            }
        }

        public void LogEvent(String Source, String Description, String LogData,
                                LogType logType)
        {
            lock (m_LockObject)
            {
                String logMessage;

                try
                {
                    if (m_bInitialized == false)
                        return;

                    // For Source "A", Description "B" and LogData "C", this builds "A | B | "
                    // followed by a newline and "C".
                    logMessage = Source + " | " + Description + " | \n" + LogData;

                    // log4net drops messages below the level chosen in Initialize. For example, a
                    // log_debug call writes nothing after Initialize ran with log_error.
                    switch (logType)
                    {
                        case LogType.log_error:
                            log.Error(logMessage);
                            break;
                        case LogType.log_warning:
                            log.Warn(logMessage);
                            break;
                        case LogType.log_information:
                            log.Info(logMessage);
                            break;
                        case LogType.log_debug:
                            log.Debug(logMessage);
                            break;

                        default:
                            log.Info(logMessage);
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void OnLogEvent(string Source, string Description, string LogData,
                                LogType logType)
        {
            LogEvent(Source, Description, LogData, logType);
        }
    }
}
