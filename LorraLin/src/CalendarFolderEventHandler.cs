using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;

namespace LorraLin
{
    public partial class CalendarFolderEventHandler
    {
        /// <summary>
        /// Source of the current selection read by OnPropertyChange, and of the Application used in
        /// the constructor to reach the MAPI namespace.
        /// </summary>
        private Explorer                    m_Explorer;
        /// <summary>
        /// Supplies localized strings, settings, the user id and the conference modify and
        /// invitation calls. OnFolderItemChange and OnFolderItemAdd test it for null, while
        /// OnPropertyChange and deleteAppointmentItem use it without a test.
        /// </summary>
        private UserEventHandler            m_UserEventHandler;
        /// <summary>
        /// Callback that OnAppointmentItemDelete invokes after the item is unmonitored. It is
        /// public and not assigned in this class, so whoever creates the handler sets it.
        /// </summary>
        public OnAppointmentItemDeleted     m_OnAppointmentItemDeleted;
        private List<MonitoredFolder>       m_MonitoredFolders = new List<MonitoredFolder>();
        private List<Items> m_MonitoredItemsList = new List<Items>();
        private MeetMeLogger                m_Logger = MeetMeLogger.GetInstance();
        public static bool exceptionAdded = false;
        /// <summary>
        /// Static, so shared by every instance. OnPropertyChange sets it after creating a
        /// conference for a moved occurrence, and clears it after a later successful modify of an
        /// exception that is already recorded.
        /// </summary>
        public static bool exceptionAddedByPaste = false;
        /// <summary>
        /// Serializes OnPropertyChange, so two property notifications cannot run the
        /// check-then-create sequence for an occurrence at the same time.
        /// </summary>
        private object                      m_LockObject = new object();
        private MonitoredMeetMeConferences  m_MonitoredMeetMeConferences = new MonitoredMeetMeConferences();
        /// <summary>
        /// Start text and conference id of the last occurrence deletion that confirmToDelete
        /// accepted. Because they are static, a repeat notification for the same deletion is
        /// rejected even when it arrives through another instance.
        /// </summary>
        private static string apptDateTimeLast;
        private static string occConfIdLast;

        /// <summary>
        /// Stores its collaborators, then starts monitoring the default calendar. A null MAPI
        /// namespace is logged and the handler is left with no monitored folder. An exception while
        /// getting or monitoring the calendar is logged as a warning and swallowed, so construction
        /// does not fail at that step.
        /// </summary>
        public CalendarFolderEventHandler(Explorer Explorer, UserEventHandler EventHandler)
        {
            m_Logger.LogEvent("CalendarFolderEventHandler::CalendarFolderEventHandler", "Create Calendar Folder Event Handler", "", LogType.log_debug);

            m_UserEventHandler           = EventHandler;
            m_Explorer                   = Explorer;

            NameSpace outlookNamespace = Explorer.Application.GetNamespace("MAPI");

            if( null == outlookNamespace)
            {
                m_Logger.LogEvent("CalendarFolderEventHandler::CalendarFolderEventHandler", "OUtlook namepace is null", "", LogType.log_error);
                return;
            }

            try
            {
                MAPIFolder calendarFolder = outlookNamespace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);

                if(null != calendarFolder)
                {
                    MonitorMeetMeItemsInFolder(calendarFolder);
                }

            }
            catch(System.Exception ex)
            {
                m_Logger.LogEvent("CalendarFolderEventHandler::CalendarFolderEventHandler", "Exception", ex.Message, LogType.log_warning);
            }

        }
        /// <summary>
        /// Has the signature of Outlook's Explorer BeforeItemPaste event. Setting Cancel to true
        /// blocks the paste. Cancel is set only when a single pasted item is an exception of a
        /// recurring conference appointment, or when Outlook reports that the pasted instance no
        /// longer exists.
        /// </summary>
        private void Item_BeforeItemPaste(ref Object ClipboardContent, MAPIFolder Target, ref bool Cancel)
        {
            // A paste clears any pending single-occurrence deletion, so the next item change does
            // not treat it as a deletion to confirm.
            OutlookInspector.m_DeletedNonSeriesAppointment = null; 
            m_Logger.LogEvent("CalendarFolderEventHandler::Item_BeforeItemPaste", "Call Item_BeforeItemPaste", "", LogType.log_debug);
            try
            {
                Selection itemSelection = ClipboardContent as Selection;
                // A selection of several items is let through without a check. Selection is
                // 1-based, so [1] is the only item.
                if (itemSelection.Count == 1)
                {
                    AppointmentItem paste = itemSelection[1] as AppointmentItem;
                    
                    // Plain occurrences (olApptOccurrence) fall through and are pasted. Only
                    // olApptException is checked against the conference properties.
                    if (paste.RecurrenceState != OlRecurrenceState.olApptNotRecurring)
                    {
                        if (OlRecurrenceState.olApptException == paste.RecurrenceState)
                        {
                            bool isMeetMeApptPaste = AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(paste);
                            if (!isMeetMeApptPaste)
                            {
                                // An exception that carries no conference details is pasted as
                                // usual.
                                return;
                            }
                            else
                            {
                                string caption = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                                string message = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.SINGLEOCURRENCE_MODIFIED", "This is an occurrence or exception to the Series. Please Open and modify to make any changes.");

                                MessageBox.Show(message, caption,
                                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                // Cancel is a ref parameter, so this stops Outlook from completing
                                // the paste after the user has seen the message.
                                Cancel = true;
                            }
                        }
                    }

                }
            }
            catch(System.Exception e)
            {
                // Matched on the exact English error text. Any other exception is swallowed and
                // the paste goes ahead with Cancel unchanged.
                if (e.Message == "You changed one of the recurrences of this item, and this instance no longer exists. Close any open items and try again.")
                {
                    MessageBox.Show("exception?");
                    string caption = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                    string message = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.SINGLEOCURRENCE_MODIFIED", "This is an occurrence or exception to the Series. Please Open and modify to make any changes.");

                    MessageBox.Show(message, caption,
                                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Answers whether the item's conference is already recorded as an exception of some
        /// series. It scans every series in recurrencelist.xml for an exception whose conference id
        /// and bridge id both equal the item's. A missing or zero-length file gives false. Example:
        /// with recorded exceptions {conf 7, bridge B} and {conf 9, bridge B}, an item with conf 9
        /// and bridge B gives true, while conf 9 with bridge C gives false.
        /// </summary>
        public static bool checkIfExceptionExist(ref MeetMeAppointment mmItem)
        {
            bool exceptionExist = false;
            string file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            file = Path.Combine(file, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
            file = Path.Combine(file, "conf");
            file = Path.Combine(file, "recurrencelist.xml");

            if (File.Exists(file))
            {   
                FileInfo finfo = new FileInfo(file);
                // A zero-length file is treated as an empty list and is not deserialized.
                if (finfo.Length == 0)
                {
                    return false;
                }

                List<SeriesList> MasterDetailsList = Connect.ReadFromXmlFile<List<SeriesList>>(file);
                //loop through the master list to find if exception exist within each series-items
                for (int series = 0; series < MasterDetailsList.Count; series++)
                {
                    List<ExceptionList> exList = MasterDetailsList[series].ExceptionLists;
                    for (int exception = 0; exception < exList.Count; exception++)
                    {
                        string confId = exList[exception].exceptionConfId;
                        string bridgeId = exList[exception].exceptionBridgeId;
                        string conftitle = exList[exception].exceptionTitle;

                        if (string.Equals(mmItem.m_CommonConferenceDetails.m_ConferenceId, confId) && string.Equals(mmItem.m_BridgeDetails.m_BridgeId, bridgeId))
                        {
                            exceptionExist = true;
                            // The break leaves only the inner loop. Later series are still
                            // scanned, but exceptionExist stays true.
                            break;
                        }
                    }
                }
            }

            return exceptionExist;
        }

        /// <summary>
        /// Records the item's new conference as an exception of the series keyed by oldConfId and
        /// oldBridgeId, the master ids captured before the conference was created. Nothing is
        /// written when the file does not exist. If a matching series exists, the exception is
        /// appended to it. Otherwise a new series entry, with occurrenceCount taken from the
        /// recurrence pattern, is added only when the pattern has no end date. A series with an end
        /// date and no entry leaves a non-empty file unchanged.
        /// </summary>
        public static void addException(ref AppointmentItem appt, ref MeetMeAppointment mmItem, string oldConfId, string oldBridgeId)
        {
            string file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            file = Path.Combine(file, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
            file = Path.Combine(file, "conf");
            file = Path.Combine(file, "recurrencelist.xml");

            bool alreadyExist = false;
            RecurrencePattern rPattern = appt.GetRecurrencePattern();

            if (System.IO.File.Exists(file))
            {
                FileInfo finfo = new FileInfo(file);
                // An empty file is replaced by a list with one series keyed by the old master ids,
                // holding the new conference as its exception.
                if (finfo.Length == 0)
                {
                    List<SeriesList> MasterDetailsList = new List<SeriesList>
                    {
                        new SeriesList
                        {
                            masterConferenceId = oldConfId,
                            masterBridgeId = oldBridgeId,
                            occurrenceCount = rPattern.Occurrences,
                            ExceptionLists = new List<ExceptionList>()
                            {
                                new ExceptionList
                                {
                                    exceptionBridgeId = mmItem.m_BridgeDetails.m_BridgeId,
                                    exceptionConfId = mmItem.m_CommonConferenceDetails.m_ConferenceId,
                                    exceptionTitle = mmItem.m_CommonConferenceDetails.m_ConferenceTitle
                                }
                            }
                        }
                    };
                    // The method returns right after writing the new one-series list. The matching
                    // and no-end-date rules below never see an empty file, so here a series with
                    // an end date is recorded too.
                    UserEventHandler.WriteToXmlFile<List<SeriesList>>(file, MasterDetailsList, false);
                    return;
                }

                // From here on, the file holds XML. The list is read in full, changed in memory
                // and written back in full.
                List<SeriesList> MasterDetailsLists = Connect.ReadFromXmlFile<List<SeriesList>>(file);

                for (int i = 0; i < MasterDetailsLists.Count; i++)
                {
                    // A series matches only when both master ids match. An entry with the same
                    // conference id on another bridge counts as a different series.
                    if (string.Equals(MasterDetailsLists[i].masterConferenceId, oldConfId)
                            && string.Equals(oldBridgeId, MasterDetailsLists[i].masterBridgeId))
                    {
                        alreadyExist = true;
                        MasterDetailsLists[i].ExceptionLists.Add(new ExceptionList() { exceptionBridgeId = mmItem.m_BridgeDetails.m_BridgeId, exceptionConfId = mmItem.m_CommonConferenceDetails.m_ConferenceId, exceptionTitle = mmItem.m_CommonConferenceDetails.m_ConferenceTitle });
                        UserEventHandler.WriteToXmlFile<List<SeriesList>>(file, MasterDetailsLists, false);
                        // Only the first matching series receives the exception, and it is written
                        // once.
                        break;
                    }
                }
                // Example: a weekly series with no end date and no entry gets a new entry; a
                // series that ends after 10 occurrences and has no entry is not recorded by this
                // branch.
                if (!alreadyExist && rPattern.NoEndDate)
                {
                    // A non-empty list read from the file is extended. An empty list is replaced
                    // by a fresh one-series list.
                    if (MasterDetailsLists.Count > 0)
                    {
                        MasterDetailsLists.Add(new SeriesList
                        {
                            masterConferenceId = oldConfId,
                            masterBridgeId = oldBridgeId,
                            occurrenceCount = rPattern.Occurrences,
                            ExceptionLists = new List<ExceptionList>()
                        {
                            new ExceptionList
                            {
                                exceptionBridgeId = mmItem.m_BridgeDetails.m_BridgeId,
                                exceptionConfId = mmItem.m_CommonConferenceDetails.m_ConferenceId,
                                exceptionTitle = mmItem.m_CommonConferenceDetails.m_ConferenceTitle
                            }
                        }
                        });
                        UserEventHandler.WriteToXmlFile<List<SeriesList>>(file, MasterDetailsLists, false);
                    }
                    else
                    {
                        // When the file holds an empty list, the new entry is keyed by the old
                        // master ids, as in the empty-file case.
                        List<SeriesList> listtoWriteOnto = new List<SeriesList>
                         {
                             new SeriesList
                             {
                                 masterConferenceId = oldConfId,
                                 masterBridgeId = oldBridgeId,
                                 occurrenceCount = rPattern.Occurrences,
                                 ExceptionLists = new List<ExceptionList>()
                             {
                                 new ExceptionList
                                 {
                                     exceptionBridgeId = mmItem.m_BridgeDetails.m_BridgeId,
                                     exceptionConfId = mmItem.m_CommonConferenceDetails.m_ConferenceId,
                                     exceptionTitle = mmItem.m_CommonConferenceDetails.m_ConferenceTitle
                                 }
                             }
                             }
                         };
                        UserEventHandler.WriteToXmlFile<List<SeriesList>>(file, listtoWriteOnto, false);
                    }
                }
            }

        }
        /// <summary>
        /// Maps Outlook's recurrence types to the server's. Monthly becomes by-day and MonthNth
        /// becomes by-week, and Yearly and YearNth map the same way. Each of the six named Outlook
        /// values has a case, so the daily default is reached only by a value outside the enum.
        /// </summary>
        public BWConferenceRecurrenceType GetBWRecurrenceType(OlRecurrenceType olRecurType)
        {
            switch (olRecurType)
            {
                case OlRecurrenceType.olRecursDaily:
                    return BWConferenceRecurrenceType.recurDaily;
                case OlRecurrenceType.olRecursMonthly:
                    return BWConferenceRecurrenceType.recurMonthlyByDay;
                case OlRecurrenceType.olRecursMonthNth:
                    return BWConferenceRecurrenceType.recurMonthlyByWeek;
                case OlRecurrenceType.olRecursWeekly:
                    return BWConferenceRecurrenceType.recurWeekly;
                case OlRecurrenceType.olRecursYearly:
                    return BWConferenceRecurrenceType.recurYearlyByDay;
                case OlRecurrenceType.olRecursYearNth:
                    return BWConferenceRecurrenceType.recurYearlyByWeek;
                default:
                    return BWConferenceRecurrenceType.recurDaily;
            }            
        }

        /// <summary>
        /// Has the signature of an item PropertyChange event. When the start of the single selected
        /// occurrence or exception changes, the moved instance is given a conference of its own. If
        /// checkIfExceptionExist already finds it in recurrencelist.xml, that conference is
        /// modified. Otherwise a new one is added, the invitation text is rewritten, and the
        /// conference is recorded with addException under the master's ids. The method runs under
        /// m_LockObject and throws when the user is not logged in.
        /// </summary>
        private void OnPropertyChange(string name)
        {
            lock (m_LockObject)
            {
                // Only a one-item selection and the StartInStartTimeZone property are handled. Any
                // other property name returns without work.
                if ((m_Explorer.Selection.Count == 1) && (name == "StartInStartTimeZone"))
                {
                    m_Logger.LogEvent("CalendarFolderEventHandler::Item_BeforeItemPaste", "Item selection", "", LogType.log_debug);
                    AppointmentItem apptItem = (m_Explorer.Selection[1] as AppointmentItem);
                    // Only a moved occurrence or exception gets a conference of its own here; a
                    // single meeting or a series has its conference modified when it is saved.
                    if (apptItem == null || (apptItem.RecurrenceState != OlRecurrenceState.olApptOccurrence && apptItem.RecurrenceState != OlRecurrenceState.olApptException))
                        return;
                    
                    MeetMeAppointment mmItem = AppointmentItemPropertiesHelper.GetMeetMeApptFromOLAppt(ref apptItem);
                    mmItem.m_MeetingLocation = apptItem.Location;
                    mmItem.m_MeetingSubject = apptItem.Subject;
                    // Reservationless conferences get no server call. Only AddAllUserProperties
                    // runs, with the refreshed location and subject.
                    if (mmItem.m_CommonConferenceDetails.m_Type.CompareTo("Reservationless") == 0)
                    {
                        AppointmentItemPropertiesHelper.AddAllUserProperties(ref mmItem,true);
                        return;
                    }

                    OCICommandHandler ociHandler = OCICommandHandler.GetInstance();
                    if (!ociHandler.IsLoggedIn())
                    {
                        m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "User not logged in", "", LogType.log_debug);
                        // The exception propagates to whatever raised the event, and the lock is
                        // released on the way out. No message box is shown.
                        throw new System.Exception("User is not logged in. Cannot modify confernece details on the server.");
                    }

                    mmItem.m_CommonConferenceDetails.m_ConferenceTitle = apptItem.Subject;
                    mmItem.m_OtherConferenceDetails.m_ConferenceDateTime = apptItem.Start;
                    mmItem.m_OtherConferenceDetails.m_Duration = apptItem.Duration;

                    // The moved instance is sent as a one-off conference: recurNone, -1 in every
                    // recurrence field, and bNoEndDate false.
                    BWConferenceRecurrenceType bwRecurrenceType = BWConferenceRecurrenceType.recurNone;
                    int dayOfWeekMask = -1;
                    int dayOfMonth = -1;
                    int nMonthlyWeekOfMonth = -1;
                    int monthOfYear = -1;
                    int nRecurInterval = -1;
                    DateTime dateChange = apptItem.Start; 
                    bool bNoEndDate = false;
                    // Only the date is kept. A start at 14:30 yields midnight of the same day.
                    dateChange = dateChange.Date;
                    bwRecurrenceType = BWConferenceRecurrenceType.recurNone;

                    // A recorded exception means this instance already has its own conference, so
                    // that conference is modified and no second one is created.
                    bool exceptionAlreadyExist = checkIfExceptionExist(ref mmItem);
                    if (exceptionAlreadyExist)
                    {
                        m_Logger.LogEvent("OnPropertyChange", "Exception exist", "", LogType.log_debug);
                        // The last argument passes false. On failure nothing is shown or logged,
                        // and the item is not saved.
                        if (ociHandler.ModifyConference(ref mmItem, m_UserEventHandler.m_UserId, bwRecurrenceType, nRecurInterval, dateChange, dayOfWeekMask, dayOfMonth, nMonthlyWeekOfMonth, monthOfYear, bNoEndDate, false))
                        {
                            string strCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                            string strMessage = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.CONFERENCE_MODIFIED", "Your conference has been modified with the changes in the appointment or the meeting");

                            MessageBox.Show(strMessage, strCaption,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            AppointmentItemPropertiesHelper.AddAllUserProperties(ref mmItem, true);
                            apptItem.Save();
                            // Clears the flag that the create branch below sets.
                            if (exceptionAddedByPaste)
                            {
                                exceptionAddedByPaste = false;
                            }
                        }
                    }
                    else
                    {
                        m_Logger.LogEvent("OnPropertyChange", "Exception does not exist", "", LogType.log_debug);
                        // The master's ids are captured before AddConference, which takes mmItem
                        // by ref, so addException can key the series entry by them.
                        string oldConfId = mmItem.m_CommonConferenceDetails.m_ConferenceId;
                        string oldBridgeId = mmItem.m_BridgeDetails.m_BridgeId;
                        if (ociHandler.AddConference(ref mmItem))
                        {
                            
                            string strCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                            string strMessage = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.CONFERENCE_CREATED_MESSAGE", "The requested conference has been created.");

                            // The moderator PIN label reads the language table directly by key,
                            // without the fallback text that the other strings use.
                            strMessage = strMessage + System.Environment.NewLine;
                            strMessage = strMessage + m_UserEventHandler.m_LanguageProperties["Application.MODERATOR_PIN"] + " " + mmItem.m_CommonConferenceDetails.m_ModeratorPin;

                            // The host URL stays empty when the setting is missing or holds null.
                            string strHostUrl = "";
                            if (m_UserEventHandler.m_Properties.ContainsKey("moderator.client.url"))
                            {
                                strHostUrl = m_UserEventHandler.m_Properties["moderator.client.url"];
                                if (strHostUrl == null)
                                    strHostUrl = "";
                            }
                            MessageBox.Show(strMessage, strCaption,
                                                         MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            // The invitation text goes through Word only when the setting is
                            // exactly the text true. Any other value, or no setting at all, uses
                            // the non-Word path.
                            string m_usingWord = "";
                            if (m_UserEventHandler.m_Properties.ContainsKey("using.msoffice.word"))
                            {
                                m_usingWord = m_UserEventHandler.m_Properties["using.msoffice.word"];
                            }
                            if(m_usingWord == "true")
                            {
                                Microsoft.Win32.RegistryKey myKey =
                                    Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Computer\HKEY_CURRENT_USER\Software\Microsoft\Office\Word");

                                m_UserEventHandler.InsertConferenceInvitationText(ref mmItem, strHostUrl, false, false);
                            }
                            else
                            {
                                m_UserEventHandler.InsertConferenceInvitationTextNoWord(ref mmItem, strHostUrl, false, true);
                            }
                            // The exception is recorded only after the conference exists on the
                            // server and the invitation text has been inserted, so a failed
                            // AddConference leaves the file unchanged.
                            addException(ref apptItem, ref mmItem, oldConfId, oldBridgeId);
                            exceptionAddedByPaste = true;
                            AppointmentItemPropertiesHelper.AddAllUserProperties(ref mmItem, true);
                            // AddAllUserProperties and then Save persist the conference details on
                            // the Outlook item. Both branches call them in this order.
                            apptItem.Save();
                        }
                        else
                        {
                            // On failure the server's last error is appended to the message.
                            // Nothing is recorded and the item is not saved.
                            string strMessage = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.SERVER_ERROR_CREATE_CONFERENCE", "Error creating the audio conference");
                            strMessage = strMessage + System.Environment.NewLine;
                            strMessage = strMessage + ociHandler.GetLastError();
                            string strCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                            m_Logger.LogEvent("CalendarFolderEventHandler::OnPropertyChange", "AddConference failed", strMessage, LogType.log_debug);
                            MessageBox.Show(strMessage, strCaption,
                                                         MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return;
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Has the signature of Explorer BeforeFolderSwitch. Only folders whose default item type
        /// is appointments are passed to MonitorMeetMeItemsInFolder. Cancel is never set, so the
        /// switch goes ahead.
        /// </summary>
        private void OnFolderSwitch(object NewFolder, ref bool Cancel)
        {
            MAPIFolder folder = (MAPIFolder)NewFolder;
            if (folder.DefaultItemType != OlItemType.olAppointmentItem)
                return;
            MonitorMeetMeItemsInFolder(folder);
        }

        /// <summary>
        /// Callback type for m_OnAppointmentItemDeleted.
        /// </summary>
        public delegate void OnAppointmentItemDeleted(AppointmentItem AppointmentItem);
        /// <summary>
        /// Has the signature of an item BeforeDelete event. Non-appointments are ignored. For an
        /// appointment, the item is unmonitored before the callback runs. Cancel is never set, so
        /// the delete is not blocked, and every exception is swallowed.
        /// </summary>
        public void OnAppointmentItemDelete(object Item, ref bool Cancel) 
        {
            m_Logger.LogEvent("CalendarFolderEventHandler::OnAppointmentItemDelete", "Enter", "", LogType.log_debug);

            AppointmentItem appointmentItem = null;


            try
            {
                appointmentItem = AppointmentItemPropertiesHelper.GetIfAppointmentItem(Item);
                if (null == appointmentItem)
                {
                    return;
                }

                m_Logger.LogEvent("CalendarFolderEventHandler::OnAppointmentItemDelete", "Call OnAppointmentItemDeleted", "", LogType.log_debug);

                UnmonitorAppointmentItem(appointmentItem, false);
                m_OnAppointmentItemDeleted(appointmentItem);
            }
            catch (InvalidCastException)
            {
                // do nothing...
            }
            catch (System.Exception)
            {
                // "Item as AppointmentItem" failed because this item could not be cast as such.
                // E.g: This is an email item being modified.
                return;
            }
        }

        /// <summary>
        /// Has the signature of Items ItemChange. It first settles any pending single-occurrence
        /// deletion. Then, for a conference appointment, it hands the change to
        /// OnConferenceModified while the item is unmonitored. Unmonitoring happens only after the
        /// early returns, and every path after it, including the catch, monitors the item again.
        /// </summary>
        private void OnFolderItemChange(object Item)
        {
            AppointmentItem appointmentItem = AppointmentItemPropertiesHelper.GetIfAppointmentItem(Item);

            // The pending deletion is checked before the null test below, so it is handled even
            // when the changed item is not an appointment. deleteOnConfirm works from the static
            // pending appointment, not from the item passed to it.
            if (OutlookInspector.m_DeletedNonSeriesAppointment != null)
            {
                bool confirm = false;
                confirm = confirmToDelete(OutlookInspector.m_DeletedNonSeriesAppointment);
                m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemChange", "Should delete appointment:" + confirm, "", LogType.log_debug);
                if (confirm)
                {
                    deleteOnConfirm(appointmentItem);
                }
            }
            m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemChange","Enter", "", LogType.log_debug);
            if(null == appointmentItem)
            {
                m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemChange", "Appointment item is null", "", LogType.log_debug);
                return;
            }
            try
            {

                bool isMeetMeConfAppt = AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(appointmentItem);
                if (!isMeetMeConfAppt)
                {

                    m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemChange", "Not a Meet Me Confernece Appointment", "", LogType.log_debug);
                    return;
                }

                m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemChange", "Application.ProductVersion", System.Windows.Forms.Application.ProductVersion, LogType.log_debug);
                Version myVersion = new Version(System.Windows.Forms.Application.ProductVersion);

                // For product major version 15 or later, a change event is skipped unless the item
                // was modified within the last 2 seconds or has not been modified since creation.
                // Example: an item last modified 5 s ago and created earlier returns here; one
                // modified 1 s ago proceeds.
                if (myVersion.Major >= 15) // 15.0.4420.1017
                {
                    DateTime createDateTime = appointmentItem.CreationTime;
                    DateTime lastModifyDateTime = appointmentItem.LastModificationTime;

                    double tsLastModified = (DateTime.Now - lastModifyDateTime).TotalSeconds;

                    if ((tsLastModified > 2.0) && (createDateTime != lastModifyDateTime))
                    {
                        m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemChange", "Not Invoked", tsLastModified.ToString(), LogType.log_debug);
                        return;
                    }

                }


                OlRecurrenceState recurState = appointmentItem.RecurrenceState;
                m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemChange","m_appointmentOpen:" + UserEventHandler.m_appointmentOpen, "", LogType.log_debug);
                UnmonitorAppointmentItem(appointmentItem, false);

                // While the static UserEventHandler.m_appointmentOpen is true, the server is not
                // contacted here. The item is only monitored again, with false.
                if ((m_UserEventHandler != null) && (UserEventHandler.m_appointmentOpen == false))
                {
                    m_UserEventHandler.OnConferenceModified(ref appointmentItem, false);
                    MonitorAppointmentItem(appointmentItem, true);
                }
                else
                {
                    m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemChange", "Call monitor", "", LogType.log_debug);
                    MonitorAppointmentItem(appointmentItem, false);
                }
                
                // Reset after every change that reaches this point, whichever branch ran.
                UserEventHandler.m_appointmentDelete = false;
            }
            catch (System.Exception ex)
            {
                // A failed modification is logged, and the item is monitored again.
                m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemChange", "Exception", ex.Message, LogType.log_error);
                MonitorAppointmentItem(appointmentItem, true);
                return;
            }
        }
        /// <summary>
        /// Has the signature of Items ItemAdd. For a conference appointment whose details are
        /// reported as modified, the change goes to OnConferenceModified and any pending
        /// single-occurrence deletion is dropped. Every conference appointment is then monitored
        /// with true, including after an exception.
        /// </summary>
        private void OnFolderItemAdd(object Item)
        {
            m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemAdd", "Enter", "", LogType.log_debug);

            AppointmentItem appointmentItem = AppointmentItemPropertiesHelper.GetIfAppointmentItem(Item);

            if (null == appointmentItem)
            {
                m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemAdd", "AppointmentItem is null", "", LogType.log_debug);
                return;
            }

            try
            {
                // Check the usert properties. We are only filtering Meet Me conference appoitments in this handler.
                bool isMeetMeConfAppt = AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(appointmentItem);
                if (!isMeetMeConfAppt)
                {
                    m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemAdd", "Not a Meet Me Conference AppointmentItem", "", LogType.log_debug);
                    return;
                }

                m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemAdd", "Call Monitor", "", LogType.log_debug);
                bool modified = AppointmentItemPropertiesHelper.IsAppointmentConferenceModified(appointmentItem);
                if (modified)
                {
                    if (m_UserEventHandler != null)
                    {
                        m_UserEventHandler.OnConferenceModified(ref appointmentItem, false);
                    }
                    // Dropping the pending deletion here keeps the next item change from treating
                    // this as a deleted occurrence.
                    OutlookInspector.m_DeletedNonSeriesAppointment = null;
                }
                MonitorAppointmentItem(appointmentItem, true);
            }
            catch(System.Exception ex)
            {
                // A failed modification is logged, and the item is monitored all the same.
                m_Logger.LogEvent("CalendarFolderEventHandler::OnFolderItemAdd", "Exception", ex.Message, LogType.log_error);
                MonitorAppointmentItem(appointmentItem, true);
                return;
            }
        }

        /// <summary>
        /// Deletes the server conference behind a conference appointment and leaves the Outlook
        /// item itself alone. It returns without deleting for non-appointments, non-conference
        /// items, Reservationless conferences, a logged-out user and m_noDelete. Unless
        /// deleteWholeSeries is true, it also skips plain occurrences and exceptions not recorded
        /// in recurrencelist.xml. The ids come from the MMCONFID and MMBRIDGEID user properties.
        /// </summary>
        private void deleteAppointmentItem(ref AppointmentItem Item, bool deleteWholeSeries=false)
        {
            m_Logger.LogEvent("deleteAppointmentItem", "", "", LogType.log_information);
            try
            {
                AppointmentItem appointmentItem = AppointmentItemPropertiesHelper.GetIfAppointmentItem(Item);

                if (null == appointmentItem)
                {

                    m_Logger.LogEvent("deleteAppointmentItem", "Not an AppointmentItem", "", LogType.log_information);
                    return;
                }
                bool isMeetMeConfAppt = AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(appointmentItem);
                if (!isMeetMeConfAppt)
                {
                    return;
                }

                string conferenceType = AppointmentItemPropertiesHelper.GetUserPropertyValue(appointmentItem, "MMCONFTYPE");
                // Reservationless conferences are not deleted on the server.
                if (conferenceType.CompareTo("Reservationless") == 0)
                    return;

                // Check if this user is logged in.
                OCICommandHandler ociHandler = OCICommandHandler.GetInstance();
                if (!ociHandler.IsLoggedIn())
                {
                    m_Logger.LogEvent("deleteAppointmentItem", "Unable to deleted conference. User not logged-in", "", LogType.log_information);
                    return;
                }


                OlRecurrenceState recurstate = appointmentItem.RecurrenceState;
                // Plain occurrences are skipped unless deleteWholeSeries is set. deleteOnConfirm
                // and appointments_ItemRemove set it when they remove the last counted occurrence
                // of a series.
                if (recurstate == OlRecurrenceState.olApptOccurrence && !deleteWholeSeries)
                {
                    m_Logger.LogEvent("deleteAppointmentItem", "No need to delete occurrence", "return", LogType.log_information);
                    return;

                }

                MeetMeAppointment mmItem = AppointmentItemPropertiesHelper.GetMeetMeApptFromOLAppt(ref appointmentItem);
                //code to make sure to not delete when exception still exists
                if ((recurstate == OlRecurrenceState.olApptException) && !deleteWholeSeries)
                {
                    
                    // Location, subject, start and duration are copied in before the lookup, but
                    // checkIfExceptionExist compares only the conference and bridge ids.
                    mmItem.m_MeetingLocation = appointmentItem.Location;
                    mmItem.m_MeetingSubject = appointmentItem.Subject;
                    mmItem.m_CommonConferenceDetails.m_ConferenceTitle = appointmentItem.Subject;
                    mmItem.m_OtherConferenceDetails.m_ConferenceDateTime = appointmentItem.Start;
                    mmItem.m_OtherConferenceDetails.m_Duration = appointmentItem.Duration;
                    bool exist = checkIfExceptionExist(ref mmItem);
                    if (!exist)
                    {
                        m_Logger.LogEvent("deleteAppointmentItem", "Exception does not exist", "", LogType.log_information);
                        return;
                    }
                }

                // Checked after the exception lookup and before any server call.
                if (m_UserEventHandler.m_noDelete)
                {
                    m_Logger.LogEvent("deleteAppointmentItem", "Should not delete newly created one", "", LogType.log_information);
                    return;
                }
                string conferenceId = AppointmentItemPropertiesHelper.GetUserPropertyValue(appointmentItem, "MMCONFID");
                string bridgeId = AppointmentItemPropertiesHelper.GetUserPropertyValue(appointmentItem, "MMBRIDGEID");

                // If we couldn't delete the conference. Just exit this function. The Item will be deleted.
                if (false == ociHandler.DeleteConference(bridgeId, conferenceId))
                {
                    m_Logger.LogEvent("deleteAppointmentItem", "Unable to deleted conference.", ociHandler.GetLastError(), LogType.log_error);
                }
                else
                {
                    m_Logger.LogEvent("deleteAppointmentItem", "Deleted the conferenece associated with the meeting. " + bridgeId + "; ConferenceId: " + conferenceId, appointmentItem.RecurrenceState.ToString() + appointmentItem.IsConflict.ToString() + appointmentItem.IsRecurring.ToString(), LogType.log_debug);
                    // After a successful server delete of an exception, it is also passed to
                    // checkIfExceptionExistAndDeleteException on the UserEventHandler. A failed
                    // delete skips this call.
                    if (appointmentItem.RecurrenceState == OlRecurrenceState.olApptException)
                    {
                        m_UserEventHandler.checkIfExceptionExistAndDeleteException(ref mmItem);
                    }
                }
                
                    
                
                
            }
            catch (InvalidCastException)
            {
                // do nothing...
            }
            catch (System.Exception)
            {
                // "Item as AppointmentItem" failed because this item could not be cast as such.
                // E.g: This is an email item being modified.
                return;
            }
        }

        /// <summary>
        /// Decides whether the pending single-occurrence deletion really happened and has not been
        /// acted on yet. It asks the series pattern for an occurrence at the pending item's start;
        /// success means the instance still exists, so the answer is false. Only an error whose
        /// message says the instance no longer exists gives true, and only when the start text or
        /// the conference id differs from the last accepted pair, which is then stored.
        /// </summary>
        private bool confirmToDelete(object sender)
        {
            string location = OutlookInspector.m_DeletedNonSeriesAppointment.Location;
            int colonIndex = location.LastIndexOf(':');
            // The conference id is the text starting two characters after the last colon of the
            // location. Example: for "Room A: 4711" the colon is at index 6, so Substring(8)
            // yields "4711".
            string occ_conferenceId = location.Substring(colonIndex + 2);

            // The start is kept as ToString text. It is parsed back for GetOccurrence, and the
            // same text is compared with apptDateTimeLast.
            string apptDateTime = OutlookInspector.m_DeletedNonSeriesAppointment.Start.ToString();
            bool toDelete;
            try
            {
                m_Logger.LogEvent("confirmToDelete | apptDateTime:", apptDateTime, "", LogType.log_debug);
                RecurrencePattern rPattern = OutlookInspector.m_DeletedNonSeriesAppointment.GetRecurrencePattern();
                AppointmentItem occurrence = rPattern.GetOccurrence(DateTime.Parse(apptDateTime));
                //just to test to see if that occurrence still exist
                toDelete = false;
            }
            catch (System.Exception ex)
            {
                m_Logger.LogEvent("confirmToDelete", ex.Message, "", LogType.log_debug);
                // Example: the first failure for start S and id 4711 returns true; a repeat for S
                // and 4711 returns false; S with 4712 returns true again.
                if (ex.Message.Contains("this instance no longer exists") && apptDateTimeLast != apptDateTime)
                {
                    occConfIdLast = occ_conferenceId;
                    apptDateTimeLast = apptDateTime;
                    toDelete = true;
                }
                else if (ex.Message.Contains("this instance no longer exists") && apptDateTimeLast == apptDateTime && occConfIdLast != occ_conferenceId)
                {
                    occConfIdLast = occ_conferenceId;
                    apptDateTimeLast = apptDateTime;
                    toDelete = true;
                }
                else
                {
                    toDelete = false;
                }
            }
            return toDelete;
        }

        /// <summary>
        /// Acts on a confirmed deletion of one occurrence. It deletes that occurrence's server
        /// conference through deleteAppointmentItem. It then finds the series in recurrencelist.xml
        /// whose masterConferenceId equals the id parsed from the parent appointment's location,
        /// counts one occurrence down and drops the first exception with the occurrence's id. The
        /// pending field is cleared at the end, even when the file is missing or empty.
        /// </summary>
        private void deleteOnConfirm(object sender)
        {
            if (OutlookInspector.m_DeletedNonSeriesAppointment != null)
            {
                deleteAppointmentItem(ref OutlookInspector.m_DeletedNonSeriesAppointment);
                // The occurrence's Parent is cast to the series' master appointment. Both ids are
                // parsed from locations with the same after-last-colon rule that confirmToDelete
                // uses.
                AppointmentItem recAppt = (AppointmentItem)OutlookInspector.m_DeletedNonSeriesAppointment.Parent;
                string location = recAppt.Location;
                int colonIndex = location.LastIndexOf(':');
                string masterConfId = location.Substring(colonIndex + 2);

                location = OutlookInspector.m_DeletedNonSeriesAppointment.Location;
                colonIndex = location.LastIndexOf(':');
                string occConfId = location.Substring(colonIndex + 2);
                m_Logger.LogEvent("deleteOnConfirm", "occConfId" + occConfId + "masterConfId", masterConfId, LogType.log_debug);

                string file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                file = Path.Combine(file, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
                file = Path.Combine(file, "conf");
                file = Path.Combine(file, "recurrencelist.xml");

                if (File.Exists(file))
                {
                    FileInfo finfo = new FileInfo(file);
                    if (finfo.Length != 0)
                    {
                        m_Logger.LogEvent("deleteOnConfirm", "Not null", "", LogType.log_debug);
                        List<SeriesList> MasterDetailsLists = Connect.ReadFromXmlFile<List<SeriesList>>(file);

                        for (int i = 0; i < MasterDetailsLists.Count; i++)
                        {
                            m_Logger.LogEvent("deleteOnConfirm", "Not null", "conf" + MasterDetailsLists[i].masterConferenceId + "count" + MasterDetailsLists[i].occurrenceCount, LogType.log_debug);
                            // Series are matched on masterConferenceId alone, whereas addException
                            // also requires the bridge id.
                            if (MasterDetailsLists[i].masterConferenceId.CompareTo(masterConfId) == 0)
                            {
                                m_Logger.LogEvent("deleteOnConfirm", "Not null", "" + MasterDetailsLists[i].occurrenceCount, LogType.log_debug);
                                // Example: occurrenceCount 3 becomes 2 and the entry stays; 1
                                // becomes 0, which triggers the whole-series deletion below.
                                MasterDetailsLists[i].occurrenceCount = MasterDetailsLists[i].occurrenceCount - 1;
                                var exList = MasterDetailsLists[i].ExceptionLists;

                                // Count is read once into exceptionCount. That holds only because
                                // the loop breaks right after the one Remove, so it never reads
                                // past the shortened list.
                                for (int j = 0, exceptionCount = exList.Count; j < exceptionCount; j++)
                                {
                                    string exceptionConfId = exList[j].exceptionConfId;
                                    if (string.Equals(occConfId, exceptionConfId))
                                    {
                                        MasterDetailsLists[i].ExceptionLists.Remove(exList[j]);
                                        break;
                                    }
                                }
                                if (MasterDetailsLists[i].occurrenceCount == 0)
                                {
                                    // With deleteWholeSeries set to true, deleteAppointmentItem
                                    // deletes the master's conference without the occurrence and
                                    // exception checks.
                                    deleteAppointmentItem(ref recAppt, true);
                                    // Removing the entry while indexing does no harm, because the
                                    // loop breaks right after the write.
                                    MasterDetailsLists.Remove(MasterDetailsLists[i]);
                                }
                                UserEventHandler.WriteToXmlFile<List<SeriesList>>(file, MasterDetailsLists, false);
                                break;
                            }
                        }

                    }
                }
                // Cleared last, so this deletion is not confirmed again on the next item change.
                OutlookInspector.m_DeletedNonSeriesAppointment = null;
            }
        }

        /// <summary>
        /// Performs the same bookkeeping as deleteOnConfirm for the pending deleted occurrence, but
        /// without the confirmToDelete step: the server delete, the occurrence count-down, the
        /// exception removal, the whole-series delete at zero, and clearing the pending field.
        /// </summary>
        private void appointments_ItemRemove()
        {
            if (OutlookInspector.m_DeletedNonSeriesAppointment != null)
            {
                deleteAppointmentItem(ref OutlookInspector.m_DeletedNonSeriesAppointment);
                // The master appointment comes from the occurrence's Parent. Its location supplies
                // the series key, and the occurrence's location supplies the exception id.
                AppointmentItem recAppt = (AppointmentItem)OutlookInspector.m_DeletedNonSeriesAppointment.Parent;
                string location = recAppt.Location;
                int colonIndex = location.LastIndexOf(':');
                string masterConfId = location.Substring(colonIndex + 2);

                location = OutlookInspector.m_DeletedNonSeriesAppointment.Location;
                colonIndex = location.LastIndexOf(':');
                string occConfId = location.Substring(colonIndex + 2);
                m_Logger.LogEvent("appointments_ItemRemove", "occConfId"+ occConfId + "masterConfId", masterConfId, LogType.log_debug);

                string file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                file = Path.Combine(file, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
                file = Path.Combine(file, "conf");
                file = Path.Combine(file, "recurrencelist.xml");

                if (File.Exists(file))
                {
                    FileInfo finfo = new FileInfo(file);
                    if (finfo.Length != 0)
                    {
                        m_Logger.LogEvent("appointments_ItemRemove", "Not null", "", LogType.log_debug);
                        List<SeriesList> MasterDetailsLists = Connect.ReadFromXmlFile<List<SeriesList>>(file);

                        for (int i = 0; i < MasterDetailsLists.Count; i++)
                        {
                            m_Logger.LogEvent("appointments_ItemRemove", "Not null", "conf"+MasterDetailsLists[i].masterConferenceId + "count" + MasterDetailsLists[i].occurrenceCount, LogType.log_debug);
                            if (MasterDetailsLists[i].masterConferenceId.CompareTo(masterConfId) == 0)
                            {
                                m_Logger.LogEvent("appointments_ItemRemove", "Not null", "" + MasterDetailsLists[i].occurrenceCount, LogType.log_debug);
                                // Example: a count of 2 becomes 1 and the entry is kept. Only a
                                // count that reaches exactly 0 removes the series.
                                MasterDetailsLists[i].occurrenceCount = MasterDetailsLists[i].occurrenceCount - 1;
                                var exList = MasterDetailsLists[i].ExceptionLists;

                                // Count is read once into exceptionCount. That holds only because
                                // the loop breaks right after the one Remove.
                                for (int j = 0, exceptionCount = exList.Count; j < exceptionCount; j++)
                                {
                                    string exceptionConfId = exList[j].exceptionConfId;
                                    if (string.Equals(occConfId, exceptionConfId))
                                    {
                                        MasterDetailsLists[i].ExceptionLists.Remove(exList[j]);
                                        break;
                                    }
                                }
                                if (MasterDetailsLists[i].occurrenceCount == 0)
                                {
                                    // Deletes the master's conference once no counted occurrences
                                    // remain, then drops the series entry before the list is
                                    // written back.
                                    deleteAppointmentItem(ref recAppt, true);
                                    MasterDetailsLists.Remove(MasterDetailsLists[i]);
                                }
                                UserEventHandler.WriteToXmlFile<List<SeriesList>>(file, MasterDetailsLists, false);
                                break;
                            }
                        }

                    }
                }
                // Cleared whether or not a series entry matched, so the same deletion is not
                // processed twice.
                OutlookInspector.m_DeletedNonSeriesAppointment = null;
            }
        }
    }
}
