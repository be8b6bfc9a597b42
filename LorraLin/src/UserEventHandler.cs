/*
 * Handles two user actions of an Outlook add-in: editing the connection settings and creating a
 * conference for an appointment. The settings path copies values from m_Properties into a dialog,
 * writes only the keys the user changed to the user config file, then reloads m_Properties and
 * uninitializes and re-initializes the OCICommandHandler obtained from GetInstance. The
 * new-conference path checks login, fetches bridges, lets the user pick one, and sends a one-time
 * or recurring AddConference request through that same handler. It then writes invitation text and
 * user properties into the appointment. For a recurring series master it also records the
 * conference and bridge ids in an XML list written with WriteToXmlFile.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using System.IO;
using System.Xml.Serialization;
using System.Linq;


namespace LorraLin
{
    public partial class UserEventHandler
    {

        #region Public Methods

        /// <summary>
        /// Shows the settings dialog seeded from m_Properties, writes each changed value to
        /// UserConfigFile, then reloads the properties and re-initializes the OCI handler.
        /// ReloginCode stays -1 on cancel, no change, a null m_Properties or an exception, and
        /// becomes 0 only when re-initialization fails. Every exit path after the form is shown closes it.
        /// </summary>
        public void OnUserSettingsClicked(string UserConfigFile, ref int ReloginCode)
        {

            m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "User clicked on user settings", "", LogType.log_debug);
            // The same handler object obtained here is used for the pending-error check, the login
            // test and the uninitialize and re-initialize steps below.
            OCICommandHandler ocihandler = OCICommandHandler.GetInstance();

            // A timeout error left over from an earlier request is shown once before the dialog.
            // m_GotErrorResponse is then cleared so the same message does not appear on the next
            // click. Other error codes are left untouched here.
            if (ocihandler.m_GotErrorResponse == true && ocihandler.m_ErrorResponseCode.Equals("Application.ERROR_TIME_OUT"))
            {
                m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Got error response", "", LogType.log_debug);
                string ApplicationName = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                System.Windows.Forms.MessageBox.Show(ocihandler.m_ErrorResponseMessage, ApplicationName,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                ocihandler.m_GotErrorResponse = false;
            }
            UserSettings formUserSettings = null;
            ReloginCode = -1;
            try
            {

                //Getting default properties
                formUserSettings = new UserSettings();

                // These locals keep the values as loaded, so after the dialog each form field can
                // be compared with them to find what changed. A key that is absent leaves its
                // local at "" or "0".
                string ServerAddress = "";
                string Port = "0";
                string SecurePort = "0";
                string UserName = "";
                string Password = "";
                string EncPassword = "";
                string ModClientURL = "";
                string useSecureConnect = "";

                // Returns before the dialog is shown; the form created above is never displayed.
                if (m_Properties == null)
                {
                    m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Got null property", "", LogType.log_debug);
                    return;
                }

                if (m_Properties.ContainsKey("moderator.client.url"))
                {
                    ModClientURL = m_Properties["moderator.client.url"];
                    while (ModClientURL == null)
                    {
                        ModClientURL = "";
                    }
                    while (ModClientURL.Contains("\\:"))
                    {
                        ModClientURL = ModClientURL.Replace(@"\:", ":");
                    }
                    formUserSettings.ModClientURL = ModClientURL; ;
                }


                if (m_Properties.ContainsKey("connection.host.name"))
                {
                    ServerAddress = m_Properties["connection.host.name"];
                    if (ServerAddress == null)
                    {
                        ServerAddress = "";
                    }

                    formUserSettings.ServerAddress = ServerAddress;
                }

                // Only the exact spellings "true"/"True" and "false"/"False" set the form's flag.
                // Any other text, such as "TRUE", leaves the form's own default, and that default
                // then decides which port key is read below.
                if (m_Properties.ContainsKey("useEncryptedConnection"))
                {
                    useSecureConnect = m_Properties["useEncryptedConnection"];
                    if (useSecureConnect == "true" || useSecureConnect == "True")
                    {
                        formUserSettings.useSecureConnect = true;
                    }
                    if (useSecureConnect=="false" || useSecureConnect == "False")
                    {
                        formUserSettings.useSecureConnect = false;
                    }
                }
                // In plain mode the port comes from connection.host.port. In secure mode it comes
                // from connection.secure.host.port, or is "2209" when neither port key exists.
                // With secure mode on and only connection.host.port present, neither secure branch
                // runs, so SecurePort stays "0" and the form keeps its own port value.
                if (formUserSettings.useSecureConnect == false)
                {
                    if (m_Properties.ContainsKey("connection.host.port"))
                    {
                        Port = m_Properties["connection.host.port"];
                        if (Port == null)
                        {
                            Port = "0";
                        }
                        formUserSettings.Port = Port;
                    }
                }


                if (formUserSettings.useSecureConnect == true && !m_Properties.ContainsKey("connection.secure.host.port") && !m_Properties.ContainsKey("connection.host.port"))
                {
                    SecurePort = "2209";
                    formUserSettings.Port = SecurePort;
                }

                // A stored null secure port falls back to the same "2209" that is used when no
                // port key exists.
                if (formUserSettings.useSecureConnect == true && m_Properties.ContainsKey("connection.secure.host.port"))
                {
                    SecurePort = m_Properties["connection.secure.host.port"];
                    if (SecurePort == null)
                    {
                        SecurePort = "2209";
                    }
                    formUserSettings.Port = SecurePort;
                }


                if (m_Properties.ContainsKey("user.name"))
                {
                    UserName = m_Properties["user.name"];
                    if (UserName == null)
                    {
                        UserName = "";
                    }

                    formUserSettings.UserName = UserName;

                }

                // The stored password is encrypted. It is decrypted with PassPhrase for display,
                // and EncPassword is kept so that the original can be derived again for the
                // comparison after the dialog.
                if (m_Properties.ContainsKey("user.password"))
                {
                    EncPassword = m_Properties["user.password"];
                    if (EncPassword == null)
                    {
                        EncPassword = "";
                    }
                    Password = BWEncryptDecrypt.DecryptString(EncPassword, PassPhrase);

                    formUserSettings.Password = Password;
                }

                m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Show Dialog", "UserId " + UserName, LogType.log_debug);
                formUserSettings.SetLabels(ref m_LanguageProperties);

                string appName;
                string message;

                // While a connect is still running, the dialog is not shown at all. The user gets
                // an informational message and the method returns with ReloginCode still -1.
                if (OCICommandHandler.m_ConnectInProgress == true)
                {
                    appName = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                    message = m_LanguageProperties["Application.WAIT"];
                    message += Environment.NewLine + m_LanguageProperties["Application.INFO_CONN_IN_PROGRESS"];
                    System.Windows.Forms.MessageBox.Show(message, appName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    formUserSettings.Close();
                    formUserSettings = null;
                    return;
                }

                //check for user
                if (formUserSettings.ShowDialog() != DialogResult.OK)
                {
                    m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "User cancelled", "", LogType.log_debug);
                    formUserSettings.Close();
                    formUserSettings = null;
                    return;
                }
                m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Ok clicked", "", LogType.log_debug);
                bool alteration = false;
                // Each field is compared with the value loaded before the dialog, and only the
                // differing ones are written, one key per WriteToPropertiesFile call. Any write
                // sets alteration, which leads to the handler being rebuilt afterwards.
                if (ServerAddress.CompareTo(formUserSettings.ServerAddress) != 0)
                {
                    m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Address modified", formUserSettings.ServerAddress, LogType.log_debug);
                    ApplicationConfigHelper.WriteToPropertiesFile(UserConfigFile, "connection.host.name", formUserSettings.ServerAddress);
                    alteration = true;
                }
                if (ModClientURL.CompareTo(formUserSettings.ModClientURL) != 0)
                {
                    m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Moderator Client Url modified", formUserSettings.ModClientURL, LogType.log_debug);
                    ApplicationConfigHelper.WriteToPropertiesFile(UserConfigFile, "moderator.client.url", formUserSettings.ModClientURL);
                    alteration = true;
                }
                // Only the port key of the mode chosen in the form is written. Example: plain mode
                // loaded with Port "80", the user enters "8080" and leaves secure off, so
                // connection.host.port becomes "8080" and connection.secure.host.port is
                // untouched.
                if (Port.CompareTo(formUserSettings.Port) != 0 && formUserSettings.useSecureConnect == false)
                {
                    m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Port modified", formUserSettings.Port, LogType.log_debug);
                    ApplicationConfigHelper.WriteToPropertiesFile(UserConfigFile, "connection.host.port", formUserSettings.Port);
                    alteration = true;
                }
                // In secure mode the form's port is compared with SecurePort. When SecurePort was
                // left at "0", accepting the dialog without edits can still write
                // connection.secure.host.port with the form's value.
                if (SecurePort.CompareTo(formUserSettings.Port) != 0 && formUserSettings.useSecureConnect == true)
                {
                    m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Port modified", formUserSettings.Port, LogType.log_debug);
                    ApplicationConfigHelper.WriteToPropertiesFile(UserConfigFile, "connection.secure.host.port", formUserSettings.Port);
                    alteration = true;
                }
                // Compared with the stored text regardless of case, since the file may hold
                // "true" and the form gives "True".
                if (String.Compare(useSecureConnect, formUserSettings.useSecureConnect.ToString(), true) != 0)
                {
                    m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "use secure settings modified", formUserSettings.useSecureConnect.ToString(), LogType.log_debug);
                    ApplicationConfigHelper.WriteToPropertiesFile(UserConfigFile, "useEncryptedConnection", formUserSettings.useSecureConnect.ToString());
                    alteration = true;
                }
                if (UserName.CompareTo(formUserSettings.UserName) != 0)
                {
                    m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "User name modified", formUserSettings.UserName, LogType.log_debug);
                    ApplicationConfigHelper.WriteToPropertiesFile(UserConfigFile, "user.name", formUserSettings.UserName);
                    alteration = true;
                }
                // The original plain password is derived again from EncPassword and compared with
                // the form. Only a difference causes the new password to be encrypted with
                // PassPhrase and stored; the log entry masks the value.
                String origPassword = BWEncryptDecrypt.DecryptString(EncPassword, PassPhrase);
                if (origPassword.CompareTo(formUserSettings.Password) != 0)
                {
                    m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Password modified", "********", LogType.log_debug);

                    String encPassword = BWEncryptDecrypt.EncryptString(formUserSettings.Password, PassPhrase);
                    ApplicationConfigHelper.WriteToPropertiesFile(UserConfigFile, "user.password", encPassword);
                    alteration = true;
                }

                m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "ocihandler trying", "", LogType.log_debug);
                // A handler that is not logged in forces the rebuild even when no field changed,
                // so pressing OK also retries the connection.
                if (ocihandler != null)
                {
                    if (!ocihandler.IsLoggedIn())
                        alteration = true;
                }

                // With no edits and an existing login, nothing is reloaded and the current handler
                // is kept as it is.
                if (!alteration)
                {
                    m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "No modification. Just return", "", LogType.log_debug);
                    formUserSettings.Close();
                    formUserSettings = null;
                    return;
                }

                m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Reading properties after modification", "", LogType.log_debug);
                // m_Properties is replaced with the file's new contents so that later reads of it,
                // including the next opening of this dialog, see the written values.
                m_Properties = ApplicationConfigHelper.ReadPropertiesFile(UserConfigFile);

                if (ocihandler != null)
                {
                    m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Uninitialize the OCI Message Handler", "", LogType.log_debug);
                    // The existing handler is uninitialized first and OnInitializeOCIHandler is
                    // called after it. On failure, the error text that the call fills in decides
                    // whether the user sees a message.
                    ocihandler.Uninitialize();
                }

                m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Re-initialize the OCI Message Handler", "OnInitializeOCIHandler", LogType.log_debug);
                string InitializeErrMsg = "";
                if (!OnInitializeOCIHandler(ref InitializeErrMsg, true))
                {
                    // A null or empty error text suppresses both the message box and the ribbon
                    // refresh. InvalidateControl makes Office re-query the callbacks of the
                    // MeetMeMainMenu control.
                    if (InitializeErrMsg != null && InitializeErrMsg.Length > 0)
                    {
                        string applicationName = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                        System.Windows.Forms.MessageBox.Show(InitializeErrMsg, applicationName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                        if (m_RibbonUI != null)
                        {
                            m_RibbonUI.InvalidateControl("MeetMeMainMenu");
                        }
                    }

                    formUserSettings.Close();
                    ReloginCode = 0;
                    return;
                }
                m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "login to the server", "OnLogin", LogType.log_debug);

                formUserSettings.Close();
            }
            catch (Exception ex)
            {
                // Exceptions from any step, including file writes and decryption, are logged and
                // not rethrown. The caller learns the outcome only through ReloginCode.
                m_Logger.LogEvent("UserEventHandler::OnUserSettingsClicked", "Exception", ex.Message, LogType.log_error);

                if (formUserSettings != null)
                {
                    formUserSettings.Close();
                    formUserSettings = null;
                }
            }
        }
        /// <summary>
        /// Serializes objectToWrite as XML into filePath with an XmlSerializer for T. With append
        /// false the file is overwritten with one complete document; with append true the new
        /// document follows any existing content. The finally block closes the writer even when
        /// Serialize throws, and the exception still reaches the caller. Every call in this file
        /// passes false and a whole List&lt;SeriesList&gt;, so the file holds the full current list
        /// after each write.
        /// </summary>
        public static void WriteToXmlFile<T>(string filePath, T objectToWrite, bool append = false) where T : new()
        {
            TextWriter writer = null;
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                writer = new StreamWriter(filePath, append);
                serializer.Serialize(writer, objectToWrite);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }


        /// <summary>
        /// Creates a conference for AppointmentItem in this order: login check, bridge fetch,
        /// bridge choice in NewConferenceForm, AddConference on the server, then invitation text
        /// and user properties on the item. Returns false on a failed login, bridge fetch, form
        /// step or server add. When the bridge list is null or empty, it returns GetBridgeList's
        /// own result, which can be true even though no conference was created. bridgeList is set
        /// to null first and holds the fetched list on every exit after the fetch.
        /// </summary>
        public bool OnNewConferenceClicked(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem, out List<BridgeDetails> bridgeList)
        {
            m_Logger.LogEvent("UserEventHandler::OnNewConferenceClicked", "Create new conference menu/button clicked",
                                    "", LogType.log_debug);
            bridgeList = null;
            bool ret;
            ret = ValidateLogin();
            if (!ret)
            {
                return false;
            }

            ret = GetBridgeList(out bridgeList);

            if (!ret || bridgeList == null || bridgeList.Count <= 0)
            {
                return ret;
            }

            NewConferenceForm newConfForm = new NewConferenceForm();
            ret = CreateNewConferenceForm(ref newConfForm, ref AppointmentItem, ref bridgeList);
            if (ret == false)
            {
                return ret;
            }


            // The wrapper carries the current m_UserId, m_Address and m_Port alongside the
            // appointment.
            MeetMeAppointment confApp = new MeetMeAppointment(ref AppointmentItem);
            confApp.m_ConferenceUserDetails.m_UserName = m_UserId;
            confApp.m_ConferenceUserDetails.m_ServerAddress = m_Address;
            confApp.m_ConferenceUserDetails.m_Port = m_Port;

            string SelectedBridgeName = newConfForm.SelectedBridgeName;
            BridgeDetails selBridgeDetails = null;
            // The chosen bridge is found by its name with String.CompareTo. If no name matches,
            // selBridgeDetails stays null and is passed on as null.
            foreach (BridgeDetails bridgeDetails in bridgeList)
            {
                if (bridgeDetails.m_BridgeName.CompareTo(SelectedBridgeName) == 0)
                {
                    selBridgeDetails = bridgeDetails;
                    break;
                }
            }

            MeetMeAppointment bridgeApp = new MeetMeAppointment();
            bridgeApp.m_BridgeDetails = selBridgeDetails;
            OCICommandHandler ocihandler = OCICommandHandler.GetInstance();
            // The bridge wrapper is filled by GetBridgeDetails. The ret from this call is
            // overwritten by AddConference below, so it does not decide the method's result.
            ret = ocihandler.GetBridgeDetails(ref bridgeApp, true);

            InitializeConferenceDetails(ref newConfForm, ref confApp, ref selBridgeDetails);
            m_Logger.LogEvent("UserEventHandler::OnNewConferenceClicked", "Call add conference", "", LogType.log_debug);
            string conferenceType = "One Time";
            bool isException = false;
            // Single occurrences and changed occurrences of a series count as exceptions. Even if
            // the item reports IsRecurring, they are sent as a one-time conference, and the
            // invitation text is told they are exceptions.
            if (confApp.AppointmentItem.RecurrenceState == Outlook.OlRecurrenceState.olApptException ||
                confApp.AppointmentItem.RecurrenceState == Outlook.OlRecurrenceState.olApptOccurrence)
            {
                isException = true;
            }
            m_Logger.LogEvent("UserEventHandler::OnNewConferenceClicked", "Call add conference" + AppointmentItem.IsRecurring.ToString(), confApp.AppointmentItem.RecurrenceState.ToString(), LogType.log_debug);
            // Only a recurring item that is neither an occurrence nor an exception sends its
            // recurrence pattern.
            if (AppointmentItem.IsRecurring && !isException)
            {
                Outlook.RecurrencePattern recurPattern = AppointmentItem.GetRecurrencePattern();
                int interval = recurPattern.Interval;
                DateTime recurEndDate = recurPattern.PatternEndDate;
                BWConferenceRecurrenceType recurType = GetBWRecurrenceType(recurPattern.RecurrenceType);
                // Fields not used by a pattern stay -1. Example: the second Tuesday of every month
                // is olRecursMonthNth, which gives weekOfMonth 2 from Instance, dayOfWeek 4 from
                // the olTuesday mask bit, and type "Recurring Monthly". Daily patterns match no
                // branch, so all four stay -1 and the type stays "One Time".
                int dayOfWeek = -1;
                int dayOfMonth = -1;
                int weekOfMonth = -1;
                int monthOfYear = -1;
                bool noEndDate = recurPattern.NoEndDate;
                if (recurPattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursWeekly)
                {
                    // DayOfWeekMask is a bit mask, so a weekly series on Monday and Wednesday
                    // passes 2 + 8 = 10.
                    dayOfWeek = (int)recurPattern.DayOfWeekMask;
                    conferenceType = "Recurring Weekly";
                }
                else if (recurPattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursMonthly)
                {
                    dayOfMonth = recurPattern.DayOfMonth;
                    conferenceType = "Recurring Monthly";
                }
                else if (recurPattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursMonthNth)
                {
                    weekOfMonth = recurPattern.Instance;
                    dayOfWeek = (int)recurPattern.DayOfWeekMask;
                    conferenceType = "Recurring Monthly";
                }
                else if (recurPattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursYearly)
                {
                    dayOfMonth = recurPattern.DayOfMonth;
                    monthOfYear = recurPattern.MonthOfYear;
                    conferenceType = "Recurring Yearly";
                }
                else if (recurPattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursYearNth)
                {
                    weekOfMonth = recurPattern.Instance;
                    dayOfWeek = (int)recurPattern.DayOfWeekMask;
                    monthOfYear = recurPattern.MonthOfYear;
                    conferenceType = "Recurring Yearly";
                }
                confApp.m_CommonConferenceDetails.m_Type = conferenceType;


                ret = ocihandler.AddConference(ref confApp, recurType, interval, recurEndDate, dayOfWeek, dayOfMonth, weekOfMonth, monthOfYear, noEndDate);
            }
            else
            {
                confApp.m_CommonConferenceDetails.m_Type = conferenceType;
                ret = ocihandler.AddConference(ref confApp);
            }
            if (ret == true)
            {
                m_Logger.LogEvent("UserEventHandler::OnNewConferenceClicked", "AddConference success modifed test", "", LogType.log_debug);
                // After a successful add, m_newConference is set. For a series master, the static
                // exceptionAdded and exceptionAddedByPaste flags on CalendarFolderEventHandler are
                // reset to false.
                m_newConference = true;
                if (AppointmentItem.IsRecurring && AppointmentItem.RecurrenceState == Outlook.OlRecurrenceState.olApptMaster)
                {
                    CalendarFolderEventHandler.exceptionAdded = false;
                    CalendarFolderEventHandler.exceptionAddedByPaste = false;
                }
                string ApplicationName = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                string message = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.CONFERENCE_CREATED_MESSAGE", "The requested conference has been created.");
                message += Environment.NewLine;
                // The confirmation shows the moderator PIN held in confApp after AddConference, on
                // a new line after the localized label.
                message = message + m_LanguageProperties["Application.MODERATOR_PIN"] + " " + confApp.m_CommonConferenceDetails.m_ModeratorPin;
                System.Windows.Forms.MessageBox.Show(message, ApplicationName,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                string ModClientURL = "";
                // Unlike in the settings dialog, the URL is passed on as stored, without turning
                // "\:" into ":".
                if (m_Properties.ContainsKey("moderator.client.url"))
                {
                    ModClientURL = m_Properties["moderator.client.url"];
                    if (ModClientURL == null)
                    {
                        ModClientURL = "";
                    }
                }

                m_Logger.LogEvent("UserEventHandler::OnNewConferenceClicked", "InsertConferenceInvitationText test", "", LogType.log_debug);
                string isWord = "";
                // Only the exact lowercase text "true" selects the Word-based invitation path. Any
                // other value, or a missing key, uses the path without Word.
                // OutlookInspector.m_Modified is cleared before either path runs.
                if (m_Properties.ContainsKey("using.msoffice.word"))
                {
                    isWord = m_Properties["using.msoffice.word"];
                }
                OutlookInspector.m_Modified = false;
                if (isWord == "true")
                {
                    // The registry check only informs the user when the Word key under the current
                    // user is absent; the Word-based insertion is still called either way. The
                    // opened key is closed when it is found.
                    RegistryKey officeWord = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Word");
                    if (officeWord == null)
                    {
                        System.Windows.Forms.MessageBox.Show("MS Word is not installed in your machine.", ApplicationName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        officeWord.Close();
                    }
                    InsertConferenceInvitationText(ref confApp, ModClientURL, isException, false);
                }
                else{
                    InsertConferenceInvitationTextNoWord(ref confApp, ModClientURL, isException, false);
                }
                // The conference details are stored as user properties on the appointment after
                // the invitation text is in place.
                AppointmentItemPropertiesHelper.AddAllUserProperties(ref confApp, true);

                // Only series masters are recorded in recurrencelist.xml, keyed by the pair of
                // bridge id and conference id.
                if (AppointmentItem.IsRecurring && confApp.AppointmentItem.RecurrenceState == Outlook.OlRecurrenceState.olApptMaster)
                {

                    Outlook.RecurrencePattern recurPattern = AppointmentItem.GetRecurrencePattern();
                    int interval = recurPattern.Interval;
                    DateTime recurEndDate = recurPattern.PatternEndDate;
                    bool noEndDate = recurPattern.NoEndDate;
                    // A series without an end date is stored with 999 occurrences. Otherwise the
                    // pattern's own count is used, for example 10 for a series that ends after ten
                    // meetings.
                    int occurrences = 0;
                    if (noEndDate == true)
                    {
                        occurrences = 999;
                    }
                    else
                    {
                        occurrences = recurPattern.Occurrences;
                    }
                    m_Logger.LogEvent("UserEventHandler::OnNewConferenceClicked", "Ocuurences", occurrences.ToString(), LogType.log_debug);

                    // The list is kept at %AppData%\DorlaVex\DalsaDex Conferencing Outlook
                    // Plugin\conf\recurrencelist.xml.
                    string filePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                    filePath = System.IO.Path.Combine(filePath, @"DorlaVex\DalsaDex Conferencing Outlook Plugin");
                    filePath = System.IO.Path.Combine(filePath, @"conf");
                    filePath = System.IO.Path.Combine(filePath, @"recurrencelist.xml");
                    // Four cases lead to writing a one-entry list: no file, a zero-length file,
                    // content that deserializes to null, or an empty list. Otherwise the new entry
                    // is appended only when no existing entry has the same bridge id and
                    // conference id, and the whole list is then rewritten. A duplicate leaves the
                    // file unchanged.
                    if (File.Exists(filePath))
                    {
                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                        if (fileInfo.Length == 0)
                        {
                            var newSeriesLists = new List<SeriesList>
                                {
                                   new SeriesList
                                   {
                                       masterConferenceId=confApp.m_CommonConferenceDetails.m_ConferenceId,
                                       masterBridgeId=confApp.m_BridgeDetails.m_BridgeId,
                                       occurrenceCount=occurrences,
                                       ExceptionLists=null
                                   }

                                };
                            UserEventHandler.WriteToXmlFile<List<SeriesList>>(filePath, newSeriesLists, false);
                        }
                        else
                        {
                            // Connect.ReadFromXmlFile parses the existing list. A null result is
                            // replaced by a new one-entry list rather than merged.
                            System.Collections.Generic.List<SeriesList> seriesLists = Connect.ReadFromXmlFile<List<SeriesList>>(filePath);
                            if (seriesLists == null)
                            {
                                List<SeriesList> result = new List<SeriesList>()
                                {
                                    new SeriesList
                                   {
                                       masterConferenceId=confApp.m_CommonConferenceDetails.m_ConferenceId,
                                       masterBridgeId=confApp.m_BridgeDetails.m_BridgeId,
                                       occurrenceCount=occurrences,
                                       ExceptionLists=null
                                   }
                                };
                                UserEventHandler.WriteToXmlFile<List<SeriesList>>(filePath, result, false);
                            }
                            if (seriesLists != null)
                            {
                                if (seriesLists.Count() == 0)
                                {
                                    seriesLists = null;
                                    var newSeriesLists = new List<SeriesList>
                                     {
                                        new SeriesList
                                        {
                                            masterConferenceId=confApp.m_CommonConferenceDetails.m_ConferenceId,
                                            masterBridgeId=confApp.m_BridgeDetails.m_BridgeId,
                                            occurrenceCount=occurrences,
                                            ExceptionLists=null
                                       }

                                };
                                    UserEventHandler.WriteToXmlFile<List<SeriesList>>(filePath, newSeriesLists, false);
                                }
                                else
                                {
                                    bool alreadyExist = false;
                                    for (int i = 0; i < seriesLists.Count(); i++)
                                    {
                                        string bridgeId = seriesLists[i].masterBridgeId;
                                        string conferenceId = seriesLists[i].masterConferenceId;
                                        // Both ids must match with String.CompareTo for an entry
                                        // to count as present, so the same conference id on
                                        // another bridge gets its own entry.
                                        if (confApp.m_BridgeDetails.m_BridgeId.CompareTo(bridgeId) == 0 && confApp.m_CommonConferenceDetails.m_ConferenceId.CompareTo(conferenceId) == 0)
                                        {
                                            alreadyExist = true;
                                            break;
                                        }

                                    }
                                    if (!alreadyExist)
                                    {
                                        // ExceptionLists starts null for a newly recorded series.
                                        seriesLists.Add(new SeriesList
                                        {
                                            masterConferenceId = confApp.m_CommonConferenceDetails.m_ConferenceId,
                                            masterBridgeId = confApp.m_BridgeDetails.m_BridgeId,
                                            occurrenceCount = occurrences,
                                            ExceptionLists=null
                                        });
                                        UserEventHandler.WriteToXmlFile<List<SeriesList>>(filePath, seriesLists, false);
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        var newSeriesLists = new List<SeriesList>
                                {
                                   new SeriesList
                                   {
                                       masterConferenceId=confApp.m_CommonConferenceDetails.m_ConferenceId,
                                       masterBridgeId=confApp.m_BridgeDetails.m_BridgeId,
                                       occurrenceCount=occurrences,
                                       ExceptionLists=null
                                   }

                                };
                        UserEventHandler.WriteToXmlFile<List<SeriesList>>(filePath, newSeriesLists, false);
                    }

                }
                return true;
            }

            else
            {
                // On failure, the localized error text is followed on a new line by the handler's
                // last server error, and bridgeList still holds the fetched list for the caller.
                string message = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.SERVER_ERROR_CREATE_CONFERENCE", "Error creating the audio conference");
                string lastServerError = ocihandler.GetLastError();
                message = message + Environment.NewLine + lastServerError;

                string ApplicationName = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                m_Logger.LogEvent("UserEventHandler::OnNewConferenceClicked", "AddConference failed", message, LogType.log_debug);
                System.Windows.Forms.MessageBox.Show(message, ApplicationName,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        #endregion Public Methods
    }
}
