// Stand-in for Outlook: the host program that does Outlook's part. It does the install step of the
// add-in's setup, makes the Outlook stand-in's Application (version and Office UI language chosen at
// start), loads the add-in (LorraLin.Connect) as Outlook does, builds the ribbon from GetCustomUI and
// calls the callbacks it names by name, and takes typed commands (one a line on stdin) for a user's
// actions, printing what the add-in shows. Dialogs the add-in opens are real Windows Forms windows:
// stdin is read on its own thread and each command runs on the UI thread, so `dialog`, `type` and
// `press` can answer a modal window while it is up.
// Usage: OutlookHost.exe [--version 16.0.0.0|11.0.0.0] [--language 1033] [--user Alice] [--email alice@example.com]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Application = System.Windows.Forms.Application;
using Exception = System.Exception;

namespace OutlookStandIn.Host
{
    public class Host
    {
        [STAThread]
        public static int Main(string[] args)
        {
            string version = "16.0.0.0", user = "Alice", email = "alice@example.com";
            int language = 1033;
            for (int i = 0; i < args.Length; i += 2)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (value == null ? "" : args[i])
                {
                    case "--version": version = value; break;
                    case "--language": language = int.Parse(value); break;
                    case "--user": user = value; break;
                    case "--email": email = value; break;
                    default:
                        Console.Error.WriteLine("Usage: OutlookHost.exe [--version 16.0.0.0|11.0.0.0] [--language 1033] [--user Alice] [--email alice@example.com]");
                        return 2;
                }
            }
            Install();
            new Host(new OutlookApplication(version, language, user, email)).Run();
            return 0;
        }

        // The install step of the add-in's setup: the install folder (this program's folder, where the
        // add-in's resources/ and help/ are copied) in the registry, and Word installed with Office.
        private static void Install()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DorlaVex\DalsaDex Conferencing Outlook Plugin"))
            {
                key.SetValue("installPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar);
            }
            Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Office\Word").Close();
        }

        public const string Commands =
@"new                          new appointment, opened in its window
open <n>                     open calendar item n (see list) in its window
occurrence <date>            open the occurrence of the current series on that day (or at that time)
set subject|location|start|end|duration|body|allday <value>   edit the current item (body: \n for new lines)
recur daily|weekly|monthly|monthnth|yearly|yearnth [<interval>] [<count>|noend|until <date>]
      [days mon,wed] [day <n>] [nth <n>] [month <n>]   set the recurrence;  recur none
move [<date>] to <start>     drag the current item (or the current series' occurrence on that day) in the calendar view
save | close [save|discard] | delete | paste   (paste: copy the current item into the calendar)
list | show                  calendar items | the current item, its body and user properties
ribbon | menu [<id>] | click <id>   the ribbon of the active window, a menu's content, a button
toolbar | tb <caption>       the Outlook 2003 toolbar, a click on one of its buttons
dialog | press <text> | type <field> <text>   the open windows, a click or typing in the top one
wait <seconds> | help | quit";

        private const string CustomUI = "{http://schemas.microsoft.com/office/2006/01/customui}";
        private readonly OutlookApplication m_App;
        private readonly bool m_HasRibbon;
        private readonly Control m_Ui = new Control();
        private readonly Dictionary<string, XElement> m_Controls = new Dictionary<string, XElement>();
        private readonly HashSet<Form> m_Shown = new HashSet<Form>();
        private object m_AddIn;
        private Appointment m_Item;
        private XElement m_RibbonXml;
        private RibbonUI m_RibbonUI;
        private int m_Invalidated;
        private int m_Running;

        public Host(OutlookApplication app)
        {
            m_App = app;
            m_HasRibbon = int.Parse(app.Version.Split('.')[0]) >= 12;
        }

        public void Run()
        {
            IntPtr handle = m_Ui.Handle;
            new Thread(ReadCommands) { IsBackground = true }.Start();
            Application.Run();
        }

        // Console.Out is synchronized and flushes each line.
        public static void Print(string text)
        {
            Console.WriteLine(text);
        }

        // ---- the command loop: stdin on this thread, each command on the UI thread ----

        private void ReadCommands()
        {
            Perform(Load);
            bool echo = Console.IsInputRedirected;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (echo)
                    Print("> " + line);
                string[] words = line.Split(new[] { ' ' }, 2);
                string arg = words.Length > 1 ? words[1].Trim() : "";
                double seconds;
                if (words[0] == "wait" && double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    Thread.Sleep((int)(seconds * 1000));
                else
                    Perform(() => Execute(words[0].ToLowerInvariant(), arg));
            }
            Perform(() => Execute("quit", ""));
        }

        /// <summary>
        /// Runs the action on the UI thread and returns when the UI is idle again, or when a modal
        /// window is up that the user has to answer (the next commands then run in its message loop).
        /// </summary>
        private void Perform(Action action)
        {
            m_Ui.BeginInvoke((MethodInvoker)delegate
            {
                m_Running++;
                ReportInvalidations();
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Print("error: " + Inner(e).Message);
                }
                finally
                {
                    m_Running--;
                    ReportInvalidations();
                }
            });
            while (true)
            {
                bool ready = false;
                ManualResetEvent probed = new ManualResetEvent(false);
                m_Ui.BeginInvoke((MethodInvoker)delegate
                {
                    ready = AnnounceWindows() || m_Running == 0;
                    probed.Set();
                });
                probed.WaitOne();
                if (ready)
                    return;
                Thread.Sleep(50);
            }
        }

        private void Execute(string command, string arg)
        {
            // As in Outlook, a modal window takes all input until it is answered.
            if (Windows().Any(Waiting) && !new[] { "dialog", "press", "type", "help", "quit" }.Contains(command))
            {
                Print("a dialog is open: answer it first (dialog, press, type)");
                return;
            }
            switch (command)
            {
                case "new": OpenWindow(m_App.CreateAppointment()); break;
                case "open": Open(arg); break;
                case "occurrence": OpenWindow(Occurrence(arg)); break;
                case "set": Set(arg); break;
                case "recur": Recur(arg); break;
                case "move": Move(arg); break;
                case "save":
                    Item().Save();
                    Print(Item().Saved ? "saved" : "the save was cancelled");
                    break;
                case "close": Close(arg); break;
                case "delete":
                    Print(Item().Delete() ? "deleted" : "the delete was cancelled");
                    m_Item = Active() != null ? Active().Item : null;
                    break;
                case "paste": Paste(); break;
                case "list": List(); break;
                case "show": Show(Item()); break;
                case "ribbon": ShowRibbon(); break;
                case "menu": ShowMenu(arg); break;
                case "click": Click(arg); break;
                case "toolbar": ShowToolbar(); break;
                case "tb": ClickTool(arg); break;
                case "dialog":
                    Windows().ForEach(f => Print(Describe(f)));
                    if (Windows().Count == 0)
                        Print("no window is open");
                    break;
                case "press": Press(arg); break;
                case "type": TypeInto(arg); break;
                case "help": Print(Commands); break;
                case "quit": Quit(); break;
                default: Print("unknown command \"" + command + "\"; type help"); break;
            }
        }

        // ---- Outlook: the add-in, its windows and items ----

        private void Load()
        {
            m_AddIn = new LorraLin.Connect();
            Array custom = new object[0];
            IDTExtensibility2 addIn = (IDTExtensibility2)m_AddIn;
            addIn.OnConnection(m_App, ext_ConnectMode.ext_cm_Startup, new AddInInstance { ProgId = "LorraLin.Connect" }, ref custom);
            addIn.OnStartupComplete(ref custom);
            Print("Outlook " + m_App.Version + ", UI language " + m_App.LanguageSettings.get_LanguageID(MsoAppLanguageID.msoLanguageIDUI)
                + ", profile " + m_App.Session.CurrentUser.Name + " <" + m_App.Session.CurrentUser.Address + ">: add-in LorraLin.Connect loaded. Type help for the commands.");
        }

        private void Quit()
        {
            Array custom = new object[0];
            IDTExtensibility2 addIn = (IDTExtensibility2)m_AddIn;
            addIn.OnBeginShutdown(ref custom);
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            Print("Outlook closed");
            // The add-in's connection threads end with the program.
            Environment.Exit(0);
        }

        private AppointmentInspector Active()
        {
            return m_App.ActiveInspector() as AppointmentInspector;
        }

        private Appointment Item()
        {
            if (m_Item == null)
                throw new InvalidOperationException("no current item: use new, open or occurrence");
            return m_Item;
        }

        private List<Appointment> Calendar()
        {
            return m_App.Calendar.FolderItems.Cast<Appointment>().ToList();
        }

        private void OpenWindow(Appointment item)
        {
            m_Item = item;
            item.Display();
            // Outlook builds the appointment ribbon when the first appointment window opens.
            if (m_HasRibbon && m_RibbonXml == null)
                LoadRibbon();
            Print("window open: " + Summary(item));
        }

        private void Open(string arg)
        {
            List<Appointment> items = Calendar();
            int n;
            if (!int.TryParse(arg, out n) || n < 1 || n > items.Count)
                throw new ArgumentException("no calendar item \"" + arg + "\" (there are " + items.Count + ")");
            m_App.MainExplorer.Select(items[n - 1]);
            OpenWindow(items[n - 1]);
        }

        // The current series' occurrence on that day (or at that time).
        private Appointment Occurrence(string arg)
        {
            Appointment series = Item().Parent as Appointment ?? Item();
            if (series.RecurrenceState != OlRecurrenceState.olApptMaster)
                throw new InvalidOperationException("the current item is not a series");
            DateTime start = Date(arg);
            if (!arg.Contains(":"))
                start = start.Date + series.Start.TimeOfDay;
            return (Appointment)series.GetRecurrencePattern().GetOccurrence(start);
        }

        // move [<date>] to <start>: the user drags the item in the calendar view, no window open.
        private void Move(string arg)
        {
            string[] parts = (" " + arg).Split(new[] { " to " }, 2, StringSplitOptions.None);
            if (parts.Length < 2)
                throw new ArgumentException("move [<date>] to <start>");
            Appointment item = parts[0].Trim().Length == 0 ? Item() : Occurrence(parts[0].Trim());
            m_App.MainExplorer.Drag(item, Date(parts[1].Trim()));
            Print("moved: " + Summary(item));
        }

        private void Set(string arg)
        {
            string[] parts = arg.Split(new[] { ' ' }, 2);
            string value = parts.Length > 1 ? parts[1] : "";
            Appointment item = Item();
            switch (parts[0].ToLowerInvariant())
            {
                case "subject": item.Subject = value; break;
                case "location": item.Location = value; break;
                case "start": item.Start = Date(value); break;
                case "end": item.End = Date(value); break;
                case "duration": item.Duration = int.Parse(value); break;
                case "body": item.Body = value.Replace("\\n", Environment.NewLine); break;
                case "allday": item.AllDayEvent = value == "yes" || value == "true"; break;
                default: throw new ArgumentException("set what? subject|location|start|end|duration|body|allday");
            }
        }

        private void Recur(string arg)
        {
            string[] words = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 1 && words[0] == "none")
            {
                Item().ClearRecurrencePattern();
                Print("not recurring");
                return;
            }
            string[] types = { "daily", "weekly", "monthly", "monthnth", "", "yearly", "yearnth" };
            int type = words.Length == 0 ? -1 : Array.IndexOf(types, words[0]);
            if (type < 0 || type == 4)
                throw new ArgumentException("recur daily|weekly|monthly|monthnth|yearly|yearnth ...");
            RecurrencePattern pattern = Item().GetRecurrencePattern();
            pattern.RecurrenceType = (OlRecurrenceType)type;
            for (int i = 1; i < words.Length; i++)
            {
                int n;
                if (i == 1 && int.TryParse(words[i], out n))
                    pattern.Interval = n;
                else if (int.TryParse(words[i], out n))
                    pattern.Occurrences = n;
                else if (words[i] == "noend")
                    pattern.NoEndDate = true;
                else if (words[i] == "until" && i + 1 < words.Length)
                    pattern.PatternEndDate = Date(words[++i]);
                else if (words[i] == "days" && i + 1 < words.Length)
                    pattern.DayOfWeekMask = (OlDaysOfWeek)words[++i].Split(',').Sum(d => 1 << Array.FindIndex(CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames, a => a.StartsWith(d.Substring(0, 2), StringComparison.OrdinalIgnoreCase)));
                else if (words[i] == "day" && i + 1 < words.Length)
                    pattern.DayOfMonth = int.Parse(words[++i]);
                else if (words[i] == "nth" && i + 1 < words.Length)
                    pattern.Instance = int.Parse(words[++i]);
                else if (words[i] == "month" && i + 1 < words.Length)
                    pattern.MonthOfYear = int.Parse(words[++i]);
                else
                    throw new ArgumentException("unknown recurrence part \"" + words[i] + "\"");
            }
            Print("recurrence: " + Pattern(Item()));
        }

        private void Close(string arg)
        {
            AppointmentInspector window = m_App.OpenInspectors.FirstOrDefault(w => w.Item == Item());
            if (window == null)
                throw new InvalidOperationException("the current item has no open window");
            // A close without discard saves the item without asking (olSave). In Outlook, a user
            // who closes a changed appointment window is asked whether to save.
            window.Close(arg == "discard" ? OlInspectorClose.olDiscard : OlInspectorClose.olSave);
            Print("window closed");
            if (Active() != null)
                m_Item = Active().Item;
        }

        private void Paste()
        {
            m_App.MainExplorer.Select(Item());
            IList<Appointment> copies = m_App.MainExplorer.Paste(m_App.Calendar, Item());
            Print(copies == null ? "the paste was refused" : "pasted as item " + (Calendar().IndexOf(copies[0]) + 1) + ": " + Summary(copies[0]));
        }

        private void List()
        {
            List<Appointment> items = Calendar();
            if (items.Count == 0)
                Print("the calendar is empty");
            for (int i = 0; i < items.Count; i++)
            {
                UserProperty conference = items[i].UserProperties.Find("MMCONFID", true);
                Print((i + 1) + ". " + Summary(items[i]) + (conference != null ? ", conference " + conference.Value : ""));
            }
        }

        private void Show(Appointment item)
        {
            Print("subject:   " + item.Subject);
            Print("location:  " + item.Location);
            Print("start:     " + item.Start.ToString("yyyy-MM-dd HH:mm") + (item.AllDayEvent ? " (all day)" : ""));
            Print("duration:  " + item.Duration + " min (end " + item.End.ToString("yyyy-MM-dd HH:mm") + ")");
            Print("organizer: " + item.Organizer);
            Print("recurrence: " + (item.RecurrenceState == OlRecurrenceState.olApptNotRecurring ? "none" : item.RecurrenceState + ", " + Pattern(item)));
            Print("saved:     " + (item.Saved ? "yes" : "no, has changes"));
            Print("body:");
            foreach (string line in (item.Body ?? "").Split('\n'))
                Print("  | " + line.TrimEnd('\r'));
            Print("user properties: " + item.UserProperties.Count);
            for (int i = 1; i <= item.UserProperties.Count; i++)
                Print("  " + item.UserProperties[i].Name + " = " + Convert.ToString(item.UserProperties[i].Value).Replace("\n", "\n    "));
        }

        private static string Summary(Appointment item)
        {
            return "\"" + item.Subject + "\" " + item.Start.ToString("yyyy-MM-dd HH:mm") + ", " + item.Duration + " min"
                + (item.RecurrenceState != OlRecurrenceState.olApptNotRecurring ? ", " + item.RecurrenceState : "");
        }

        private static string Pattern(Appointment item)
        {
            RecurrencePattern p = item.GetRecurrencePattern();
            string days = string.Join(",", Enumerable.Range(0, 7).Where(d => ((int)p.DayOfWeekMask & 1 << d) != 0).Select(d => ((DayOfWeek)d).ToString().Substring(0, 3)));
            return p.RecurrenceType + " every " + p.Interval + ", days " + days + ", day " + p.DayOfMonth + ", nth " + p.Instance
                + ", month " + p.MonthOfYear + (p.NoEndDate ? ", no end" : ", " + p.Occurrences + " times until " + p.PatternEndDate.ToString("yyyy-MM-dd"));
        }

        private static DateTime Date(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        // ---- the ribbon: the customUI XML and its callbacks, called by name ----

        private void LoadRibbon()
        {
            // Only the appointment window's ribbon ID is ever asked for, and only once. Outlook
            // also calls GetCustomUI for its other ribbon IDs, such as those of mail windows.
            string xml = ((IRibbonExtensibility)m_AddIn).GetCustomUI("Microsoft.Outlook.Appointment");
            m_RibbonXml = string.IsNullOrEmpty(xml) ? new XElement(CustomUI + "customUI") : XElement.Parse(xml);
            Remember(m_RibbonXml);
            m_RibbonUI = new RibbonUI();
            string onLoad = (string)m_RibbonXml.Attribute("onLoad");
            if (onLoad != null)
                Callback(onLoad, m_RibbonUI);
        }

        private object Callback(string name, object arg)
        {
            // Callbacks are found by public method name and always get the one control argument.
            // Office binds them late by name and passes what each kind of callback takes, such as
            // the extra pressed argument of a toggleButton's onAction. A callback with another
            // signature therefore fails here even where Office would call it.
            MethodInfo method = m_AddIn.GetType().GetMethod(name);
            if (method == null)
                throw new MissingMethodException("the add-in has no callback " + name);
            return method.Invoke(m_AddIn, new[] { arg });
        }

        private static Exception Inner(Exception e)
        {
            return e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
        }

        private void Remember(XElement xml)
        {
            foreach (XElement e in xml.DescendantsAndSelf().Where(x => x.Attribute("id") != null))
                m_Controls[(string)e.Attribute("id")] = e;
        }

        // The controls a user can reach are the ribbon's and those of the menus open now.
        private void CloseMenus()
        {
            m_Controls.Clear();
            Remember(m_RibbonXml);
        }

        private IRibbonControl ControlFor(XElement e)
        {
            if (Active() == null)
                throw new InvalidOperationException("no appointment window is open");
            return new RibbonControl((string)e.Attribute("id"), (string)e.Attribute("tag"), Active());
        }

        // A property of a control: its get... callback, else its attribute.
        private string Get(XElement e, string property)
        {
            // Every get... callback runs again each time a control is described. Office calls it
            // once and keeps the value until the add-in invalidates that control or the whole
            // ribbon.
            string callback = (string)e.Attribute("get" + char.ToUpperInvariant(property[0]) + property.Substring(1));
            if (callback == null)
                return (string)e.Attribute(property);
            try
            {
                object value = Callback(callback, ControlFor(e));
                return value == null ? null : value is bool ? value.ToString().ToLowerInvariant() : value.ToString();
            }
            catch (Exception ex)
            {
                // A failing callback shows up as this text in place of the value. By default
                // Office shows no callback errors unless its option to show add-in user interface
                // errors is on.
                return "(" + callback + " failed: " + Inner(ex).Message + ")";
            }
        }

        private bool Shown(XElement e, string property)
        {
            return Get(e, property) != "false";
        }

        private string Describe(XElement e)
        {
            string kind = e.Name.LocalName;
            StringBuilder line = new StringBuilder(kind + " " + ((string)e.Attribute("id") ?? (string)e.Attribute("idMso")));
            string label = Get(e, "label");
            if (label != null)
                line.Append(" \"" + label + "\"");
            if (!Shown(e, "visible"))
                line.Append(", hidden");
            if (!Shown(e, "enabled"))
                line.Append(", disabled");
            foreach (string tip in new[] { "screentip", "supertip" })
            {
                string text = Get(e, tip);
                if (!string.IsNullOrEmpty(text))
                    line.Append(", " + tip + " \"" + text + "\"");
            }
            // Any getImage result that is not null counts as set. The image is never loaded or
            // checked, while Office has to draw it, for example from an IPictureDisp or a Bitmap.
            if (e.Attribute("getImage") != null || e.Attribute("image") != null)
                line.Append(", image " + (Get(e, "image") == null ? "none" : "set"));
            if (kind == "dynamicMenu")
                line.Append("  -> menu " + (string)e.Attribute("id"));
            else if (e.Attribute("onAction") != null)
                line.Append("  -> click " + (string)e.Attribute("id"));
            return line.ToString();
        }

        private void PrintControls(XElement parent, string indent)
        {
            foreach (XElement e in parent.Elements())
            {
                string kind = e.Name.LocalName;
                if (kind == "tabs" || kind == "ribbon")
                {
                    PrintControls(e, indent);
                }
                else if (kind == "menuSeparator")
                {
                    Print(indent + "--------");
                }
                else
                {
                    Print(indent + Describe(e));
                    // Hidden groups and their controls are not shown; a dynamicMenu's content comes on demand.
                    if ((kind == "tab" || kind == "group" || kind == "menu") && Shown(e, "visible"))
                        PrintControls(e, indent + "  ");
                }
            }
        }

        private void ShowRibbon()
        {
            if (!m_HasRibbon)
                throw new InvalidOperationException("Outlook " + m_App.Version + " has no ribbon: use toolbar");
            if (m_RibbonXml == null || Active() == null)
                throw new InvalidOperationException("no appointment window is open");
            Print("ribbon of the window " + Summary(Active().Item) + ":");
            PrintControls(m_RibbonXml, "  ");
        }

        private void ShowMenu(string id)
        {
            if (id.Length == 0 && m_RibbonXml != null)
                id = m_RibbonXml.Descendants(CustomUI + "dynamicMenu").Select(e => (string)e.Attribute("id")).FirstOrDefault() ?? "";
            XElement menu;
            if (!m_Controls.TryGetValue(id, out menu) || !menu.Name.LocalName.EndsWith("enu"))
                throw new ArgumentException("no menu \"" + id + "\" (show the ribbon or the menu that holds it first)");
            if (!Shown(menu, "enabled") || !Shown(menu, "visible"))
            {
                Print(id + " is disabled or hidden");
                return;
            }
            if (m_RibbonXml.Descendants().Contains(menu))
                CloseMenus();
            if (menu.Name.LocalName == "dynamicMenu")
            {
                // getContent runs each time the menu is opened. Office keeps a dynamicMenu's
                // content after the first call unless the control is invalidated or the menu sets
                // invalidateContentOnDrop.
                string xml = (string)Callback((string)menu.Attribute("getContent"), ControlFor(menu));
                if (string.IsNullOrEmpty(xml))
                {
                    Print(id + ": (empty)");
                    return;
                }
                menu = XElement.Parse(xml);
                Remember(menu);
            }
            Print(id + ":" + ((string)menu.Attribute("enabled") == "false" ? " (disabled)" : ""));
            if ((string)menu.Attribute("enabled") != "false")
                PrintControls(menu, "  ");
        }

        private void Click(string id)
        {
            XElement button;
            if (!m_Controls.TryGetValue(id, out button))
                throw new ArgumentException("no control \"" + id + "\" (show the ribbon or the menu that holds it first)");
            string action = (string)button.Attribute("onAction");
            if (action == null)
                throw new ArgumentException(id + " has no action" + (button.Name.LocalName.EndsWith("enu") ? ": use menu " + id : ""));
            if (!Shown(button, "enabled") || !Shown(button, "visible"))
                throw new InvalidOperationException(id + " is disabled or hidden");
            IRibbonControl control = ControlFor(button);
            CloseMenus();
            Callback(action, control);
        }

        private void ReportInvalidations()
        {
            if (m_RibbonUI == null || m_RibbonUI.Invalidated.Count == m_Invalidated)
                return;
            Print("(ribbon refreshed: " + string.Join(", ", m_RibbonUI.Invalidated.Skip(m_Invalidated).Distinct()) + ")");
            m_Invalidated = m_RibbonUI.Invalidated.Count;
        }

        // ---- the Outlook 2003 toolbar ----

        private void ShowToolbar()
        {
            if (Active() == null)
                throw new InvalidOperationException("no appointment window is open");
            if (Active().Bars.Bars.Count == 0)
                Print("no toolbar in this window" + (m_HasRibbon ? " (Outlook " + m_App.Version + " uses the ribbon)" : ""));
            foreach (ToolBar bar in Active().Bars.Bars)
            {
                Print("toolbar \"" + bar.Name + "\"" + (bar.Visible ? "" : ", hidden"));
                PrintTools(bar.Items, "  ");
            }
        }

        private static void PrintTools(IList<ToolControl> controls, string indent)
        {
            foreach (ToolControl c in controls)
            {
                Print(indent + (c is ToolPopup ? "popup" : "button") + " \"" + c.Caption + "\"" + (c.Enabled ? "" : ", disabled")
                    + (c.Visible ? "" : ", hidden") + (string.IsNullOrEmpty(c.TooltipText) ? "" : ", tip \"" + c.TooltipText + "\""));
                if (c is ToolPopup)
                    PrintTools(((ToolPopup)c).Items, indent + "  ");
            }
        }

        private void ClickTool(string caption)
        {
            if (Active() == null)
                throw new InvalidOperationException("no appointment window is open");
            ToolButton button = Flatten(Active().Bars.Bars.SelectMany(b => b.Items), c => c is ToolPopup ? ((ToolPopup)c).Items : new ToolControl[0]).OfType<ToolButton>()
                .FirstOrDefault(b => Same(b.Caption, caption));
            if (button == null)
                throw new ArgumentException("no toolbar button \"" + caption + "\"");
            if (!button.Execute())
                Print("\"" + caption + "\" is disabled or hidden");
        }

        // ---- the add-in's windows (Windows Forms) ----

        private static List<Form> Windows()
        {
            return Application.OpenForms.Cast<Form>().Where(f => f.Visible && !f.IsDisposed).ToList();
        }

        // Prints the windows that came up since last time; true when a modal one waits for an answer.
        private bool AnnounceWindows()
        {
            List<Form> windows = Windows();
            m_Shown.RemoveWhere(f => !windows.Contains(f));
            foreach (Form form in windows.Where(f => m_Shown.Add(f)))
            {
                Print(Describe(form));
                // A form shown again (a dialog that refused its entry) is announced again.
                form.VisibleChanged -= Reshown;
                form.VisibleChanged += Reshown;
            }
            return windows.Any(Waiting);
        }

        private void Reshown(object sender, EventArgs e)
        {
            if (((Form)sender).Visible)
                m_Shown.Remove((Form)sender);
        }

        // A modal window waits for the user until it closes. Mono's ShowDialog keeps the
        // DialogResult of the form's last showing, so its modal loop's own flag tells.
        private static bool Waiting(Form form)
        {
            return form.Modal && !(bool)typeof(Form).GetField("closing", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static Form TopWindow()
        {
            List<Form> windows = Windows();
            Form form = windows.LastOrDefault(Waiting) ?? windows.LastOrDefault();
            if (form == null)
                throw new InvalidOperationException("no window is open");
            return form;
        }

        private static string Describe(Form form)
        {
            StringBuilder text = new StringBuilder("[window] \"" + form.Text + "\"" + (form.Modal ? " (modal)" : ""));
            // Mono's MessageBox draws its text; it keeps it in this field.
            FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (message != null)
                text.Append(Environment.NewLine + "  " + ((string)message.GetValue(form)).Replace("\n", "\n  "));
            DescribeControls(form, "  ", text);
            return text.ToString();
        }

        private static void DescribeControls(Control parent, string indent, StringBuilder text)
        {
            List<Control> children = parent.Controls.Cast<Control>().Where(Seen).OrderBy(c => c.Top).ThenBy(c => c.Left).ToList();
            List<Control> labels = children.Where(IsInput).Select(LabelOf).ToList();
            foreach (Control c in children.Where(c => !labels.Contains(c)))
            {
                string line;
                if (IsInput(c))
                    line = (LabelOf(c) != null ? LabelOf(c).Text.TrimEnd(':') : c.Name) + ": " + Value(c) + "  [" + c.Name + "]";
                else if (c is CheckBox)
                    line = (((CheckBox)c).Checked ? "[x] " : "[ ] ") + c.Text;
                else if (c is RadioButton)
                    line = (((RadioButton)c).Checked ? "(o) " : "( ) ") + c.Text;
                else if (c is ButtonBase || c is LinkLabel)
                    line = "[" + c.Text + "]" + (c.Enabled ? "" : " (disabled)");
                else if (c is Label || c is GroupBox || c is Panel)
                    line = c.Text;
                else
                    line = c.GetType().Name + (c.Text.Length > 0 ? " \"" + c.Text + "\"" : "");
                if (line.Length > 0)
                    text.Append(Environment.NewLine + indent + line);
                DescribeControls(c, line.Length > 0 ? indent + "  " : indent, text);
            }
        }

        // Visible and inside its parent's client area (a dialog that shrinks hides what lies below its edge).
        private static bool Seen(Control c)
        {
            return c.Visible && (c.Parent == null || c.Parent.ClientRectangle.IntersectsWith(c.Bounds));
        }

        private static string Value(Control c)
        {
            TextBox box = c as TextBox;
            if (box != null && (box.PasswordChar != '\0' || box.UseSystemPasswordChar))
                return "\"" + new string('*', c.Text.Length) + "\"";
            if (c is ComboBox)
                return "\"" + c.Text + "\" (" + string.Join(" | ", ((ComboBox)c).Items.Cast<object>()) + ")";
            return "\"" + c.Text + "\"";
        }

        // The label on an input's line, to its left.
        private static Control LabelOf(Control input)
        {
            int middle = input.Top + input.Height / 2;
            return input.Parent.Controls.Cast<Control>().Where(l => l is Label && !(l is LinkLabel) && l.Visible && l.Left < input.Left
                && Math.Abs(l.Top + l.Height / 2 - middle) <= Math.Max(input.Height, 20) / 2 + 4).OrderByDescending(l => l.Left).FirstOrDefault();
        }

        private static IEnumerable<T> Flatten<T>(IEnumerable<T> items, Func<T, IEnumerable<T>> children)
        {
            return items.SelectMany(i => new[] { i }.Concat(Flatten(children(i), children)));
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            return Flatten(parent.Controls.Cast<Control>(), c => c.Controls.Cast<Control>());
        }

        // Texts compared as a user reads them: no '&' access keys, case, trailing ':' or spaces.
        private static bool Same(string shown, string typed)
        {
            Func<string, string> plain = s => (s ?? "").Replace("&&", "\u0001").Replace("&", "").Replace("\u0001", "&").Trim().TrimEnd(':').Trim();
            return string.Equals(plain(shown), plain(typed), StringComparison.OrdinalIgnoreCase);
        }

        private void Press(string text)
        {
            Form form = TopWindow();
            Control control = AllControls(form).FirstOrDefault(c => Seen(c) && c.Enabled && (c is ButtonBase || c is LinkLabel) && Same(c.Text, text));
            if (control == null)
                throw new ArgumentException("no button \"" + text + "\" in \"" + form.Text + "\"");
            // Setting Checked raises CheckedChanged but not Click, unlike a user's click on the
            // box or button.
            if (control is CheckBox)
                ((CheckBox)control).Checked = !((CheckBox)control).Checked;
            else if (control is RadioButton)
                ((RadioButton)control).Checked = true;
            else if (control is LinkLabel)
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(control, new object[] { new LinkLabelLinkClickedEventArgs(((LinkLabel)control).Links.Count > 0 ? ((LinkLabel)control).Links[0] : null) });
            else
                ((Button)control).PerformClick();
        }

        // type <field> <text>: the field is an input's label or name (the longest words that match one).
        private void TypeInto(string arg)
        {
            Form form = TopWindow();
            List<Control> controls = AllControls(form).Where(Seen).ToList();
            string[] words = arg.Split(' ');
            for (int n = words.Length; n >= 1; n--)
            {
                string field = string.Join(" ", words.Take(n));
                Control input = controls.FirstOrDefault(c => IsInput(c) && (string.Equals(c.Name, field, StringComparison.OrdinalIgnoreCase)
                    || LabelOf(c) != null && Same(LabelOf(c).Text, field)));
                if (input == null)
                    continue;
                string text = string.Join(" ", words.Skip(n));
                // Both branches set the value at once, the way code does. A text box gets no key
                // events and its MaxLength does not limit the text, unlike a user's typing.
                if (input is ComboBox && ((ComboBox)input).DropDownStyle == ComboBoxStyle.DropDownList)
                {
                    int index = ((ComboBox)input).FindStringExact(text);
                    if (index < 0)
                        throw new ArgumentException("\"" + text + "\" is not a choice of " + input.Name);
                    ((ComboBox)input).SelectedIndex = index;
                }
                else
                    input.Text = text;
                return;
            }
            throw new ArgumentException("no field \"" + arg + "\" in \"" + form.Text + "\"");
        }

        private static bool IsInput(Control c)
        {
            return c is TextBoxBase || c is ComboBox;
        }
    }
}
