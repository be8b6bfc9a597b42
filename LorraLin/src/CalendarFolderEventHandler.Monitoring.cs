using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace LorraLin
{
    public partial class CalendarFolderEventHandler
    {
        /// <summary>
        /// Hooks the explorer's folder switch, so calendar folders opened later are monitored too,
        /// and its paste, so exceptions of a conference series are not pasted.
        /// </summary>
        public void Initialize()
        {
            m_Logger.LogEvent("CalendarFolderEventHandler::Initialize", "Hook explorer events", "", LogType.log_debug);
            m_Explorer.BeforeFolderSwitch += new ExplorerEvents_10_BeforeFolderSwitchEventHandler(OnFolderSwitch);
            m_Explorer.BeforeItemPaste += new ExplorerEvents_10_BeforeItemPasteEventHandler(Item_BeforeItemPaste);
        }

        /// <summary>
        /// Watches the folder's items for additions, changes and removals, and monitors every
        /// conference appointment already in it. A folder is only watched once.
        /// </summary>
        void MonitorMeetMeItemsInFolder(MAPIFolder folder)
        {
            foreach (MonitoredFolder monitored in m_MonitoredFolders)
            {
                if (monitored.m_Folder.EntryID == folder.EntryID)
                    return;
            }
            m_Logger.LogEvent("CalendarFolderEventHandler::MonitorMeetMeItemsInFolder", "Monitor folder", "", LogType.log_debug);

            // The Items object is kept in the list, since its events stop once it is released.
            Items items = folder.Items;
            items.ItemAdd += new ItemsEvents_ItemAddEventHandler(OnFolderItemAdd);
            items.ItemChange += new ItemsEvents_ItemChangeEventHandler(OnFolderItemChange);
            items.ItemRemove += new ItemsEvents_ItemRemoveEventHandler(appointments_ItemRemove);
            m_MonitoredItemsList.Add(items);
            m_MonitoredFolders.Add(new MonitoredFolder(folder));

            foreach (object item in items)
            {
                AppointmentItem appointmentItem = AppointmentItemPropertiesHelper.GetIfAppointmentItem(item);
                if (appointmentItem != null && AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(appointmentItem))
                {
                    MonitorAppointmentItem(appointmentItem, true);
                }
            }
        }

        /// <summary>
        /// Hooks the item's BeforeDelete and, when bPropertyChange is set, its PropertyChange. The
        /// PropertyChange is left out while the item is open in an inspector, which handles the
        /// edits itself. Each event is hooked once.
        /// </summary>
        void MonitorAppointmentItem(AppointmentItem item, bool bPropertyChange)
        {
            bool bHooked;
            if (!m_MonitoredMeetMeConferences.m_Items.TryGetValue(item, out bHooked))
            {
                item.BeforeDelete += new ItemEvents_10_BeforeDeleteEventHandler(OnAppointmentItemDelete);
            }
            if (bPropertyChange && !bHooked)
            {
                item.PropertyChange += new ItemEvents_10_PropertyChangeEventHandler(OnPropertyChange);
                bHooked = true;
            }
            m_MonitoredMeetMeConferences.m_Items[item] = bHooked;
        }

        /// <summary>
        /// Unhooks the item's PropertyChange and, unless bPropertyChangeOnly is set, its
        /// BeforeDelete, and then forgets the item.
        /// </summary>
        void UnmonitorAppointmentItem(AppointmentItem item, bool bPropertyChangeOnly)
        {
            bool bHooked;
            if (!m_MonitoredMeetMeConferences.m_Items.TryGetValue(item, out bHooked))
                return;
            if (bHooked)
                item.PropertyChange -= new ItemEvents_10_PropertyChangeEventHandler(OnPropertyChange);
            if (bPropertyChangeOnly)
            {
                m_MonitoredMeetMeConferences.m_Items[item] = false;
                return;
            }
            item.BeforeDelete -= new ItemEvents_10_BeforeDeleteEventHandler(OnAppointmentItemDelete);
            m_MonitoredMeetMeConferences.m_Items.Remove(item);
        }
    }

    /// <summary>
    /// A folder whose items are watched.
    /// </summary>
    internal class MonitoredFolder
    {
        public MAPIFolder m_Folder;

        public MonitoredFolder(MAPIFolder folder)
        {
            m_Folder = folder;
        }
    }

    /// <summary>
    /// The conference appointments whose events are hooked, kept referenced so their events keep
    /// firing; the value tells whether PropertyChange is hooked as well.
    /// </summary>
    internal class MonitoredMeetMeConferences
    {
        public Dictionary<AppointmentItem, bool> m_Items = new Dictionary<AppointmentItem, bool>();
    }
}
