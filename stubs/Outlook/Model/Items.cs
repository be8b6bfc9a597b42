// Stand-in for Outlook itself: the in-memory application, session, folders, explorer and
// inspectors behind the interop interfaces in Outlook.cs. The host program and the tests drive
// Outlook's side through the public members that the interfaces do not have.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

namespace OutlookStandIn
{
    public class OutlookApplication : Application
    {
        private readonly string m_Version;
        private readonly OfficeLanguageSettings m_Language;
        private readonly OutlookNameSpace m_NameSpace;
        private readonly OutlookExplorer m_Explorer;
        internal readonly OutlookInspectors m_Inspectors = new OutlookInspectors();

        /// <summary>
        /// version as Outlook reports it, e.g. "16.0.0.0" or "11.0.0.0"; uiLanguageId is the Office
        /// UI language (an LCID such as 1033 or 1036); the user is the profile's owner.
        /// </summary>
        public OutlookApplication(string version, int uiLanguageId, string userName, string userAddress)
        {
            m_Version = version;
            m_Language = new OfficeLanguageSettings(uiLanguageId);
            m_NameSpace = new OutlookNameSpace(this, userName, userAddress);
            m_Explorer = new OutlookExplorer(this, m_NameSpace.Calendar);
        }

        public string Version { get { return m_Version; } }
        public Office.LanguageSettings LanguageSettings { get { return m_Language; } }
        public NameSpace Session { get { return m_NameSpace; } }
        public Inspectors Inspectors { get { return m_Inspectors; } }
        public Explorer ActiveExplorer() { return m_Explorer; }
        public Inspector ActiveInspector() { return m_Inspectors.Active; }

        public NameSpace GetNamespace(string Type)
        {
            if (Type != "MAPI")
                throw new COMException("The namespace \"" + Type + "\" is not supported.");
            return m_NameSpace;
        }

        public OutlookNameSpace OutlookSession { get { return m_NameSpace; } }
        public MapiFolder Calendar { get { return m_NameSpace.Calendar; } }
        public OutlookExplorer MainExplorer { get { return m_Explorer; } }
        public IList<AppointmentInspector> OpenInspectors { get { return m_Inspectors.m_Open.AsReadOnly(); } }

        /// <summary>A new, unsaved appointment of the calendar, organized by the current user.</summary>
        public Appointment CreateAppointment()
        {
            return new Appointment(this, m_NameSpace.Calendar);
        }
    }

    public class OutlookNameSpace : NameSpace
    {
        private readonly Dictionary<string, AddressBookEntry> m_AddressBook = new Dictionary<string, AddressBookEntry>(StringComparer.OrdinalIgnoreCase);
        private readonly AddressBookEntry m_CurrentUser;
        private readonly MapiFolder m_Calendar;
        private readonly MapiFolder m_Inbox;

        internal OutlookNameSpace(OutlookApplication app, string userName, string userAddress)
        {
            m_CurrentUser = AddAddressEntry(userName, userAddress);
            m_Calendar = new MapiFolder("Calendar", OlItemType.olAppointmentItem);
            m_Inbox = new MapiFolder("Inbox", OlItemType.olMailItem);
        }

        public Recipient CurrentUser { get { return m_CurrentUser; } }
        public AddressBookEntry User { get { return m_CurrentUser; } }
        public MapiFolder Calendar { get { return m_Calendar; } }
        public MapiFolder Inbox { get { return m_Inbox; } }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return FolderType == OlDefaultFolders.olFolderCalendar ? m_Calendar : m_Inbox;
        }

        public AddressEntry GetAddressEntryFromID(string ID)
        {
            string address = AddressBookEntry.AddressOfEntryID(ID);
            AddressBookEntry entry;
            if (address == null || !m_AddressBook.TryGetValue(address, out entry))
                throw new COMException("The operation failed. An object could not be found.");
            return entry;
        }

        /// <summary>Adds a person to the address book (e.g. the organizer of a received meeting).</summary>
        public AddressBookEntry AddAddressEntry(string name, string address)
        {
            AddressBookEntry entry;
            if (!m_AddressBook.TryGetValue(address, out entry))
            {
                entry = new AddressBookEntry(name, address);
                m_AddressBook[address] = entry;
            }
            return entry;
        }
    }

    public class AddressBookEntry : Recipient, AddressEntry
    {
        private const string Prefix = "SMTP:";
        private readonly string m_Name;
        private readonly string m_Address;

        internal AddressBookEntry(string name, string address)
        {
            m_Name = name;
            m_Address = address;
        }

        public string Name { get { return m_Name; } }
        public string Address { get { return m_Address; } }

        /// <summary>The binary entry id, as PR_SENT_REPRESENTING_ENTRYID holds it.</summary>
        public byte[] EntryID { get { return Encoding.UTF8.GetBytes(Prefix + m_Address); } }

        internal static string AddressOfEntryID(string hex)
        {
            if (hex == null || hex.Length % 2 != 0)
                return null;
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(hex.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber, null, out bytes[i]))
                    return null;
            }
            string text = Encoding.UTF8.GetString(bytes);
            return text.StartsWith(Prefix) ? text.Substring(Prefix.Length) : null;
        }
    }

    public class MapiFolder : MAPIFolder
    {
        private readonly string m_Name;
        private readonly string m_EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
        private readonly OlItemType m_ItemType;
        private readonly FolderItems m_Items = new FolderItems();

        /// <summary>A folder the host can add besides the calendar and the inbox.</summary>
        public MapiFolder(string name, OlItemType defaultItemType)
        {
            m_Name = name;
            m_ItemType = defaultItemType;
        }

        public string Name { get { return m_Name; } }
        public string EntryID { get { return m_EntryID; } }
        public OlItemType DefaultItemType { get { return m_ItemType; } }
        public Items Items { get { return m_Items; } }
        public FolderItems FolderItems { get { return m_Items; } }
    }

    /// <summary>The saved items of a folder (series masters, not their occurrences), with its events.</summary>
    public class FolderItems : Items
    {
        private readonly List<object> m_List = new List<object>();

        public event ItemsEvents_ItemAddEventHandler ItemAdd;
        public event ItemsEvents_ItemChangeEventHandler ItemChange;
        public event ItemsEvents_ItemRemoveEventHandler ItemRemove;

        public int Count { get { return m_List.Count; } }
        public IEnumerator GetEnumerator() { return new List<object>(m_List).GetEnumerator(); }

        internal void Added(object item)
        {
            m_List.Add(item);
            if (ItemAdd != null)
                ItemAdd(item);
        }

        internal void Changed(object item)
        {
            if (ItemChange != null)
                ItemChange(item);
        }

        internal void Removed(object item)
        {
            m_List.Remove(item);
            if (ItemRemove != null)
                ItemRemove();
        }
    }

    public class ItemSelection : Selection
    {
        private readonly List<object> m_List;

        public ItemSelection(IEnumerable items)
        {
            m_List = new List<object>();
            foreach (object item in items)
                m_List.Add(item);
        }

        public int Count { get { return m_List.Count; } }
        public object this[object Index] { get { return m_List[Convert.ToInt32(Index) - 1]; } }
        public IEnumerator GetEnumerator() { return m_List.GetEnumerator(); }
    }

    public class OutlookExplorer : Explorer
    {
        private readonly OutlookApplication m_App;
        private MAPIFolder m_Folder;
        private ItemSelection m_Selection = new ItemSelection(new object[0]);

        internal OutlookExplorer(OutlookApplication app, MAPIFolder folder)
        {
            m_App = app;
            m_Folder = folder;
        }

        public event ExplorerEvents_10_BeforeFolderSwitchEventHandler BeforeFolderSwitch;
        public event ExplorerEvents_10_BeforeItemPasteEventHandler BeforeItemPaste;

        public Application Application { get { return m_App; } }
        public Selection Selection { get { return m_Selection; } }
        public MAPIFolder CurrentFolder { get { return m_Folder; } }

        /// <summary>The user selects these items in the explorer's view.</summary>
        public void Select(params object[] items)
        {
            m_Selection = new ItemSelection(items);
        }

        /// <summary>
        /// The user drags the item in the calendar view to a new start (its duration kept), with no
        /// window open: it is selected, it moves, and it is saved. Outlook keeps an occurrence's
        /// changes in its series, so the series raises PropertyChange for the move too.
        /// </summary>
        public void Drag(Appointment item, DateTime start)
        {
            Select(item);
            item.Start = start;
            Appointment series = item.Parent as Appointment;
            if (series != null)
                series.RaisePropertyChange("Start", "StartInStartTimeZone", "End");
            item.Save();
        }

        /// <summary>The user switches the view to another folder; returns false when an add-in cancels.</summary>
        public bool SwitchFolder(MAPIFolder folder)
        {
            bool cancel = false;
            if (BeforeFolderSwitch != null)
                BeforeFolderSwitch(folder, ref cancel);
            if (!cancel)
                m_Folder = folder;
            return !cancel;
        }

        /// <summary>
        /// The user pastes copied items into a folder: BeforeItemPaste gets them as a Selection; unless
        /// cancelled, each is saved there as a new item (an occurrence becomes a single appointment).
        /// Returns the new items, or null when an add-in cancelled the paste.
        /// </summary>
        public IList<Appointment> Paste(MapiFolder target, params Appointment[] items)
        {
            object clipboard = new ItemSelection(items);
            bool cancel = false;
            if (BeforeItemPaste != null)
                BeforeItemPaste(ref clipboard, target, ref cancel);
            if (cancel)
                return null;
            List<Appointment> copies = new List<Appointment>();
            foreach (Appointment item in items)
                copies.Add(item.CopyTo(target));
            return copies;
        }
    }

    public class OutlookInspectors : Inspectors
    {
        internal readonly List<AppointmentInspector> m_Open = new List<AppointmentInspector>();

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        internal AppointmentInspector Active
        {
            get { return m_Open.Count == 0 ? null : m_Open[m_Open.Count - 1]; }
        }

        internal void Opened(AppointmentInspector inspector)
        {
            m_Open.Add(inspector);
            if (NewInspector != null)
                NewInspector(inspector);
        }

        internal void Activated(AppointmentInspector inspector)
        {
            m_Open.Remove(inspector);
            m_Open.Add(inspector);
        }
    }

    public class AppointmentInspector : Inspector
    {
        private readonly OutlookApplication m_App;
        private readonly Appointment m_Item;
        private readonly CommandBarSet m_Bars = new CommandBarSet();
        private InspectorEvents_10_CloseEventHandler m_Close;
        private bool m_Open;

        internal AppointmentInspector(OutlookApplication app, Appointment item)
        {
            m_App = app;
            m_Item = item;
        }

        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close
        {
            add { m_Close += value; }
            remove { m_Close -= value; }
        }

        public Application Application { get { return m_App; } }
        public Office.CommandBars CommandBars { get { return m_Bars; } }
        public object CurrentItem { get { return m_Item; } }
        public object WordEditor { get { return m_Item.Document; } }

        public Appointment Item { get { return m_Item; } }
        public CommandBarSet Bars { get { return m_Bars; } }
        public bool IsOpen { get { return m_Open; } }

        /// <summary>Shows the window: the first time raises Inspectors.NewInspector, later only activates it.</summary>
        internal void Show()
        {
            if (m_Open)
            {
                m_App.m_Inspectors.Activated(this);
                return;
            }
            m_Open = true;
            m_App.m_Inspectors.Opened(this);
        }

        /// <summary>
        /// Closes the window: olSave (and olPromptForSave, answered yes) saves the item first; then
        /// Close is raised; olDiscard then drops the unsaved changes of the item.
        /// </summary>
        public void Close(OlInspectorClose SaveMode)
        {
            if (SaveMode != OlInspectorClose.olDiscard)
                m_Item.Save();
            Closed();
            if (SaveMode == OlInspectorClose.olDiscard)
                m_Item.Revert();
        }

        internal void Closed()
        {
            if (m_Close != null)
                m_Close();
            m_Open = false;
            m_App.m_Inspectors.m_Open.Remove(this);
            m_Item.m_Inspector = null;
        }
    }
}
