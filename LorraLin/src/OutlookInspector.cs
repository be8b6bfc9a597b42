using System;
using System.Collections.Generic;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using System.IO;
 



namespace LorraLin 
{
    /// <summary>
    /// OutlookInspector maps to an Outlook Inspector object i.e. A window containing an appointment
    /// all the events related to the window are defined here.
    /// </summary>
    internal class OutlookInspector
    {

        //* Define members for the variables;
        private Outlook.Inspector m_Window;
        /// <summary>
        /// Refreshed from the inspector's CurrentItem on every write, so it follows the item being
        /// saved rather than the one present when this object was built.
        /// </summary>
        private Outlook.AppointmentItem m_AppointmentItem;
        private UserEventHandler m_EventHandler;
        private MeetMeLogger m_Logger;
        /// <summary>
        /// Static, so the flag is shared by every open inspector window, not kept per window; it is
        /// set on a conference write and never cleared in this class.
        /// </summary>
        public static bool m_Modified;
        /// <summary>
        /// Set by OnAppointmentDelete only when a single occurrence or exception of a series is
        /// deleted, and reset to null at the start of every conference write.
        /// </summary>
        public static Outlook.AppointmentItem m_DeletedNonSeriesAppointment;    // deleted occurrence or exception of a series.
        public static Outlook.AppointmentItem deletedAppointmentItem;    // deleted appt item.
        public static bool appointmentSaved = false;

        // Define the events
        public event EventHandler Close;
        public event EventHandler<InvalidateEventArgs> InvalidateControl;

        // Whether the item was a conference when the window opened, and whether it was saved since.
        private bool m_HadConference;
        private bool m_Saved;

        /// <summary>
        /// Wraps an inspector window holding an appointment and hooks the item's and the window's
        /// events.
        /// </summary>
        /// <param name="inspector">The inspector window.</param>
        /// <param name="handler">The event handler that talks to the server.</param>
        public OutlookInspector(Outlook.Inspector inspector, UserEventHandler handler)
        {
            m_Window = inspector;
            m_AppointmentItem = inspector.CurrentItem as Outlook.AppointmentItem;
            m_EventHandler = handler;
            m_Logger = MeetMeLogger.GetInstance();
            m_HadConference = AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(m_AppointmentItem);

            m_AppointmentItem.Write += new Outlook.ItemEvents_10_WriteEventHandler(m_AppointmentItem_Write);
            m_AppointmentItem.Write += new Outlook.ItemEvents_10_WriteEventHandler(m_AppointmentItem_Saved);
            m_AppointmentItem.PropertyChange += new Outlook.ItemEvents_10_PropertyChangeEventHandler(m_AppointmentItem_PropertyChange);
            m_AppointmentItem.BeforeDelete += new Outlook.ItemEvents_10_BeforeDeleteEventHandler(OnAppointmentDelete);
            ((Outlook.InspectorEvents_10_Event)m_Window).Close += new Outlook.InspectorEvents_10_CloseEventHandler(m_Window_Close);
        }

        private void m_AppointmentItem_Saved(ref bool Cancel)
        {
            m_Saved = true;
        }

        /// <summary>
        /// Unhooks the window's events, deletes the conference made in this window for an item that
        /// was never saved, and raises Close.
        /// </summary>
        private void m_Window_Close()
        {
            m_Logger.LogEvent("OutlookInspector::Close", "Window closed", "Saved: " + m_Saved.ToString(), LogType.log_debug);
            m_AppointmentItem.Write -= new Outlook.ItemEvents_10_WriteEventHandler(m_AppointmentItem_Write);
            m_AppointmentItem.Write -= new Outlook.ItemEvents_10_WriteEventHandler(m_AppointmentItem_Saved);
            m_AppointmentItem.PropertyChange -= new Outlook.ItemEvents_10_PropertyChangeEventHandler(m_AppointmentItem_PropertyChange);
            m_AppointmentItem.BeforeDelete -= new Outlook.ItemEvents_10_BeforeDeleteEventHandler(OnAppointmentDelete);
            ((Outlook.InspectorEvents_10_Event)m_Window).Close -= new Outlook.InspectorEvents_10_CloseEventHandler(m_Window_Close);

            if (!m_Saved && !m_HadConference)
                deleteNewConfOnNoSave();

            if (Close != null)
                Close(this, EventArgs.Empty);
        }

        /// <summary>
        /// The AppointmentItem_PropertyChange event is fired on the modification of a property
        /// of a conference appointment; the properties of interest are picked out here.
        /// </summary>
        /// <param name="Name">The name of the property.</param>
        private void m_AppointmentItem_PropertyChange(string Name)
        {
            //* We only care about the property change for postponing.
            if (AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(m_AppointmentItem) == false)
                return;

            // Every case only breaks, so a property change currently has no effect beyond the
            // conference check above.
            switch (Name)
            {
                case "StartInStartTimeZone":
                case "Duration":
                case "Start":
                case "End":
                    break;
                case "Subject":
                    break;
            }
        }

        /// <summary>
        /// Handles the fact that when an appointment is going to be saved.
        /// </summary>
        /// <param name="Cancel">Whether to continue with this or not.</param>
        private void m_AppointmentItem_Write(ref bool Cancel)
        {
           // Exceptions are logged and swallowed so a failure to sync with the server never
           // cancels or interrupts Outlook's save.
           try
            {
               //* Forget the occurrence deleted before this write.
                m_DeletedNonSeriesAppointment = null;

                //* Get the outlook appointment object.
                m_AppointmentItem = m_Window.CurrentItem as Outlook.AppointmentItem;
                // CurrentItem can be a non-appointment item; the cast yields null then and nothing
                // is tracked.
                if (m_AppointmentItem == null)
                    return;

                //* If it's not a MeetMe appoitnment then we're not intersetd.
                if (AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(m_AppointmentItem) == false)
                    return;

                //* Track the modified state.
                m_Modified = true;

                //* Pass the modified conference on to the event handler.
                m_Logger.LogEvent("OutlookInspector", "AppointmentItem_Write", CalendarFolderEventHandler.exceptionAdded.ToString() + CalendarFolderEventHandler.exceptionAddedByPaste.ToString(), LogType.log_debug);

                if (m_EventHandler != null)
                {
                    // The static flag is false only while OnConferenceModified runs, so other code
                    // reading it can tell it is running inside this write; it is not restored if
                    // that call throws.
                    UserEventHandler.m_appointmentWrite = false;
                    m_EventHandler.OnConferenceModified(ref m_AppointmentItem,false);
                    UserEventHandler.m_appointmentWrite = true;
                }
            }
            catch (System.Exception ex)
            {
                m_Logger.LogEvent("OutlookInspector",
                    "AppointmentItem_Write Exception: ",
                    ex.Message, LogType.log_debug);
            }

        }
       /// <summary>
       /// Handles deletion of a conference meeting. A whole series or a single meeting has its
       /// conference deleted on the server; an occurrence or exception is only recorded in
       /// m_DeletedNonSeriesAppointment. Every exception is swallowed and the Cancel flag is never
       /// set, so the delete always goes ahead.
       /// </summary>
       public void  OnAppointmentDelete(object Item, ref bool Cancel)
        {
            m_Logger.LogEvent("OutlookInspector::OnAppointmentItemDelete", "Enter", "", LogType.log_information);

            Outlook.AppointmentItem appointment = null;
            try
            {
                //* Get the outlook appointment object.
                appointment = AppointmentItemPropertiesHelper.GetIfAppointmentItem(Item);
                if (appointment == null)
                    return;
                //* If it's not a MeetMe appoitnment then we're not intersetd.
                if (AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(appointment) == false)
                    return;

                m_Logger.LogEvent("OutlookInspector::OnAppointmentItemDelete", "MeetMeappt Enter", appointment.IsRecurring.ToString(), LogType.log_debug);

                // Recurring items return here without deleting anything on the server, whatever
                // their recurrence state.
                if (appointment.IsRecurring)
                {
                    Outlook.OlRecurrenceState recurState = appointment.RecurrenceState;
                    m_Logger.LogEvent("OutlookInspector::OnAppointmentItemDelete", "Recurring state----",
                        recurState.ToString(), LogType.log_information);

                    //* Track the deleted appointment if it's an occurrence or exception.
                    if ((recurState == Outlook.OlRecurrenceState.olApptOccurrence) ||

                         (recurState == Outlook.OlRecurrenceState.olApptException))
                    {
                        m_DeletedNonSeriesAppointment = appointment;
                    }
                    return;
                }

                m_Logger.LogEvent("OutlookInspector::OnAppointmentItemDelete", "Call OnAppointmentItemDeleted", "", LogType.log_debug);

                string sConferenceType = AppointmentItemPropertiesHelper.GetUserPropertyValue(appointment, "MMCONFTYPE");

                // A reservationless conference returns here, so only other conference types reach
                // the server delete below. GetUserPropertyValue must not return null, or CompareTo
                // throws and the outer catch logs it and ends the handler.
                if (sConferenceType.CompareTo("Reservationless") == 0)
                {

                    // do not call outlook plugin  to delete the open conference. This was already done in 
                    // calendar pre Delete event and also in Calendar Item Remove event.
                    return;
                }

                OCICommandHandler handler = OCICommandHandler.GetInstance();

                // Without a server session nothing can be deleted, so the conference is left on
                // the server and only the log records it.
                if (!handler.IsLoggedIn())
                {
                    m_Logger.LogEvent("OutlookInspector::OnAppointmentItemDelete", "Unable to deleted conference. User not logged-in", "", LogType.log_information);

                    return;
                }
                 string sConferenceId =   AppointmentItemPropertiesHelper.GetUserPropertyValue(appointment, "MMCONFID");

                 string sBridgeId = AppointmentItemPropertiesHelper.GetUserPropertyValue(appointment, "MMBRIDGEID");
                 m_Logger.LogEvent("OutlookInspector::deleteNewConfOnNoSave -- Delete file", "delete entire series", "", LogType.log_information);
                  // Returns only when both ids are empty; if just one is empty, DeleteConference
                  // is still called with the other.
                  if (sBridgeId == "" && sConferenceId ==  "")
                 {
                     return;
                 }
                if (!handler.DeleteConference(sBridgeId, sConferenceId))
                {
                    m_Logger.LogEvent("OutlookInspector::OnAppointmentItemDelete", "Unable to deleted conference.", handler.GetLastError(), LogType.log_error);
                }
                else
                {
                    m_Logger.LogEvent("OutlookInspector::OnAppointmentItemDelete", "Deleted the conferenece associated with the meeting. " +
                              sBridgeId + "; ConferenceId: " +
                              sConferenceId, 
                              appointment.RecurrenceState.ToString() + appointment.IsConflict.ToString() +
                                                  appointment.IsRecurring, LogType.log_debug);
                    // After the meeting's own conference is deleted, the conference recorded when
                    // the meeting was first opened is deleted too, so both are removed when the
                    // meeting was moved to a new conference before saving.
                    if (m_EventHandler.initialConfID != null && m_EventHandler.initialBridgeID != null)
                    {
                        if (!handler.DeleteConference(m_EventHandler.initialBridgeID, m_EventHandler.initialConfID))
                        {
                            m_Logger.LogEvent("OutlookInspector::OnAppointmentItemDelete", "Unable to deleted parent conference.", handler.GetLastError(), LogType.log_error);
                        }
                        else
                        {
                            m_Logger.LogEvent("OutlookInspector::OnAppointmentItemDelete", "Deleted the parent appointment open associated with the meeting. " +
                                m_EventHandler.initialBridgeID + "; ConferenceId: " +
                                m_EventHandler.initialConfID, "", LogType.log_debug);
                            
                        }
                    }

                }
                
            }
            catch (InvalidCastException cX)
            {
                return;
            }
            catch (System.Exception ex)
            {
                m_Logger.LogEvent("OutlookInspector::OnAppointmentItemDelete", "Exception", ex.Message, LogType.log_error);
                return;
            }
        }


        /// <summary>
        /// delete open conference if user did not save the invite.
        /// </summary>
        public void deleteNewConfOnNoSave(bool deleteOldConf = false)
        {
           // Locking the appointment object lets only one of these cleanups run at a time for the
           // same object. lock throws ArgumentNullException if m_AppointmentItem is null, and that
           // happens before the try below, so the caller gets the exception.
           lock (m_AppointmentItem)
            {
                Outlook.AppointmentItem item;
                item = m_Window.CurrentItem as Outlook.AppointmentItem; ;
                try
                {
                   item = AppointmentItemPropertiesHelper.GetIfAppointmentItem(item);
                    if (item == null)
                        return;

                    m_Logger.LogEvent("OutlookInspector::deleteNewConfOnNoSave", "Call deleteNewConfOnNoSave", "", LogType.log_debug);
                  
                                        if (AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(item) == false)
                        return;
                    // we got to delete the save conf.
                    MeetMeAppointment newMeetMeAppt = AppointmentItemPropertiesHelper.GetMeetMeApptFromOLAppt(ref item);
                    string conferenceType = newMeetMeAppt.m_CommonConferenceDetails.m_Type;
                    // deleteOldConf picks which saved type is checked: the old one when the
                    // previous conference is deleted, the new one and the item's own otherwise
                    // (a new item has no saved type). Reservationless conferences are never
                    // deleted here.
                    if ((deleteOldConf && m_EventHandler.oldSavedConfType.ToLower() == "reservationless")
                        || (!deleteOldConf && (m_EventHandler.newSavedConfType.ToLower() == "reservationless" || conferenceType.ToLower() == "reservationless")))
                        return;
                    // call ocicommand and delete.
                    OCICommandHandler handler = OCICommandHandler.GetInstance();

                    if (!handler.IsLoggedIn())
                    {
                        m_Logger.LogEvent("OutlookInspector::deleteNewConfOnNoSave", "Unable to deleted conference. User not logged-in", "", LogType.log_information);

                        return;
                    }
                    string addedConf = newMeetMeAppt.m_CommonConferenceDetails.m_ConferenceId;
                    string addedBridge = newMeetMeAppt.m_BridgeDetails.m_BridgeId;

                    // Picks the conference to delete. It starts as the ids stored on the item. For
                    // an old-conference delete the saved old ids replace them, and the initial ids
                    // replace those if initialConfID is set.
                    if (deleteOldConf)
                    {
                        if (m_EventHandler.oldSavedBridgeId != "" && m_EventHandler.oldSavedConfId != "")
                        {
                            addedBridge = m_EventHandler.oldSavedBridgeId;
                            addedConf = m_EventHandler.oldSavedConfId;
                        }
                        //for update
                        if (m_EventHandler.initialConfID != null)
                        {
                            addedBridge = m_EventHandler.initialBridgeID;
                            addedConf = m_EventHandler.initialConfID;
                        }
                    }
                    else
                    {
                        //for update.
                        if (m_EventHandler.oldSavedConfId != "" && m_EventHandler.oldSavedBridgeId != "" && m_EventHandler.newSavedBridgeId != "" && m_EventHandler.newSavedConfId != "")
                        {

                            // All four saved ids were already checked as non-empty just above, so
                            // this branch always uses the new ids and the else branch never runs.
                            if (m_EventHandler.oldSavedBridgeId != "" && m_EventHandler.oldSavedConfId != "")
                            {
                                addedBridge = m_EventHandler.newSavedBridgeId;
                                addedConf = m_EventHandler.newSavedConfId;
                            }
                            else
                            {
                                addedBridge = m_EventHandler.oldSavedBridgeId;
                                addedConf = m_EventHandler.oldSavedConfId;
                            }
                        }
                    }
                    // With either id empty nothing is deleted on the server and the recurrence
                    // file is left untouched.
                    if (addedBridge != "" && addedConf != "")
                    {
                        if (!handler.DeleteConference(addedBridge, addedConf))
                        {
                            m_Logger.LogEvent("OutlookInspector::deleteNewConfOnNoSave", "Unable to deleted conference.", handler.GetLastError(), LogType.log_error);
                        }
                        else
                        {
                            m_Logger.LogEvent("OutlookInspector::deleteNewConfOnNoSave", "Deleted Unsaved Conference.", handler.GetLastError(), LogType.log_error);
                            // With no earlier saved conference, the item holds only this unsaved
                            // one, so all its user properties are removed and it is no longer seen
                            // as a conference meeting.
                            if (m_EventHandler.oldSavedConfId == "" && m_EventHandler.oldSavedBridgeId == "")
                                AppointmentItemPropertiesHelper.RemoveAllUserProperties(item);
                        }

                        string xmlFilePath = "";
                        xmlFilePath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        // The file lives under the user's roaming AppData; its path must match the
                        // one used by the code that writes the series records.
                        xmlFilePath = Path.Combine(xmlFilePath, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
                        xmlFilePath = Path.Combine(xmlFilePath, "conf");
                        xmlFilePath = Path.Combine(xmlFilePath, "recurrencelist.xml");
                        m_Logger.LogEvent("OutlookInspector::deleteNewConfOnNoSave", " file", xmlFilePath, LogType.log_error);
                        // remove details from file if this deletion had been saved in file.

                        if (item.IsRecurring == true)
                        {
                            m_Logger.LogEvent("OutlookInspector::deleteNewConfOnNoSave", " occurrence", item.RecurrenceState.ToString(), LogType.log_error);
                            // Only the series master owns the exception list in the file; an
                            // occurrence or exception leaves the file alone.
                            if (item.RecurrenceState == Outlook.OlRecurrenceState.olApptMaster)
                            {
                                // A missing or zero-length file is skipped, since reading it would
                                // fail.
                                if (File.Exists(xmlFilePath) == true && new FileInfo(xmlFilePath).Length != 0)
                                {
                                    // remove detals and write to file.
                                    List<SeriesList> seriesInfo = new List<SeriesList>();
                                    seriesInfo = Connect.ReadFromXmlFile<List<SeriesList>>(xmlFilePath);

                                    // series could have changed between running updates when updated
                                    for (int seriesIndex = 0; seriesIndex < seriesInfo.Count; ++seriesIndex)
                                    {
                                        string addedBridgeSeries = seriesInfo[seriesIndex].masterBridgeId;
                                        string addedConfSeries = seriesInfo[seriesIndex].masterConferenceId;
                                        m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "before delete.", "", LogType.log_error);
                                        // A series is matched by both its master bridge id and its
                                        // master conference id. The conference of each stored
                                        // exception is deleted on the server, and then the series
                                        // record is removed, even if some of those deletes failed.
                                        if (String.Equals(addedBridge, addedBridgeSeries) && String.Equals(addedConf, addedConfSeries))
                                        {
                                            List<ExceptionList> exceptionList = seriesInfo[seriesIndex].ExceptionLists;
                                            int exceptionListCount = exceptionList.Count;
                                            for (int exceptionIndex = 0; exceptionIndex < exceptionListCount; ++exceptionIndex)
                                            {
                                                string addedConfException = exceptionList[exceptionIndex].exceptionConfId;
                                                string addedBridgeException = exceptionList[exceptionIndex].exceptionBridgeId;
                                                m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "before delete.", "delete occurrence?", LogType.log_error);
                                                if (!handler.DeleteConference(addedBridgeException, addedConfException))
                                                {
                                                    m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "Unable to delete occurrence conference.", handler.GetLastError(), LogType.log_error);
                                                }
                                                else
                                                {
                                                    m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "Deleted the occurrence confernece associated with the meeting. " +
                                                        addedBridgeException + "; ConferenceId: " +
                                                       addedConfException, "", LogType.log_debug);

                                                }
                                            }
                                            //  not cancel parent series.
                                            m_Logger.LogEvent("Connect.Designer::OnAppointmentDeleted", "before delete.", "", LogType.log_error);
                                            // Removing an entry while looping by index is fine
                                            // only because the loop breaks right after, so at most
                                            // one series is removed.
                                            seriesInfo.Remove(seriesInfo[seriesIndex]);
                                            break;
                                        }
                                    }
                                    // write back updated list.
                                    UserEventHandler.WriteToXmlFile<List<SeriesList>>(xmlFilePath, seriesInfo, false);
                                }
                            }
                        }
                    }
                }
                catch (InvalidCastException cX)
                {
                    return;
                }
                catch (System.Exception ex)
                {
                    m_Logger.LogEvent("OutlookInspector::deleteNewConfOnNoSave", "Exception", ex.Message, LogType.log_error);
                    return;
                }
                }
        }

        private void RaiseInvalidateControl(string controlID)
        {
            if (InvalidateControl != null)
                InvalidateControl(this, new InvalidateEventArgs(controlID));
        }
        
        /// <summary>
        /// Use this class for Invalidate events.
        /// </summary>
        public class InvalidateEventArgs : EventArgs
        {
            // MEMBER LIST

            private string m_ControlID;

            // CONSTRUCTOR

            /// <summary>
            /// Initializes a new instance of the <c>InvalidateEventArgs</c> class.
            /// </summary>
            public InvalidateEventArgs(string controlID)
            {
                m_ControlID = controlID;
            }

            // PUBLIC PROPERTIES

            /// <summary>
            /// Returns the control ID that needs to be invalidated.
            /// </summary>
            public string ControlID
            {
                get
                {
                    return m_ControlID;
                }
            }
        }

        // PUBLIC PROPERTIES

        /// <summary>
        /// Returns the Window object that this class was created from.
        /// </summary>
        internal Outlook.Inspector Window
        {
            get
            {
                return m_Window;
            }
        }

        /// <summary>
        /// Returns the AppointmentItem object that this class was created from.
        /// </summary>
        internal Outlook.AppointmentItem CurrentItem
        {
            get
            {
                return m_AppointmentItem;
            }
        }
    }
}
