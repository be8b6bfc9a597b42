// Stand-in for the Outlook interop object model (Microsoft.Office.Interop.Outlook): the types,
// members and events the add-in uses, with the names and signatures of the real interop assembly.
// The in-memory behaviour is in the OutlookStandIn namespace (Items.cs, Appointment.cs).
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders { olFolderInbox = 6, olFolderCalendar = 9 }
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1 }
    public enum OlObjectClass { olAppointment = 26 }
    public enum OlRecurrenceState { olApptNotRecurring = 0, olApptMaster = 1, olApptOccurrence = 2, olApptException = 3 }
    public enum OlRecurrenceType { olRecursDaily = 0, olRecursWeekly = 1, olRecursMonthly = 2, olRecursMonthNth = 3, olRecursYearly = 5, olRecursYearNth = 6 }
    public enum OlUserPropertyType { olText = 1 }
    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
    public enum OlDaysOfWeek
    {
        olSunday = 1, olMonday = 2, olTuesday = 4, olWednesday = 8, olThursday = 16, olFriday = 32, olSaturday = 64
    }

    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_PropertyChangeEventHandler(string Name);
    public delegate void ItemEvents_10_BeforeDeleteEventHandler(object Item, ref bool Cancel);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void InspectorEvents_10_CloseEventHandler();
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);
    public delegate void ItemsEvents_ItemChangeEventHandler(object Item);
    public delegate void ItemsEvents_ItemRemoveEventHandler();
    public delegate void ExplorerEvents_10_BeforeFolderSwitchEventHandler(object NewFolder, ref bool Cancel);
    public delegate void ExplorerEvents_10_BeforeItemPasteEventHandler(ref object ClipboardContent, MAPIFolder Target, ref bool Cancel);

    public interface _Application
    {
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        NameSpace GetNamespace(string Type);
        Microsoft.Office.Core.LanguageSettings LanguageSettings { get; }
        NameSpace Session { get; }
        string Version { get; }
        Inspectors Inspectors { get; }
    }
    public interface Application : _Application { }

    public interface _NameSpace
    {
        Recipient CurrentUser { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        AddressEntry GetAddressEntryFromID(string ID);
    }
    public interface NameSpace : _NameSpace { }

    public interface Recipient
    {
        string Name { get; }
        string Address { get; }
    }

    public interface AddressEntry
    {
        string Address { get; }
    }

    public interface MAPIFolder
    {
        string EntryID { get; }
        OlItemType DefaultItemType { get; }
        Items Items { get; }
    }

    /// <summary>
    /// Only enumeration is declared, while Outlook's Items also has Count, an indexer, Find,
    /// Restrict and Sort.
    /// </summary>
    public interface _Items : IEnumerable { }
    public interface ItemsEvents_Event
    {
        event ItemsEvents_ItemAddEventHandler ItemAdd;
        event ItemsEvents_ItemChangeEventHandler ItemChange;
        event ItemsEvents_ItemRemoveEventHandler ItemRemove;
    }
    public interface Items : _Items, ItemsEvents_Event { }

    public interface Selection : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface _Explorer
    {
        Application Application { get; }
        Selection Selection { get; }
    }
    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_BeforeFolderSwitchEventHandler BeforeFolderSwitch;
        event ExplorerEvents_10_BeforeItemPasteEventHandler BeforeItemPaste;
    }
    public interface Explorer : _Explorer, ExplorerEvents_10_Event { }

    /// <summary>
    /// This stub declares no members, while Outlook's Inspectors has Count, an indexer and Add.
    /// </summary>
    public interface _Inspectors { }
    public interface InspectorsEvents_Event
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }
    public interface Inspectors : _Inspectors, InspectorsEvents_Event { }

    public interface _Inspector
    {
        Application Application { get; }
        Microsoft.Office.Core.CommandBars CommandBars { get; }
        object CurrentItem { get; }
        object WordEditor { get; }
        void Close(OlInspectorClose SaveMode);
    }
    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
    }
    public interface Inspector : _Inspector, InspectorEvents_10_Event { }

    /// <summary>
    /// This stub has only part of Outlook's AppointmentItem: Delete, Send, Close, Recipients and
    /// many other properties are absent.
    /// </summary>
    public interface _AppointmentItem
    {
        Application Application { get; }
        object Parent { get; }
        string Subject { get; set; }
        string Location { get; set; }
        string Body { get; set; }
        System.DateTime Start { get; set; }
        System.DateTime End { get; set; }
        int Duration { get; set; }
        bool AllDayEvent { get; set; }
        string Organizer { get; }
        System.DateTime CreationTime { get; }
        System.DateTime LastModificationTime { get; }
        bool IsRecurring { get; }
        bool IsConflict { get; }
        OlRecurrenceState RecurrenceState { get; }
        UserProperties UserProperties { get; }
        PropertyAccessor PropertyAccessor { get; }
        Inspector GetInspector { get; }
        RecurrencePattern GetRecurrencePattern();
        void Save();
    }
    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
        event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;
    }
    public interface AppointmentItem : _AppointmentItem, ItemEvents_10_Event { }

    public interface RecurrencePattern
    {
        OlRecurrenceType RecurrenceType { get; set; }
        int Interval { get; set; }
        OlDaysOfWeek DayOfWeekMask { get; set; }
        int DayOfMonth { get; set; }
        int Instance { get; set; }
        int MonthOfYear { get; set; }
        int Occurrences { get; set; }
        bool NoEndDate { get; set; }
        System.DateTime PatternEndDate { get; set; }
        int Duration { get; set; }
        AppointmentItem GetOccurrence(System.DateTime StartDate);
    }

    public interface UserProperties : IEnumerable
    {
        int Count { get; }
        UserProperty this[object Index] { get; }
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat);
        UserProperty Find(string Name, [System.Runtime.InteropServices.Optional] object Custom);
        void Remove(int Index);
    }

    public interface UserProperty
    {
        string Name { get; }
        object Value { get; set; }
    }

    /// <summary>
    /// Only GetProperty and BinaryToString are declared; Outlook's PropertyAccessor also has
    /// SetProperty, GetProperties, DeleteProperty and StringToBinary.
    /// </summary>
    public interface PropertyAccessor
    {
        object GetProperty(string SchemaName);
        string BinaryToString(object Value);
    }
}
