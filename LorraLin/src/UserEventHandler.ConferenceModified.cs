/*
 * Handles edits to Outlook appointments that carry a conference. OnConferenceModified turns the
 * appointment into a MeetMeAppointment, checks the login context, flattens the Outlook recurrence
 * pattern into integer fields and sends one ModifyConference request through the OCICommandHandler
 * singleton; if the server refuses, it restores the appointment's saved values. Recurring series
 * are tracked in recurrencelist.xml, a list of SeriesList entries keyed by master conference and
 * bridge id, which the checkIfExceptionExist methods read, prune and rewrite. deleteOneDayEvent
 * removes an appointment's server conference, and three Word helpers run Find over a document or
 * range.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using System.Reflection;

namespace LorraLin
{
    public partial class UserEventHandler
    {
        /// <summary>
        /// Replaces every match of findText in the whole document and reports whether anything was
        /// found.
        /// </summary>
        private bool FindAndReplace(Microsoft.Office.Interop.Word.Document doc, object findText, object replaceWithText)
        {
            // Missing.Value fills each optional Word Find.Execute parameter the caller does not
            // set, so Word keeps its own default for it.
            object missing = Missing.Value;
            object replaceAll = WdReplace.wdReplaceAll;
            // A duplicate of the content range is searched so that doc.Content itself is not moved
            // or resized by the find.
            Microsoft.Office.Interop.Word.Range range = doc.Content.Duplicate;
            // The tenth argument is ReplaceWith and the eleventh is the Replace mode; passing
            // wdReplaceAll replaces every occurrence in one call.
            range.Find.Execute(ref findText, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref replaceWithText, ref replaceAll, ref missing, ref missing, ref missing, ref missing);
            // Reads Found after the replace-all, so true means at least one occurrence was found
            // and replaced.
            return range.Find.Found;
        }

        /// <summary>
        /// Plain find with no replacement; on a hit Word redefines the passed range to the matched
        /// text, so callers can work on the range afterwards.
        /// </summary>
        private bool FindAndExecute(Microsoft.Office.Interop.Word.Range range, object findText)
        {
            object missing = Missing.Value;
            // Every argument but the search text is left missing, so case, wildcard, direction and
            // wrap settings are Word's current defaults.
            return range.Find.Execute(ref findText, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
        }

        /// <summary>
        /// Same replace-all as FindAndReplace but limited to the caller's range, and it returns the
        /// result of Execute instead of Find.Found.
        /// </summary>
        private bool ReplaceRange(Microsoft.Office.Interop.Word.Range range, object findText, object replaceWithText)
        {
            object missing = Missing.Value;
            object replaceAll = WdReplace.wdReplaceAll;
            return range.Find.Execute(ref findText, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref replaceWithText, ref replaceAll, ref missing, ref missing, ref missing, ref missing);
        }

        /// <summary>
        /// Reads the stored moderator PIN from the MMCONFMODKEY user property and decrypts it with
        /// a fixed key string.
        /// </summary>
        public string GetModeratorPin(AppointmentItem AppointmentItem)
        {
            // Only ArgumentNullException is caught, such as when the property is absent and the
            // lookup yields null; any other decryption failure reaches the caller.
            try
            {
                string encryptedPin = AppointmentItemPropertiesHelper.GetUserPropertyValue(AppointmentItem, "MMCONFMODKEY");
                return BWEncryptDecrypt.DecryptString(encryptedPin, "ENCRYPTION_KEY_PLACEHOLDER");
            }
            catch (System.ArgumentNullException)
            {
            }
            // An empty string means no PIN could be read.
            return "";
        }

        /// <summary>
        /// This function is called when the MeetMe appointment is changed
        /// for an existing meeting. This function gets the updated appointment
        /// attributes and calls the conference webservice to update
        /// the conference on the BroadWorks system.
        /// </summary>
        /// <param name="AppointmentItem"></param>
        public void OnConferenceModified(ref AppointmentItem AppointmentItem, bool recurPropertyChanged = false)
        {
            // The pending deleted non-series appointment on OutlookInspector is cleared on every
            // modify, before any other check.
            if (OutlookInspector.m_DeletedNonSeriesAppointment != null)
                OutlookInspector.m_DeletedNonSeriesAppointment = null;

            // The Outlook major version is logged because later behaviour depends on the Outlook
            // object model.
            m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Enter", "Outlook Version " + m_iMajorVersion.ToString(), LogType.log_debug);

            // Builds the path of recurrencelist.xml in the roaming application data folder; it is
            // used later to keep series occurrence counts in step.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            path = System.IO.Path.Combine(path, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
            path = System.IO.Path.Combine(path, "conf");
            path = System.IO.Path.Combine(path, "recurrencelist.xml");
            // A null appointment resets the inspector's modified flag and ends the handler without
            // contacting the server.
            if (AppointmentItem == null)
            {
                OutlookInspector.m_Modified = false;
                return;
            }

            // The request goes to the server if the helper reports a conference change or the
            // caller says the recurrence changed; with neither, nothing happens.
            bool conferenceModified = AppointmentItemPropertiesHelper.IsAppointmentConferenceModified(AppointmentItem);
            if (!conferenceModified && !recurPropertyChanged)
            {
                m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Conference has not been modified", "", LogType.log_debug);
                return;
            }
               
            // Conference is modified - we will send the request over to the server and register 
            // error on the change event.
            m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Conference has been modified", "", LogType.log_debug);
            
            // Will work on the MeetMe message object directly.
            //Convert AppointmentItem to MeetMe object
            MeetMeAppointment mmItem = AppointmentItemPropertiesHelper.GetMeetMeApptFromOLAppt(ref AppointmentItem);
            // An empty conference id means the appointment maps to no conference, so the modified
            // flag is reset and nothing is sent.
            if (mmItem.m_CommonConferenceDetails.m_ConferenceId == "")
            {
                m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Empty meetme", "", LogType.log_debug);
                OutlookInspector.m_Modified = false;
                return;
            }

            // The live appointment, its location and its subject are copied onto the MeetMe object
            // so that later steps read the edited values.
            mmItem.AppointmentItem = AppointmentItem;
            mmItem.m_MeetingLocation = AppointmentItem.Location;
            mmItem.m_MeetingSubject = AppointmentItem.Subject;
            // Reservationless conferences have no server-side schedule to change; only the
            // appointment's user properties are rewritten from mmItem, and the handler returns.
            if (mmItem.m_CommonConferenceDetails.m_Type.CompareTo("Reservationless") == 0)
            {
                AppointmentItemPropertiesHelper.AddAllUserProperties(ref mmItem, true);
                return;
            }
            // OCICommandHandler is a shared singleton, so the login state checked here is the same
            // one used by the modify request below.
            OCICommandHandler Com = OCICommandHandler.GetInstance();
            // Being logged out is raised as an exception so the caller's change event can report
            // the failure.
            if (!Com.IsLoggedIn())
            {
                m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "User not logged in", "", LogType.log_debug);
                //Since we cannot modify the conection, we should return an error
                throw new System.Exception("User is not logged in. Cannot modify confernece details on the server.");
            }
                
            // When a meeting is being modified, we check the user id and the server address
            // in the current login context with the one in the conference object. If they are the same, we then
            // go ahead and modify the meeting, otherwise, return an error that the login context is different.
            if ((mmItem.m_ConferenceUserDetails.m_UserName != "") && (mmItem.m_ConferenceUserDetails.m_ServerAddress != ""))
            {
                // The comparison is ordinal and case-sensitive, and it runs only when both the
                // stored user name and the server address are non-empty; a mismatch in either
                // throws.
                if (!String.Equals(mmItem.m_ConferenceUserDetails.m_UserName, m_UserId))
                {
                    m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Application login context user is different", "In any case send the request to server.", LogType.log_debug);
                    throw new System.Exception("Application login context user is different");
                }
                else if (!String.Equals(mmItem.m_ConferenceUserDetails.m_ServerAddress, m_Address))
                {
                    m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Application login server context is different", "In any case send the request to server.", LogType.log_debug);
                    throw new System.Exception("Application login context server is different");
                }
            }
               
            // Conference has been modified 
            mmItem.m_CommonConferenceDetails.m_ConferenceTitle = AppointmentItem.Subject; //subject is inserted as title
            // The start time is sent in UTC, and Duration is the appointment length in minutes.
            mmItem.m_OtherConferenceDetails.m_ConferenceDateTime = AppointmentItem.Start.ToUniversalTime();
            mmItem.m_OtherConferenceDetails.m_Duration = AppointmentItem.Duration;

            // Each -1 marks a recurrence field as unused; only the fields that fit the pattern
            // type get real values below.
            BWConferenceRecurrenceType recurType = BWConferenceRecurrenceType.recurNone;
            int weekDays = -1; //bit mask representation of weekdays ( for weekly, daily and yearly )
            int dayOfMonth = -1; //-1 default invalid value
            int weekOfMonth = -1; //-1 default invalid value
            int month = -1; //-1 default invalid value
            int recurInterval = -1; //-1 default invalid value
            // The end date defaults to the start, so a non-recurring item sends its own day as the
            // end date.
            DateTime recurEndDate = AppointmentItem.Start;
            bool endNone = false;
            if (AppointmentItem.IsRecurring)
            {
                // NoEndDate, Interval and PatternEndDate are read for every recurring type before
                // the type-specific fields.
                RecurrencePattern recurPattern = AppointmentItem.GetRecurrencePattern();
                endNone = recurPattern.NoEndDate;
                recurInterval = recurPattern.Interval;
                recurEndDate = recurPattern.PatternEndDate;
                m_Logger.LogEvent("UserEventHandler::OnConferenceModified", recurPattern.Occurrences.ToString(), recurPattern.PatternEndDate.ToString(), LogType.log_debug);

                // The Outlook recurrence type is mapped to the server's recurrence enum.
                recurType = GetBWRecurrenceType(recurPattern.RecurrenceType);

                //If daily - do nothing.
                //If weekly - set the array of bits.
                //If monthly - set day of week
                //If monthnth, set Nth and Day of week
                //If yearly, set week of year. 
                //If yearnth, set Nth and DayOfWeek
                if (recurPattern.RecurrenceType == OlRecurrenceType.olRecursWeekly)
                {
                    // DayOfWeekMask is a bit flag set (Sunday 1, Monday 2, Tuesday 4, Wednesday 8
                    // and so on), so a Monday and Wednesday series sends 2 + 8 = 10.
                    weekDays = (int)recurPattern.DayOfWeekMask;
                }
                else if (recurPattern.RecurrenceType == OlRecurrenceType.olRecursMonthly)
                {
                    // Monthly by date sends only the day number, for example 15 for the fifteenth
                    // of every month.
                    dayOfMonth = recurPattern.DayOfMonth;
                }
                else if (recurPattern.RecurrenceType == OlRecurrenceType.olRecursMonthNth)
                {
                    // Instance is the nth week in the month; the second Tuesday of each month
                    // sends weekOfMonth 2 and weekDays 4.
                    weekOfMonth = recurPattern.Instance;
                    weekDays = (int)recurPattern.DayOfWeekMask;
                }
                else if (recurPattern.RecurrenceType == OlRecurrenceType.olRecursYearly)
                {
                    // Yearly by date sends day and month, for example 3 and 7 for the third of
                    // July.
                    dayOfMonth = recurPattern.DayOfMonth;
                    month = recurPattern.MonthOfYear;
                }
                else if (recurPattern.RecurrenceType == OlRecurrenceType.olRecursYearNth)
                {
                    // Yearly nth pattern combines week of month, weekday mask and month.
                    weekOfMonth = recurPattern.Instance;
                    weekDays = (int)recurPattern.DayOfWeekMask;
                    month = recurPattern.MonthOfYear;
                }
            }

            // The end date is cut to midnight, so an end of 14:30 on a given day is sent as 00:00
            // of that same day.
            recurEndDate = recurEndDate.Date;
            m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Will see if recurring one or not", "", LogType.log_debug); 
            // RecurrenceState tells a whole series (master) apart from a single occurrence or an
            // exception, and it decides which server call follows.
            Microsoft.Office.Interop.Outlook.OlRecurrenceState apptState = AppointmentItem.RecurrenceState;
            m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Recurring appointment", apptState.ToString(), LogType.log_debug);

            // For recurring event's single occurance , dont call modify master conference.
            // call as non-recurring conference 
            if (apptState == Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptException ||
                apptState == Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptOccurrence)
            {
                if (apptState == Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptException ||
                    apptState == Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptOccurrence)
                    recurType = BWConferenceRecurrenceType.recurNone;
                
                //call modifyconferenceOnOpen function
                modifyConferenceOnOpen(ref AppointmentItem, Com, ref mmItem, recurType, recurInterval, recurEndDate,
                    weekDays, dayOfMonth, weekOfMonth, month, endNone, false);

                // The occurrence or exception has gone through modifyConferenceOnOpen with
                // recurType forced to none, so the series-wide ModifyConference below is skipped.
                m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Recurring appointment modified for single occurence - Modify master conference will not be called. return", apptState.ToString(), LogType.log_debug);
                return;
            }
            else
            {
                // From here on the item is either a non-recurring appointment or the master of a
                // series.
                m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Recurring appointment not modified for single occurence - Modify conference is called.", apptState.ToString(), LogType.log_debug);

                // we come here only when recurring event "single appointment" or normal non-recurring event is modified. we dont come here for recurring event and occurence modification.
                // remove all exception list entries - if recurrence pattern is modified for a confernece
                if (apptState == OlRecurrenceState.olApptMaster)
                {
                    // When a master's recurrence pattern changed, its exception conferences are
                    // deleted on the server and removed from recurrencelist.xml before the series
                    // is sent again.
                    bool recurPatternChanged = AppointmentItemPropertiesHelper.IsAppointmentRecurringConferenceModified(AppointmentItem);
                    if (recurPatternChanged)
                    {
                        //delete exceptions in the exception-list for this conferenceId and bridgeId in the recurrenceList.xml file in %appdata%/dorlavex/
                        bool isExceptionDeleted = checkIfExceptionExistAndDelete(ref mmItem);
                        if (isExceptionDeleted)
                             m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Exceptions deleted - Modify conference is called.", apptState.ToString(), LogType.log_debug);
                    }
                }
            }
            
            // One request carries the conference details, the recurrence fields collected above
            // and the all-day flag; its boolean result picks the success or restore path.
            if (Com.ModifyConference(ref mmItem, m_UserId, recurType, recurInterval, recurEndDate,
                        weekDays, dayOfMonth, weekOfMonth, month, endNone,
                        AppointmentItem.AllDayEvent))
            {
                // The localized strings come from m_LanguageProperties, and the literal text is
                // the fallback when a key is missing.
                string header = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties,
                                "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                String message = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties,
                     "Application.CONFERENCE_MODIFIED", "Your conference has been modified with the changes in the appointment or the meeting");

                MessageBox.Show(message, header, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                //in case the recurrence pattern was changed, need to update recurrenceList.xml with the updated occurrences count
                if (AppointmentItem.IsRecurring && AppointmentItem.RecurrenceState == OlRecurrenceState.olApptMaster && AppointmentItemPropertiesHelper.IsRecurringApptOccurrenceCountModified(AppointmentItem) && File.Exists(path) && (new FileInfo(path).Length !=0))
                {
                    // The whole list is read, one matching entry is changed in memory, and the
                    // full list is written back.
                    List<SeriesList> list = Connect.ReadFromXmlFile<List<SeriesList>>(path);
                    int count = list.Count;
                    if (count > 0)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // An entry matches only when both the master conference id and the
                            // bridge id equal the modified conference's ids.
                            if (String.Equals(mmItem.m_CommonConferenceDetails.m_ConferenceId, list[i].masterConferenceId) && String.Equals(mmItem.m_BridgeDetails.m_BridgeId, list[i].masterBridgeId))
                            {
                                if (AppointmentItem.GetRecurrencePattern().NoEndDate)
                                {
                                    // A series with no end date is stored with the count 999
                                    // instead of an actual occurrence count.
                                    list[i].occurrenceCount = 999;
                                }
                                else
                                    list[i].occurrenceCount = AppointmentItem.GetRecurrencePattern().Occurrences;
                                break;
                            }
                        }
                        // The list is rewritten whenever it has entries, even if no entry matched.
                        WriteToXmlFile<List<SeriesList>>(path, list, false);
                    }
                }
                // On success the appointment's user properties are refreshed from mmItem so that
                // the next change is compared against the values just sent.
                AppointmentItemPropertiesHelper.AddAllUserProperties(ref mmItem, true);
            }
            else
            {
                // The localized error text is joined with the server's last error; the combined
                // string is then searched for a known error code.
                String message = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties,
                    "Application.SERVER_ERROR_MODIFY_CONFERENCE",
                    "Error modifying the audio conference");
                message = message + System.Environment.NewLine + Com.GetLastError();
                // errorConference is set before any return below, so it stays set on every failure
                // path.
                errorConference = true;
                //If conference has been removed then return
                // [Error 8715] Conference does not exist.
                UserProperty conferenceRemovedProperty = AppointmentItem.UserProperties.Find("ConferenceRemoved");
                // A ConferenceRemoved user property on the appointment means the conference is
                // gone, so nothing is restored.
                if (conferenceRemovedProperty != null)
                {
                    m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Conference does not exist", "", LogType.log_debug);
                    return;
                }
                else if (message.Contains("[Error 8715]"))
                {
                    m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Recurring appointment modified for master of a conference that does not exist", apptState.ToString(), LogType.log_debug);
                    return;
                }

                // The appointment is rolled back only when the conference details can be fetched
                // from the server again.
                if (Com.GetReservationlessConferenceDetails(ref mmItem, true))
                {
                    if (!AppointmentItem.AllDayEvent)
                    {
                        //Reset back to original values
                        IDictionary<string, string> propertyDict = AppointmentItemPropertiesHelper.returnProperty();
                        foreach (string key in propertyDict.Keys)
                        {
                            switch (key)
                            {
                                case "APPOINTMENTSUBJECT":
                                    AppointmentItem.Subject = propertyDict[key];
                                    break;
                                case "APPOINTMENTLOCATION":
                                    AppointmentItem.Location = propertyDict[key];
                                    break;
                                case "MMCONFTIMESTAMP":
                                    // The stored timestamp is converted to local time before it is
                                    // assigned to Start, since Start holds local time.
                                    AppointmentItem.Start = Convert.ToDateTime(propertyDict[key]).ToLocalTime();
                                    break;
                                case "MMDURATION":
                                    // For a series master the duration is restored on the
                                    // recurrence pattern; for any other item it is set on the
                                    // appointment.
                                    if (AppointmentItem.IsRecurring && AppointmentItem.RecurrenceState == OlRecurrenceState.olApptMaster)
                                    {
                                        // Convert.ToInt16 throws OverflowException for a stored
                                        // value above 32767 minutes and FormatException for text
                                        // that is not a number.
                                        AppointmentItem.GetRecurrencePattern().Duration = Convert.ToInt16(propertyDict[key]);
                                    }
                                    else
                                        AppointmentItem.Duration = Convert.ToInt16(propertyDict[key]);
                                    break;
                                // Recurrence pattern keys are recognised but not restored. Only
                                // the end date is written back, to the recurrence pattern.
                                case "RECURPATTERNTYPE":
                                    break;
                                case "RECURPATTERNINTERVAL":
                                    break;
                                case "RECURPATTERNENDDATE":
                                    // PatternEndDate is written on the recurrence pattern without
                                    // checking whether the appointment is recurring.
                                    AppointmentItem.GetRecurrencePattern().PatternEndDate = Convert.ToDateTime(propertyDict[key]);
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
                        // An all-day appointment has none of its stored values restored; only its
                        // all-day flag is turned off.
                        AppointmentItem.AllDayEvent = false;
                    }
                }
                // The failure path always ends here, so the block that follows runs only after
                // ModifyConference succeeded.
                return;
            }//else
            {
                //when an appt is modifed to recur and is saved causing an update to the pattern, we would add a recurrence list entry also at this time
                if (AppointmentItemPropertiesHelper.recurPatternModified)
                {                  
                    // The block runs only while the helper's static recurPatternModified flag is
                    // set, and the flag is cleared after the block in every case.
                    RecurrencePattern recur = AppointmentItem.GetRecurrencePattern();
                    int occur = 0;
                    if (AppointmentItem.GetRecurrencePattern().NoEndDate)
                    {
                        // A series with no end date is recorded with the count 999, the same value
                        // used in the update branch above.
                        occur = 999;
                    }
                    else
                        occur = recur.Occurrences;
                    m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Ocuurences", occur.ToString(), LogType.log_debug);

                    // A missing file, an empty file or a list with no entries each lead to a new
                    // file holding only this series' entry.
                    if (!File.Exists(path))
                    {
                        // A new entry starts with its ExceptionLists set to null.
                        List<SeriesList> list = new List<SeriesList>() { new SeriesList { masterConferenceId = mmItem.m_CommonConferenceDetails.m_ConferenceId, masterBridgeId = mmItem.m_BridgeDetails.m_BridgeId, occurrenceCount = occur, ExceptionLists = null } };
                        WriteToXmlFile<List<SeriesList>>(path, list, false);

                    }
                    else
                    {
                        bool found = false;
                        if (new FileInfo(path).Length == 0)
                        {
                            List<SeriesList> list = new List<SeriesList>() { new SeriesList { masterConferenceId = mmItem.m_CommonConferenceDetails.m_ConferenceId, masterBridgeId = mmItem.m_BridgeDetails.m_BridgeId, occurrenceCount = occur, ExceptionLists = null } };
                            WriteToXmlFile<List<SeriesList>>(path, list, false);
                        }
                        else
                        {
                            // A non-empty file is read in full so that an entry can be appended
                            // and the whole list saved again.
                            List<SeriesList> list = Connect.ReadFromXmlFile<List<SeriesList>>(path);
                            int count = list.Count;
                            if (count == 0)
                            {
                                // Per the comment below, a pattern change gives the appointment a
                                // new conference id, so the entry written is keyed by the current
                                // id in mmItem.
                                list = null;
                                //whenever a recur pattern is changed in an app, the confid is set to null in the appointment item, a new one is created, applied and is populated in the user props of this appt item
                                List<SeriesList> newSeriesLists = new List<SeriesList>() { new SeriesList { masterConferenceId = mmItem.m_CommonConferenceDetails.m_ConferenceId, masterBridgeId = mmItem.m_BridgeDetails.m_BridgeId, occurrenceCount = occur, ExceptionLists = null } };
                                WriteToXmlFile<List<SeriesList>>(path, newSeriesLists, false);
                            }
                            else
                            {
                                for (int i = 0; i < list.Count; i++)
                                {
                                    // This lookup matches on conference id alone, while the other
                                    // lookups in this class match on both conference and bridge
                                    // id.
                                    if (String.Equals(list[i].masterConferenceId, mmItem.m_CommonConferenceDetails.m_ConferenceId))
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                // An entry is appended and the file rewritten only when no entry
                                // has this conference id, so repeated saves do not create
                                // duplicates.
                                if (!found)
                                {
                                    list.Add(new SeriesList { masterConferenceId = mmItem.m_CommonConferenceDetails.m_ConferenceId, masterBridgeId = mmItem.m_BridgeDetails.m_BridgeId, occurrenceCount = occur, ExceptionLists = null });
                                    WriteToXmlFile<List<SeriesList>>(path, list, false);
                                }
                            }

                        }
                    }
                }
                //then set this boolean to false
                AppointmentItemPropertiesHelper.recurPatternModified = false;
            }
        }//OnConferenceModified

        /// <summary>
        /// deletes one day conference associated with the appointment
        /// </summary>
        /// <param name="AppointmentItem"></param>
        public void deleteOneDayEvent(ref AppointmentItem AppointmentItem)
        {
            // The try block turns any exception into a log entry or a silent return, so
            // deleteOneDayEvent never throws to its caller.
            try
            {
                // Appointments without a conference are ignored.
                if (!AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(AppointmentItem))
                {
                    return;
                }

                //Don't need to make a call for reservationless conferences - they are 
                //definitely not 1 day!
                string conferencetype = AppointmentItemPropertiesHelper.GetUserPropertyValue(AppointmentItem, "MMCONFTYPE");
                // The type string comes from the MMCONFTYPE user property; reservationless
                // conferences are never deleted here.
                if (conferencetype.CompareTo("Reservationless") == 0)
                    return;

                OCICommandHandler com = OCICommandHandler.GetInstance();
                // When the user is logged out the deletion is only logged and skipped, not raised
                // as an error.
                if (!com.IsLoggedIn())
                {
                    m_Logger.LogEvent("UserEventHandler::deleteOneDayEvent", "Unable to deleted conference. User not logged-in", "", LogType.log_information);
                    return;
                }
                
                // The bridge and conference ids come from the appointment's user properties, and
                // both are sent to DeleteConference.
                string m_ConferenceId = AppointmentItemPropertiesHelper.GetUserPropertyValue(AppointmentItem, "MMCONFID");
                string m_BridgeId = AppointmentItemPropertiesHelper.GetUserPropertyValue(AppointmentItem, "MMBRIDGEID");

                // A failed delete is logged with the server's last error and returns without
                // retrying.
                if (!com.DeleteConference(m_BridgeId, m_ConferenceId))
                {
                    m_Logger.LogEvent("UserEventHandler::deleteOneDayEvent", "Unable to deleted conference.", com.GetLastError(), LogType.log_error);
                    return;
                }

                m_Logger.LogEvent("UserEventHandler::deleteOneDayEvent", "Deleted the confernece associated with the meeting. " + m_BridgeId + "; ConferenceId: " + m_ConferenceId, "", LogType.log_debug);
                return;
            }
            catch (System.InvalidCastException ex1)
            {
                // An InvalidCastException ends the method without logging, while every other
                // exception is logged.
                return;
            }
            catch (System.Exception ex)
            {
                m_Logger.LogEvent("UserEventHandler::deleteOneDayEvent", "Exception", ex.Message, LogType.log_error);
                return;
            }

        }//deleteOneDayEvent

        /// <summary>
        /// Deletes, one by one, the exception conferences of the series whose master conference and
        /// bridge ids match mmItem, and returns true if at least one server delete succeeded.
        /// </summary>
        public bool checkIfExceptionExistAndDeleteException(ref MeetMeAppointment mmItem)
        {
            //function to delete exception in a recurring conference
            //search through the xml for masterconf id, get its details - search in exception list and delete the specific conference id using the conference delete command
            bool retVal = false;
            // Uses the same recurrencelist.xml path as OnConferenceModified.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            path = System.IO.Path.Combine(path, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
            path = System.IO.Path.Combine(path, "conf");
            path = System.IO.Path.Combine(path, "recurrencelist.xml");
            OCICommandHandler com = OCICommandHandler.GetInstance();
            // Being logged out returns false at once, before the file is looked at.
            if (!com.IsLoggedIn())
            {
                m_Logger.LogEvent("UserEventHandler::checkIfExceptionExistAndDelete", "Unable to deleted conference. User not logged-in", "", LogType.log_information);
                return false;
            }
            else if (System.IO.File.Exists(path))
            {
                // An empty file holds no series, so the method returns false without parsing it.
                if (new FileInfo(path).Length == 0)
                {
                    return retVal;
                }
                // The whole list is loaded, changed in memory and written back once at the end.
                List<SeriesList> list = Connect.ReadFromXmlFile<List<SeriesList>>(path);
                int count = list.Count;
                for (int i = 0; i < count; i++)
                {
                    string bridgeId = list[i].masterBridgeId;
                    string confId = list[i].masterConferenceId;
                    // A series matches only when both its master bridge id and its master
                    // conference id match.
                    if (String.Equals(mmItem.m_BridgeDetails.m_BridgeId, bridgeId) && String.Equals(mmItem.m_CommonConferenceDetails.m_ConferenceId, confId))
                    {
                        // The loop walks a copy of the exception list, so removing items from the
                        // stored list inside the loop does not shift the indexes being read.
                        List<ExceptionList> exceptionList = new List<ExceptionList>(list[i].ExceptionLists);
                        int cntException = exceptionList.Count;
                        for (int j = 0; j < cntException; j++)
                        {
                            string exceptionConfId = exceptionList[j].exceptionConfId;
                            string exceptionBridgeId = exceptionList[j].exceptionBridgeId;
            
                            m_Logger.LogEvent("UserEventHandler::checkIfExceptionExistAndDelete", "before delete.", cntException.ToString(), LogType.log_error);
                               
                          // An exception whose server delete fails is skipped with continue, so
                          // its entry stays in the stored list.
                          if (!com.DeleteConference(exceptionBridgeId, exceptionConfId))
                            {
                            m_Logger.LogEvent("UserEventHandler::checkIfExceptionExistAndDelete", "Unable to delete occurrence conference.", com.GetLastError(), LogType.log_error);
                            continue;
                            }
                            m_Logger.LogEvent("UserEventHandler::checkIfExceptionExistAndDelete", "Deleted the exception confernece associated with the meeting. " + exceptionBridgeId + "; ConferenceId: " + exceptionConfId, "", LogType.log_debug);
                            retVal = true;
                            // Only exceptions deleted on the server are removed from the stored
                            // list.
                            list[i].ExceptionLists.Remove(exceptionList[j]);

                        }
                        // Only the first matching series is processed.
                        break;
                    }
                }
               // The file is rewritten whenever it existed and was not empty, even if no series
               // matched.
               WriteToXmlFile<List<SeriesList>>(path, list, false);
            }
            return retVal;
        }

        /// <summary>
        /// Same series lookup as the mmItem overload, but the master ids are passed in directly,
        /// for example a series' ids from before its conference id changed.
        /// </summary>
        public bool checkIfExceptionExistAndDelete(string oldConferenceId, string oldBridgeId)
        {
            //function to delete exception in a recurring conference
            //search through the xml for masterconf id, get its details - search in exception list and delete the specific conference id using the conference delete command
            bool retVal = false;
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            path = System.IO.Path.Combine(path, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
            path = System.IO.Path.Combine(path, "conf");
            path = System.IO.Path.Combine(path, "recurrencelist.xml");
           OCICommandHandler com = OCICommandHandler.GetInstance();
            // A logged-out user gets false and the file is left unchanged.
            if (!com.IsLoggedIn())
            {
                m_Logger.LogEvent("UserEventHandler::checkIfExceptionExistAndDelete", "Unable to deleted conference. User not logged-in", "", LogType.log_information);
                return false;
            }
            else if (System.IO.File.Exists(path))
            {
                // An empty file is treated as no series and returns false.
                if (new FileInfo(path).Length == 0)
                {
                    return retVal;
                }
                List<SeriesList> list = Connect.ReadFromXmlFile<List<SeriesList>>(path);
                int count = list.Count;
                for (int i = 0; i < count; i++)
                {
                    string bridgeId = list[i].masterBridgeId;
                    string confId = list[i].masterConferenceId;
                    // The passed bridge id and conference id must both match a series' master ids.
                    if (String.Equals(oldBridgeId, bridgeId) && String.Equals(oldConferenceId, confId))
                    {
                        // The loop reads the stored list directly, and nothing is removed from it
                        // during the loop.
                        List<ExceptionList> exceptionList = list[i].ExceptionLists;
                        int cntException = exceptionList.Count;
                        for (int j = 0; j < cntException; j++)
                        {
                            string exceptionConfId = exceptionList[j].exceptionConfId;
                            string exceptionBridgeId = exceptionList[j].exceptionBridgeId;

                            m_Logger.LogEvent("UserEventHandler::checkIfExceptionExistAndDelete", "before delete.", cntException.ToString(), LogType.log_error);

                            // Each exception conference is deleted on the server; a failure is
                            // logged and the loop moves on to the next entry.
                            if (!com.DeleteConference(exceptionBridgeId, exceptionConfId))
                            {
                                m_Logger.LogEvent("UserEventHandler::checkIfExceptionExistAndDelete", "Unable to delete occurrence conference.", com.GetLastError(), LogType.log_error);
                                continue;
                            }
                            m_Logger.LogEvent("UserEventHandler::checkIfExceptionExistAndDelete", "Deleted the exception confernece associated with the meeting. " + exceptionBridgeId + "; ConferenceId: " + exceptionConfId, "", LogType.log_debug);
                            // retVal turns true after the first successful delete and stays true.
                            retVal = true;
                        }
                        // After the loop the matched series' exception list is emptied.
                        list[i].ExceptionLists.Clear();
                        break;
                    }
                }
                // The whole list is written back once, after the search.
                WriteToXmlFile<List<SeriesList>>(path, list, false);
            }
            return retVal;
        }

        /// <summary>
        /// Same as the overload above, but the master ids come from mmItem's bridge and conference
        /// details; OnConferenceModified calls this one when a master's pattern changes.
        /// </summary>
        public bool checkIfExceptionExistAndDelete(ref MeetMeAppointment mmItem)
        {
            //function to delete exception in a recurring conference
            //search through the xml for masterconf id, get its details - search in exception list and delete the specific conference id using the conference delete command
            bool retVal = false;
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            path = System.IO.Path.Combine(path, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
            path = System.IO.Path.Combine(path, "conf");
            path = System.IO.Path.Combine(path, "recurrencelist.xml");
           OCICommandHandler com = OCICommandHandler.GetInstance();
            // The login check comes first, so being logged out returns false without touching the
            // file.
            if (!com.IsLoggedIn())
            {
                m_Logger.LogEvent("UserEventHandler::checkIfExceptionExistAndDelete", "Unable to deleted conference. User not logged-in", "", LogType.log_information);
                return false;
            }
            else if (System.IO.File.Exists(path))
            {
                // An empty file is treated as no series and returns false.
                if (new FileInfo(path).Length == 0)
                {
                    return retVal;
                }
                List<SeriesList> list = Connect.ReadFromXmlFile<List<SeriesList>>(path);
                int count = list.Count;
                for (int i = 0; i < count; i++)
                {
                    string bridgeId = list[i].masterBridgeId;
                    string confId = list[i].masterConferenceId;
                    // The series is found by mmItem's bridge id and conference id.
                    if (String.Equals(mmItem.m_BridgeDetails.m_BridgeId, bridgeId) && String.Equals(mmItem.m_CommonConferenceDetails.m_ConferenceId, confId))
                    {
                        List<ExceptionList> exceptionList = list[i].ExceptionLists;
                        int cntException = exceptionList.Count;
                        for (int j = 0; j < cntException; j++)
                        {
                            string exceptionConfId = exceptionList[j].exceptionConfId;
                            string exceptionBridgeId = exceptionList[j].exceptionBridgeId;

                            m_Logger.LogEvent("UserEventHandler::checkIfExceptionExistAndDelete", "before delete.", cntException.ToString(), LogType.log_error);

                            // Each listed exception conference is deleted on the server; a failed
                            // delete is logged and the loop continues.
                            if (!com.DeleteConference(exceptionBridgeId, exceptionConfId))
                            {
                                m_Logger.LogEvent("UserEventHandler::checkIfExceptionExistAndDelete", "Unable to delete occurrence conference.", com.GetLastError(), LogType.log_error);
                                continue;
                            }
                            m_Logger.LogEvent("UserEventHandler::checkIfExceptionExistAndDelete", "Deleted the exception confernece associated with the meeting. " + exceptionBridgeId + "; ConferenceId: " + exceptionConfId, "", LogType.log_debug);
                            // True here means at least one exception was deleted on the server.
                            retVal = true;
                        }
                        // After the loop the matched series' exception list is emptied.
                        list[i].ExceptionLists.Clear();
                        break;
                    }
                }
                // The file is rewritten once, after the search.
                WriteToXmlFile<List<SeriesList>>(path, list, false);
            }
            return retVal;
        }

        /// <summary>
        /// Reports whether mmItem's conference is recorded as an exception of any series in
        /// recurrencelist.xml; it reads the file but never changes it and needs no login.
        /// </summary>
        public bool checkIfExceptionExist(ref MeetMeAppointment mmItem)
        {
            bool retVal = false;
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            path = System.IO.Path.Combine(path, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
            path = System.IO.Path.Combine(path, "conf");
            path = System.IO.Path.Combine(path, "recurrencelist.xml");
            // A missing or empty file means no exceptions are recorded, so the result is false.
            if (System.IO.File.Exists(path))
            {
                if (new FileInfo(path).Length == 0)
                {
                    return retVal;
                }
                List<SeriesList> list = Connect.ReadFromXmlFile<List<SeriesList>>(path);
                int count = list.Count;
                // Every series is scanned, not only one master, because the item's own ids are
                // compared against the exception entries.
                for (int i = 0; i < count; i++)
                {
                    List<ExceptionList> exceptionList = list[i].ExceptionLists;
                    int cntException = exceptionList.Count;
                    for (int j = 0; j < cntException; j++)
                    {
                        string exceptionConfId = exceptionList[j].exceptionConfId;
                        string exceptionBridgeId = exceptionList[j].exceptionBridgeId;
                        string exceptionTitle = exceptionList[j].exceptionTitle;

                        // An exception matches only when both its conference id and its bridge id
                        // equal mmItem's.
                        if (String.Equals(mmItem.m_CommonConferenceDetails.m_ConferenceId, exceptionConfId) && String.Equals(mmItem.m_BridgeDetails.m_BridgeId, exceptionBridgeId))
                        {
                            retVal = true;
                            // The break leaves only the inner loop; the outer loop keeps scanning,
                            // but retVal stays true once set.
                            break;
                        }
                    }
                }
            }
            // False when the file is missing or empty, or when no exception entry in any series
            // matches.
            return retVal;
        }
       }//class
}//namespace
