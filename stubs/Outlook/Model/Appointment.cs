// Stand-in for Outlook's appointment items: an in-memory appointment with its user properties,
// property accessor, recurrence pattern, occurrences and exceptions, behind the interop
// interfaces in Outlook.cs. The host program and the tests drive Outlook's side through the
// public members that the interfaces do not have (Display, Delete, OrganizerEntry, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    public class Appointment : AppointmentItem
    {
        // Outlook's "no date", e.g. the creation time of an item never saved.
        internal static readonly DateTime NoDate = new DateTime(4501, 1, 1);

        private readonly OutlookApplication m_App;
        private readonly MapiFolder m_Folder;
        private readonly AppointmentUserProperties m_Properties;
        private string m_Subject = "";
        private string m_Location = "";
        internal string m_Text = "";
        private DateTime m_Start;
        private DateTime m_End;
        private bool m_AllDay;
        private AddressBookEntry m_Organizer;
        private DateTime m_Created = NoDate;
        private DateTime m_Modified = NoDate;
        private bool m_InFolder;
        private bool m_Dirty;
        private bool m_InWrite;
        private Appointment m_SavedState;
        private AppointmentRecurrence m_Pattern;
        // An occurrence or exception: its series and the start it has in the pattern.
        private Appointment m_Master;
        private DateTime m_OriginalStart;
        private bool m_IsException;
        // A series: its exceptions and deleted occurrences, by their start in the pattern.
        private readonly Dictionary<DateTime, Appointment> m_Exceptions = new Dictionary<DateTime, Appointment>();
        private readonly List<DateTime> m_Deleted = new List<DateTime>();
        internal AppointmentInspector m_Inspector;
        private WordDocument m_Document;

        internal Appointment(OutlookApplication app, MapiFolder folder)
        {
            m_App = app;
            m_Folder = folder;
            m_Properties = new AppointmentUserProperties(this);
            m_Organizer = app.OutlookSession.User;
            // Like Outlook, a new appointment takes the next half hour and lasts 30 minutes.
            DateTime now = DateTime.Now;
            m_Start = now.Date.AddMinutes((Math.Floor(now.TimeOfDay.TotalMinutes / 30) + 1) * 30);
            m_End = m_Start.AddMinutes(30);
        }

        public event ItemEvents_10_WriteEventHandler Write;
        public event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
        public event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;

        public Application Application { get { return m_App; } }
        public object Parent { get { return m_Master != null ? (object)m_Master : m_Folder; } }
        public string Organizer { get { return m_Organizer.Name; } }
        public DateTime CreationTime { get { return m_Created; } }
        public DateTime LastModificationTime { get { return m_Modified; } }
        public bool IsConflict { get { return false; } }
        public bool IsRecurring { get { return m_Pattern != null || m_Master != null; } }
        public UserProperties UserProperties { get { return m_Properties; } }
        public PropertyAccessor PropertyAccessor { get { return new ItemPropertyAccessor(this); } }
        public Inspector GetInspector { get { return Inspector; } }

        public OlRecurrenceState RecurrenceState
        {
            get
            {
                if (m_Master != null)
                    return m_IsException ? OlRecurrenceState.olApptException : OlRecurrenceState.olApptOccurrence;
                return m_Pattern != null ? OlRecurrenceState.olApptMaster : OlRecurrenceState.olApptNotRecurring;
            }
        }

        public string Subject
        {
            get { return m_Subject; }
            set { m_Subject = value ?? ""; Changed("Subject"); }
        }

        public string Location
        {
            get { return m_Location; }
            set { m_Location = value ?? ""; Changed("Location"); }
        }

        /// <summary>The plain text of the body, which the inspector's Word editor edits; null when empty.</summary>
        public string Body
        {
            get { return m_Text.Length == 0 ? null : m_Text; }
            set
            {
                EditText(0, m_Text.Length, value ?? "", null);
                if (m_Document != null)
                    m_Document.m_Links.Clear();
                Changed("Body");
            }
        }

        public DateTime Start
        {
            get { return m_Start; }
            set
            {
                TimeSpan length = m_End - m_Start;
                m_Start = value;
                m_End = value + length;
                Changed("Start", "StartInStartTimeZone", "End");
            }
        }

        public DateTime End
        {
            get { return m_End; }
            set { m_End = value < m_Start ? m_Start : value; Changed("End", "Duration"); }
        }

        public int Duration
        {
            get { return (int)(m_End - m_Start).TotalMinutes; }
            set { m_End = m_Start.AddMinutes(Math.Max(0, value)); Changed("Duration", "End"); }
        }

        public bool AllDayEvent
        {
            get { return m_AllDay; }
            set
            {
                m_AllDay = value;
                if (value)
                {
                    // An all-day event runs from midnight to midnight.
                    int days = Math.Max(1, (int)Math.Ceiling((m_End - m_Start.Date).TotalDays));
                    m_Start = m_Start.Date;
                    m_End = m_Start.AddDays(days);
                }
                Changed("AllDayEvent", "Start", "End", "Duration");
            }
        }

        /// <summary>
        /// Outlook's GetRecurrencePattern: an occurrence returns its series' pattern; a single
        /// appointment gets a new weekly pattern and becomes a series.
        /// </summary>
        public RecurrencePattern GetRecurrencePattern()
        {
            if (m_Master != null)
                return m_Master.GetRecurrencePattern();
            if (m_Pattern == null)
            {
                m_Pattern = new AppointmentRecurrence(this);
                m_Dirty = true;
            }
            return m_Pattern;
        }

        /// <summary>
        /// Raises Write; unless cancelled, the item is stored: added to its folder the first time
        /// (ItemAdd), else changed (ItemChange). A changed occurrence becomes an exception of its
        /// series, which the folder reports as changed. An unchanged occurrence is not saved.
        /// </summary>
        public void Save()
        {
            if (m_InWrite || (m_Master != null && !m_Dirty))
                return;
            bool cancel = false;
            m_InWrite = true;
            try
            {
                if (Write != null)
                    Write(ref cancel);
            }
            finally
            {
                m_InWrite = false;
            }
            if (cancel)
                return;

            DateTime now = DateTime.Now;
            m_Dirty = false;
            m_Modified = now;
            if (m_Master != null)
            {
                m_IsException = true;
                m_Master.m_Exceptions[m_OriginalStart] = this;
                m_Master.m_Modified = now;
                m_SavedState = Copy(m_Folder);
                if (m_Master.m_InFolder)
                    m_Master.m_Folder.FolderItems.Changed(m_Master);
                return;
            }
            m_SavedState = Copy(m_Folder);
            if (!m_InFolder)
            {
                m_InFolder = true;
                m_Created = now;
                m_Folder.FolderItems.Added(this);
            }
            else
            {
                m_Folder.FolderItems.Changed(this);
            }
        }

        // ---- Outlook's side, for the host program and the tests ----

        /// <summary>The item's inspector (made on first use, not shown).</summary>
        public AppointmentInspector Inspector
        {
            get
            {
                if (m_Inspector == null)
                    m_Inspector = new AppointmentInspector(m_App, this);
                return m_Inspector;
            }
        }

        /// <summary>Opens the item in its window; a window not open yet raises Inspectors.NewInspector.</summary>
        public AppointmentInspector Display()
        {
            AppointmentInspector inspector = Inspector;
            inspector.Show();
            return inspector;
        }

        /// <summary>
        /// Raises BeforeDelete; unless cancelled, an occurrence or exception is removed from its
        /// series (the folder reports the series as changed) and any other item from its folder
        /// (ItemRemove); an open window on it closes. Returns false when an add-in cancelled.
        /// </summary>
        public bool Delete()
        {
            bool cancel = false;
            if (BeforeDelete != null)
                BeforeDelete(this, ref cancel);
            if (cancel)
                return false;
            if (m_Master != null)
            {
                m_Master.m_Exceptions.Remove(m_OriginalStart);
                m_Master.m_Deleted.Add(m_OriginalStart);
                m_Master.m_Modified = DateTime.Now;
                if (m_Master.m_InFolder)
                    m_Master.m_Folder.FolderItems.Changed(m_Master);
            }
            else if (m_InFolder)
            {
                m_InFolder = false;
                m_Folder.FolderItems.Removed(this);
            }
            if (m_Inspector != null && m_Inspector.IsOpen)
                m_Inspector.Closed();
            return true;
        }

        /// <summary>Makes a series a single appointment again.</summary>
        public void ClearRecurrencePattern()
        {
            m_Pattern = null;
            PatternChanged();
        }

        /// <summary>The organizer; set it to an address book entry for a meeting someone else organized.</summary>
        public AddressBookEntry OrganizerEntry
        {
            get { return m_Organizer; }
            set { m_Organizer = value; }
        }

        /// <summary>False while the item has changes not saved.</summary>
        public bool Saved { get { return !m_Dirty; } }

        /// <summary>The Word editor over the body, as Inspector.WordEditor returns it.</summary>
        public WordDocument Document
        {
            get
            {
                if (m_Document == null)
                    m_Document = new WordDocument(this);
                return m_Document;
            }
        }

        // ---- inside the stand-in ----

        private void Changed(params string[] names)
        {
            m_Dirty = true;
            RaisePropertyChange(names);
        }

        internal void RaisePropertyChange(params string[] names)
        {
            if (PropertyChange == null)
                return;
            foreach (string name in names)
                PropertyChange(name);
        }

        internal void MarkChanged()
        {
            m_Dirty = true;
        }

        /// <summary>Replaces the body's characters a..b with text; the Word editor's ranges follow.</summary>
        internal void EditText(int a, int b, string text, WordRange editor)
        {
            m_Text = m_Text.Substring(0, a) + text + m_Text.Substring(b);
            m_Dirty = true;
            if (m_Document != null)
                m_Document.Adjust(a, b, text.Length, editor);
        }

        internal void PatternChanged()
        {
            // Outlook drops the exceptions of a series whose pattern changes.
            m_Exceptions.Clear();
            m_Deleted.Clear();
            m_Dirty = true;
        }

        /// <summary>Drops the changes not saved (a window closed without saving).</summary>
        internal void Revert()
        {
            if (m_SavedState == null)
                return;
            CopyFrom(m_SavedState);
            m_Dirty = false;
        }

        private Appointment Copy(MapiFolder folder)
        {
            Appointment copy = new Appointment(m_App, folder);
            copy.CopyFrom(this);
            return copy;
        }

        private void CopyFrom(Appointment source)
        {
            m_Subject = source.m_Subject;
            m_Location = source.m_Location;
            EditText(0, m_Text.Length, source.m_Text, null);
            m_Start = source.m_Start;
            m_End = source.m_End;
            m_AllDay = source.m_AllDay;
            m_Organizer = source.m_Organizer;
            m_Properties.CopyFrom(source.m_Properties);
            m_Pattern = source.m_Pattern == null ? null : source.m_Pattern.CopyFor(this);
        }

        /// <summary>A pasted copy, saved in the target folder; a copy of an occurrence is a single appointment.</summary>
        internal Appointment CopyTo(MapiFolder target)
        {
            Appointment copy = Copy(target);
            copy.Save();
            return copy;
        }

        internal AppointmentRecurrence Pattern { get { return m_Pattern; } }

        internal Appointment FindOccurrence(DateTime start)
        {
            foreach (Appointment exception in m_Exceptions.Values)
            {
                if (exception.m_Start == start || exception.m_OriginalStart == start)
                    return exception;
            }
            if (m_Deleted.Contains(start) || start.TimeOfDay != m_Start.TimeOfDay)
                return null;
            foreach (DateTime day in m_Pattern.Dates())
            {
                if (day > start.Date)
                    break;
                if (day == start.Date)
                {
                    Appointment occurrence = Copy(m_Folder);
                    occurrence.m_Pattern = null;
                    occurrence.m_Master = this;
                    occurrence.m_OriginalStart = start;
                    occurrence.m_Start = start;
                    occurrence.m_End = start + (m_End - m_Start);
                    occurrence.m_Created = m_Created;
                    occurrence.m_Modified = m_Modified;
                    occurrence.m_SavedState = occurrence.Copy(m_Folder);
                    occurrence.m_Dirty = false;
                    return occurrence;
                }
            }
            return null;
        }
    }

    public class AppointmentUserProperties : UserProperties
    {
        private readonly Appointment m_Owner;
        private readonly List<AppointmentUserProperty> m_List = new List<AppointmentUserProperty>();

        internal AppointmentUserProperties(Appointment owner)
        {
            m_Owner = owner;
        }

        public int Count { get { return m_List.Count; } }

        public UserProperty this[object Index]
        {
            get
            {
                if (Index is string)
                    return Find((string)Index, true);
                return m_List[Convert.ToInt32(Index) - 1];
            }
        }

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            AppointmentUserProperty property = (AppointmentUserProperty)Find(Name, true);
            if (property == null)
            {
                property = new AppointmentUserProperty(m_Owner, Name, "");
                m_List.Add(property);
                m_Owner.MarkChanged();
            }
            return property;
        }

        public UserProperty Find(string Name, object Custom)
        {
            return m_List.Find(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        public void Remove(int Index)
        {
            m_List.RemoveAt(Index - 1);
            m_Owner.MarkChanged();
        }

        public IEnumerator GetEnumerator() { return m_List.GetEnumerator(); }

        internal void CopyFrom(AppointmentUserProperties source)
        {
            m_List.Clear();
            foreach (AppointmentUserProperty property in source.m_List)
                m_List.Add(new AppointmentUserProperty(m_Owner, property.Name, property.Value));
        }
    }

    /// <summary>A text user property (the only type the add-in adds).</summary>
    public class AppointmentUserProperty : UserProperty
    {
        private readonly Appointment m_Owner;
        private readonly string m_Name;
        private object m_Value;

        internal AppointmentUserProperty(Appointment owner, string name, object value)
        {
            m_Owner = owner;
            m_Name = name;
            m_Value = value;
        }

        public string Name { get { return m_Name; } }

        public object Value
        {
            get { return m_Value; }
            set { m_Value = Convert.ToString(value); m_Owner.MarkChanged(); }
        }
    }

    public class ItemPropertyAccessor : PropertyAccessor
    {
        private const string SentRepresentingName = "http://schemas.microsoft.com/mapi/proptag/0x0042001F";
        private const string SentRepresentingEntryId = "http://schemas.microsoft.com/mapi/proptag/0x00410102";
        private readonly Appointment m_Item;

        internal ItemPropertyAccessor(Appointment item)
        {
            m_Item = item;
        }

        /// <summary>The organizer's name and entry id (the MAPI properties the add-in reads).</summary>
        public object GetProperty(string SchemaName)
        {
            if (string.Equals(SchemaName, SentRepresentingName, StringComparison.OrdinalIgnoreCase))
                return m_Item.OrganizerEntry.Name;
            if (string.Equals(SchemaName, SentRepresentingEntryId, StringComparison.OrdinalIgnoreCase))
                return m_Item.OrganizerEntry.EntryID;
            throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
        }

        public string BinaryToString(object Value)
        {
            byte[] bytes = Value as byte[];
            if (bytes == null)
                throw new COMException("The value is not binary.");
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }

    /// <summary>
    /// A series' pattern. The series starts at its master's Start and lasts its Duration. Its end is
    /// a count of occurrences, an end date, or none. Changing the pattern drops the exceptions.
    /// </summary>
    public class AppointmentRecurrence : RecurrencePattern
    {
        // Outlook's end date of a pattern with no end.
        private static readonly DateTime NoEnd = new DateTime(4500, 12, 31);
        private Appointment m_Master;
        private OlRecurrenceType m_Type = OlRecurrenceType.olRecursWeekly;
        private int m_Interval = 1;
        private OlDaysOfWeek m_Days;
        private int m_DayOfMonth;
        private int m_Instance;
        private int m_MonthOfYear;
        private bool m_NoEnd = true;
        private int m_Count;
        private DateTime m_EndDate;

        internal AppointmentRecurrence(Appointment master)
        {
            m_Master = master;
            DateTime start = master.Start;
            m_Days = (OlDaysOfWeek)(1 << (int)start.DayOfWeek);
            m_DayOfMonth = start.Day;
            m_MonthOfYear = start.Month;
            m_Instance = (start.Day - 1) / 7 + 1;
        }

        internal AppointmentRecurrence CopyFor(Appointment master)
        {
            AppointmentRecurrence copy = (AppointmentRecurrence)MemberwiseClone();
            copy.m_Master = master;
            return copy;
        }

        public OlRecurrenceType RecurrenceType { get { return m_Type; } set { m_Type = value; Changed(); } }
        public int Interval { get { return m_Interval; } set { m_Interval = value; Changed(); } }
        public OlDaysOfWeek DayOfWeekMask { get { return m_Days; } set { m_Days = value; Changed(); } }
        public int DayOfMonth { get { return m_DayOfMonth; } set { m_DayOfMonth = value; Changed(); } }
        public int Instance { get { return m_Instance; } set { m_Instance = value; Changed(); } }
        public int MonthOfYear { get { return m_MonthOfYear; } set { m_MonthOfYear = value; Changed(); } }
        public int Duration { get { return m_Master.Duration; } set { m_Master.Duration = value; } }

        public bool NoEndDate
        {
            get { return m_NoEnd; }
            set
            {
                m_NoEnd = value;
                // As in Outlook, a pattern given an end ends after 10 occurrences.
                if (!value && m_Count == 0 && m_EndDate == default(DateTime))
                    m_Count = 10;
                Changed();
            }
        }

        public int Occurrences
        {
            get
            {
                if (!m_NoEnd && m_Count > 0)
                    return m_Count;
                int count = 0;
                foreach (DateTime day in Dates())
                    count++;
                return count;
            }
            set { m_Count = value; m_NoEnd = false; Changed(); }
        }

        public DateTime PatternEndDate
        {
            get
            {
                if (m_NoEnd)
                    return NoEnd;
                if (m_Count == 0)
                    return m_EndDate;
                DateTime last = m_Master.Start.Date;
                foreach (DateTime day in Dates())
                    last = day;
                return last;
            }
            set { m_EndDate = value.Date; m_Count = 0; m_NoEnd = false; Changed(); }
        }

        /// <summary>The occurrence that starts at StartDate (date and time); throws as Outlook does when there is none.</summary>
        public AppointmentItem GetOccurrence(DateTime StartDate)
        {
            Appointment occurrence = m_Master.FindOccurrence(StartDate);
            if (occurrence == null)
                throw new COMException("You changed one of the recurrences of this item, and this instance no longer exists. Close any open items and try again.");
            return occurrence;
        }

        private void Changed()
        {
            m_Master.PatternChanged();
        }

        /// <summary>The days of the series' occurrences, in order.</summary>
        internal IEnumerable<DateTime> Dates()
        {
            DateTime start = m_Master.Start.Date;
            DateTime last = (m_NoEnd || m_Count > 0) ? NoEnd : m_EndDate;
            int limit = (!m_NoEnd && m_Count > 0) ? m_Count : int.MaxValue;
            int step = Math.Max(1, m_Interval);
            int count = 0;
            for (int period = 0; ; period += step)
            {
                DateTime first = PeriodStart(start, period);
                if (first > last)
                    yield break;
                foreach (DateTime day in DaysOf(first))
                {
                    if (day < start)
                        continue;
                    if (day > last || count >= limit)
                        yield break;
                    count++;
                    yield return day;
                }
            }
        }

        // The first day of the period'th day, week, month or year after the series' start.
        private DateTime PeriodStart(DateTime start, int period)
        {
            switch (m_Type)
            {
                case OlRecurrenceType.olRecursDaily:
                    return start.AddDays(period);
                case OlRecurrenceType.olRecursWeekly:
                    return start.AddDays(7 * period - (int)start.DayOfWeek);
                case OlRecurrenceType.olRecursMonthly:
                case OlRecurrenceType.olRecursMonthNth:
                    return new DateTime(start.Year, start.Month, 1).AddMonths(period);
                default:
                    // Outlook gives a yearly interval in months (12) or, in older versions, in years.
                    int years = m_Interval >= 12 ? period / 12 : period;
                    return new DateTime(start.Year, 1, 1).AddYears(years);
            }
        }

        private IEnumerable<DateTime> DaysOf(DateTime first)
        {
            switch (m_Type)
            {
                case OlRecurrenceType.olRecursDaily:
                    return new[] { first };
                case OlRecurrenceType.olRecursWeekly:
                    List<DateTime> days = new List<DateTime>();
                    for (int i = 0; i < 7; i++)
                    {
                        if (((int)m_Days & (1 << (int)first.AddDays(i).DayOfWeek)) != 0)
                            days.Add(first.AddDays(i));
                    }
                    return days;
                case OlRecurrenceType.olRecursMonthly:
                    return new[] { DayInMonth(first) };
                case OlRecurrenceType.olRecursMonthNth:
                    return NthDay(first);
                case OlRecurrenceType.olRecursYearly:
                    return new[] { DayInMonth(first.AddMonths(m_MonthOfYear - 1)) };
                default:
                    return NthDay(first.AddMonths(m_MonthOfYear - 1));
            }
        }

        private DateTime DayInMonth(DateTime month)
        {
            return month.AddDays(Math.Min(m_DayOfMonth, DateTime.DaysInMonth(month.Year, month.Month)) - 1);
        }

        // The Instance'th day of the month among the days of the mask; an Instance of 5 is the last.
        private IEnumerable<DateTime> NthDay(DateTime month)
        {
            List<DateTime> days = new List<DateTime>();
            for (DateTime day = month; day.Month == month.Month; day = day.AddDays(1))
            {
                if (((int)m_Days & (1 << (int)day.DayOfWeek)) != 0)
                    days.Add(day);
            }
            if (days.Count == 0)
                return days;
            return new[] { m_Instance >= 5 || m_Instance > days.Count ? days[days.Count - 1] : days[Math.Max(1, m_Instance) - 1] };
        }
    }
}
