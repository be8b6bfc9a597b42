/*
 * Handles conference actions for Outlook appointments in this part of UserEventHandler. It brings
 * a server conference back in line with an opened appointment, opens the moderator web client,
 * shows the About and Help actions, and supplies helpers for the new-conference dialog and for the
 * invitation text. modifyConferenceOnOpen chooses between modifying the existing conference and
 * creating a new one that is recorded as a recurrence exception. If the server call fails, it
 * rolls the appointment back from the snapshot that AppointmentItemPropertiesHelper.returnProperty
 * holds. The static CalendarFolderEventHandler.exceptionAdded flag is shared state between the two
 * paths. insertFormattedInvitation fills placeholders in tag fields that
 * LoadLocalizedInvitationTags builds, so that loader must run before it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;

namespace LorraLin
{
    public partial class UserEventHandler
    {
        /// <summary>
        /// Uses checkIfExceptionExist and the appointment's recurrence state to choose a path. The
        /// recurrence arguments reach the server only on the modify path. The create path sends
        /// ExistingConference as it is, after IsValidConference accepts it. Both appt and
        /// ExistingConference are passed by ref, so the caller sees the rollback edits and any ids
        /// the server calls write back.
        /// </summary>
        public void modifyConferenceOnOpen(ref AppointmentItem appt,
                                            OCICommandHandler OciHandler,
                                            ref MeetMeAppointment ExistingConference,
                                            BWConferenceRecurrenceType recurType,
                                            int interval,
                                            DateTime endDate,
                                            int DayOfWeekMask,
                                            int DayOfMonth,
                                            int WeekInMonth,
                                            int MonthOfYear,
                                            bool hasNoEndDate,
                                            bool allDayEvent = false)
        {
            // Computed once up front. The result alone does not choose the path; it is combined
            // with the appointment's recurrence state below.
            bool exceptionExists = checkIfExceptionExist(ref ExistingConference);

            // Both conditions are required. If an exception exists but appt is the series master
            // or a non-recurring item, control goes to the create path instead.
            if (exceptionExists && (appt.RecurrenceState == OlRecurrenceState.olApptOccurrence || appt.RecurrenceState == OlRecurrenceState.olApptException))
            {
                // On this path the existing conference and bridge are kept. ModifyConference
                // receives the recurrence values from the caller, the current user id, and false
                // as its last argument.
                m_Logger.LogEvent("UserEventHandler::modifyConferenceOnOpen", "Exception exist", "", LogType.log_debug);

                //exception exist. just need to modify the originial one. don't have to create a new bridge
                if (OciHandler.ModifyConference(ref ExistingConference, m_UserId, recurType, interval,
                                                endDate, DayOfWeekMask, DayOfMonth, WeekInMonth,
                                                MonthOfYear, hasNoEndDate, false))
                {
                    //If the call succeed, then we update the property for the date
                    string msgBoxName = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                    // The confirmation is built from a localized key, with the English text as the
                    // fallback when the key is missing.
                    string conferenceModified = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.CONFERENCE_MODIFIED", "Your conference has been modified with the changes in the appointment or the meeting");
                    // The dialog is modal, so the user properties below are written only after the
                    // user dismisses it.
                    MessageBox.Show(conferenceModified, msgBoxName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    // Writes the modified conference's details into the appointment's user
                    // properties. It passes true, the same as the create path does after a new
                    // conference.
                    AppointmentItemPropertiesHelper.AddAllUserProperties(ref ExistingConference, true);

                    // Clears the flag that the create path raises after addException. Only a
                    // successful modify resets it; a failed modify leaves it as it was.
                    if (CalendarFolderEventHandler.exceptionAdded)
                    {
                        CalendarFolderEventHandler.exceptionAdded = false;
                    }
                }
                else
                //the conference could not be modified
                {
                    // The text is the localized failure message followed by the handler's last
                    // error on a new line.
                    string errorMessage = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.SERVER_ERROR_MODIFY_CONFERENCE", "Error modifying the audio conference");
                    errorMessage += Environment.NewLine + OciHandler.GetLastError();
                    // Records the failure in the errorConference field that this class shares,
                    // before the appointment is rolled back.
                    errorConference = true;

                    // we recall the original data

                    if (!appt.AllDayEvent)
                    {
                        // Roll the appointment back from the saved property snapshot. Recurrence
                        // keys other than the end date have no setter here and are skipped.
                        // Convert.ToDateTime throws on unparsable text, and Convert.ToInt16 throws
                        // for durations above 32767 minutes.
                        IDictionary<string, string> savedProperties = AppointmentItemPropertiesHelper.returnProperty();

                        // Applies each key in the snapshot in the order the dictionary gives them.
                        // Keys that are not listed fall through the switch and change nothing.
                        foreach (string key in savedProperties.Keys)
                        {
                            switch (key)
                            {
                                case "APPOINTMENTSUBJECT":
                                    appt.Subject = savedProperties[key];
                                    break;
                                case "APPOINTMENTLOCATION":
                                    appt.Location = savedProperties[key];
                                    break;
                                case "MMCONFTIMESTAMP":
                                    // A stored text with no offset parses with an unspecified
                                    // kind, and ToLocalTime converts such a value as if it were
                                    // UTC.
                                    appt.Start = Convert.ToDateTime(savedProperties[key]).ToLocalTime();
                                    break;
                                case "MMDURATION":
                                    appt.Duration = Convert.ToInt16(savedProperties[key]);
                                    break;
                                case "RECURPATTERNTYPE":
                                    break;
                                case "RECURPATTERNINTERVAL":
                                    break;
                                case "RECURPATTERNENDDATE":
                                    // The stored value is the series' end date, so it goes back to
                                    // the recurrence pattern.
                                    appt.GetRecurrencePattern().PatternEndDate = Convert.ToDateTime(savedProperties[key]);
                                    break;
                                case "RECURPATTERNDOWMASK":
                                    break;
                                case "RECURPATTERNDOMMASK":
                                    break;
                                case "RECURPATTERNWIMMASK":
                                    break;
                                case "RECURPATTERNMOYMASK":
                                    break;
                            }
                        }

                    }
                    else
                    {
                        // An all-day appointment is not rolled back from the snapshot; only its
                        // all-day flag is cleared.
                        appt.AllDayEvent = false;
                    }
                }
            }
            else
            {
                // This path runs when no exception exists, or when one exists but the opened item
                // is not an occurrence or exception.
                m_Logger.LogEvent("UserEventHandler::modifyConferenceOnOpen", "Exception does not exist", "", LogType.log_debug);
                // Both ids are read before AddConference, which takes the conference by ref.
                // addException can then still link the new conference to the original conference
                // and bridge.
                string oldConferenceId = ExistingConference.m_CommonConferenceDetails.m_ConferenceId;
                string oldBridgeId = ExistingConference.m_BridgeDetails.m_BridgeId;
                // If the conference is not valid, nothing else happens: no server call, no message
                // and no rollback.
                if (OciHandler.IsValidConference(ExistingConference))
                {
                    if (OciHandler.AddConference(ref ExistingConference))
                    {
                        // Builds the success message: localized title, the created text, then the
                        // moderator PIN on its own line.
                        string msgBoxName = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                        string confCreated = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.CONFERENCE_CREATED_MESSAGE", "The requested conference has been created.");
                        confCreated += Environment.NewLine;
                        // The PIN label is read from m_LanguageProperties by indexer, not through
                        // GetLocalizedString, so no fallback text applies.
                        confCreated += m_LanguageProperties["Application.MODERATOR_PIN"] + " ";
                        confCreated += ExistingConference.m_CommonConferenceDetails.m_ModeratorPin;

                        // The URL defaults to empty when the key is missing or its value is null,
                        // so the invitation helpers never receive null.
                        string moderatorUrl = "";
                        if (m_Properties.ContainsKey("moderator.client.url"))
                        {
                            moderatorUrl = m_Properties["moderator.client.url"];
                            if (moderatorUrl == null)
                            {
                                moderatorUrl = "";
                            }
                        }
                        MessageBox.Show(confCreated, msgBoxName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                        string insertInMsOffice = "";
                        if (m_Properties.ContainsKey("using.msoffice.word"))
                        {
                            insertInMsOffice = m_Properties["using.msoffice.word"];
                        }
                        // The comparison is exact and case-sensitive. "True" or "yes" selects the
                        // path that does not use Word.
                        if (insertInMsOffice == "true")
                        {
                            InsertConferenceInvitationText(ref ExistingConference, moderatorUrl, false, false);
                        }
                        else
                        {
                            InsertConferenceInvitationTextNoWord(ref ExistingConference, moderatorUrl, false, true);
                        }

                        // The new conference's details are stored as user properties first, then
                        // Save persists them with the appointment item.
                        AppointmentItemPropertiesHelper.AddAllUserProperties(ref ExistingConference, true);
                        ExistingConference.AppointmentItem.Save();

                        //Creating exception.
                        CalendarFolderEventHandler.addException(ref appt, ref ExistingConference, oldConferenceId, oldBridgeId);
                        // Raised only after addException has run. A later successful modify on the
                        // exception path lowers it.
                        CalendarFolderEventHandler.exceptionAdded = true;
                    }
                    else
                    // else failed to create new conference
                    {
                        // The error text is built the same way as on the modify path, but here it
                        // is also logged and shown to the user.
                        string errorMessage = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.SERVER_ERROR_CREATE_CONFERENCE", "Error creating the audio conference");
                        errorMessage += Environment.NewLine + OciHandler.GetLastError();
                        string msgBoxName = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                        m_Logger.LogEvent("UserEventHandler::OnNewConferenceClicked", "AddConference failed", errorMessage, LogType.log_debug);
                        MessageBox.Show(errorMessage, msgBoxName, MessageBoxButtons.OK, MessageBoxIcon.Error);



                        // Same rollback as the failed-modify path: restore from the snapshot, or
                        // just clear the all-day flag.
                        if (!appt.AllDayEvent)
                        {
                            IDictionary<string, string> savedProperties = AppointmentItemPropertiesHelper.returnProperty();

                            foreach (string key in savedProperties.Keys)
                            {
                                switch (key)
                                {
                                    case "APPOINTMENTSUBJECT":
                                        appt.Subject = savedProperties[key];
                                        break;
                                    case "APPOINTMENTLOCATION":
                                        appt.Location = savedProperties[key];
                                        break;
                                    case "MMCONFTIMESTAMP":
                                        appt.Start = Convert.ToDateTime(savedProperties[key]).ToLocalTime();
                                        break;
                                    case "MMDURATION":
                                        appt.Duration = Convert.ToInt16(savedProperties[key]);
                                        break;
                                    case "RECURPATTERNTYPE":
                                        break;
                                    case "RECURPATTERNINTERVAL":
                                        break;
                                    case "RECURPATTERNENDDATE":
                                        appt.GetRecurrencePattern().PatternEndDate = Convert.ToDateTime(savedProperties[key]);
                                        break;
                                    case "RECURPATTERNDOWMASK":
                                        break;
                                    case "RECURPATTERNDOMMASK":
                                        break;
                                    case "RECURPATTERNWIMMASK":
                                        break;
                                    case "RECURPATTERNMOYMASK":
                                        break;
                                }
                            }

                        }
                        else
                        {
                            appt.AllDayEvent = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the server for a moderator launch URL for this bridge and conference, then opens it
        /// in the add-in's single browser window. It returns silently when no client URL is
        /// configured, and all exceptions are logged and swallowed.
        /// </summary>
        public void OnLaunchModeratorClient(ref MeetMeAppointment MMAppt)
        {
            HttpRequestHelper httpRequestHelper = new HttpRequestHelper();
            string launchURL = "";
            // A bare bridge id is qualified with the system domain. For example, bridge "1234" and
            // domain "d" give "1234@d". An id that already has "@", or an empty domain, is left
            // alone.
            string conferenceBridgeId = MMAppt.m_BridgeDetails.m_BridgeId;
            if (!conferenceBridgeId.Contains("@"))
            {
                if (m_SystemDomain != null && m_SystemDomain.Length > 0)
                {
                    conferenceBridgeId = conferenceBridgeId + "@" + m_SystemDomain;
                }
            }
            string conferenceId = MMAppt.m_CommonConferenceDetails.m_ConferenceId;

            try
            {
                // Read inside the try, so a failure in the property lookup is logged instead of
                // escaping.
                string moderatorUrl = "";

                if (m_Properties.ContainsKey("moderator.client.url"))
                {
                    moderatorUrl = m_Properties["moderator.client.url"];
                }


                if (moderatorUrl == null || moderatorUrl.Length == 0)
                {
                    return;
                }

                while (moderatorUrl.Contains("\\:"))
                {
                    moderatorUrl = moderatorUrl.Replace("\\:", ":");
                }

                if (!moderatorUrl.StartsWith("http"))
                {
                    moderatorUrl = "http://" + moderatorUrl;
                }

                // On success the helper writes the launch address into launchURL through the ref
                // argument. The user's stored credentials go with the request.
                HttpStatusCode httpStatusCode = httpRequestHelper.GetModeratorLaunchUrl(moderatorUrl, conferenceBridgeId, conferenceId, m_UserId, m_Password, ref launchURL);

                // Any status outside 200–299 stops the launch. Only a request timeout is reported
                // to the user; every other failure status is just logged.
                if ((int)httpStatusCode < 200 || (int)httpStatusCode >= 300)
                {
                    if (HttpStatusCode.RequestTimeout == httpStatusCode)
                    {
                        string msgBoxName = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                        MessageBox.Show("Request timed out. There was no response from the server", msgBoxName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    m_Logger.LogEvent("UserEventHandler::OnLaunchModeratorClient", "Unable to get moderator url. Received http response: ", httpStatusCode.ToString(), LogType.log_debug);
                    return;
                }

                // One browser window is created lazily and kept in the field, so later launches
                // reuse it instead of opening more windows.
                if (moderatorClientWindow == null)
                {
                    moderatorClientWindow = new WebBrowser(this);
                }

                // The window is restored from minimized before Show and Focus, so the moderator
                // page becomes visible.
                if (moderatorClientWindow.WindowState == FormWindowState.Minimized)
                {
                    moderatorClientWindow.WindowState = FormWindowState.Normal;
                }
                moderatorClientWindow.Show();
                // Navigation happens after Show, in the existing or newly created window.
                moderatorClientWindow.webBrowser1.Navigate(launchURL);
                moderatorClientWindow.Focus();
            }
            catch (System.Exception ex)
            {
                // Exceptions from the property lookup, the HTTP helper or the browser window are
                // logged at error level and not rethrown.
                m_Logger.LogEvent("UserEventHandler::OnLaunchModeratorClient", "Exception", ex.Message, LogType.log_error);
            }
        }

        /// <summary>
        /// Shows a modal About dialog that receives the language and configuration dictionaries by
        /// ref.
        /// </summary>
        public void OnAboutButtonClicked()
        {
            m_Logger.LogEvent("UserEventHandler::OnAboutButtonClicked", "Enter", "", LogType.log_debug);
            AboutForm aboutForm = new AboutForm();
            aboutForm.Initialize(ref m_LanguageProperties, ref m_Properties);
            aboutForm.ShowDialog();
        }

        /// <summary>
        /// Process.Start opens the path with the program that the shell associates with it. There
        /// is no catch here, so a failure goes to the caller.
        /// </summary>
        public void OnHelpButtonClicked(ref string HelpFilePath)
        {
            m_Logger.LogEvent("UserEventHandler::OnHelpButtonClicked", "Enter", "", LogType.log_debug);
            Process.Start(HelpFilePath);
        }

        /// <summary>
        /// Two checks: a non-empty user id, then the shared handler's login state. Each failure
        /// logs a warning and returns false.
        /// </summary>
        private bool ValidateLogin()
        {
            if (m_UserId.Length == 0)
            {
                m_Logger.LogEvent("UserEventHandler::OnNewConferenceClicked", "Name is empty string. Not found in properties", "", LogType.log_warning);
                return false;
            }

            // GetInstance supplies the shared handler used throughout this class, so the login
            // state checked here is the one the server calls rely on.
            OCICommandHandler handler = OCICommandHandler.GetInstance();

            if (!handler.IsLoggedIn())
            {
                m_Logger.LogEvent("UserEventHandler::OnNewConferenceClicked", "User is not logged in.", "", LogType.log_warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the handler's success flag. The list is set through the out parameter by
        /// GetUserBridgeList. On failure the handler's last error is logged.
        /// </summary>
        private bool GetBridgeList(out List<BridgeDetails> bridgeList)
        {
            OCICommandHandler handler = OCICommandHandler.GetInstance();
            bool success = handler.GetUserBridgeList(out bridgeList, m_UserId);
            if (!success)
            {
                string errorMsg = handler.GetLastError();
                m_Logger.LogEvent("UserEventHandler::OnNewConferenceClicked", "Get Bridgelist returned an error.", errorMsg, LogType.log_error);
            }
            return success;
        }

        /// <summary>
        /// Fills and shows the new-conference dialog. It returns false if the dialog is cancelled,
        /// also after it was shown again for a refused entry.
        /// </summary>
        private bool CreateNewConferenceForm(ref NewConferenceForm confForm, ref AppointmentItem AppointmentItem, ref List<BridgeDetails> bridgeList)
        {
            // Fills the form with the localized labels, the bridge list, the appointment subject
            // and the default tone notification before it is shown.
            confForm.SetLabels(ref m_LanguageProperties);
            List<string> accountCodes = new List<string>();
            confForm.BridgeList = bridgeList;
            confForm.Subject = AppointmentItem.Subject;
            confForm.NotificationType = AttendeeNotificationType.PlayTone;
            // Only the first bridge in the list sets the estimated participant default. An empty
            // list keeps the form's own value.
            if (bridgeList.Count >= 1)
            {
                // A separate form instance is used only to compute the custom participant count;
                // it is never shown.
                NewConferenceForm newconfForm = new NewConferenceForm();
                // "unlimited" is matched without regard to case. A null port count skips this
                // branch and is treated as unlimited by the TryParse below.
                if (bridgeList[0].m_NumPorts != null && bridgeList[0].m_NumPorts.ToLower() == "unlimited")
                {
                    int customEstimatedUnlimitedParticipantsValue = newconfForm.GetCustomParticipantsCount(NewConferenceForm.UNLIMITED_PORT_COUNT);

                    // means that there is a customized Estimated Participant value
                    if (customEstimatedUnlimitedParticipantsValue > 0)
                    {
                        // Only a positive custom count overrides the form's default estimate; zero
                        // or a negative count leaves it unchanged.
                        confForm.EstimatedParticipant = customEstimatedUnlimitedParticipantsValue;
                    }
                }
                else
                {
                    // A port count that is not a number counts as unlimited, as in the form.
                    int ports;
                    // For example, "50" passes 50, while "" or "many" passes UNLIMITED_PORT_COUNT.
                    int customEstimatedParticipantsValue = newconfForm.GetCustomParticipantsCount(Int32.TryParse(bridgeList[0].m_NumPorts, out ports) ? ports : NewConferenceForm.UNLIMITED_PORT_COUNT);

                    // means that there is a customized Estimated Participant value
                    if (customEstimatedParticipantsValue > 0)
                    {
                        confForm.EstimatedParticipant = customEstimatedParticipantsValue;
                    }
                }
            }


            // Retry, given when a field fails its check, re-shows the dialog. A Cancel, on the
            // first showing or after a Retry, returns false.
            DialogResult result = confForm.ShowDialog();
            //the user clicked on the cancel button
            if (result == DialogResult.Cancel)
            {
                m_Logger.LogEvent("UserEventHandler::CreateNewConferenceForm", "User cancelled", "", LogType.log_information);
                return false;
            }
            //a field failed its check: the dialog is shown again
            while (result == DialogResult.Retry)
            {
                result = confForm.ShowDialog();
            }
            // Reached after any Retry loop; a Cancel given at that point is treated like an
            // immediate Cancel.
            if (result == DialogResult.Cancel)
            {
                m_Logger.LogEvent("UserEventHandler::CreateNewConferenceForm", "User cancelled", "", LogType.log_information);
                return false;
            }
            // Any result other than Cancel that leaves the loop is treated as an accepted dialog.
            m_Logger.LogEvent("UserEventHandler::CreateNewConferenceForm", "User clicked OK", "", LogType.log_information);

            return true;


        }

        /// <summary>
        /// Copies the appointment's start, converted to UTC, and its duration in minutes into
        /// MMAppt. It then copies the dialog choices and the selected bridge's details, and closes
        /// the form last.
        /// </summary>
        private void InitializeConferenceDetails(ref NewConferenceForm confForm, ref MeetMeAppointment MMAppt, ref BridgeDetails SelectedBridge)
        {
            AppointmentItem AppointmentItem = MMAppt.AppointmentItem;

            MMAppt.m_OtherConferenceDetails.m_ConferenceDateTime = AppointmentItem.Start.ToUniversalTime();
            MMAppt.m_OtherConferenceDetails.m_Duration = AppointmentItem.Duration;
            DateTime now = DateTime.Now;
            now.ToUniversalTime();



            if (AppointmentItem.IsRecurring == true)
            {
                // Handle recurring and OnException events
                RecurrencePattern pattern = AppointmentItem.GetRecurrencePattern();
                int interval = pattern.Interval;


                DateTime endDateTime = pattern.PatternEndDate;
                endDateTime.ToUniversalTime();
                int occurrences = pattern.Occurrences;
            }


            MMAppt.m_OtherConferenceDetails.m_EndConferenceOnModeratorExit = confForm.EndConfOnModExit;
            MMAppt.m_OtherConferenceDetails.m_EstimatedParticipants = confForm.EstimatedParticipant;
            MMAppt.m_OtherConferenceDetails.m_ModRequired = confForm.Modrequired;
            MMAppt.m_OtherConferenceDetails.m_MuteOnEntry = confForm.MuteAttendees;
            // The unique-identifier option is always turned off for conferences set up here,
            // whatever the form shows.
            MMAppt.m_OtherConferenceDetails.m_allowUniqueIdentifier = false;
            MMAppt.m_OtherConferenceDetails.m_NotificationType = confForm.NotificationType;
            MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired = confForm.SecurityPinEnabled;

            // The bridge id, name, phone, country code, national prefix, PIN length and port count
            // are taken from the selected bridge.
            MMAppt.m_BridgeDetails.m_BridgeId = SelectedBridge.m_BridgeId;
            MMAppt.m_CommonConferenceDetails.m_AccountCode = confForm.AccountCode;
            MMAppt.m_BridgeDetails.m_BridgeName = SelectedBridge.m_BridgeName;
            MMAppt.m_BridgeDetails.m_BridgePhone = SelectedBridge.m_BridgePhone;
            MMAppt.m_BridgeDetails.m_CountryCode = SelectedBridge.m_CountryCode;
            MMAppt.m_BridgeDetails.m_NationalPrefix = SelectedBridge.m_NationalPrefix;
            MMAppt.m_BridgeDetails.m_SecurityPinLength = SelectedBridge.m_SecurityPinLength;

            // The conference title comes from the dialog's Subject field, which the user may have
            // edited, and not from the appointment.
            MMAppt.m_CommonConferenceDetails.m_ConferenceTitle = confForm.Subject;
            MMAppt.m_BridgeDetails.m_NumPorts = SelectedBridge.m_NumPorts;

            //Let's close the dialog at the end... we might still need some data
            confForm.Close();
        }

        /// <summary>
        /// Reports a change when the title, start or duration differs. Null subject or title values
        /// are first replaced with "" on the objects themselves, so this check also edits the
        /// Outlook item.
        /// </summary>
        private bool IsConferenceModified(DorlaVexMeetMeConference MeetMeConf, AppointmentItem AppointmentItem)
        {
            if (AppointmentItem.Subject == null)
            {
                AppointmentItem.Subject = "";
            }
            if (MeetMeConf.Title == null)
            {
                MeetMeConf.Title = "";
            }

            // string.CompareTo is culture-sensitive and case-sensitive, so "Team" and "team" count
            // as a change.
            if (MeetMeConf.Title.CompareTo(AppointmentItem.Subject) != 0)
            {
                return true;
            }

            // DateTime.CompareTo compares ticks and ignores the kind. A StartTime held in UTC
            // would differ from the local Start by the UTC offset and be reported as a change.
            if (AppointmentItem.Start.CompareTo(MeetMeConf.StartTime) != 0)
            {
                return true;
            }

            // Both durations are compared as whole numbers of minutes.
            if (AppointmentItem.Duration != MeetMeConf.Duration)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the invitation tag templates from localized strings. The short codes are turned
        /// into angle-bracket placeholders that insertFormattedInvitation fills in later.
        /// </summary>
        private void LoadLocalizedInvitationTags()
        {
            m_InvitationTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.INVITATION", "You have been invited to a conference call.");
            m_JoinOptionsTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.JOIN_OPTIONS", "To join the call, you have the following options:");
            m_DialTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.DIAL_TAG", "Dial %p Ext %x and enter Conference ID %c followed by #");
            // For example, the default text becomes "Dial <CONFERENCE_PHONE_NUMBER> Ext
            // <BRIDGE_EXTENSION> and enter Conference ID <CONFERENCE_ID> followed by #".
            m_DialTag = m_DialTag.Replace("%p", "<CONFERENCE_PHONE_NUMBER>");
            m_DialTag = m_DialTag.Replace("%x", "<BRIDGE_EXTENSION>");
            m_DialTag = m_DialTag.Replace("%c", "<CONFERENCE_ID>");

            m_SecurityPinTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.SECURITY_PIN_TAG", "When prompted for the Security PIN, enter %S followed by #");
            m_SecurityPinTag = m_SecurityPinTag.Replace("%S", "<SECURITY_PIN>");

            m_HostPinTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.HOST_PIN_TAG", "Host PIN:");
            // The host PIN placeholder is added after the localized label with a single space.
            m_HostPinTag += " <HOST_PIN>";

            string callMeNowDisabled = "";


            if (m_Properties.ContainsKey("disable.callmenow.link"))
            {
                callMeNowDisabled = m_Properties["disable.callmenow.link"];
            }

            // Only the exact value "true" disables the option. Then m_CallMeNowTag is empty and
            // the option and link tag fields are not set.
            if (callMeNowDisabled != "true")
            {
                m_CallMeNowOptionTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.CALL_ME_OPTION_TAG", CONFERENCE_CALL_ME_OPTION_TAG);
                m_CallMeNowOptionTag += Environment.NewLine;
                m_CallMeNowLinkTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.CALL_ME_NOW_LINK_TAG", CONFERENCE_CALL_ME_NOW_LINK_TAG);
                m_CallMeNowLinkTag += " <CALL_ME_NOW_LINK>";
                // The option line and the link line are joined with a tab. The link line ends in
                // the <CALL_ME_NOW_LINK> placeholder.
                m_CallMeNowTag = m_CallMeNowOptionTag + "\t" + m_CallMeNowLinkTag;
            }
            else
            {
                m_CallMeNowTag = "";
            }
        }

        /// <summary>
        /// Maps each Outlook recurrence type to the server enum. Monthly and yearly map to the
        /// by-day variants, and the Nth forms map to the by-week variants.
        /// </summary>
        public BWConferenceRecurrenceType GetBWRecurrenceType(OlRecurrenceType olRecurType)
        {
            switch (olRecurType)
            {
                case OlRecurrenceType.olRecursDaily: return BWConferenceRecurrenceType.recurDaily;
                case OlRecurrenceType.olRecursMonthly: return BWConferenceRecurrenceType.recurMonthlyByDay;
                case OlRecurrenceType.olRecursMonthNth: return BWConferenceRecurrenceType.recurMonthlyByWeek;
                case OlRecurrenceType.olRecursWeekly: return BWConferenceRecurrenceType.recurWeekly;
                case OlRecurrenceType.olRecursYearly: return BWConferenceRecurrenceType.recurYearlyByDay;
                case OlRecurrenceType.olRecursYearNth: return BWConferenceRecurrenceType.recurYearlyByWeek;
            }
            // Any value not listed in the switch is sent as daily.
            return BWConferenceRecurrenceType.recurDaily; // should never happen
        }

        /// <summary>
        /// Writes the invitation into the appointment's Word editor: first the heading and dial
        /// line, then the call-me-now block and hyperlink, then the security PIN line. The later
        /// parts are placed by finding paragraphs that hold the dial text.
        /// </summary>
        public void insertFormattedInvitation(ref MeetMeAppointment MMAppt)
        {
            // The inspector's WordEditor is cast to a Word document, so this needs an appointment
            // whose body is edited through Word.
            Microsoft.Office.Interop.Word.Document wordDocument = (Microsoft.Office.Interop.Word.Document)MMAppt.AppointmentItem.GetInspector.WordEditor;
            Microsoft.Office.Interop.Word.Range range = wordDocument.Content;
            Microsoft.Office.Interop.Word.Paragraphs paragraphs = wordDocument.Paragraphs;
            string endOfLine = "\n";
            string invite;
            // The bridge phone number is formatted from the country code and national prefix
            // before it goes into the dial line.
            string formattedConferenceBridgePhoneNumber = GetFormattedPhoneNumber(MMAppt.m_BridgeDetails.m_BridgePhone, MMAppt.m_BridgeDetails.m_CountryCode, MMAppt.m_BridgeDetails.m_NationalPrefix);
            string conferenceId = MMAppt.m_CommonConferenceDetails.m_ConferenceId;
            string callMeNowOptionTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.CALL_ME_OPTION_TAG", CONFERENCE_CALL_ME_OPTION_TAG);
            string callMeNowLinkTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.CALL_ME_NOW_LINK_TAG", CONFERENCE_CALL_ME_NOW_LINK_TAG);
            // This block is built fresh from the localized strings each time, not from
            // m_CallMeNowTag, and it has its own tabs and line breaks.
            string callMeNowTag = "\n\t" + callMeNowOptionTag + "\n\t" + callMeNowLinkTag + "\n";
            // The heading and join-options text come from the tag fields that
            // LoadLocalizedInvitationTags set.
            string invitation = m_InvitationTag + System.Environment.NewLine + System.Environment.NewLine;
            invitation = invitation + m_JoinOptionsTag + System.Environment.NewLine;

            // In case there is no extension add
            string bridgeExtension = MMAppt.m_BridgeDetails.m_BridgeExtension;
            // If the appointment has no extension, the one in the handler's current MeetMe
            // appointment is used; it may also be null.
            if (bridgeExtension == null)
            {
                m_Logger.LogEvent("UserEventHandler::GetFormattedInvitation", "bridgeExtension", bridgeExtension, LogType.log_debug);
                OCICommandHandler handler = OCICommandHandler.GetInstance();
                m_Logger.LogEvent("UserEventHandler::m_BridgeExtension", "null?", bridgeExtension, LogType.log_debug);
                bridgeExtension = handler.getMeetMeAppt().m_BridgeDetails.m_BridgeExtension;
            }

            // check if the extension is still null and there is a "Ext" to be replaced
            if (bridgeExtension == null && invitation.Contains("Ext"))
            {
                invitation = invitation.Replace("Ext", "");
            }

            if (bridgeExtension == null && invitation.Contains("ext"))
            {
                invitation = invitation.Replace("ext", "");
            }



            invite = m_DialTag;
            invite = invite.Replace("<CONFERENCE_PHONE_NUMBER>", formattedConferenceBridgePhoneNumber);
            invite = invite.Replace("<CONFERENCE_ID>", conferenceId);
            // If the extension is still null, String.Replace with null removes the placeholder.
            // "Dial 555 Ext <BRIDGE_EXTENSION> and" becomes "Dial 555 Ext  and".
            invite = invite.Replace("<BRIDGE_EXTENSION>", bridgeExtension);
            invitation = invitation + "\t" + invite + System.Environment.NewLine;
            // InsertAfter on the whole content adds the heading and dial line at the end of the
            // existing body text.
            range.InsertAfter(invitation);

            string securityPin = null;
            string callMeNowDisabled = "";
            if (m_Properties.ContainsKey("disable.callmenow.link"))
            {
                callMeNowDisabled = m_Properties["disable.callmenow.link"];
            }
                // The call-me-now text is added unless the disable key is "true", when a link is
                // set.
                if (callMeNowDisabled != "true" && m_CallMeNowLink != null && m_CallMeNowLink.Length > 0)
                {
                    // The call-me block goes after the first paragraph that holds the filled dial
                    // text; the loop stops at the first match.
                    foreach (Paragraph paragraph in paragraphs)
                    {
                        if (FindAndExecute(paragraph.Range, invite))
                        {
                            paragraph.Range.InsertAfter(callMeNowTag);
                            break;
                        }
                    }

                    // The hyperlink target is taken from the conference's user details and passed
                    // by ref to Hyperlinks.Add as an object.
                    object address = MMAppt.m_ConferenceUserDetails.m_CallMeNowLink;
                    foreach (Paragraph paragraph in paragraphs)
                    {
                        if (FindAndExecute(paragraph.Range, callMeNowLinkTag))
                        {
                            // find the next range between colon 
                            // where link must be inserted
                            // no difference between FindAndExecute with empty string find text
                            // and Next for this case but this is safer
                            object missing = System.Reflection.Missing.Value;
                            Microsoft.Office.Interop.Word.Range linkRange = paragraph.Range.Next(ref missing, ref missing);
                            // If the next range matches the empty search, the link is placed on
                            // that range and the paragraph loop ends.
                            if (FindAndExecute(linkRange, String.Empty))
                            {
                                linkRange.Hyperlinks.Add(linkRange, ref address);
                                break;
                            }

                            // insert EOL - hot fix to remove the range text
                            // problem with insertion of link in just one run
                            // it will remove whole end and add new range
                            linkRange.InsertBefore(endOfLine);
                            // get range of text
                            linkRange = linkRange.Previous(ref missing, ref missing);
                            // add hyperlink to the range
                            linkRange.Hyperlinks.Add(linkRange, ref address,
                                ref missing, ref missing, ref missing, ref missing);
                            // The fallback path ends the loop too, so at most one hyperlink is
                            // added.
                            break;
                        }
                    }
                }

            // The PIN line is added only when the conference needs a security PIN.
            if (MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired)
            {
                securityPin = "\t" + m_SecurityPinTag + System.Environment.NewLine;
                // The placeholder is replaced with the conference's security PIN.
                securityPin = securityPin.Replace("<SECURITY_PIN>", MMAppt.m_OtherConferenceDetails.m_SecurityPin);
                // The PIN line is inserted after the same dial paragraph as the call-me block, so
                // it goes directly after the dial line.
                foreach (Paragraph paragraph in paragraphs)
                {
                    if (FindAndExecute(paragraph.Range, invite))
                    {
                        paragraph.Range.InsertAfter(securityPin);
                        break;
                    }
                }
            }
        }

    }
}
