/*
 * Connects the add-in to Outlook as a COM add-in and supplies the ribbon callbacks for appointment
 * windows. OnConnection reads the host version and hands it to InitializeAddin. OnStartupComplete
 * hooks a calendar folder handler whose delete event leads to OnAppointmentItemDeleted, which
 * deletes the matching server conferences. CopyUserConfig prepares a per-user copy of the settings
 * file, merging newer installed settings after a version comparison in IsInstalledVersionNew, and
 * sets the logger level; GetLanguagePropertiesFile then picks the UI strings file. Each new
 * inspector for an appointment the current profile organizes is wrapped and kept in m_Windows,
 * which the ribbon callbacks search through the control context. The Meet-Me menu is built as XML
 * on demand from the login state and from the reservationless conferences fetched from the server,
 * and its clicks are passed to the user event handler.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Extensibility;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using LorraLin.Properties;
using Microsoft.Office.Interop.Outlook;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Drawing;
using stdole;
using Exception = System.Exception;

namespace LorraLin
{

    #region Read me for Add-in installation and setup information.
    // When run, the Add-in wizard prepared the registry for the Add-in.
    // At a later time, if the Add-in becomes unavailable for reasons such as:
    //   1) You moved this project to a computer other than which is was originally created on.
    //   2) You chose 'Yes' when presented with a message asking if you wish to remove the Add-in.
    //   3) Registry corruption.
    // you will need to re-register the Add-in by building the MeetMeAddInSetup project, 
    // right click the project in the Solution Explorer, then choose install.
    #endregion

	/// <summary>
	///   The object for implementing an Add-in.
	/// </summary>
	/// <seealso class='IDTExtensibility2' />
	[GuidAttribute("1B81DAAA-4E2F-4D78-A461-C9F64D0D6D03")]
    [ProgId("LorraLin.Connect")]
    [ComVisible(true)]
	public partial class Connect : Microsoft.Office.Core.IRibbonExtensibility,Extensibility.IDTExtensibility2
	{

        /// <summary>
        /// The constructor stays empty because Office creates the object through COM before any
        /// host object exists; all setup waits for OnConnection, which is the first call that
        /// receives the Outlook application.
        /// </summary>
        public Connect()
        {
        }

        /// <summary>
        /// Win32 locale constants for GetLocaleInfo: the LCTYPE flag selects which locale value to
        /// read, and LOCALE_RETURN_NUMBER asks for that value as a number rather than as text.
        /// </summary>
        private const int LOCALE_IDEFAULTANSICODEPAGE = 0x1004;
        private const int LOCALE_RETURN_NUMBER = 0x20000000;
        private const int SORT_DEFAULT = 0;

        private Microsoft.Office.Interop.Outlook.Inspectors m_Inspectors;
        /// <summary>
        /// Wrappers for open appointment inspectors. Inspectors_NewInspector adds them and
        /// WrappedWindow_Close removes them. FindOutlookInspector searches this list to map a
        /// ribbon control's context, or a new inspector, back to its wrapper.
        /// </summary>
        private List<OutlookInspector> m_Windows;
        /// <summary>
        /// Set by Ribbon_OnLoad and null until Office loads the ribbon, so every InvalidateControl
        /// call site in this class checks it first.
        /// </summary>
        private IRibbonUI m_Ribbon;
        /// <summary>
        /// Assigned only on the toolbar path, for Outlook major version 11 or lower, where no
        /// ribbon exists. WrappedWindow_Close destroys the toolbar it holds whenever it is set.
        /// </summary>
        private IBWToolbar m_Toolbar;
        private UserEventHandler m_UserEventHandler;
        /// <summary>
        /// Settings read from the per-user settings file. CopyUserConfig fills it, and
        /// OnReservationlessConference_Clicked reads it again so that changes saved through the
        /// settings dialog are seen without a restart.
        /// </summary>
        private IDictionary<string, string> m_Properties;
        /// <summary>
        /// Localized strings keyed by names such as Application.Title. Some code reads them through
        /// the indexer, which needs the key to exist, and other code goes through
        /// GetLocalizedString with an English fallback.
        /// </summary>
        private IDictionary<string, string> m_LanguageProperties;
        /// <summary>
        /// The host major version. Inspectors_NewInspector uses it to choose between the toolbar
        /// path (11 or lower) and the ribbon path.
        /// </summary>
        private int m_iMajorVersion;
        private Microsoft.Office.Interop.Outlook.Application Application;
        private Microsoft.Office.Interop.Outlook.NameSpace Session;
        private Microsoft.Office.Core.COMAddIn Instance;
        private CalendarFolderEventHandler m_CalendarEventHandler;

        /// <summary>
        /// Paths derived by CopyUserConfig from the install folder. m_UserConfigFile first names
        /// the installed settings file and is then switched to the per-user copy, so its meaning
        /// depends on how far CopyUserConfig got.
        /// </summary>
        private string m_InstallFolder = "";
        private string m_UserConfigFile = "";
        private string m_LoggerConfigFile = "";
        private string m_ConferenceFile = "";
        private string m_ImagesFolder = "";
        private string m_HelpFilePath = "";

        /// <summary>
        /// Country and language codes, set by GetLanguagePropertiesFile as a side effect of
        /// choosing the strings file. They start as US/en, and most unsupported or failing cases
        /// set them back to those values.
        /// </summary>
        private string m_Country = "US";
        private string m_Language = "en";

        /// <summary>
        /// The shared logger instance is obtained when the object is built. CopyUserConfig later
        /// gives it its level and log folder, so entries made before that call are written before
        /// those settings apply.
        /// </summary>
        private MeetMeLogger m_Logger = MeetMeLogger.GetInstance();

        /// <summary>
        /// The host version string taken from Application.Version; OnConnection parses its major
        /// number.
        /// </summary>
        private string m_Version = "";

        /// <summary>
        /// P/Invoke declaration for the Win32 GetLocaleInfo. The out uint receives a numeric value,
        /// which fits calls made with the LOCALE_RETURN_NUMBER flag.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetLocaleInfo", SetLastError = true)]
        private static extern int GetLocaleInfo(int locale, int lcType, out uint lpLCData, int cchData);

        /// <summary>
        /// Win32 call that returns the input locale handle of a thread, where 0 means the calling
        /// thread. The low word of the handle is the language identifier, which LOWORD extracts.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetKeyboardLayout")]
        private static extern IntPtr GetKeyboardLayout(uint idThread);

        private static int LOWORD(IntPtr val)
        {
            // Keeps only the low 16 bits of the handle: 0x12345678 gives 0x5678. The cast to long
            // lets the same mask work for both 32-bit and 64-bit IntPtr sizes.
            return (int)((long)val & 0xFFFF);
        }

        private static int MAKELCID(int languageID, int sortID)
        {
            // Packs a language ID into bits 0-15 and a sort ID into bits 16-19, the layout of the
            // Win32 MAKELCID macro. MAKELCID(0x0123, 0) is 0x0123, and a sort ID of 1 adds
            // 0x10000. Higher bits of either input are masked off.
            return (0xFFFF & languageID) | ((0xF & sortID) << 16);
        }

        private static int MAKELANGID(int primaryLang, int subLang)
        {
            // Puts the sublanguage above bit 10 and the primary language in the low bits.
            // MAKELANGID(0x05, 0x03) is (3 << 10) | 5 = 0xC05.
            return ((ushort)subLang << 10) | (ushort)primaryLang;
        }

        #region Public Functions

        /// <summary>
        /// These static getters expose static fields, so other classes can read the values without
        /// a Connect reference. Each value starts as an empty string until it is assigned.
        /// </summary>
        public static string GetLangPropFileName()
        {
            return Connect.m_langFile;
        }

        public static string DefaultCalendarFolderEntryId()
        {
            return Connect.m_DefaultCalendarFolderEntryId;
        }

        /// <summary>
        /// Inspectors_NewInspector compares an appointment's organizer with this name and with the
        /// profile email to decide whether the window gets Meet-Me controls.
        /// </summary>
        public static string GetCurrentProfileName()
        {
            return Connect.m_CurrentProfileName;
        }

        public static string GetCurrentProfileEmail()
        {
            return Connect.m_CurrentProfileEmail;
        }

        //This function copies the installed user configuration file to the user's application data folder
        //the local copy will be used to set/change the user preferences
        //this function also checks to see if the user preferenece file is valid
        //and if the installed version is newer, merges its properties into the local copy
        private void CopyUserConfig()
        {
            try
            {
                // Everything in this method runs inside one try. A failure at any step skips all
                // later steps, including logger initialization and the switch of m_UserConfigFile
                // to the local copy, and is only logged.
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\DorlaVex\\DalsaDex Conferencing Outlook Plugin");
                
                //if the key is not found, try the 32-bit registry view on a 64-bit machine
                if(registryKey == null)
                {
                    registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\DorlaVex\\DalsaDex Conferencing Outlook Plugin");
                }

                // GetValue returns the default path when the key exists but has no installPath
                // value. The help file, settings file, logger config and images paths below are
                // all relative to this folder.
                m_InstallFolder = (string)registryKey.GetValue("installPath", "C:\\Program Files\\DorlaVex\\DalsaDex Conferencing Outlook Plugin");

                m_HelpFilePath = Path.Combine(m_InstallFolder, "help\\DalsaDex Conferencing Outlook Plugin User Guide.pdf");
                m_UserConfigFile = Path.Combine(m_InstallFolder, "resources\\conf\\usersettings.properties");
                m_LoggerConfigFile = Path.Combine(m_InstallFolder, "resources\\conf\\logger.config");
                m_ImagesFolder = Path.Combine(m_InstallFolder, "resources\\images");

                // Per-user data goes under the roaming application-data folder. Its conf folder
                // holds the settings copy and the recurrence list, and its logs folder is passed
                // to the logger.
                string appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string plugindata = Path.Combine(appdata, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
                string confdata = Path.Combine(plugindata, "conf");

                // Directory.CreateDirectory also creates missing parent folders and does nothing
                // for folders that already exist, so these calls succeed whatever part of the tree
                // is already present.
                if (!Directory.Exists(confdata))
                {
                    Directory.CreateDirectory(Path.Combine(appdata, "DorlaVex"));
                    Directory.CreateDirectory(plugindata);
                    Directory.CreateDirectory(confdata);
                }

                string logsdata = Path.Combine(plugindata, "logs");
                if (!Directory.Exists(logsdata))
                {
                    Directory.CreateDirectory(logsdata);
                }

                string localconfigfile = Path.Combine(confdata, "usersettings.properties");
                m_Logger.LogEvent("Connect::CopyUserConfig", "Got file name", localconfigfile, LogType.log_debug);

                // On first run the installed file is copied unchanged. File.Copy without the
                // overwrite flag refuses an existing target, which this branch has already ruled
                // out.
                if (!File.Exists(localconfigfile))
                {
                    // No local config file exist... copy the installed one
                    File.Copy(m_UserConfigFile, localconfigfile);
                }
                else
                {
                    //local file exists .. IF the installed version is newer, merge it into the local file
                    //Read installed config file first.
                    IDictionary<string, string> installProps = ApplicationConfigHelper.ReadPropertiesFile(m_UserConfigFile);
                    //Read local file.
                    IDictionary<string, string> existingProps = ApplicationConfigHelper.ReadPropertiesFile(localconfigfile);
                    // Equal versions leave the local file untouched, so user edits survive
                    // restarts. The file is only merged when the installed copy is strictly newer.
                    bool bReplaceWithNewOne = this.IsInstalledVersionNew(installProps, existingProps);

                    if (bReplaceWithNewOne)
                    {
                        m_Logger.LogEvent("Connect::CopyUserConfig", "Installed version is newer. Copy the new properties", "", LogType.log_debug);

                        // These four keys are dropped from the local settings before the merge.
                        // After an upgrade they take the installed file's value, or disappear if
                        // the installed file lacks them, instead of keeping the user's old value.
                        if (existingProps.ContainsKey("language.startup.ext"))
                        {
                            existingProps.Remove("language.startup.ext");
                        }

                        if (existingProps.ContainsKey("language.custom.display.name"))
                        {
                            existingProps.Remove("language.custom.display.name");
                        }
                        if (existingProps.ContainsKey("language.custom.ext"))
                        {
                            existingProps.Remove("language.custom.ext");
                        }
                        if (existingProps.ContainsKey("connection.unlimited.port"))
                        {
                            existingProps.Remove("connection.unlimited.port");
                        }
                        // Installed values overwrite every key both files share, and keys present
                        // only in the local file are kept. For example, local {a=1, b=2} merged
                        // with installed {b=3, c=4} gives {a=1, b=3, c=4}.
                        foreach (string key in installProps.Keys)
                        {
                            existingProps[key] = installProps[key];
                        }

                        // Rewrites the local file from the merged dictionary. Because the version
                        // and revision keys now come from the installed file, the next start
                        // compares them as equal and skips the merge.
                        ApplicationConfigHelper.CreatePropertiesFile(existingProps, localconfigfile);
                    }
                }

                // From here on m_UserConfigFile names the per-user copy. The settings dialog, the
                // toolbar and later reloads all receive this path.
                m_UserConfigFile = localconfigfile;

                m_Logger.LogEvent("Connect::CopyUserConfig", "Read the user properties file.", m_UserConfigFile, LogType.log_debug);

                // The rest of the class reads m_Properties. The null checks below allow the
                // logging steps to go on even if the helper returns no dictionary.
                m_Properties = ApplicationConfigHelper.ReadPropertiesFile(m_UserConfigFile);

                // Initialize the logger
                // get the log level from the user preferences and initialize the logger
                LogType level = LogType.log_debug;
                // The level string is matched exactly and case-sensitively; an unrecognised value
                // keeps debug. Initialize below sets the logger to the computed level.
                if ((m_Properties != null) && (m_Properties.ContainsKey("logger.level")))
                {
                    // Example: "WARNING" maps to log_warning, "SEVERE" to log_error, and an empty
                    // value, "0" or "warning" all end at debug.
                    string levelStr = m_Properties["logger.level"];

                    if ((levelStr == null) || (levelStr.Length == 0) || (levelStr.CompareTo("DEBUG") == 0) || (levelStr.CompareTo("0") == 0))
                    {
                        level = LogType.log_debug;
                    }
                    else if (levelStr.CompareTo("INFO") == 0)
                    {
                        level = LogType.log_information;
                    }
                    else if (levelStr.CompareTo("WARNING") == 0)
                    {
                        level = LogType.log_warning;
                    }
                    else if ((levelStr.CompareTo("ERROR") == 0) || (levelStr.CompareTo("SEVERE") == 0))
                    {
                        level = LogType.log_error;
                    }
                }

                // This entry is written before Initialize, so it goes out under whatever settings
                // the logger had until now.
                m_Logger.LogEvent("Connect::CopyUserConfig", "Set the log level to: " + level.ToString(), "", LogType.log_debug);
                // The logger receives its config file, the per-user logs folder and the chosen
                // level. Entries after this call follow that level.
                m_Logger.Initialize(m_LoggerConfigFile, logsdata, level);

                m_Logger.LogEvent("Connect::CopyUserConfig", "Log Level set to " + level.ToString(), Environment.NewLine, LogType.log_information);

                // log the installed version
                if ((m_Properties != null) && (m_Properties.ContainsKey("bwmeetme.app.version")) && (m_Properties.ContainsKey("bwmeetme.app.build.friendlyname")))
                {
                    // Logged only when both keys exist. The two strings are joined with no
                    // separator, so "4.2" and "-b7" give "4.2-b7".
                    string version = m_Properties["bwmeetme.app.version"] + m_Properties["bwmeetme.app.build.friendlyname"];

                    // The build date is the last write time of the loaded add-in assembly file on
                    // disk, not a value stored inside the build.
                    DateTime buildTime = (new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location)).LastWriteTime;

                    m_Logger.LogEvent("Connect::CopyUserConfig", "Installed Verion is " + version + ",Build Date is: " + buildTime, Environment.NewLine, LogType.log_information);
                }

                // Only the path of the conference file is fixed here; this method does not create
                // the file.
                m_ConferenceFile = Path.Combine(plugindata, "MeetMeConferences.xml");

                m_Logger.LogEvent("Connect::CopyUserConfig", "Done creating and validating local profile", "Exiting", LogType.log_debug);
            }
            catch (Exception e)
            {
                // Any failure ends here with an error entry. Fields that were not yet assigned
                // keep their empty defaults, and m_Properties may stay null.
                m_Logger.LogEvent("Connect::CopyUserConfig", "Exception", e.Message, LogType.log_error);
            }
        }

        /// <summary>
        /// Splits bwmeetme.app.version on dots into major, minor and train numbers and compares
        /// them, then bwmeetme.app.revision, returning true only when the installed file is
        /// strictly newer. A missing version, or one without a dot, counts as 0.0.0; a missing
        /// revision counts as 0; parts after the third are ignored. Installed 4.2.1 revision 10
        /// against local 4.2.1 revision 9 gives true. 4.2.0 against 4.1.9 gives true at the minor
        /// step. Identical values give false. A non-numeric part makes Convert.ToInt32 throw, and
        /// the exception reaches the caller's catch.
        /// </summary>
        private bool IsInstalledVersionNew(IDictionary<string, string> installProps, IDictionary<string, string> existingProps)
        {
            // A null dictionary means a file could not be read. Reporting the installed file as
            // newer sends the caller into the merge path.
            if ((installProps == null) || (existingProps == null))
            {
                return true;
            }

            string installedVersion = "0";
            int installedMajorVersion = 0;
            int installedMinorVersion = 0;
            int installedTrainVersion = 0;
            int installedRevision = 0;

            //Get installed version first.
            if (installProps.ContainsKey("bwmeetme.app.version"))
            {
                installedVersion = installProps["bwmeetme.app.version"];

                if ((installedVersion != null) && (installedVersion.Contains(".")))
                {
                    m_Logger.LogEvent("Connect::IsInstalledVersionNew", "The version in installation folder is: " + installedVersion, "", LogType.log_information);

                    // Empty parts stay 0 because of the length checks, as in "4..1", and "4.2"
                    // leaves the train number at 0.
                    string[] versionParts = installedVersion.Split('.');

                    if ((versionParts.Length > 0) && (versionParts[0] != null) && (versionParts[0].Length > 0))
                        installedMajorVersion = Convert.ToInt32(versionParts[0]);

                    if ((versionParts.Length > 1) && (versionParts[1] != null) && (versionParts[1].Length > 0))
                        installedMinorVersion = Convert.ToInt32(versionParts[1]);

                    if ((versionParts.Length > 2) && (versionParts[2] != null) && (versionParts[2].Length > 0))
                        installedTrainVersion = Convert.ToInt32(versionParts[2]);
                }
                else
                {
                    m_Logger.LogEvent("Connect::IsInstalledVersionNew", "Meet me installation does not contain version information", "", LogType.log_warning);
                }
            }

            //gets installed revision
            if (installProps.ContainsKey("bwmeetme.app.revision"))
            {
                string installedRevisionStr = installProps["bwmeetme.app.revision"];
                if ((installedRevisionStr != null) && (installedRevisionStr.Length > 0))
                {
                    m_Logger.LogEvent("Connect::IsInstalledVersionNew", "The installed folder installtion revision is: " + installedRevisionStr, "", LogType.log_information);
                    installedRevision = Convert.ToInt32(installedRevisionStr);
                }
                else
                {
                    m_Logger.LogEvent("Connect::IsInstalledVersionNew", "Meet me in installed folder does not contain revision information", "", LogType.log_information);
                }
            }

            // The local file is parsed by the same rules, so both sides default to 0 in the same
            // way and a file with no version compares as the oldest.
            string existingVersion = "0";
            int existingMajorVersion = 0;
            int existingMinorVersion = 0;
            int existingTrainVersion = 0;
            int existingRevision = 0;

            //Get existing version
            if (existingProps.ContainsKey("bwmeetme.app.version"))
            {
                existingVersion = existingProps["bwmeetme.app.version"];
                if ((existingVersion != null) && (existingVersion.Contains(".")))
                {
                    m_Logger.LogEvent("Connect::IsInstalledVersionNew", "Existing Meet Me version is " + existingVersion, "", LogType.log_information);

                    string[] versionParts = existingVersion.Split('.');

                    if ((versionParts.Length > 0) && (versionParts[0] != null) && (versionParts[0].Length > 0))
                        existingMajorVersion = Convert.ToInt32(versionParts[0]);

                    if ((versionParts.Length > 1) && (versionParts[1] != null) && (versionParts[1].Length > 0))
                        existingMinorVersion = Convert.ToInt32(versionParts[1]);

                    if ((versionParts.Length > 2) && (versionParts[2] != null) && (versionParts[2].Length > 0))
                        existingTrainVersion = Convert.ToInt32(versionParts[2]);
                }
                else
                {
                    m_Logger.LogEvent("Connect::IsInstalledVersionNew", "Meet me is not previousely installed or the userconfig.properties file is deleted/modified", "", LogType.log_information);
                }
            }

            if (existingProps.ContainsKey("bwmeetme.app.revision"))
            {
                string existingRevisionStr = existingProps["bwmeetme.app.revision"];
                if ((existingRevisionStr != null) && (existingRevisionStr.Length > 0))
                {
                    m_Logger.LogEvent("Connect::IsInstalledVersionNew", "Existing Meet Me revision number is " + existingRevisionStr, "", LogType.log_information);
                    existingRevision = Convert.ToInt32(existingRevisionStr);
                }
                else
                {
                    m_Logger.LogEvent("Connect::IsInstalledVersionNew", "Existing meet he does not have revision information or there was not existing revision", "", LogType.log_information);
                }
            }


            //We compare major, minor and train version first.
            //If all of them are same, then we compare revision.
            //if all are same, then the installed version is not new. It is same as existing one.
            if (installedMajorVersion > existingMajorVersion)
            {
                return true;
            }
            else if (installedMajorVersion < existingMajorVersion)
            {
                return false;
            }

            //Only when the major version are same, then compare the minor version.
            if (installedMinorVersion > existingMinorVersion)
            {
                return true;
            }
            else if (installedMinorVersion < existingMinorVersion)
            {
                return false;
            }

            //Only when the major and minor version are same, then compare the train version.
            if (installedTrainVersion > existingTrainVersion)
            {
                return true;
            }
            else if (installedTrainVersion < existingTrainVersion)
            {
                return false;
            }

            //Only when the major, minor, train version are same, then compare the revision.
            if (installedRevision > existingRevision)
            {
                return true;
            }

            //All version are same, return false.
            return false;
        }

        // this function checks if the user has valid coniguration
        // that means, it checks if the user could successfuly logged for meetme conferences
        private bool IsUserConfigured()
        {
            // Returns false only when a host name, user name or password key is present with a
            // null or empty value. A key that is missing entirely does not fail the check.
            // ConferencesMenu_GetContent uses this to show the no-network message only to users
            // who have entered settings.
            if (m_Properties == null)
            {
                return false;
            }

            if (m_Properties.ContainsKey("connection.host.name"))
            {
                string hostname = m_Properties["connection.host.name"];
                if ((hostname == null) || (hostname.Length == 0))
                {
                    return false;
                }
            }

            String port = "0";
            string encryptedProp = "";
            bool isEncrypted = false;
            if (m_Properties.ContainsKey("useEncryptedConnection") == true)
            {
                encryptedProp = m_Properties["useEncryptedConnection"];
                if (encryptedProp == null)
                {
                    encryptedProp = "";
                }

                // The value must be exactly "true" to count as encrypted. Any other value,
                // including "True", leaves the flag false.
                if (encryptedProp == "true")
                {
                    isEncrypted = true;
                }
                else if (encryptedProp == "false")
                {
                    isEncrypted = false;
                }
            }

            if ((isEncrypted == false) && (m_Properties.ContainsKey("connection.host.port") == true))
            {
                port = m_Properties["connection.host.port"];
                if (port == null)
                {
                    port = "0";
                }
            }

            // With encryption on and neither port key set, the secure port defaults to 2209. A
            // secure port key overrides that, and a null value in it again gives 2209.
            if ((isEncrypted == true) && (m_Properties.ContainsKey("connection.secure.host.port") == false) && (m_Properties.ContainsKey("connection.host.port") == false))
            {
                port = "2209";
            }

            if ((isEncrypted == true) && (m_Properties.ContainsKey("connection.secure.host.port") == true))
            {
                port = m_Properties["connection.secure.host.port"];
                if (port == null)
                {
                    port = "2209";
				}
            }

            if (m_Properties.ContainsKey("user.name"))
            {
                string userName = m_Properties["user.name"];
                if ((userName == null) || (userName.Length == 0))
                {
                    return false;
                }
            }

            if (m_Properties.ContainsKey("user.password"))
            {
                string password = m_Properties["user.password"];
                if ((password == null) || (password.Length == 0))
                {
                    return false;
                }
            }

            return true;
        }

        //this function gets the language of the office installer and
        // sets the resources properties file accordingly
        // if the lanuagae is supported Meet Me will run in that language.
        // Meet Me runs only in English, Germen, French, Chinese, Spanish and Italian
        private enum MeetMeLanguage
        {
            /// <summary>
            /// The member names double as file-name parts. GetLanguagePropertiesFile builds
            /// language_&lt;name&gt;.properties from ToString, so en_US maps to
            /// language_en_US.properties and renaming a member changes which file is looked up.
            /// </summary>
            en_US = 0,
            fr_FR,
            de_DE,
            it_IT,
            es_ES,
            es,
            zh_CN,
            customlanguage,
            not_Supported
        };

        /// <summary>
        /// Returns the path of the UI strings file and sets m_Country and m_Language as a side
        /// effect. Priority: a startup setting of "custom" wins, then a supported Office UI
        /// language, then the language.startup.ext setting, then en_US. Office UI French with
        /// language.startup.ext=de_DE returns language_fr_FR.properties; an unsupported Office
        /// language with de_DE returns language_de_DE.properties. If the second phase throws, the
        /// catch returns language_en_US.properties directly under the install folder.
        /// </summary>
        private string GetLanguagePropertiesFile()
        {
            MeetMeLanguage meetMeLanguage = MeetMeLanguage.not_Supported;

            try
            {
                m_Logger.LogEvent("Connect::GetLanguagePropertiesFile", "Get language properties file", "", LogType.log_debug);

                // The first try only classifies the Office UI language. If the COM call fails, its
                // catch keeps not_Supported, so the startup setting decides.
                Microsoft.Office.Core.LanguageSettings languageSetting = Application.LanguageSettings;

                int msoLcid = languageSetting.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI);
                // The LCID is cast straight to MsoLanguageID, whose members carry LCID values, so
                // the switch below compares LCIDs.
                Microsoft.Office.Core.MsoLanguageID msoLangid = (Microsoft.Office.Core.MsoLanguageID)msoLcid;

                m_Logger.LogEvent("Connect::GetLanguagePropertiesFile", "Got MSO language id", msoLangid.ToString(), LogType.log_information);

                switch (msoLangid)
                {
                    //US English
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDEnglishUS:
                        meetMeLanguage = MeetMeLanguage.en_US;
                        m_Country = "US";
                        m_Language = "en";
                        break;

                    //France French
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDFrench:
                        meetMeLanguage = MeetMeLanguage.fr_FR;
                        m_Country = "FR";
                        m_Language = "fr";
                        break;

                    //Germen
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDGerman:
                        meetMeLanguage = MeetMeLanguage.de_DE;
                        m_Country = "DE";
                        m_Language = "de";
                        break;

                    //Italian
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDItalian:
                        meetMeLanguage = MeetMeLanguage.it_IT;
                        m_Country = "IT";
                        m_Language = "it";
                        break;

                    //Spanish
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanish:
                        meetMeLanguage = MeetMeLanguage.es_ES;
                        m_Country = "ES";
                        m_Language = "es";
                        break;

                    // The Latin American Spanish variants share one file with no country part.
                    // m_Country is left empty, and the enum value es leads to
                    // language_es.properties.
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishModernSort:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishGuatemala:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishCostaRica:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishPanama:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishDominicanRepublic:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishVenezuela:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishColombia:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishArgentina:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishEcuador:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishChile:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishUruguay:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishParaguay:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishBolivia:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishElSalvador:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishHonduras:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishNicaragua:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSpanishPuertoRico:
                        meetMeLanguage = MeetMeLanguage.es;
                        m_Country = "";
                        m_Language = "es";
                        break;


                    //Chinese
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDSimplifiedChinese:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDChineseHongKongSAR:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDChineseSingapore:
                    case Microsoft.Office.Core.MsoLanguageID.msoLanguageIDChineseMacaoSAR:
                        meetMeLanguage = MeetMeLanguage.zh_CN;
                        m_Country = "CN";
                        m_Language = "zh";
                        break;

                    //English US
                    default:
                        // Any other UI language is treated as unsupported here, including English
                        // variants other than US, so the user's startup setting can choose
                        // instead.
                        meetMeLanguage = MeetMeLanguage.not_Supported;
                        m_Country = "US";
                        m_Language = "en";
                        break;
                }

                m_Logger.LogEvent("Connect::GetLanguagePropertiesFile", "Office.MsoLanguageID " + msoLangid.ToString(), "Using Country: " + m_Country + "; Using Language: " + m_Language, LogType.log_information);
            }
            catch (Exception e)
            {
                m_Logger.LogEvent("Connect::GetLanguagePropertiesFile", "Exception getting Current Outlook Language. Default will be used", e.Message, LogType.log_warning);
                // The country and language fields keep whatever they held before the failure, and
                // the next entry logs those values.
                meetMeLanguage = MeetMeLanguage.not_Supported;
                m_Logger.LogEvent("Connect::GetLanguagePropertiesFile", "There is an exception", "Using Country: " + m_Country + "; Using Language: " + m_Language, LogType.log_information);
            }

            try
            {
                String languageFilePrefix = "language_";
                String languageFileSuffix = ".properties";

                //---------------------
                //Get this startup language here.
                //---------------------

                string startupLanguage = "";

                //Get current language
                if (m_Properties.ContainsKey("language.startup.ext"))
                {
                    // Without this key the setting stays empty and reaches the default case of the
                    // switch below, which loads en_US. A key that is present but empty is turned
                    // into en_US here.
                    startupLanguage = m_Properties["language.startup.ext"];

                    if ((startupLanguage == null) || (startupLanguage.Length == 0))
                    {
                        m_Country = "US";
                        m_Language = "en";
                        startupLanguage = "en_US";
                    }
                }


                // IF users selected custom language, copy it first and make sure user settings
                // indicates custom language is in use
                if (startupLanguage.Equals("custom") == true)
                {
                    m_Country = "US";
                    m_Language = "en";

                    // The installed custom file is copied over the per-user copy on every call
                    // (overwrite is true). What the add-in loads is always the installed content,
                    // at the per-user path that is returned.
                    string appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string plugindata = Path.Combine(appdata, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
                    string confdata = Path.Combine(plugindata, "conf");

                    string localCustomLangFile = Path.Combine(confdata, "customlanguage.properties");

                    m_Logger.LogEvent("Connect::GetLanguagePropertiesFile", "Now copying the locale file", localCustomLangFile, LogType.log_debug);

                    string customLanguageFile = Path.Combine(m_InstallFolder, "resources\\conf\\customlanguage.properties");
                    File.Copy(customLanguageFile, localCustomLangFile, true);

                    return localCustomLangFile;
                }

                // A recognized Office language wins over the startup setting. Only not_Supported
                // reaches the switch below.
                if (meetMeLanguage != MeetMeLanguage.not_Supported)
                {
                    m_Logger.LogEvent("Connect::GetLanguagePropertiesFile", "Meet Me Language Id that matched to OL language Id: ", meetMeLanguage.ToString(), LogType.log_information);

                    // es_ES gives language_es_ES.properties, and the Latin American group gives
                    // language_es.properties.
                    String langFile = languageFilePrefix + meetMeLanguage.ToString() + languageFileSuffix;

                    string languageFilePath = Path.Combine(m_InstallFolder, "resources\\locale\\" + langFile);

                    m_Logger.LogEvent("Connect::GetLanguagePropertiesFile", "Using language file: ", languageFilePath, LogType.log_information);

                    return languageFilePath;
                }

                String lngFile = "";

                //if meetMeLanguage is not supported

                switch (startupLanguage)
                {
                    // The setting is matched exactly. Anything else, such as "en_GB" or "fr",
                    // reaches the default case and loads en_US with US/en.
                    case "en_US":
                        m_Country = "US";
                        m_Language = "en";
                        lngFile = languageFilePrefix + startupLanguage + languageFileSuffix;
                        break;

                    case "fr_FR":
                        m_Country = "FR";
                        m_Language = "fr";
                        lngFile = languageFilePrefix + startupLanguage + languageFileSuffix;
                        break;

                    case "de_DE":
                        m_Country = "DE";
                        m_Language = "de";
                        lngFile = languageFilePrefix + startupLanguage + languageFileSuffix;
                        break;

                    case "it_IT":
                        m_Country = "IT";
                        m_Language = "it";
                        lngFile = languageFilePrefix + startupLanguage + languageFileSuffix;
                        break;

                    case "es_ES":
                        m_Country = "ES";
                        m_Language = "es";
                        lngFile = languageFilePrefix + startupLanguage + languageFileSuffix;
                        break;

                    case "es":
                        m_Country = "";
                        m_Language = "es";
                        lngFile = languageFilePrefix + startupLanguage + languageFileSuffix;
                        break;

                    case "zh_CN":
                        m_Country = "CN";
                        m_Language = "zh";
                        lngFile = languageFilePrefix + startupLanguage + languageFileSuffix;
                        break;

                    default:
                        m_Country = "US";
                        m_Language = "en";
                        lngFile = languageFilePrefix + "en_US" + languageFileSuffix;
                        break;
                }

                string langPath = Path.Combine(m_InstallFolder, "resources\\locale\\" + lngFile);

                m_Logger.LogEvent("Connect::GetLanguagePropertiesFile", "Language File Used: " + langPath, "Using Country: " + m_Country + "; Using Language: " + m_Language, LogType.log_information);

                return langPath;
            }
            catch (Exception e)
            {
                // This fallback path points directly at the install folder, not under
                // resources\\locale like the other results.
                string locFile = Path.Combine(m_InstallFolder, "language_en_US.properties");
                m_Logger.LogEvent("Connect::LoadLanguageProperties", "There was an exception. so returing the default path. Exception ", e.Message, LogType.log_error);
                m_Logger.LogEvent("Connect::GetLanguagePropertiesFile", "There is exception - Language path: " + locFile, "Using Country: " + m_Country + "; Using Language: " + m_Language, LogType.log_information);

                return locFile;
            }
        }

        //this function finds teh inspector based on the window obect
        //it's used by some buttons on toolbar
        private OutlookInspector FindOutlookInspector(object window)
        {
            // Scans m_Windows in order and returns the first wrapper whose Window equals the given
            // object, or null if none does. Ribbon callbacks pass control.Context here, and
            // Inspectors_NewInspector passes the new Inspector so the same inspector is not
            // wrapped twice.
            m_Logger.LogEvent("Connect::FindOutlookInspector", "Find Outlook inspector", "", LogType.log_debug);

            foreach (OutlookInspector w in m_Windows)
            {
                if (w.Window == window)
                {
                    m_Logger.LogEvent("Connect::FindOutlookInspector", "Inspector found and returing", "", LogType.log_debug);
                    return w;
                }
            }

            m_Logger.LogEvent("Connect::FindOutlookInspector", "Inspector not found and returing null", "", LogType.log_debug);

            return null;
        }

        /// <summary>
        /// Holds the conferences fetched the last time the Conferences menu was built.
        /// OnReservationlessConference_Clicked looks a clicked entry up here, so a click depends on
        /// that menu having been filled first.
        /// </summary>
        private ReservationlessConferences m_ReservationlessConferences = null;

        /// <summary>
        /// Starts a login through the user event handler unless the shared OCICommandHandler
        /// already reports logged in or connected. bShowError is passed on and decides whether
        /// failures are shown to the user. Failures and exceptions are only logged, never thrown to
        /// the caller.
        /// </summary>
        private void InitializeOCIHandlerAndLogin(bool bShowError)
        {
            try
            {
                m_Logger.LogEvent("Connect::InitializeOCIHandlerAndLogin", "Start InitializeOCIHandlerAndLogin", "", LogType.log_debug);

                string errorMessage = "";

                OCICommandHandler OCIHandler = OCICommandHandler.GetInstance();

                // if the user is already logged in then return... we don't need to execute login code agin
                if (OCIHandler.IsLoggedIn() == true)
                {
                    m_Logger.LogEvent("Connect::InitializeOCIHandlerAndLogin", "User already logged in", "return", LogType.log_information);
                    return;
                }

                // if the user is already connected then return... we don't need to execute login code agin
                if (OCIHandler.IsConnected() == true)
                {
                    m_Logger.LogEvent("Connect::InitializeOCIHandlerAndLogin", "User already connected", "return", LogType.log_information);
                    return;
                }

                m_Logger.LogEvent("Connect::InitializeOCIHandlerAndLogin", "Call UserEventHandler OnInitializeOCIHandler", "", LogType.log_information);

                bool bStatus = m_UserEventHandler.OnInitializeOCIHandler(ref errorMessage, bShowError);

                if (bStatus == false)
                {
                    m_Logger.LogEvent("Connect::InitializeOCIHandlerAndLogin", "Failed with error message", errorMessage, LogType.log_error);
                    return;
                }
            }
            catch (ExternalException e)
            {
                // This catch has to come before the general Exception catch, because C# rejects a
                // more specific catch placed after it. Its log entry also carries the stack trace.
                m_Logger.LogEvent("Connect::InitializeOCIHandlerAndLogin:ExternalException", e.StackTrace, e.Message, LogType.log_error);
            }
            catch (Exception e)
            {
                m_Logger.LogEvent("Connect::InitializeOCIHandlerAndLogin", "Exception", e.Message, LogType.log_error);
            }

        }

        /// <summary>
        /// Reads one MAPI property of the appointment through its PropertyAccessor, using the
        /// schema tag name, and returns the raw value unconverted. Any COM error from GetProperty
        /// reaches the caller.
        /// </summary>
        private object GetOrganizer(AppointmentItem appointment)
        {
            PropertyAccessor opa = appointment.PropertyAccessor;
            return opa.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x0042001F");
        }
       
        //this function reads the registry and gets the system unicode language
        private CultureInfo GetSystemUnicodeLanguage()
        {
            // Reads the system default language code as text from the Nls registry key. It returns
            // the first specific culture whose LCID, written as four upper-case hex digits,
            // contains that text: LCID 1031 formats as "0407" and matches a registry value of
            // "0407". Because the test is Contains rather than equality, the first match in
            // GetCultures order wins, and no match gives null.
            RegistryKey regionalLocaleKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Nls\Language\");
            object keyvalue = regionalLocaleKey.GetValue("Default");

            CultureInfo[] cultureInfoArray = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            return cultureInfoArray.FirstOrDefault(item => item.LCID.ToString("X4").Contains(keyvalue.ToString()));
        }

        //this method gets the meeting organizer of the given Outlook appointment item
        //rguments : Outlook.AppointmentItem which represents an Outlook meeting request
        //return : if the meeting organizer exist then it returns AddressEntry entry representing the organizer
        //else it returns NULL
        private AddressEntry GetMeetingOrganizer(AppointmentItem appt)
        {
            string strAddressEntryID = null; 

            try
            {
                if (appt == null) throw new ArgumentNullException();
                // The binary property value is passed through BinaryToString, which gives the
                // hex-string form that GetAddressEntryFromID takes as an entry ID.
                string MeetingOrganizer = "http://schemas.microsoft.com/mapi/proptag/0x00410102";

                PropertyAccessor oPA;
                oPA = appt.PropertyAccessor;
                if (oPA != null)
                {
                    object prop;
                    prop = oPA.GetProperty(MeetingOrganizer);
                    if (prop != null)
                    {
                        strAddressEntryID = oPA.BinaryToString(prop);
                    }
                }

                if (strAddressEntryID != null)
                {
                    return Application.Session.GetAddressEntryFromID(strAddressEntryID);
                }

                return null;
            }
            catch (Exception)
            {
                // Every failure returns null, including the ArgumentNullException raised above for
                // a null item, so callers cannot tell a missing organizer from an error.
                return null;
            }
        }

        //this function is fired when a new inspector window is open in office
        //this function hooks the inspector with the meetme toobar button
        private void Inspectors_NewInspector(Microsoft.Office.Interop.Outlook.Inspector Inspector)
        {
            try
            {
                // Resets this shared static before any other work, so a deleted non-series
                // appointment stored earlier does not carry over into the new window.
                OutlookInspector.m_DeletedNonSeriesAppointment = null;
                NameSpace MAPINameSpace = Inspector.Application.GetNamespace("MAPI");

                // do not handle if the item is not an appointment item
                AppointmentItem appointmentItem = AppointmentItemPropertiesHelper.GetIfAppointmentItem(Inspector.CurrentItem);
                if (appointmentItem == null)
                {
                    return;
                }

                // The window is skipped only when the organizer text matches neither the profile
                // name nor the profile email and the organizer's resolved address also differs
                // from the profile email. If Organizer is null, or the organizer cannot be
                // resolved, the appointment is treated as the user's own and gets the controls.
                string organizer = appointmentItem.Organizer;
                if ((organizer != null) && (m_CurrentProfileName.CompareTo(organizer) != 0) && (!organizer.Equals(m_CurrentProfileName)) && (!organizer.Equals(m_CurrentProfileEmail)))
                {
                    AddressEntry meetingOrganizer = GetMeetingOrganizer(appointmentItem);                   
                    if (meetingOrganizer != null)
                    {
                        string strMeetingOrganizerEMail = meetingOrganizer.Address;
                        if (!string.Equals(strMeetingOrganizerEMail, m_CurrentProfileEmail))
                        {
                            m_Logger.LogEvent("Connect::Inspectors_NewInspector", "This meeting is not organized by the current profile", "Organizer: " + organizer + "; CurrentProfileName: " + m_CurrentProfileName + "; CurrentProfileEmail: " + m_CurrentProfileEmail + "; OrganizerEmail: " + strMeetingOrganizerEMail, LogType.log_debug);
                            return;
                        }
                    }
                }

                m_Logger.LogEvent("Connect::Inspectors_NewInspector", "Meeting organized by current profile", "Organizer: " + organizer + "; CurrentProfileName: " + m_CurrentProfileName +  "; CurrentProfileEmail: " + m_CurrentProfileEmail, LogType.log_debug);

                // Outlook 2003 supports only toolbars.
                // Outlook 2007 and later use the Ribbon in the appointment item.

                if (m_iMajorVersion <= 11)
                {
                    m_Logger.LogEvent("Connect::Inspectors_NewInspector", "New inspector created", "OL version is 11. Creating toolbar for OL 2003", LogType.log_information);
                    // A new toolbar object is created for each window and stored in the single
                    // m_Toolbar field, so that field refers only to the latest window's toolbar.
                    // The wrapper lookup below still prevents wrapping the same inspector twice.
                    this.m_Toolbar = new Toolbar2003();
                    //Always create the instance of toolbar for Outlook 2003.  Outlook 2003 has to now work this way
                    this.m_Toolbar.CreateToolbar(this.m_UserEventHandler, Inspector, this.m_InstallFolder, this.m_ImagesFolder, this.m_Properties, this.m_LanguageProperties, m_UserConfigFile, m_ConferenceFile,m_HelpFilePath);

                    m_Logger.LogEvent("Connect::Inspectors_NewInspector", "New inspector created", "Create toolbar for OL 2003", LogType.log_information);
                    OutlookInspector w = FindOutlookInspector(Inspector);
                    if (w == null)
                    {
                        m_Logger.LogEvent("Connect::Inspectors_NewInspector", "Find inspector returned null", "create a new window object and hook events", LogType.log_debug);

                        // On this path only Close is hooked, because no ribbon exists to
                        // invalidate.
                        OutlookInspector NewWindow = new OutlookInspector(Inspector, this.m_UserEventHandler);

                        m_Logger.LogEvent("Connect::Inspectors_NewInspector", "OutlookInspector", "instantiated", LogType.log_debug);

                        NewWindow.Close += WrappedWindow_Close;

                        m_Logger.LogEvent("Connect::Inspectors_NewInspector", "Find inspector returned null", "Add window to windows collection", LogType.log_debug);

                        m_Windows.Add(NewWindow);
                    }

                    // Returning here keeps toolbar windows out of the ribbon-path flag resets
                    // below.
                    return;
                }

                m_Logger.LogEvent("Connect::Inspectors_NewInspector", "calling InitializeOCIHandlerAndLogin", "OL version is greater than 11. Creating Ribbon control for OL 2007", LogType.log_information);

                // These static flags on UserEventHandler are reset for every appointment window
                // opened on the ribbon path, before the window is wrapped.
                UserEventHandler.m_appointmentOpen_InitializeTrue = false;
                UserEventHandler.m_appointmentDelete = false;
                UserEventHandler.extendDisplayed = false;

                // Only appointment items get a wrapper. Its InvalidateControl event is hooked so
                // the wrapper can ask the ribbon to redraw one of its controls.
                OutlookItem item = new OutlookItem(Inspector.CurrentItem);

                if (item.Class == OlObjectClass.olAppointment)
                {
                    m_Logger.LogEvent("Connect::Inspectors_NewInspector", "Appointment Window is open", "", LogType.log_debug);

                    OutlookInspector w = FindOutlookInspector(Inspector);

                    if (w == null)
                    {
                        m_Logger.LogEvent("Connect::Inspectors_NewInspector", "Find inspector returned null", "create a new window object and hook events", LogType.log_information);

                        OutlookInspector OutlookWindow = new OutlookInspector(Inspector, this.m_UserEventHandler);

                        OutlookWindow.Close += WrappedWindow_Close;
                        OutlookWindow.InvalidateControl += WrappedWindow_InvalidateControl;

                        m_Logger.LogEvent("Connect::Inspectors_NewInspector", "Find inspector returned null", "Add window to windows collection", LogType.log_debug);

                        m_Windows.Add(OutlookWindow);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure before the wrapper is added leaves the window unwrapped, so
                // MeetMeConferencingGroup_GetVisible hides the group for it.
                m_Logger.LogEvent("Connect::Inspectors_NewInspector", "Exception occured", e.Message, LogType.log_error);
            }
        }

        void WrappedWindow_InvalidateControl(object sender, OutlookInspector.InvalidateEventArgs e)
        {
            m_Logger.LogEvent("Connect::WrappedWindow_InvalidateControl", "Start invalidate control", "", LogType.log_debug);

            // Forwards the wrapper's request to Office. InvalidateControl makes Office call that
            // control's get callbacks again the next time it is shown. Nothing happens before
            // Ribbon_OnLoad has stored the ribbon.
            if (m_Ribbon != null)
            {
                m_Logger.LogEvent("Connect::WrappedWindow_InvalidateControl", "Not null", "", LogType.log_debug);
                m_Ribbon.InvalidateControl(e.ControlID);
            }
        }

        /// <summary>
        /// Deletes the server conference behind a Meet-Me appointment after a series of gates, each
        /// of which returns quietly. These are: not an appointment, not a Meet-Me appointment,
        /// reservationless type, not logged in, a plain occurrence unless the whole series is
        /// meant, an exception with no recorded exception conference, and the m_noDelete flag.
        /// Every exception is swallowed, so callers get no signal either way.
        /// </summary>
        private void deleteAppointmentItem(ref AppointmentItem Item, bool deleteWholeSeries = false)
        {
            m_Logger.LogEvent("deleteAppointmentItem", "", "", LogType.log_information);
            //Called when a appointment item will be or has been deleted
            try
            {
                AppointmentItem AppItem = AppointmentItemPropertiesHelper.GetIfAppointmentItem(Item);

                if (AppItem == null)
                {
                    m_Logger.LogEvent("deleteAppointmentItem", "Not an AppointmentItem", "", LogType.log_information);
                    return;
                }

                if (!AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(AppItem))
                {
                    return;
                }

                string confType = AppointmentItemPropertiesHelper.GetUserPropertyValue(AppItem, "MMCONFTYPE");

                // do not delete reservationless conferences
                if (confType.CompareTo("Reservationless") == 0)
                {
                    return;
                }

                //using singleton OCICommandHandler class
                OCICommandHandler OCIHandler = OCICommandHandler.GetInstance();

                // the conference can only be deleted when the user is logged in
                if (OCIHandler.IsLoggedIn() == false)
                {
                    m_Logger.LogEvent("deleteAppointmentItem", "Unable to deleted conference. User not logged-in", "", LogType.log_information);
                    return;
                }

                OlRecurrenceState recurrenceState = AppItem.RecurrenceState;

                // A plain occurrence leaves the server untouched unless deleteWholeSeries is set.
                // Exceptions and whole series continue.
                if (recurrenceState == OlRecurrenceState.olApptOccurrence && !deleteWholeSeries)
                {
                    m_Logger.LogEvent("deleteAppointmentItem", "No need to delete occurrence", "return", LogType.log_information);
                    return;
                }

                MeetMeAppointment MeetMeAppt = AppointmentItemPropertiesHelper.GetMeetMeApptFromOLAppt(ref AppItem);

                // For an exception occurrence, the details converted from the item are refreshed
                // from its current location, subject, start and duration. checkIfExceptionExist
                // then looks for a matching recorded exception conference.
                if (recurrenceState == OlRecurrenceState.olApptException && !deleteWholeSeries)
                {
                    MeetMeAppt.m_MeetingLocation = AppItem.Location;
                    MeetMeAppt.m_MeetingSubject = AppItem.Subject;
                    MeetMeAppt.m_CommonConferenceDetails.m_ConferenceTitle = AppItem.Subject;
                    MeetMeAppt.m_OtherConferenceDetails.m_ConferenceDateTime = AppItem.Start;
                    MeetMeAppt.m_OtherConferenceDetails.m_Duration = AppItem.Duration;

                    bool exceptionFlag = CalendarFolderEventHandler.checkIfExceptionExist(ref MeetMeAppt);

                    if (!exceptionFlag)
                    {
                        m_Logger.LogEvent("deleteAppointmentItem", "Exception does not exist", "", LogType.log_information);
                        return;
                    }
                }

                // m_noDelete belongs to the user event handler. While it is set, delete requests
                // are ignored here.
                if (m_UserEventHandler.m_noDelete)
                {
                    m_Logger.LogEvent("deleteAppointmentItem", "Should not delete newly created one", "", LogType.log_information);
                    return;
                }

                string confID = AppointmentItemPropertiesHelper.GetUserPropertyValue(AppItem, "MMCONFID");
                string brdgID = AppointmentItemPropertiesHelper.GetUserPropertyValue(AppItem, "MMBRIDGEID");

                // The bridge and conference IDs come from the appointment's MMBRIDGEID and
                // MMCONFID user properties. After a successful delete, an exception occurrence is
                // also passed to checkIfExceptionExistAndDeleteException.
                if (!OCIHandler.DeleteConference(brdgID, confID))
                {
                    m_Logger.LogEvent("deleteAppointmentItem", "Unable to deleted conference.", OCIHandler.GetLastError(), LogType.log_error);
                }
                else
                {
                    m_Logger.LogEvent("deleteAppointmentItem", "Deleted the conferenece associated with the meeting. " + brdgID + "; ConferenceId: " + confID, AppItem.RecurrenceState.ToString() + AppItem.IsConflict.ToString() + AppItem.IsRecurring.ToString(), LogType.log_debug);
                    if (AppItem.RecurrenceState == OlRecurrenceState.olApptException)
                    {
                        m_UserEventHandler.checkIfExceptionExistAndDeleteException(ref MeetMeAppt);
                    }
                }
                return;
            }
            catch (System.InvalidCastException)
            {
                return;
            }
            catch (Exception)
            {
                return;
            }

        }

        // this function is called when an inspector window is closed
        // it unhooks the window events and removes the window from the collection
        private void WrappedWindow_Close(object sender, EventArgs e)
        {
            m_Logger.LogEvent("Connect::WrappedWindow_Close", "Close called", "Unhook events", LogType.log_debug);

            // The sender is the wrapper that raised Close. Removing the handler and the list entry
            // drops this class's references to that wrapper.
            OutlookInspector window = (OutlookInspector)sender;
            window.Close -= WrappedWindow_Close;
            m_Windows.Remove(window);

            // On the toolbar path, the toolbar held in m_Toolbar is destroyed whenever any wrapped
            // window closes.
            if (m_Toolbar != null)
            {
                m_Logger.LogEvent("Connect::WrappedWindow_Close", "Call DestroyToolbar for OL 2003", "", LogType.log_information);
                m_Toolbar.DestroyToolbar();
            }
        }

        //True if  the menu should be visible otherwise, false.
        // this call back function is invoked whenever a the meetme conferencing
        // menu in the office ribbon is clicked
        // this function set the visibility of the group as MeetMe Conferencing group is only
        // visibkmke when an appointment window is open
        public bool MeetMeConferencingGroup_GetVisible(IRibbonControl control)
        {
            m_Logger.LogEvent("Connect::MeetMeConferencingGroup_GetVisible", "Ribbon control got visible", "", LogType.log_debug);

            // control.Context is the inspector window that hosts the ribbon. The group shows only
            // for wrapped inspectors whose CurrentItem is an appointment, which after
            // Inspectors_NewInspector means appointments the current profile organizes.
            OutlookInspector opInsp = FindOutlookInspector(control.Context);

            if (opInsp != null)
            {
                AppointmentItem CurrentItem = opInsp.CurrentItem;

                if (CurrentItem != null)
                {
                    m_Logger.LogEvent("Connect::MeetMeConferencingGroup_GetVisible", "Current window is appointment", "", LogType.log_debug);
                    return true;
                }
                else
                {
                    m_Logger.LogEvent("Connect::MeetMeConferencingGroup_GetVisible", "Current window is not appointment", "", LogType.log_debug);
                    return false;
                }
            }
            else
            {
                m_Logger.LogEvent("Connect::MeetMeConferencingGroup_GetVisible", "Current window is not appointment", "", LogType.log_debug);
                return false;
            }
        }

        // this call back is called to get the labels for the ribon meetme elements
        public string MeetMeConferencing_GetLabel(IRibbonControl control)
        {
            m_Logger.LogEvent("Connect::MeetMeConferencing_GetLabel", "Getting menu labels", control.Id, LogType.log_debug);

            string Label = "";

            // Office calls this for every control whose markup names this getLabel callback,
            // passing the control id. Each case takes the localized string or an English fallback,
            // and unknown ids get an empty label.
            switch (control.Id)
            {
                case "MeetMeConferencingGroup":
                    if (m_LanguageProperties.ContainsKey("Application.Title"))
                        Label = m_LanguageProperties["Application.Title"];
                    else
                        Label = "Collaboration";
                    break;

                case "MeetMeMainMenu":
                    if (m_LanguageProperties.ContainsKey("Application.MEET_ME_CONFERENCE"))
                        Label = m_LanguageProperties["Application.MEET_ME_CONFERENCE"];
                    else
                        Label = "Meet-Me Conference";
                    break;

                case "SettingsButton":
                    if (m_LanguageProperties.ContainsKey("Application.SETTINGS"))
                        Label = m_LanguageProperties["Application.SETTINGS"];
                    else
                        Label = "Settings...";
                    break;

                case "HelpButton":
                    if (m_LanguageProperties.ContainsKey("Application.HELP"))
                        Label = m_LanguageProperties["Application.HELP"];
                    else
                        Label = "Help...";
                    break;

                case "AboutButton":
                    if (m_LanguageProperties.ContainsKey("Application.ABOUT"))
                        Label = m_LanguageProperties["Application.ABOUT"];
                    else
                        Label = "About";
                    break;

                case "ConferencesMenu":
                    if (m_LanguageProperties.ContainsKey("Application.CONFERENCES"))
                        Label = m_LanguageProperties["Application.CONFERENCES"];
                    else
                        Label = "Conferences";
                    break;
                case "LaunchModButton":
                    Label = "Launch Moderator Client";
                    if (m_LanguageProperties.ContainsKey("Application.LAUNCH_MOD_CLIENT"))
                        Label = m_LanguageProperties["Application.LAUNCH_MOD_CLIENT"];
                    break;

                default:
                    break;
            }

            m_Logger.LogEvent("Connect::MeetMeConferencing_GetLabel", "Returning label: ", Label, LogType.log_debug);

            return Label;
        }

        // gets the XML markup for the office that defines the meet me ribbon elements
        // this function is called when a outlook appointment window is opened
        public string GetCustomUI(string RibbonID)
        {
            m_Logger.LogEvent("Connect::GetCustomUI", "Start GetCustomUI", RibbonID, LogType.log_debug);

            string XML_Markup = "";

            // Only the appointment inspector ribbon gets markup, taken from the embedded resource.
            // An empty string leaves every other ribbon unchanged. The callback names in that
            // markup must match the public methods of this class.
            switch (RibbonID)
            {
                case "Microsoft.Outlook.Appointment":
                    XML_Markup = Resources.meetmeUI;
                    break;
                default:
                    return string.Empty;
            }

            m_Logger.LogEvent("Connect::GetCustomUI", "Return XML markup", XML_Markup, LogType.log_debug);

            return XML_Markup;
        }

        // gets the key tip for ribbon elements. no key tip is implementedas of now
        public string GetKeyTip(IRibbonControl control)
        {
            // Returning null supplies no key tip for any control.
            return null;
        }

        // gets the screen tip for MeetMeConferences Menu
        public string GetMeetMeScreenTip(IRibbonControl control)
        {
            m_Logger.LogEvent("Connect::GetMeetMeScreenTip", "Switch on control id", control.Id, LogType.log_debug);

            // Only the main menu gets a screen tip; if the localized key is missing, the English
            // text is used.
            switch (control.Id)
            {
                case "MeetMeMainMenu":
                    return MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.SETTINGS_HELP_TIP", "Add a Meet-Me Conference to your meeting");
                default:
                    break;
            }

            return "";
        }

        //this function shows the supertip for meetme conference menu in Ribbon
        public string GetMeetMeSuperTip(IRibbonControl control)
        {
            m_Logger.LogEvent("Connect::GetMeetMeSuperTip", "Switch on control id", control.Id, LogType.log_debug);

            // The supertip explains a disabled main menu. It is non-empty only while the user is
            // not logged in, the same condition GetConferenceMenuEnabledState uses to disable the
            // menu.
            switch (control.Id)
            {
                case "MeetMeMainMenu":
                    OCICommandHandler OCIHandler = OCICommandHandler.GetInstance();
                    if (OCIHandler.IsLoggedIn() == false)
                    {
                        string supertip = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.USER_NOT_LOGGED_IN_TIP", "User not logged in");
                        m_Logger.LogEvent("Connect::GetMeetMeSuperTip", "User not logged in. return supertip", supertip, LogType.log_information);
                        return supertip;
                    }
                    break;

                default:
                    break;
            }

            m_Logger.LogEvent("Connect::GetMeetMeSuperTip", "User logged in. return empty supertip", "", LogType.log_debug);
            return "";
        }

       

        // this function gets the enabled state of the meetme ribbon menu
        public bool GetConferenceMenuEnabledState(IRibbonControl control)
        {
            // The main menu is enabled only while OCICommandHandler reports a login. Every other
            // control that uses this callback is always enabled.
            switch (control.Id)
            {
                case "MeetMeMainMenu":
                    OCICommandHandler OCIHandler = OCICommandHandler.GetInstance();

                    if (OCIHandler.IsLoggedIn() == false)
                    {
                        return false;
                    }
                    break;

                default:
                    break;
            }
            return true;
        }

        // this function acts as a call back function for office menu itmes.
        // when a menu in office is selected we invoke this function to get the menu content content
        // for example "Conferences" menu of the meetme ribbon, is set with property getContent="ConferencesMenu_GetContent"
        // and when moues is over this Menu riboon calls this function to get the content based on current conf data
        public string ConferencesMenu_GetContent(IRibbonControl control)
        {
            m_Logger.LogEvent("Connect::ConferencesMenu_GetContent", "User logged in. return empty supertip", "", LogType.log_debug);

            // While a connection attempt is in progress, the user gets a wait notice and the menu
            // content is empty. These two strings are read through the indexer, so both keys must
            // exist in the language file.
            if (OCICommandHandler.m_ConnectInProgress == true)
            {
                string sCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                string sMsg = m_LanguageProperties["Application.WAIT"];
                sMsg = sMsg + Environment.NewLine + m_LanguageProperties["Application.INFO_CONN_IN_PROGRESS"];
                MessageBox.Show(sMsg, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return "";
            }
            string strControlContent = "";

            OCICommandHandler OCIHandler = OCICommandHandler.GetInstance();

            // When not logged in, a message may explain why the menu is short: no network (shown
            // only if IsUserConfigured) or an unreachable server while auto-login is active. The
            // menu is still built afterwards.
            if (OCIHandler.IsLoggedIn() == false)
            {
                string sCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                if (NetworkInterface.GetIsNetworkAvailable() == false)
                {
                    if (IsUserConfigured() == true)
                    {
                        string sMsg = m_LanguageProperties["Application.ERROR_NETWORK_NOT_AVAILABLE"];
                        MessageBox.Show(sMsg, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else if (m_UserEventHandler.AutoLoginActive == true)
                {
                    string sMsg = m_LanguageProperties["Application.ERROR_SERVER_NOT_REACHABLE"];
                    MessageBox.Show(sMsg, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // this condition is the beginning whether a meetme conferences menu is opened
            switch (control.Id)
            {
                // The same callback serves the main menu and the nested ConferencesMenu, whose
                // markup built here names this method as getContent. The control id tells the two
                // apart. invalidateContentOnDrop makes Office ask again each time the submenu
                // opens, so the conference list is fetched again.
                case "MeetMeMainMenu":
                    strControlContent = "<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\">";

                    if (OCIHandler.IsLoggedIn() == true)
                    {
                        //create conferences menu dynamically which shows reservationless conferences
                        strControlContent += "<dynamicMenu id=\"ConferencesMenu\" getEnabled=\"GetConferenceMenuEnabledState\" getSupertip=\"GetMeetMeSuperTip\" getScreentip=\"GetMeetMeScreenTip\" getLabel=\"MeetMeConferencing_GetLabel\" invalidateContentOnDrop=\"true\" getImage=\"MeetMeConferencing_GetImage\" getContent=\"ConferencesMenu_GetContent\"/>";

                        // The active inspector is taken as the one whose menu is opening. Its
                        // appointment decides whether the moderator entries are added.
                        Microsoft.Office.Interop.Outlook.Inspector Inspector = Application.ActiveInspector();

                        AppointmentItem appointment = AppointmentItemPropertiesHelper.GetIfAppointmentItem(Inspector.CurrentItem);
                        if (appointment != null)
                        {
                            // now get the custom moderator pin
                            string encryptedModeratorPin = AppointmentItemPropertiesHelper.GetUserPropertyValue(appointment, "MMCONFMODKEY");
                            // The moderator PIN is stored encrypted in the MMCONFMODKEY user
                            // property. Only a non-empty decrypted value adds the PIN button, and,
                            // when MMLAUNCHMODCLIENT is non-empty, the launch button.
                            string decryptedModeratorPin = BWEncryptDecrypt.DecryptString(encryptedModeratorPin, "ENCRYPTION_KEY_PLACEHOLDER");
                            if ((decryptedModeratorPin != null) && (decryptedModeratorPin.Length > 0))
                            {
                                string strLaunchMod = AppointmentItemPropertiesHelper.GetUserPropertyValue(appointment, "MMLAUNCHMODCLIENT");
                                if (strLaunchMod.Length > 0)
                                {
                                    strControlContent += "<button id=\"LaunchModButton\" getImage=\"MeetMeConferencing_GetImage\" getLabel=\"MeetMeConferencing_GetLabel\" onAction=\"OnLaunchModeratorClient_Click\" />";
                                }

                                string strModeratorPin = "Moderator PIN";
                                if (m_LanguageProperties.ContainsKey("Application.MODERATOR_PIN"))
                                    strModeratorPin = m_LanguageProperties["Application.MODERATOR_PIN"];

                                strModeratorPin = strModeratorPin + ": " + decryptedModeratorPin;

                                // The PIN button has no onAction, so it only displays its label,
                                // for example "Moderator PIN: 1234".
                                strControlContent = strControlContent + "<button id=\"ModPinButton\" getImage=\"MeetMeConferencing_GetImage\" label=\"" + strModeratorPin + "\" />";
                            }
                        }
                    }

                    // Settings, help and about are added whether or not the user is logged in, so
                    // the menu always has these entries.
                    strControlContent += "<button id=\"SettingsButton\"  getLabel=\"MeetMeConferencing_GetLabel\" getImage=\"MeetMeConferencing_GetImage\" onAction=\"OnSettingsButton_Click\" />";

                    // add the horizontal seperator
                    strControlContent += "<menuSeparator id=\"separator5\" />";

                    strControlContent += "<button id=\"HelpButton\" getLabel=\"MeetMeConferencing_GetLabel\" getImage=\"MeetMeConferencing_GetImage\" onAction=\"OnHelpButton_Click\" />";

                    // add the horizontal seperator
                    strControlContent += "<menuSeparator id=\"separator6\" />";

                    strControlContent += "<button id=\"AboutButton\" getLabel=\"MeetMeConferencing_GetLabel\" getImage=\"MeetMeConferencing_GetImage\" onAction=\"OnAboutButton_Click\" />";

                    strControlContent += "</menu>";
                    break;

                case "ConferencesMenu":
                    strControlContent = GetConferencesMenuContent();
                    break;

                default:
                    break;
            }

            m_Logger.LogEvent("Connect::ConferencesMenu_GetContent", "Return the menu content", control.Id, LogType.log_debug);

            return strControlContent;
        }

        // gets teh conferences menu contents for the meetme ribbon
        private string GetConferencesMenuContent()
        {
            //using singleton OCICommandHandler class
            OCICommandHandler OCIHandler = OCICommandHandler.GetInstance();

            // if the user is not connected, return a disabled menu
            if (OCIHandler.IsConnected() == false)
            {
                return "<menu enabled=\"false\" xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" />";
            }

            if (OCIHandler.IsLoggedIn() == false)
            {
                return "<menu enabled=\"false\" xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" />";
            }

            // The placeholders in buttonItem are replaced for each conference. BTN_TAG becomes
            // "conferenceId:bridgeId", which OnReservationlessConference_Clicked splits on the
            // colon and reads as parts 0 and 1, so the lookup works only when neither ID contains
            // a colon.
            string strMenuBeginning = "<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\">";

            string buttonItem = "<button tag=\"BTN_TAG\" id=\"BTN_ID\" label=\"BTN_LABEL\" onAction=\"OnReservationlessConference_Clicked\" />";

            //get the details general details of the active conferences
            if (m_ReservationlessConferences != null)
            {
                // The previous list is cleared and replaced on every build, so once a new menu is
                // fetched, clicks are resolved only against the new entries.
                m_ReservationlessConferences.Clear();
                m_ReservationlessConferences = null;
            }

            bool bStatus = OCIHandler.GetReservationlessActiveConferences(out m_ReservationlessConferences, true);

            // On failure the menu content is empty. The error box appears only while still logged
            // in, and its text key is read through the indexer.
            if (bStatus == false)
            {
                if (OCIHandler.IsLoggedIn() == true)
                {
                    string sMsg;
                    sMsg = m_LanguageProperties["Application.SERVER_ERROR_ACTIVE_CONFERENCES"] + ": " + OCIHandler.GetLastError();

                    string sCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                    MessageBox.Show(sMsg, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return ("");
            }

            System.Text.StringBuilder xmlMenu = new System.Text.StringBuilder(strMenuBeginning);

            int iCount = m_ReservationlessConferences.GetCount();

            //now create the confernece menu dynamic items and add them in the Conference Menu
            for (int iLoop = 0; iLoop < iCount; iLoop++)
            {
                MeetMeAppointment MeetMeAppt = m_ReservationlessConferences.GetAt(iLoop);

                // Button ids are "id1" plus the index: index 0 gives id10 and index 12 gives
                // id112. The ids only need to be unique within this menu.
                string btnId = "id1" + iLoop;
                string buttonXml = buttonItem.Replace("BTN_ID", btnId);
                // Ampersands become &amp;&amp;, which the XML parser turns into &&. The ribbon
                // shows && as one literal &, where a single & would mark an access key. < and "
                // are escaped so the title fits inside the attribute value.
                string strTitle = MeetMeAppt.m_CommonConferenceDetails.m_ConferenceTitle.Replace("&", "&amp;&amp;");
                strTitle = strTitle.Replace("<", "&lt;");
                strTitle = strTitle.Replace("\"", "&quot;");
                buttonXml = buttonXml.Replace("BTN_LABEL", strTitle);
                buttonXml = buttonXml.Replace("BTN_TAG", MeetMeAppt.m_CommonConferenceDetails.m_ConferenceId + ":" + MeetMeAppt.m_BridgeDetails.m_BridgeId);

                // The button is appended before its details are fetched, so it stays in the menu
                // even when the detail or bridge request fails.
                xmlMenu.Append(buttonXml);

                // get the reservationless meeting details
                bStatus = OCIHandler.GetReservationlessConferenceDetails(ref MeetMeAppt, true);

                // Each conference costs up to two more server requests, details and then bridge.
                // Each failure shows its own message box, so a menu with many conferences can show
                // several boxes in a row.
                if (bStatus == false)
                {
                    String msgStr;

                    msgStr = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.SERVER_ERROR_GETTING_BRIDGE_DETAILS", "Error getting bridge details");
                    msgStr = msgStr + ": " + GetLocalizedError(ref OCIHandler);

                    string sCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                    MessageBox.Show(msgStr, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // read the bridge details
                    bStatus = OCIHandler.GetBridgeDetails(ref MeetMeAppt, true);

                    if (bStatus == false)
                    {
                        String msgStr;
                        msgStr = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.SERVER_ERROR_GETTING_BRIDGE_DETAILS", "Error getting bridge details");
                        msgStr = msgStr + ": " + GetLocalizedError(ref OCIHandler);
                        m_Logger.LogEvent("Connect::ConferencesMenu_GetContent", "Error", msgStr, LogType.log_error);
                        string sCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                        MessageBox.Show(msgStr, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            // add the horizontal seperator
            xmlMenu.Append("<menuSeparator id=\"separator3\" />");

            //create conference item and add it to the "Create Conference..." menu item
            string sNewConference = "Create...";
            // After a separator, the create entry always ends the menu, whatever the number of
            // conferences.
            if (m_LanguageProperties.ContainsKey("Application.CONFERENCE_CREATE"))
                sNewConference = m_LanguageProperties["Application.CONFERENCE_CREATE"];

            String createConferenceButton = "<button tag=\"CreateConferenceButton\" id=\"CreateConferenceButton\" label=\"CREATE_BUTTON_LABEL\" onAction=\"OnNewConference_Clicked\" />";
            createConferenceButton = createConferenceButton.Replace("CREATE_BUTTON_LABEL", sNewConference);

            xmlMenu.Append(createConferenceButton);

            xmlMenu.Append("</menu>");

            return xmlMenu.ToString();
        }

        //gets the localized version of error string that is meaningful to user
        private string GetLocalizedError(ref OCICommandHandler OciHandler)
        {
            string localError = "";

            // An empty error code falls back to the handler's raw message. Any other code is used
            // as a key into the language strings, so that code must exist there.
            if (OciHandler.GetLastErrorCode() != null && OciHandler.GetLastErrorCode().Length <= 0)
            {
                localError = OciHandler.GetLastError();
            }
            else
            {
                localError = m_LanguageProperties[OciHandler.GetLastErrorCode()];
            }
            return localError;
        }

        // this program launches the moderator user controller
        public void OnLaunchModeratorClient_Click(IRibbonControl control)
        {
            try
            {
                m_Logger.LogEvent("Connect::OnLaunchModeratorClient_Click", "Launch Moderator Client", "", LogType.log_debug);

                // Works on the active inspector's appointment. A non-appointment returns quietly,
                // and any failure is logged without its message.
                Microsoft.Office.Interop.Outlook.Inspector Inspector = Application.ActiveInspector();

                AppointmentItem appointment = AppointmentItemPropertiesHelper.GetIfAppointmentItem(Inspector.CurrentItem);
                if (appointment == null)
                {
                    return;
                }

                MeetMeAppointment MeetMeAppt = AppointmentItemPropertiesHelper.GetMeetMeApptFromOLAppt(ref appointment);

                if (MeetMeAppt != null)
                {
                    m_UserEventHandler.OnLaunchModeratorClient(ref MeetMeAppt);
                }
            }
            catch (Exception)
            {
                m_Logger.LogEvent("Connect::OnLaunchModeratorClient_Click", "Exception", "", LogType.log_error);
            }
        }

        //gets called when user clicked the settings button on Ribbon menu
        //shows configuration GUIs to user so that user can configure her/his configuration
        //configuration includes UI language, logging level, conference creation preferences
        public void OnSettingsButton_Click(IRibbonControl control)
        {
            try
            {
                m_Logger.LogEvent("Connect::OnSettingsButton_Click", "User clicked settings button", "", LogType.log_debug);

                // loginStatus starts at -1 and is passed by reference for the handler to fill in.
                int loginStatus = -1;

                m_UserEventHandler.OnUserSettingsClicked(m_UserConfigFile, ref loginStatus);
            }
            catch (Exception e)
            {
                m_Logger.LogEvent("Connect::OnSettingsButton_Click", "Exception", e.Message, LogType.log_error);
            }
        }

        //gets called when user clicked on new conference button in ribbon menu
        //this function creates new meetme conference and adds detailed conference related notification
        //conference and user detailed information includes conference number, meetme bridge pin, leader pin etc
        public void OnNewConference_Clicked(IRibbonControl control)
        {
            try
            {
                m_Logger.LogEvent("Connect::OnNewConference_Clicked", "New Conference clicked", "", LogType.log_debug);

                Microsoft.Office.Interop.Outlook.Inspector Inspector = Application.ActiveInspector();

                AppointmentItem appointment = AppointmentItemPropertiesHelper.GetIfAppointmentItem(Inspector.CurrentItem);
                if (appointment == null)
                {
                    m_Logger.LogEvent("Connect::OnNewConference_Clicked", "Null appointment item", "Cannot create new conference.", LogType.log_error);
                    return;
                }

                // The handler fills bridgesForUser. Only an empty list shows the no-bridges
                // notice; a null list shows nothing.
                List<BridgeDetails> bridgesForUser = null;
                bool newConferenceCreated = m_UserEventHandler.OnNewConferenceClicked(appointment, out bridgesForUser);

                if (newConferenceCreated == true)
                {
                    m_Logger.LogEvent("Connect::OnNewConference_Clicked", "New conference created successfully", "", LogType.log_debug);

                    // Alert user if no bridges are assigned
                    if ((bridgesForUser != null) && (bridgesForUser.Count <= 0))
                    {
                        string sCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                        string sMsg = "You do not have any bridges assigned. Please ask you administrator to assign conference bridges to you.";
                        sMsg = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.BRIDGE_NOT_ASSIGNED", sMsg);
                        MessageBox.Show(sMsg, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Returning here skips the ribbon invalidation below, so the menu keeps
                        // its earlier content until Office asks again.
                        return;
                    }
                }
                else
                {

                    //We are not sure what is the reason for failure. Probably user is no longer login. try login.
                    m_Logger.LogEvent("Connect::OnNewConference_Clicked", "Failed to create new conference. If user is not logged in then try login", "", LogType.log_error);

                    //using singleton OCICommandHandler class
                    OCICommandHandler OCIHandler = OCICommandHandler.GetInstance();

                    // A failed creation triggers a login attempt with errors shown, but the
                    // creation itself is not retried.
                    if (OCIHandler.IsLoggedIn() == false)
                    {
                        m_Logger.LogEvent("Connect::OnNewConference_Clicked", "User was not logged in. Retrying login.", "Call InitializeOCIHandlerAndLogin method", LogType.log_information);

                        InitializeOCIHandlerAndLogin(true);
                    }
                }

            
                // conferene is created and invalidate the Ribbon children and modify the changes
                if (m_Ribbon != null)
                {
                    // Invalidating the main menu makes Office rebuild it through
                    // ConferencesMenu_GetContent, which then reflects the new conference and login
                    // state.
                    m_Ribbon.InvalidateControl("MeetMeMainMenu");
                }
            }
            catch (Exception e)
            {
                m_Logger.LogEvent("Connect::OnNewConference_Clicked", "Exception: ", e.Message, LogType.log_debug);
                m_Logger.LogEvent("Connect::OnNewConference_Clicked", "Exception: ", e.StackTrace, LogType.log_debug);
                // GetFileLineNumber gives 0 when no debug symbols are available, so the logged
                // line number can be 0.
                string lineNo = new StackTrace(e, true).GetFrame(0).GetFileLineNumber().ToString();
                m_Logger.LogEvent("Connect::OnNewConference_Clicked", "Exception: ", lineNo, LogType.log_debug);
            }

        }

        //this function gets invoked when user selects one of the active conferences from the conferences
        // listed by meetme plugin under conference menu
        // this function creates an appointment based on the selected action for the user
        public void OnReservationlessConference_Clicked(IRibbonControl control)
        {
            try
            {
                m_Properties = ApplicationConfigHelper.ReadPropertiesFile(m_UserConfigFile); //after changing user preferences properties file infomation in memory need to updated 

                m_Logger.LogEvent("Connect::OnReservationlessConference_Clicked", "User clicked Reservationless Conference button", "", LogType.log_debug);

                OCICommandHandler OCIHandler = OCICommandHandler.GetInstance();

                // The tag was written by GetConferencesMenuContent as conferenceId:bridgeId. A tag
                // without a colon makes parts[1] throw, and the catch below logs it.
                string[] parts = control.Tag.Split(':');
                string confId = parts[0];
                string brdgID = parts[1];

                // Lets get the conf item first

                m_Logger.LogEvent("Connect::OnReservationlessConference_Clicked", "Find conference", "BridgeId: " + brdgID + "; ConferenceId: " + confId, LogType.log_debug);

                // m_ReservationlessConferences is the list from the most recent menu build. A
                // conference that is no longer in it is logged and the click ends here.
                MeetMeAppointment MeetMeAppt = m_ReservationlessConferences.Find(brdgID, confId);

                if (MeetMeAppt == null)
                {
                    m_Logger.LogEvent("Connect::OnReservationlessConference_Clicked", "Could not find the reservationless conference", "BridgeId: " + brdgID + "; Conference Id: " + confId, LogType.log_error);
                    // None found!
                    return;
                }

                m_Logger.LogEvent("Connect::OnReservationlessConference_Clicked", "Found Conference", "", LogType.log_debug);

                //add the calllink or email invitation text to appointment item
                MeetMeAppointment MeetMeApptCopy = MeetMeAppt.Clone();

                Microsoft.Office.Interop.Outlook.Inspector Inspector = Application.ActiveInspector();

                AppointmentItem appointment = AppointmentItemPropertiesHelper.GetIfAppointmentItem(Inspector.CurrentItem);
                // The clone, not the cached list entry, receives the appointment item and then the
                // inserted text and properties.
                MeetMeApptCopy.AppointmentItem = appointment;

                string strModeratorClientUrl = "";
                if (m_Properties.ContainsKey("moderator.client.url"))
                {
                    strModeratorClientUrl = m_Properties["moderator.client.url"];
                    if (strModeratorClientUrl == null)
                        strModeratorClientUrl = "";

                    m_Logger.LogEvent("Connect::OnReservationlessConference_Clicked", "Call me now link", strModeratorClientUrl, LogType.log_information);
                }
                else
                {
                    m_Logger.LogEvent("Connect::OnReservationlessConference_Clicked", "There is not moderator client url in properties file", "", LogType.log_information);
                }

                // Only reservationless conferences get invitation text and user properties. Other
                // types end here with no change to the appointment.
                if (MeetMeApptCopy.m_CommonConferenceDetails.m_Type.CompareTo("Reservationless") == 0)
                {
                    m_Logger.LogEvent("Connect::OnReservationlessConference_Clicked", "Conference is reservationless", "", LogType.log_debug);

                    string msOfficeWordPref = "";
                    if (m_UserEventHandler.m_Properties.ContainsKey("using.msoffice.word"))
                    {
                        msOfficeWordPref = m_UserEventHandler.m_Properties["using.msoffice.word"];
                    }

                    // pick the editor for the invitation text based on the preference
                    if (msOfficeWordPref == "true")
                    {
                        // now check if the message office word is even selected
                        RegistryKey WordReg = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office\\Word");
                        // With the Word preference, the Word-based insertion runs even when no
                        // Word key is found under the current user. The message box is only a
                        // notice.
                        if (WordReg == null)
                        {
                            // default preference is set to Microsoft Office Word but Word is not installed, show the warning
                            string sCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                            MessageBox.Show("MS Word is not installed in your machine.", sCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            WordReg.Close();
                        }

                        m_UserEventHandler.InsertConferenceInvitationText(ref MeetMeApptCopy, strModeratorClientUrl, false, false);
                    }
                    else
                    {
                        m_UserEventHandler.InsertConferenceInvitationTextNoWord(ref MeetMeApptCopy, strModeratorClientUrl, false, false);
                    }

                    //Always just add the custom properties, its a reservationless meeting
                    AppointmentItemPropertiesHelper.AddAllUserProperties(ref MeetMeApptCopy, true);

                    m_Logger.LogEvent("Connect::OnReservationlessConference_Clicked", "Text Inserted", "", LogType.log_debug);

                    if (m_Ribbon != null)
                    {
                        m_Ribbon.InvalidateControl("MeetMeMainMenu");
                    }

                }
            }
            catch (Exception e)
            {
                m_Logger.LogEvent("Connect::OnReservationlessConference_Clicked", "Exception", e.Message, LogType.log_error);
            }

        }

        // click event of callback function for help button on the Ribbon menu
        public void OnHelpButton_Click(IRibbonControl control)
        {
            try
            {
                m_Logger.LogEvent("Connect::OnHelpButton_Click", "User clicked help button", "", LogType.log_debug);

                // Exceptions from the help and about handlers are swallowed without logging.
                m_UserEventHandler.OnHelpButtonClicked(ref m_HelpFilePath);
            }
            catch (Exception)
            {
            }
        }

        //this function A callback function for the about button on the Ribbon menu
        public void OnAboutButton_Click(IRibbonControl control)
        {
            try
            {
                m_Logger.LogEvent("Connect::OnAboutButton_Click", "User clicked about button", "", LogType.log_debug);

                m_UserEventHandler.OnAboutButtonClicked();
            }
            catch (Exception ) 
            {
            }
        }

        // this function is invoked when a outlook window is opened
        // this function get the instance of office application
        // set the ribbon so that we can change the conferences menu on ribbon when the MeetMe conferences
        // are changed
        public void Ribbon_OnLoad(IRibbonUI ribbon)
        {
            m_Logger.LogEvent("Connect::Ribbon_OnLoad", "Set the ribbon id", "", LogType.log_debug);
            // Office calls the onLoad callback named in the markup once the ribbon loads. The user
            // event handler gets the same IRibbonUI so it can invalidate controls as well.
            m_Ribbon = ribbon;
            m_UserEventHandler.SetRibbonControl(m_Ribbon);
        }

        //this functions loads the bitmap of each MeetMe ribbon element
        public IPictureDisp MeetMeConferencing_GetImage(IRibbonControl control)
        {
            m_Logger.LogEvent("Connect::MeetMe_GetImage", "Start", "", LogType.log_debug);

            IPictureDisp idispImage = null;

            // Each control id maps to a default file in the images folder, and a settings key can
            // replace that file name. A null return leaves the control without an image.
            switch (control.Id)
            {
                case "MeetMeMainMenu":
                    //using singleton OCICommandHandler class
                    OCICommandHandler OCIHandler = OCICommandHandler.GetInstance();

                    string conferencesImage = "";
                    // The main menu icon follows login state: the normal image when logged in, the
                    // gray one otherwise. Office calls this again after InvalidateControl, so the
                    // icon changes with the login.
                    if (OCIHandler.IsLoggedIn() == true)
                    {
                        conferencesImage = "MeetMe.png";

                        if (m_Properties.ContainsKey("meetMe.image"))
                        {
                            conferencesImage = m_Properties["meetMe.image"];
                        }
                    }
                    else
                    {
                        conferencesImage = "MeetMeDisabled.png";

                        if (m_Properties.ContainsKey("meetMe.image.gray"))
                        {
                            conferencesImage = m_Properties["meetMe.image.gray"];
                        }
                    }

                    string conferencesImageFile = Path.Combine(m_ImagesFolder, conferencesImage);

                    m_Logger.LogEvent("Connect::MeetMe_GetImage", "Settings button", conferencesImageFile, LogType.log_debug);

                    try
                    {
                        // Image.FromFile keeps the file locked while the Image is alive, so it is
                        // disposed once converted. A missing or bad file leaves the icon null and
                        // is only logged.
                        using (Image im = System.Drawing.Image.FromFile(conferencesImageFile))
                        {
                            idispImage = ConvertImage.Convert(im);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_Logger.LogEvent("Connect::MeetMe_GetImage", "Exception", ex.Message, LogType.log_error);
                    }
                    break;

                case "SettingsButton":
                    string settingsImage = "Settings.png";

                    if (m_Properties.ContainsKey("settings.image"))
                    {
                        settingsImage = m_Properties["settings.image"];
                    }

                    string settingsImageFile = Path.Combine(m_ImagesFolder, settingsImage);

                    m_Logger.LogEvent("Connect::MeetMe_GetImage", "Settings button", settingsImageFile, LogType.log_debug);

                    try
                    {
                        using (Image im = System.Drawing.Image.FromFile(settingsImageFile))
                        {
                            idispImage = ConvertImage.Convert(im);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_Logger.LogEvent("Connect::MeetMe_GetImage", "Exception", ex.Message, LogType.log_error);
                    }
                    break;

                case "ConferencesMenu":
                    string conferenceImage = "Conference.png";
                    if (m_Properties.ContainsKey("conference.image"))
                    {
                        conferenceImage = m_Properties["conference.image"];
                    }

                    string conferenceImageFile = Path.Combine(m_ImagesFolder, conferenceImage);

                    m_Logger.LogEvent("Connect::MeetMe_GetImage", "Conferences Menu", conferenceImageFile, LogType.log_debug);

                    try
                    {
                        using (Image im = System.Drawing.Image.FromFile(conferenceImageFile))
                        {
                            idispImage = ConvertImage.Convert(im);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_Logger.LogEvent("Connect::MeetMe_GetImage", "Exception", ex.Message, LogType.log_debug);
                    }
                    break;

                case "HelpButton":
                    string helpImage = "Help.png";

                    if (m_Properties.ContainsKey("help.image"))
                    {
                        helpImage = m_Properties["help.image"];
                    }

                    string helpImageFile = Path.Combine(m_ImagesFolder, helpImage);

                    m_Logger.LogEvent("Connect::MeetMe_GetImage", "Help Button", helpImageFile, LogType.log_debug);

                    try
                    {
                        using (Image im = System.Drawing.Image.FromFile(helpImageFile))
                        {
                            idispImage = ConvertImage.Convert(im);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_Logger.LogEvent("Connect::MeetMe_GetImage", "Exception", ex.Message, LogType.log_debug);
                    }
                    break;

                case "AboutButton":
                    string aboutImage = "MeetMe.png";

                    // The override key for the about icon is literally named MeetMe.png, the same
                    // as its default file name.
                    if (m_Properties.ContainsKey("MeetMe.png"))
                    {
                        aboutImage = m_Properties["MeetMe.png"];
                    }

                    string aboutImageFile = Path.Combine(m_ImagesFolder, aboutImage);

                    m_Logger.LogEvent("Connect::MeetMe_GetImage", "About Button", aboutImageFile, LogType.log_debug);
                    try
                    {
                        using (Image im = System.Drawing.Image.FromFile(aboutImageFile))
                        {
                            idispImage = ConvertImage.Convert(im);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_Logger.LogEvent("Connect::MeetMe_GetImage", "Exception", ex.Message, LogType.log_debug);
                    }

                    break;

                case "ModPinButton":
                    string modPinImage = "ModeratorPin.png";

                    if (m_Properties.ContainsKey("moderator.pin.image"))
                    {
                        modPinImage = m_Properties["moderator.pin.image"];
                    }

                    string modPinImageFile = Path.Combine(m_ImagesFolder, modPinImage);

                    m_Logger.LogEvent("Connect::MeetMe_GetImage", "Moderator Pin", modPinImageFile, LogType.log_debug);
                    try
                    {
                        using (Image im = System.Drawing.Image.FromFile(modPinImageFile))
                        {
                            idispImage = ConvertImage.Convert(im);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_Logger.LogEvent("Connect::MeetMe_GetImage", "Exception", ex.Message, LogType.log_debug);
                    }

                    break;

                case "LaunchModButton":
                    string modImage = "LaunchModerator.png";

                    if (m_Properties.ContainsKey("launch.moderator.image"))
                    {
                        modImage = m_Properties["launch.moderator.image"];
                    }

                    string modImageFile = Path.Combine(m_ImagesFolder, modImage);

                    m_Logger.LogEvent("Connect::MeetMe_GetImage", "Launch Moderator Client Button", modImageFile, LogType.log_debug);
                    try
                    {
                        using (Image im = System.Drawing.Image.FromFile(modImageFile))
                        {
                            idispImage = ConvertImage.Convert(im);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_Logger.LogEvent("Connect::MeetMe_GetImage", "Exception", ex.Message, LogType.log_debug);
                    }
                    break;

                default:
                    break;
            }

            return idispImage;
        }

        /// <summary>
        ///     Implements the OnConnection method of the IDTExtensibility2 interface.
        ///     Receives notification that the Add-in is being loaded.
        /// </summary>
        /// <param term='application'>
        ///     Root object of the host application.
        /// </param>
        /// <seealso class='IDTExtensibility2' />
        /// 

        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        {
            try
            {
                // The host is cast with as, so a non-Outlook host gives null and reading Version
                // throws into the catch below.
                this.Application = application as Microsoft.Office.Interop.Outlook.Application;
                this.m_Version = Application.Version;
                this.Session = Application.Session;
                this.Instance = addInInst as Microsoft.Office.Core.COMAddIn;

                //string version number inputs
                string majorVersion = m_Version.Substring(0, 3);//Outlook 2003 Version is 11.xx
                // The first three characters carry the major number: "16.0.x" gives "16.", which
                // becomes 16, and "11.0.x" gives 11.
                majorVersion = majorVersion.Replace(".", "");

                int iVersion = Convert.ToInt32(majorVersion);

                // InitializeAddin receives that major version. A parse failure skips it and is
                // only logged.
                InitializeAddin(iVersion);
            }
            catch (Exception e)
            {
                m_Logger.LogEvent("Connect::OnConnection", "Exception", e.Message, LogType.log_error);
            }

        }

        /// <summary>
        ///     Implements the OnDisconnection method of the IDTExtensibility2 interface.
        ///     Receives notification that the Add-in is being unloaded.
        /// </summary>
        /// <param term='disconnectMode'>
        ///     Describes how the Add-in is being unloaded.
        /// </param>
        /// <seealso class='IDTExtensibility2' />
        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
        {
            try
            {
                // Only the references to the host objects are dropped. Wrappers, handlers and the
                // ribbon reference are not touched here.
                Session = null;
                Application = null;
                Instance = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// These are static so that the static getters and other classes share one value per
        /// process. They start empty, and Inspectors_NewInspector compares appointment organizers
        /// against the name and email.
        /// </summary>
        private static string m_CurrentProfileName = "";
        private static string m_CurrentProfileEmail = "";
        private static string m_DefaultCalendarFolderEntryId = "";
        private static string m_langFile = "";

        public void OnAddInsUpdate(ref System.Array custom)
        {
        }

        /// <summary>
        ///      Implements the OnStartupComplete method of the IDTExtensibility2 interface.
        ///     Receives notification that the host application has completed loading.
        /// </summary>
        /// <param term='custom'>
        ///     Array of parameters that are host application specific.
        /// </param>
        /// <seealso class='IDTExtensibility2' />
        public void OnStartupComplete(ref System.Array custom)
        {
            // The null check makes the setup run only once even if this is called again. The
            // handler is created for the active explorer, and its delete event is routed to
            // OnAppointmentItemDeleted.
            if (m_CalendarEventHandler == null)
            {
                m_CalendarEventHandler = new CalendarFolderEventHandler(Application.ActiveExplorer(), m_UserEventHandler);
                m_CalendarEventHandler.Initialize();
                m_CalendarEventHandler.m_OnAppointmentItemDeleted += OnAppointmentItemDeleted;
            }
        }

        /// <summary>
        /// Handles a deletion reported by the calendar folder handler for a Meet-Me appointment
        /// that is not reservationless. When a series master is deleted, it first deletes the
        /// series' exception conferences recorded in recurrencelist.xml, then the appointment's own
        /// conference, then the conference named by the handler's initial IDs. When not logged in,
        /// nothing is deleted and the user is told.
        /// </summary>
        private void OnAppointmentItemDeleted(AppointmentItem AppointmentItem)
        {
            if (!AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(AppointmentItem))
            {
                return;
            }

            string confType = AppointmentItemPropertiesHelper.GetUserPropertyValue(AppointmentItem, "MMCONFTYPE");

            // do not delete reservationless conferences
            if (confType.CompareTo("Reservationless") == 0)
            {
                return;
            }

            //using singleton OCICommandHandler class
            OCICommandHandler OCIHandler = OCICommandHandler.GetInstance();

            if (OCIHandler.IsLoggedIn() == false)
            {
                //null check to prevent multiple error messages
                if ((OutlookInspector.deletedAppointmentItem == null) || ((OutlookInspector.deletedAppointmentItem != null) && (!OutlookInspector.deletedAppointmentItem.Equals(AppointmentItem))))
                {
                    String sCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                    String sMsg = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.ERROR_CONFERENCE_DELETE", "Conference associated with this meeting or appointment could not be deleted.");
                    m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "Unable to deleted conference. User not logged-in", "", LogType.log_information);
                    MessageBox.Show(sMsg, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // The last item reported while logged out is stored, and the check above skips the
                // message when the same item is reported again, so the user sees one box per item.
                OutlookInspector.deletedAppointmentItem = AppointmentItem;
                return;
            }

            string confID = AppointmentItemPropertiesHelper.GetUserPropertyValue(AppointmentItem, "MMCONFID");
            string brdgID = AppointmentItemPropertiesHelper.GetUserPropertyValue(AppointmentItem, "MMBRIDGEID");

            //browse user configuration and get the path of recurrencelist
            string recurrencePath = "";

            // The recurrence list lives in the conf folder beside the per-user settings copy.
            recurrencePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            recurrencePath = Path.Combine(recurrencePath, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
            recurrencePath = Path.Combine(recurrencePath, "conf");
            recurrencePath = Path.Combine(recurrencePath, "recurrencelist.xml");
            m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", " file", recurrencePath, LogType.log_error);
            //delete all the exceptions created if it is the master appointment
            //scan all the exception conference details stored in the file till the following id get matched

            if (AppointmentItem.IsRecurring == true)
            {
                m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", " occurrence", AppointmentItem.RecurrenceState.ToString() , LogType.log_error);
                if (AppointmentItem.RecurrenceState == OlRecurrenceState.olApptMaster)
                {
                    // An absent or empty file means no exception conferences are recorded, so the
                    // series step is skipped.
                    if (File.Exists(recurrencePath) && (new FileInfo(recurrencePath).Length != 0))
                    { 
                        //read the recurrence list and delete the conferences which match the given confId and bridgeID
                        List<SeriesList> recurrenceList = ReadFromXmlFile<List<SeriesList>>(recurrencePath);

                        int loopCount = recurrenceList.Count;

                       
                        // The loop finds the first series entry whose master IDs match this
                        // appointment's IDs or the handler's initial IDs. That entry's exception
                        // conferences are deleted one by one, with failures only logged; then the
                        // entry is removed and the file rewritten. The break right after Remove
                        // keeps the loop from indexing past the shortened list.
                        for (int seriesIndex = 0; seriesIndex < loopCount; seriesIndex++)
                        {
                            string masterBID = recurrenceList[seriesIndex].masterBridgeId;
                            string masterCID = recurrenceList[seriesIndex].masterConferenceId;

                            if ((string.Equals(brdgID, masterBID) == true) && (string.Equals(confID, masterCID) == true))
                            {
                                //delete all the exceptions..fist read the conf details then delete 
                                List<ExceptionList> exceptionList = recurrenceList[seriesIndex].ExceptionLists;
                                int exceptionCount = exceptionList.Count;

                                for (int exceptionIndex = 0; exceptionIndex < exceptionCount; exceptionIndex++)
                                {
                                    string exceptionCID = exceptionList[exceptionIndex].exceptionConfId;
                                    string exceptionBID = exceptionList[exceptionIndex].exceptionBridgeId;
                                    m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "before delete.", "delete occurrence?", LogType.log_error);
                                    if (!OCIHandler.DeleteConference(exceptionBID, exceptionCID))
                                    {
                                        m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "Unable to delete occurrence conference.", OCIHandler.GetLastError(), LogType.log_error);
                                    }
                                    else
                                    {
                                        m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "Deleted the occurrence confernece associated with the meeting. " + exceptionBID + "; ConferenceId: " + exceptionCID, "", LogType.log_debug);
                                    }
                                }

                                //after deleting all the occurence conferencees, delete the recurrence conference trio bridgeID confID exceptionList from the Recurrence List
                                recurrenceList.Remove(recurrenceList[seriesIndex]);
                                UserEventHandler.WriteToXmlFile(recurrencePath, recurrenceList, false);
                                break;
                            }

                            // This second match covers a series whose recorded master IDs are the
                            // initial IDs held by the user event handler rather than the
                            // appointment's current ones.
                            if (m_UserEventHandler.initialBridgeID != null && m_UserEventHandler.initialConfID != null && (string.Equals(m_UserEventHandler.initialBridgeID, masterBID) == true) && (string.Equals(m_UserEventHandler.initialConfID, masterCID) == true))
                            {
                                //delete all the exceptions..fist read the conf details then delete 
                                List<ExceptionList> exceptionList = recurrenceList[seriesIndex].ExceptionLists;
                                int exceptionCount = exceptionList.Count;

                                for (int exceptionIndex = 0; exceptionIndex < exceptionCount; exceptionIndex++)
                                {
                                    string exceptionCID = exceptionList[exceptionIndex].exceptionConfId;
                                    string exceptionBID = exceptionList[exceptionIndex].exceptionBridgeId;
                                    m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "before delete.", "delete occurrence?", LogType.log_error);
                                    if (!OCIHandler.DeleteConference(exceptionBID, exceptionCID))
                                    {
                                        m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "Unable to delete occurrence conference.", OCIHandler.GetLastError(), LogType.log_error);
                                    }
                                    else
                                    {
                                        m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "Deleted the occurrence confernece associated with the meeting. " + exceptionBID + "; ConferenceId: " + exceptionCID, "", LogType.log_debug);
                                    }
                                }
                                recurrenceList.Remove(recurrenceList[seriesIndex]);
                                UserEventHandler.WriteToXmlFile(recurrencePath, recurrenceList, false);
                                break;
                            }
                        }

                    }

                }
            }

            // An appointment with neither ID has no conference to delete, so no server call is
            // made.
            if ((brdgID == "") && (confID == ""))
            {
                return;
            }

            // A failed delete shows an error box. A successful one may also delete the initial
            // series conference below.
            if (!OCIHandler.DeleteConference(brdgID, confID))
            {
                string sCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                string sMsg = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.ERROR_CONFERENCE_DELETE", "Conference associated with this meeting or appointment could not be deleted.");
                m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "Unable to deleted conference.", OCIHandler.GetLastError(), LogType.log_error);
                MessageBox.Show(sMsg, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "Deleted the series confernece associated with the meeting. " + brdgID + "; ConferenceId: " + confID, "", LogType.log_debug);

                //Delete the parent conference when the first Occurence is called with Delete
                if (m_UserEventHandler.initialBridgeID != null && m_UserEventHandler.initialConfID != null && AppointmentItem.RecurrenceState == OlRecurrenceState.olApptMaster)
                {
                    // This runs only for a series master whose handler holds initial IDs. A
                    // failure here is logged, not shown, and the next entry is written either way.
                    if (!OCIHandler.DeleteConference(m_UserEventHandler.initialBridgeID, m_UserEventHandler.initialConfID))
                    {
                        String sCaption1 = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                        String sMsg1 = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.ERROR_CONFERENCE_DELETE", "Conference associated with this meeting or appointment could not be deleted.");
                        m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "Unable to delete parent conference.", OCIHandler.GetLastError(), LogType.log_error);
                    }
                    m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "Deleted the parent series confernece associated with the meeting. " + m_UserEventHandler.initialBridgeID + "; ConferenceId: " + m_UserEventHandler.initialConfID, "", LogType.log_debug);
                }
                // A shared static flag that tells the user event handler a conference was deleted.
                UserEventHandler.m_appointmentDelete = true;
            }
        }

        /// <summary>
        /// Deserializes a T from the file with XmlSerializer, refusing DTDs and resolving no
        /// external resources. Any exception returns a new, empty T. When the message shows an XML
        /// parse error, the file is first truncated to zero length and then rewritten through
        /// WriteToXmlFile with a null List&lt;SeriesList&gt;, whatever T is, so the next read
        /// starts from a fresh file.
        /// </summary>
        public static T ReadFromXmlFile<T>(string filePath) where T : new()
        {
            TextReader reader = null;
            try
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                reader = new StreamReader(filePath);
                var readerSettings = new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null };
                return (T)serializer.Deserialize(System.Xml.XmlReader.Create(reader, readerSettings));
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("There is an error in XML document") == true)
                {
                    if (reader != null)
                    { 
                        reader.Close();
                    }

                    //On Parsing error, clear the contents of the recurrencelist.xml. Start fresh again.
                    MeetMeLogger logger = MeetMeLogger.GetInstance();
                    logger.LogEvent("Connect::ReadFromXmlFile", "Parsing exception - clearing contents of file and empty list will be inserted", ex.Message, LogType.log_information);

                    // The reader is closed just above, before this step, because File.Open asks
                    // for read-write access with no sharing and fails while the reader still holds
                    // the file. Calling Close again in finally has no further effect.
                    System.IO.FileStream fileTruncate = System.IO.File.Open(filePath, FileMode.Open);
                    fileTruncate.SetLength(0);
                    fileTruncate.Close();

                    UserEventHandler.WriteToXmlFile<List<SeriesList>>(filePath, null, false);
                }
                return new T();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        ///     Implements the OnBeginShutdown method of the IDTExtensibility2 interface.
        ///     Receives notification that the host application is being unloaded.
        /// </summary>
        /// <param term='custom'>
        ///     Array of parameters that are host application specific.
        /// </param>
        /// <seealso class='IDTExtensibility2' />
        public void OnBeginShutdown(ref System.Array custom)
        {
        }		

        #endregion
    }
}
