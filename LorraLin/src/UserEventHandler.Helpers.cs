/*
 * Builds the text of a conference invitation from an appointment's bridge and conference details
 * and formats the bridge phone number for it. It also reads the connection host, port, user id and
 * password from the properties dictionary into fields, and finds the default browser's executable
 * in the registry. GetFormattedInvitation fills gaps in the appointment from the appointment
 * cached by the OCICommandHandler singleton. It writes its result both to the shared m_Invitation
 * field and back onto the appointment, and it rewrites the m_CallMeNowLink field in place.
 * MeetMeLogger is a singleton wrapper over log4net that writes nothing until Initialize has
 * configured it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Microsoft.Office.Interop.Word;

namespace LorraLin
{
    public partial class UserEventHandler
    {
        #region Member
        /// <summary>
        /// Window placement constants named after the Win32 SetWindowPos values: handle zero for
        /// the top of the z-order and the 0x0040 show-window flag, with position 50,50 and size 300
        /// by 500.
        /// </summary>
        private static readonly IntPtr HWND_TOP = new IntPtr(0);
        private static readonly int X_POS = 50;
        private static readonly int Y_POS = 50;
        private static readonly int X_SIZE = 300;
        private static readonly int Y_SIZE = 500;
        private static readonly UInt32 SWP_SHOWWINDOW = 0x0040;
        // string to save the old dial string
        private static string oldDial = "";
        /// <summary>
        /// Public static flags, so every instance of the class and any outside code share and can
        /// change one copy of each.
        /// </summary>
        public static bool m_appointmentOpen_InitializeTrue = true;
        public static bool m_appointmentOpen = false;
        public static bool m_appointmentWrite = false;
        public static bool m_appointmentDelete = false;
        public static bool extendDisplayed = false;
        public static bool useMsWord = false;
        private static bool m_newConference = false;
        private static string oldSecurityPinTag = "";
        #endregion
        #region Delegate

        /// <summary>
        /// Private delegate signatures for connection, disconnection and settings callbacks; only
        /// members of this class can create instances of them.
        /// </summary>
        private delegate void ConnectDelegate(Boolean Connected, String error);
        private delegate void DisconnectedDelegate();
        private delegate void SettingsUIDelegate(Boolean enableSettings);
        #endregion Delegate

        #region Get Invitation
        /// <summary>
        /// GetFormattedInvitation. Formats the invitation to be returned to  outlook to make an invitation based on the properties from the outlook cache
        /// </summary>
        private void GetFormattedInvitation(ref MeetMeAppointment MMAppt)
        {
            m_Logger.LogEvent("UserEventHandler::GetFormattedInvitation", "Enter", "", LogType.log_debug);
            // The text is built by appending template tags, each ending in a newline, and then
            // placeholders are replaced across the whole string, so a placeholder in any appended
            // tag gets filled.
            String Invitation = m_InvitationTag + Environment.NewLine + Environment.NewLine;
            Invitation = Invitation + m_JoinOptionsTag + Environment.NewLine;
            Invitation = Invitation + "\t" + m_DialTag + Environment.NewLine;
            // The security pin line is added only when the OCI major version is 19 or higher and
            // the pin is flagged as required; on older versions the flag is not read at all.
            if (OCICommandHandler.GetInstance().GetOCIMajorVersionInt() >= 19)
            { 
                if (MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired)
                {
                    //system pin required. Add the Security pin to the invitation
                    Invitation = Invitation + "\t" + m_SecurityPinTag + Environment.NewLine;
                    // Replace works on the whole text so far, so a <SECURITY_PIN> placeholder in
                    // the invitation or dial tag is filled as well; a null pin removes the
                    // placeholder, because String.Replace with a null new value deletes the match.
                    Invitation = Invitation.Replace("<SECURITY_PIN>", MMAppt.m_OtherConferenceDetails.m_SecurityPin);
                }// if
            } //if
            Invitation = Invitation + Environment.NewLine; 

            Invitation = Invitation + "\t" + m_CallMeNowTag + Environment.NewLine;
            String UserName = GetCurrentUserName(MMAppt.AppointmentItem);
            String phoneNumber = MMAppt.m_BridgeDetails.m_BridgePhone;
            String countryCode = MMAppt.m_BridgeDetails.m_CountryCode;
            String nationalPrefix = MMAppt.m_BridgeDetails.m_NationalPrefix;
            // Missing country code or national prefix is filled inside GetFormattedPhoneNumber
            // from the OCI handler's cached appointment.
            String formattedBridgeNumber = GetFormattedPhoneNumber(phoneNumber, countryCode, nationalPrefix);

            String bridgeExtension = MMAppt.m_BridgeDetails.m_BridgeExtension;
            // With no extension on this appointment, the extension from the OCI handler's cached
            // appointment is used instead, which may itself be null.
            if(bridgeExtension == null)
                {
                m_Logger.LogEvent("UserEventHandler::GetFormattedInvitation", "bridgeExtension", bridgeExtension, LogType.log_debug);
                OCICommandHandler ociHandler = LorraLin.OCICommandHandler.GetInstance();
                m_Logger.LogEvent("UserEventHandler::m_BridgeExtension", "null?", bridgeExtension, LogType.log_debug);

                bridgeExtension = ociHandler.getMeetMeAppt().m_BridgeDetails.m_BridgeExtension;
                }//if
            // These placeholders may appear in any of the appended tags, including the call-me-now
            // tag, before that tag is possibly removed below.
            Invitation = Invitation.Replace("<CONFERENCE_PHONE_NUMBER>", formattedBridgeNumber);
            Invitation = Invitation.Replace("<BRIDGE_EXTENSION>", bridgeExtension);
            Invitation = Invitation.Replace("<CONFERENCE_ID>", MMAppt.m_CommonConferenceDetails.m_ConferenceId);

            String disableLink = "";
            // The property is optional; without it disableLink stays empty and the link is shown
            // whenever one is configured.
            if (m_Properties.ContainsKey("disable.callmenow.link"))
            {
                disableLink = m_Properties["disable.callmenow.link"];
            }
            String callMelinkString = "";
            if (m_CallMeNowLink != null && m_CallMeNowLink.Length > 0)
            {
                while (m_CallMeNowLink.Contains("\\:"))
                {
                    m_CallMeNowLink = m_CallMeNowLink.Replace("\\:", ":");
                }

                if (!m_CallMeNowLink.StartsWith("http"))
                {
                    m_CallMeNowLink = "http://" + m_CallMeNowLink;
                }
                String bridgeId = MMAppt.m_BridgeDetails.m_BridgeId;
                // A bare bridge id is qualified with the user's domain, so bridge "b" and domain
                // "d" give "b@d"; an id that already holds "@" is used unchanged.
                if (!bridgeId.Contains("@"))
                {
                    bridgeId = MMAppt.m_BridgeDetails.m_BridgeId + "@" + m_UserDomain;
                }
                // The join value is bridge id, user id and Base64 conference id joined by "*",
                // followed by country and language parameters; bridge "b@d", user "u" and
                // conference "123" give "join=b@d*u*MTIz&country=...".
                String join = "/callmenow/index.jsp?join=";
                String encoded = EncodeTo64(MMAppt.m_CommonConferenceDetails.m_ConferenceId);

                join += bridgeId + "*" + m_UserId + "*" + encoded + "&country="+m_Country+"&language="+m_Language;
                callMelinkString = m_CallMeNowLink + join;

                // The full link is stored on the appointment even when the disable property hides
                // it from the invitation text.
                MMAppt.m_ConferenceUserDetails.m_CallMeNowLink = callMelinkString;

                // Only the exact lower-case string "true" hides the link; then the call-me-now
                // tag line is removed from the text.
                if (disableLink != "true")
                {
                    Invitation = Invitation.Replace("<CALL_ME_NOW_LINK>", callMelinkString);
                }
                else
                {
                    Invitation = Invitation.Replace("\t" + m_CallMeNowTag + Environment.NewLine, "");
                }

            }
            else
            {
                // Removes the tag line exactly as it was appended above.
                Invitation = Invitation.Replace("\t" + m_CallMeNowTag + Environment.NewLine, ""); // Remove the call me now tag from the invitation
            }
            // The leading newline separates the invitation from any text it is placed after; the
            // same string goes to the field and to the appointment.
            m_Invitation = Environment.NewLine + Invitation;
            m_Logger.LogEvent("UserEventHandler::GetFormattedInvitation", "Leave", "", LogType.log_debug);
            MMAppt.m_ConferenceUserDetails.m_Invitation = m_Invitation;
        }
        #endregion Get Invitation

        private String GetFormattedPhoneNumber(String phoneNumber, String countryCode, String nationalPrefix)
        {
            // The input is returned unchanged unless the rules below build a "+code-number" form.
            String formattedBridgeNumber = phoneNumber;

            // An empty or null country code is taken from the OCI handler's cached appointment,
            // which is also how the invitation fills a missing extension.
            if (countryCode == null || countryCode == "")
            {
                OCICommandHandler ociHandler = LorraLin.OCICommandHandler.GetInstance();

              
                countryCode = ociHandler.getMeetMeAppt().m_BridgeDetails.m_CountryCode;
            }

            // An empty or null national prefix comes from the same cached appointment.
            if (nationalPrefix == null || nationalPrefix == "")
            {
                OCICommandHandler ociHandler = LorraLin.OCICommandHandler.GetInstance();


                nationalPrefix = ociHandler.getMeetMeAppt().m_BridgeDetails.m_NationalPrefix;
            }

            if (phoneNumber != null)
            {
                // Numbers already starting with "+", an empty number or an empty country code are
                // kept as they are.
                if (phoneNumber.Length > 0 && !phoneNumber.StartsWith("+") && countryCode.Length > 0)
                {
                    // An empty prefix means nothing is cut, so code "1" and number "5551234" give
                    // "+1-5551234".
                    if (nationalPrefix != null && nationalPrefix.Length == 0)
                    {
                        formattedBridgeNumber = "+" + countryCode + "-" + phoneNumber;
                    }
                    else
                    {
                        // Otherwise a leading national prefix is cut off, so code "44", prefix
                        // "0" and "02071234567" give "+44-2071234567"; "2071234567" stays whole.
                        formattedBridgeNumber = "+" + countryCode + "-" + (phoneNumber.StartsWith(nationalPrefix) ? phoneNumber.Substring(nationalPrefix.Length) : phoneNumber);
                    }
                }     
            }
            else
            {
                formattedBridgeNumber = phoneNumber;
            }

            return formattedBridgeNumber;
        }

        #region Helper Function
        /// <summary>
        /// EncodeTo64. Encodes a string to Base 64
        /// </summary>
        /// <param name="toEncode"></param>
        /// <returns></returns>
        private String EncodeTo64(String toEncode)
        {
            // ASCII encoding turns any non-ASCII character into "?" before Base64, so "123"
            // becomes the bytes 0x31 0x32 0x33 and then "MTIz".
            byte[] toEncodeAsBytes = System.Text.Encoding.ASCII.GetBytes(toEncode);
            return System.Convert.ToBase64String(toEncodeAsBytes);
        }

        /// <summary>
        /// GetCurrentUserName. retrieves the current logged in user
        /// </summary>
        private String GetCurrentUserName(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem)
        {
            String userName = "";
            try
            {
                m_Logger.LogEvent("UserEventHandler::GetCurrentUserName", "Enter", "", LogType.log_debug);
                // Asks the appointment's own Outlook application for the MAPI namespace, whose
                // CurrentUser is the signed-in profile user.
                Microsoft.Office.Interop.Outlook.NameSpace ointNameSpace = AppointmentItem.Application.GetNamespace("MAPI");

                if (ointNameSpace == null)
                {
                    m_Logger.LogEvent("UserEventHandler::GetCurrentUserName", "Outlook Namespace is null", "", LogType.log_information);
                    return "";
                }
                
                userName = ointNameSpace.CurrentUser.Name;
                
                // A null or empty name is returned as "", so callers always get a non-null string.
                if ((userName == null) || (userName.Length == 0))
                {
                    m_Logger.LogEvent("UserEventHandler::GetCurrentUserName", "Outlook Namespace is null", "", LogType.log_information);
                    return "";
                }
                m_Logger.LogEvent("UserEventHandler::GetCurrentUserName", "Return", userName, LogType.log_information);
                return userName;
            }
            catch (Exception ex)
            {
                // Any exception from the COM calls is logged and yields the value read so far,
                // which is "" unless the name had already been read.
                m_Logger.LogEvent("UserEventHandler::GetCurrentUserName", "Unable to get current outlook username ",ex.Message, LogType.log_error);
                return userName;
            }
        }

        /// <summary>
        /// GetMeetingSubject. 
        /// </summary>
        private String GetMeetingSubject(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem)
        {
            m_Logger.LogEvent("UserEventHandler::GetMeetingSubject", "Enter", "", LogType.log_debug);
            // Outlook may return null for an unset subject; it is turned into "" so callers can
            // concatenate safely.
            String subject = AppointmentItem.Subject;
            if (subject == null)
            {
                subject = "";
            }
            return subject;
        }
       
        /// <summary>
        /// GetFormattedConferenceTime. 
        /// </summary>
        private String GetFormattedConferenceTime(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem)
        {
            m_Logger.LogEvent("UserEventHandler::GetFormattedConferenceTime", "Enter", "", LogType.log_debug);
            String formatTime;
            // "M" is the culture's month-day pattern and "t" its short time, so in en-US this
            // reads like "March 14, <year> at 3:30 PM".
            formatTime = AppointmentItem.Start.ToString("M") + ", " + AppointmentItem.Start.Year + " at " + AppointmentItem.Start.ToString("t");
            // The standard-time zone name is appended even when the start falls in daylight saving
            // time.
            formatTime = formatTime + " (" + TimeZone.CurrentTimeZone.StandardName + ")";
             
            m_Logger.LogEvent("UserEventHandler::GetFormattedConferenceTime", "Return formatted time", formatTime, LogType.log_debug);

            return formatTime;
        }

        /// <summary>
        /// GetConferenceDuration. 
        /// </summary>
        private String GetConferenceDuration(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem)
        {
            m_Logger.LogEvent("UserEventHandler::GetConferenceDuration", "Enter", "", LogType.log_debug);
            int duration = AppointmentItem.Duration;
            // Duration is in minutes; 90 gives 1 hour and 30 minutes, and 45 gives hours 0, so
            // only "45 minutes" is returned.
            int hours = duration / 60;
            int minutes = duration % 60;
            String durationString = "";
            if (hours == 0)
            {
                durationString = minutes.ToString() + " minutes";
            }
            else
            {
                durationString = hours.ToString() + " hour and " + minutes.ToString() + " minutes";
            }
            return durationString;
        }

        #endregion Helper Function
        #region UserProperties
        /// <summary>
        /// SetHostAddress. Get and set the conferencing host address for connection 
        /// </summary>
        private Boolean SetHostAddress(ref String errorMessage)
        {
            try
            {
                // An empty value and an exception while reading end the same way: the address is
                // cleared, the localized invalid-settings message is set and false is returned.
                m_Address = m_Properties["connection.host.name"];
                if ((m_Address == null) || (m_Address.Length == 0))
                {
                    m_Address = "";
                    errorMessage = m_LanguageProperties["Application.INVALID_CONNECTION_SETTINGS"];
                    m_Logger.LogEvent("UserEventHandler::OnInitializeOCIHandler", "No address in user properties", "", LogType.log_information);
                    return false;
                }
            }
            catch (Exception ex)
            {
                m_Address = "";
                errorMessage = m_LanguageProperties["Application.INVALID_CONNECTION_SETTINGS"];
                m_Logger.LogEvent("UserEventHandler::OnInitializeOCIHandler", "No address in user properties", ex.Message, LogType.log_information);
                return false;
            } // catch()
            return true;
        }

        /// <summary>
        /// SetHostPort. Get and set the conferencing host port for connection 
        /// </summary>
        private Boolean SetHostPort(ref String errorMessage)
        {
            try
            {
                String userPort = "";
                String userEncPort = "";
                String userEncryption = "";
                // Encryption is on only for the exact values "true" or "True"; any other value, or
                // a missing key, leaves it off.
                bool encryption = false;

                //get the useEncryptedConnection key value from the user properties
                // false - Un-encrypted
                // true - Encrypted
                if (m_Properties.ContainsKey("useEncryptedConnection"))
                {
                    userEncryption = m_Properties["useEncryptedConnection"];
                    if (userEncryption == null) { userEncryption = ""; }
                    if (userEncryption == "true" || userEncryption == "True")
                    {
                        encryption = true;
                    }
                    else if (userEncryption == "false" || userEncryption == "False")
                    {
                        encryption = false;
                    }
                } // if()


                //In case of non-HCS and non-encrypted, get the settings from the "connection.host.port" key
                if (m_Properties.ContainsKey("connection.host.port") && encryption == false)
                {
                    userPort = m_Properties["connection.host.port"];
                    if (userPort == null)
                    {
                        userPort = "0";
                    }
                }

                // For HCS case with encryption, use the default encrypted port
                if (!m_Properties.ContainsKey("connection.host.port") && !m_Properties.ContainsKey("connection.secure.host.port"))
                {
                    if (encryption == true)
                    {
                        userPort = "2209"; //default encrypted port
                    }
                }// If()

                //For the case where non-HCS may be non-encrypted or may use encryption, get the settings from the "connection.secure.host.port" key 
                if (m_Properties.ContainsKey("connection.secure.host.port"))
                {
                    if (encryption == true)
                    {
                        userPort = m_Properties["connection.secure.host.port"];
                        if (userPort == null)
                        {
                            userPort = "2209";
                        }
                    }
                }// If()

                


 
                // Combinations that set no port end here with false: encrypted with only the plain
                // key, or unencrypted with only the secure key.
                if ((userPort == null) || (userPort.Length == 0))
                {
                    errorMessage = m_LanguageProperties["Application.INVALID_CONNECTION_SETTINGS"];
                    m_Logger.LogEvent("UserEventHandler::OnInitializeOCIHandler", "No port in user properties", "", LogType.log_information);
                    return false;
                }
                // A non-numeric or out-of-range value makes Int32.Parse throw, which the catch
                // turns into the same invalid-settings result.
                m_Port = Int32.Parse(userPort);

            }
            catch (Exception ex)
            {
                errorMessage = m_LanguageProperties["Application.INVALID_CONNECTION_SETTINGS"];
                m_Logger.LogEvent("UserEventHandler::OnInitializeOCIHandler", "No port in user properties", ex.Message, LogType.log_information);
                return false;
            } // catch()
            return true;
        }

        /// <summary>
        /// SetUserId. Get and set the conferencing host user id for connection 
        /// </summary>
        private Boolean SetUserId(ref String errorMessage)
        {
            try
            {
                // An empty name and an exception while reading both set the localized
                // invalid-credentials message and return false.
                m_UserId = m_Properties["user.name"];
                if ((m_UserId == null) || (m_UserId.Length == 0))
                {
                    errorMessage = m_LanguageProperties["Application.INVALID_USER_CREDENTIALS"];
                    m_Logger.LogEvent("UserEventHandler::OnInitializeOCIHandler", "No user name in settings file.", "", LogType.log_information);
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorMessage = m_LanguageProperties["Application.INVALID_USER_CREDENTIALS"];
                m_Logger.LogEvent("UserEventHandler::OnInitializeOCIHandler", "No user name in settings file.", ex.Message, LogType.log_information);
                return false;
            } // catch()
            return true;
        }

        /// <summary>
        /// SetUserPassword. Get and set the conferencing host user password for connection 
        /// </summary>
        private Boolean SetUserPassword(ref String errorMessage)
        {
            try
            {
                String sCryptPassword = m_Properties["user.password"];
                if ((sCryptPassword == null) || sCryptPassword.Length == 0)
                {
                    errorMessage = m_LanguageProperties["Application.INVALID_USER_CREDENTIALS"];
                    m_Logger.LogEvent("UserEventHandler::OnInitializeOCIHandler", "No password in settings file.", "", LogType.log_information);
                    return false;
                }
                else
                {
                    // The stored value is decrypted with PassPhrase; a decryption failure lands in
                    // the catch and is reported as invalid credentials.
                    m_Password = BWEncryptDecrypt.DecryptString(sCryptPassword, PassPhrase);
                }
            }
            catch (Exception ex)
            {
                errorMessage = m_LanguageProperties["Application.INVALID_USER_CREDENTIALS"];
                m_Logger.LogEvent("UserEventHandler::OnInitializeOCIHandler", "No password in settings file.", ex.Message, LogType.log_information);
                return false;
            } // catch()
            return true;
        }
        #endregion
        #region Browser
        private String getDefaultBrowser()
        {
            String result = string.Empty;
            Microsoft.Win32.RegistryKey key = null;

            try
            {
                // Reads the default value of HKCR\HTTP\shell\open\command, lowercases it and
                // strips quotes; there is no catch, so a missing key or value raises an exception
                // to the caller while the finally still closes any opened key.
                key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command", false);
                result = key.GetValue(null).ToString().ToLower().Replace("\"", "");
                if (!result.EndsWith("exe"))
                {
                    // Cuts everything after the last ".exe" to drop the arguments, so
                    // "\"c:\\app\\b.exe\" -- \"%1\"" becomes "c:\\app\\b.exe"; a string without
                    // ".exe" would make Substring take only its first three characters.
                    result = result.Substring(0, result.LastIndexOf(".exe") + 4);
                }
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }
            return result;
        }
        #endregion
    }

    /// <summary>
    /// Wraps a log4net logger named "LorraLin"; callers take the shared instance from GetInstance
    /// and must call Initialize before any message is written.
    /// </summary>
    public class MeetMeLogger
    {
        #region Log 4 NET

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("LorraLin");

        /// <summary>
        /// Creates the single instance on first use and binds its delegate to OnLogEvent, so
        /// LogEventMT can route through it.
        /// </summary>
        public static MeetMeLogger GetInstance()
        {
            if (m_This == null)
            {
                m_This = new MeetMeLogger();
                m_This.m_LogEvent = new LogEventDelegate(m_This.OnLogEvent);
            }

            return m_This;
        }

        /// <summary>
        /// Loads a log4net XML template from the given file, or uses the built-in template when the
        /// file cannot be opened. It fills in the level and the log file path and configures
        /// log4net from an in-memory stream. Errors are swallowed, so the only sign of failure is
        /// that later log calls write nothing.
        /// </summary>
        public void Initialize(String logConfigFile, String logFolder, LogType logType)
        {
            System.IO.StreamReader fileReader = null;
            try
            {
                fileReader = System.IO.File.OpenText(logConfigFile);
            }
            catch (Exception ex)
            {
            }

            try
            {
                String fileContent;
                if (fileReader != null)
                {
                    fileContent = fileReader.ReadToEnd();
                    fileReader.Close();
                }
                else
                {
                    fileContent = sLoggerConfig;
                }

                // Maps the requested level to the log4net level name in the template, for example
                // log_warning to "WARN"; unknown types get "INFO".
                switch (logType)
                {
                    case LogType.log_error:
                        fileContent = fileContent.Replace("LOG_LEVEL", "ERROR");
                        break;
                    case LogType.log_warning:
                        fileContent = fileContent.Replace("LOG_LEVEL", "WARN");
                        break;
                    case LogType.log_information:
                        fileContent = fileContent.Replace("LOG_LEVEL", "INFO");
                        break;
                    case LogType.log_debug:
                        fileContent = fileContent.Replace("LOG_LEVEL", "DEBUG");
                        break;
                    default:
                        fileContent = fileContent.Replace("LOG_LEVEL", "INFO");
                        break;
                }

                // The log file is always "meetme.log" inside the given folder, which replaces the
                // LOG_FILE_LOCATION placeholder.
                String logFileName = Path.Combine(logFolder, "meetme.log");
                fileContent = fileContent.Replace("LOG_FILE_LOCATION", logFileName);

                Stream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(fileContent));
                FileInfo fit = new FileInfo(logConfigFile);

                log4net.Config.XmlConfigurator.Configure(stream);

                // Set only after Configure returns without throwing; both log methods return early
                // while this is false.
                m_bInitialized = true;
            }
            catch (Exception ex)
            {
            }
        }

        #endregion Log 4 NET

        /// <summary>
        /// Built-in template: a size-rolling file appender with 10MB files and 3 backups, holding
        /// the LOG_LEVEL and LOG_FILE_LOCATION placeholders that Initialize replaces.
        /// </summary>
        private String sLoggerConfig = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><configuration> <configSections> <section name=\"log4net\" type=\"log4net.Config.Log4NetConfigurationSectionHandler,Log4net\"/></configSections>  <log4net> <root> <level value=\"LOG_LEVEL\" /> <appender-ref ref=\"LogFileAppender\" /> </root><appender name=\"LogFileAppender\" type=\"log4net.Appender.RollingFileAppender\" ><param name=\"File\" value=\"LOG_FILE_LOCATION\" /> <param name=\"AppendToFile\" value=\"true\" /> <rollingStyle value=\"Size\" /><maxSizeRollBackups value=\"3\" />  <maximumFileSize value=\"10MB\" />  <staticLogFileName value=\"true\" /> <layout type=\"log4net.Layout.PatternLayout\"><param name=\"ConversionPattern\" value=\"%-5p%d{yyyy-MM-dd hh:mm:ss} %m%n\" /> </layout> </appender> </log4net> </configuration>";

        private static MeetMeLogger m_This = null;

        private delegate void LogEventDelegate(String Source, String Description, String LogData, LogType logType);
        private object m_LockObject = new object();
        private LogEventDelegate m_LogEvent;
        private LogType m_CurrentLogLevel;
        private Boolean m_bInitialized;

        /// <summary>
        /// Default constructor
        /// </summary>
        public MeetMeLogger()
        {
            
        }

        /// <summary>
        /// Goes through the delegate to OnLogEvent and then LogEvent; it returns silently before
        /// initialization, and any exception from the call is swallowed.
        /// </summary>
        public void LogEventMT(String Source, String Description, String LogData, LogType logType)
        {
            if (!m_bInitialized)
            {
                return;
            }
            try
            {
                m_LogEvent(Source, Description, LogData, logType);
            }
            catch (Exception ex)
            {
            }
        }

        public void LogEvent(String Source, String Description, String LogData, LogType logType)
        {
            // The lock serializes writers from several threads, and the initialized check happens
            // inside it.
            lock (m_LockObject)
            {
                try
                {
                    if (!m_bInitialized)
                    {
                        return;
                    }
                    // Lines read as "Source | Description | " with LogData on the next line, for
                    // example "UserEventHandler::GetMeetingSubject | Enter | " followed by an
                    // empty line.
                    String strBuiltLogString = Source + " | " + Description + " | \n" + LogData;

                    //first check if the log level requires logging
                    switch (logType)
                    {
                        case LogType.log_error:
                            log.Error(strBuiltLogString);
                            break;
                        case LogType.log_warning:
                            log.Warn(strBuiltLogString);
                            break;
                        case LogType.log_debug:
                            log.Debug(strBuiltLogString);
                            break;
                        case LogType.log_information:
                        default:
                            log.Info(strBuiltLogString);
                            break;
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Target of the delegate bound in GetInstance; it just forwards to the locked LogEvent.
        /// </summary>
        private void OnLogEvent(String Source, String Description, String LogData, LogType logType)
        {
            LogEvent(Source, Description, LogData, logType);
        }
    }
}
