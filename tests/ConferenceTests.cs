/*
 * Drives the add-in's conference features in an appointment window from start to finish. Each test
 * builds an AddinSession from settings, creates and displays an appointment, and then asks Connect
 * for ribbon menu XML. It invokes the onAction callbacks named in that XML by reflection, and a
 * delegate answers any form that pops up. Results are checked in three places: the appointment's
 * body and user properties, the conference records held by the shared ServerFixture server, and
 * the add-in's private fields or its recurrence file. Open must run before any menu is read, and a
 * conference must be inserted or created before the main menu offers the moderator PIN and launch
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OutlookStandIn;
using Xunit;

namespace LorraLin.Tests
{
    /// <summary>
    /// Conferences in an appointment window: the Conferences menu, inserting a reservationless
    /// conference, creating one for a one-time or recurring appointment and launching the moderator
    /// client, through the ribbon's menus and buttons called by name as the host calls them, against
    /// the server stand-in.
    /// </summary>
    public class ConferenceTests
    {
        /// <summary>
        /// Bridge ids as they appear after the colon in button tags and in the MMBRIDGEID property;
        /// the listed conference 1000001 sits on the first and 2000001 on the second.
        /// </summary>
        private const string Bridge1 = "meetme1@example.com";
        private const string Bridge2 = "meetme2@example.com";

        /// <summary>
        /// xUnit builds a new instance for every test, so the key exists before each one;
        /// CreateSubKey opens the key when it is already there, and the returned handle is disposed
        /// at once.
        /// </summary>
        public ConferenceTests()
        {
            // Outlook's install step makes Word's key; the add-in checks it before using Word.
            Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Office\Word").Dispose();
        }

        /// <summary>
        /// Starts from AddinSession.Alice() and overrides entries taken two at a time as key, then
        /// value, so pairs must have an even length; for example ("user.name", "bob",
        /// "user.password", "bob123") replaces two keys. A null value is stored as null, not
        /// removed.
        /// </summary>
        private static Dictionary<string, string> Settings(params string[] pairs)
        {
            Dictionary<string, string> settings = AddinSession.Alice();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                settings[pairs[i]] = pairs[i + 1];
            }
            return settings;
        }

        /// <summary>
        /// Ribbon_OnLoad has to run first so Connect holds a ribbon before any callback; Display
        /// returns the inspector that every RibbonControl in these tests carries.
        /// </summary>
        private static AppointmentInspector Open(AddinSession session, Appointment item)
        {
            session.Connect.Ribbon_OnLoad(new RibbonUI());
            return item.Display();
        }

        /// <summary>
        /// Every item gets the same fixed start and a 45-minute duration, which the create tests
        /// compare with the server's schedule as 0 hours and 45 minutes. Body stays unset when
        /// null, so a test can assert that nothing was written.
        /// </summary>
        private static Appointment NewItem(AddinSession session, string subject, string body = null)
        {
            Appointment item = session.App.CreateAppointment();
            item.Subject = subject;
            item.Start = new DateTime(2030, 3, 12, 10, 0, 0);
            item.Duration = 45;
            if (body != null)
            {
                item.Body = body;
            }
            return item;
        }

        /// <summary>A menu's content, from the getContent callback the host calls for this id.</summary>
        private static XElement Menu(AddinSession session, AppointmentInspector insp, string id)
        {
            // The same getContent callback serves both MeetMeMainMenu and ConferencesMenu here;
            // the control id alone selects which menu's XML comes back, and parsing it lets the
            // tests read attributes.
            string xml = session.Connect.ConferencesMenu_GetContent(new RibbonControl(id, null, insp));
            return XElement.Parse(xml);
        }

        private static List<XElement> Buttons(XElement menu)
        {
            // Matching on LocalName ignores the ribbon XML namespace; nested elements that are not
            // buttons, such as the ConferencesMenu entry of the main menu, are left out.
            return menu.Elements().Where(e => e.Name.LocalName == "button").ToList();
        }

        /// <summary>Clicks a menu button as the host does: its onAction callback, by name.</summary>
        private static List<string> Click(AddinSession session, AppointmentInspector insp, XElement button, Action<Form> answer = null)
        {
            // The onAction attribute names a public Connect method, and the tag is passed through
            // so the callback can tell which conference was picked. The list that Dialogs.Answer
            // returns is what the tests check for shown messages, and an empty list means none
            // appeared.
            MethodInfo callback = typeof(Connect).GetMethod((string)button.Attribute("onAction"));
            RibbonControl control = new RibbonControl((string)button.Attribute("id"), (string)button.Attribute("tag"), insp);
            return Dialogs.Answer(() => callback.Invoke(session.Connect, new object[] { control }), answer);
        }

        private static List<string> Insert(AddinSession session, AppointmentInspector insp, string conferenceId)
        {
            // Conference tags read "id:bridge", so matching the id plus the colon keeps "1000001"
            // from matching a longer id. Single throws when the conference is missing from the
            // menu, as it is for inactive or foreign ones, or when it is listed twice.
            XElement button = Buttons(Menu(session, insp, "ConferencesMenu")).Single(b => ((string)b.Attribute("tag")).StartsWith(conferenceId + ":"));
            return Click(session, insp, button);
        }

        /// <summary>
        /// Menu Conferences > Create...: fills the NewConferenceForm and presses OK; when the form
        /// refuses and shows itself again, the second fill is made and OK pressed again.
        /// </summary>
        private static List<string> Create(AddinSession session, AppointmentInspector insp, Action<NewConferenceForm> fill, Action<NewConferenceForm> refill = null)
        {
            // Any form other than NewConferenceForm is closed unanswered. BeginInvoke queues the
            // fill and the OK press on the form's message loop, so they run after the form is up
            // rather than inside the callback that reports it.
            XElement create = Buttons(Menu(session, insp, "ConferencesMenu")).Single(b => (string)b.Attribute("id") == "CreateConferenceButton");
            return Click(session, insp, create, form =>
            {
                NewConferenceForm conferenceForm = form as NewConferenceForm;
                if (conferenceForm == null)
                {
                    form.Close();
                    return;
                }
                // The handler is attached before the first fill, so it catches the form becoming
                // visible again after a refusal and applies the second fill there.
                conferenceForm.VisibleChanged += (s, e) =>
                {
                    if (conferenceForm.Visible)
                    {
                        // With no refill the form is closed, so a creation that is refused ends
                        // instead of showing the form over and over.
                        conferenceForm.BeginInvoke((Action)(() => { (refill ?? (f => f.Close()))(conferenceForm); Dialogs.Press(conferenceForm, "OK"); }));
                    }
                };
                conferenceForm.BeginInvoke((Action)(() => { fill(conferenceForm); Dialogs.Press(conferenceForm, "OK"); }));
            });
        }

        /// <summary>
        /// Find with true searches the item's custom properties; a missing property gives null,
        /// which lets tests assert that nothing was stored, and a present one is read as text.
        /// </summary>
        private static string Property(Appointment item, string name)
        {
            UserProperty property = item.UserProperties.Find(name, true);
            return property == null ? null : (string)property.Value;
        }

        private static OciServer.Conference OnServer(Appointment item)
        {
            // Looks the conference up by the bridge and conference ids the add-in wrote on the
            // item, which proves that the stored pair names a conference on the server; the test
            // fails here when there is none.
            OciServer.Conference conference = ServerFixture.Server.FindConference(Property(item, "MMBRIDGEID"), Property(item, "MMCONFID"));
            Assert.NotNull(conference);
            return conference;
        }

        /// <summary>Menu Settings...: the moderator client URL typed in, OK pressed.</summary>
        private static void SetModeratorClientUrl(AddinSession session, AppointmentInspector insp, string url)
        {
            // Opens the settings dialog through its click handler and types into the ModtextBox
            // field; later picks or creations in the same session use the new URL.
            Dialogs.Answer(() => session.Connect.OnSettingsButton_Click(new RibbonControl("SettingsButton", null, insp)), form =>
            {
                Dialogs.Find<TextBox>(form).Single(t => t.Name == "ModtextBox").Text = url;
                Dialogs.Press(form, "OK");
            });
        }

        private static string CallMeNowLink(string conferenceId, string bridgeId)
        {
            // Builds the expected link from the fixture's HTTP port: join is the bridge id, the
            // fixed user name between asterisks, and the Base64 of the ASCII conference id,
            // followed by country US and language en.
            return "http://127.0.0.1:" + ServerFixture.Server.HttpPort + "/callmenow/index.jsp?join=" + bridgeId + "*alice*"
                + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(conferenceId)) + "&country=US&language=en";
        }

        /// <summary>
        /// Only the user's active conferences appear, in server order, with Create... last. The
        /// private list read below shows that security PIN, moderator PIN and bridge details are
        /// already filled in when the menu is built.
        /// </summary>
        [Fact]
        public void ConferencesMenuListsActiveReservationlessConferencesThenCreate()
        {
            using (AddinSession session = new AddinSession(AddinSession.Alice()))
            {
                AppointmentInspector insp = Open(session, NewItem(session, "Weekly sync"));
                XElement main = Menu(session, insp, "MeetMeMainMenu");
                XElement conferencesMenu = main.Elements().Single(e => (string)e.Attribute("id") == "ConferencesMenu");
                // The host calls the submenu's content callback by this name, so the attribute
                // must match the public method name exactly.
                Assert.Equal("ConferencesMenu_GetContent", (string)conferencesMenu.Attribute("getContent"));

                List<XElement> buttons = Buttons(Menu(session, insp, "ConferencesMenu"));

                // 1000002 is inactive and 1000003 is bob's.
                Assert.Equal(new[] { "Alice's Meeting Room", "Alice's Secure Room", "Create..." }, buttons.Select(b => (string)b.Attribute("label")));
                // Conference buttons carry "id:bridge" in their tag, while Create... carries its
                // own id there instead.
                Assert.Equal(new[] { "1000001:" + Bridge1, "2000001:" + Bridge2, "CreateConferenceButton" }, buttons.Select(b => (string)b.Attribute("tag")));
                // These are the names Click resolves on Connect, with one shared handler for every
                // conference button.
                Assert.Equal(new[] { "OnReservationlessConference_Clicked", "OnReservationlessConference_Clicked", "OnNewConference_Clicked" }, buttons.Select(b => (string)b.Attribute("onAction")));
                // The details and bridge details were read from the server with the list.
                ReservationlessConferences listed = (ReservationlessConferences)typeof(Connect).GetField("m_ReservationlessConferences", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session.Connect);
                // Find takes the bridge id first and the conference id second.
                MeetMeAppointment secure = listed.Find(Bridge2, "2000001");
                Assert.Equal("864200", secure.m_OtherConferenceDetails.m_SecurityPin);
                Assert.Equal("246801", secure.m_CommonConferenceDetails.m_ModeratorPin);
                Assert.Equal("Secure Bridge", secure.m_BridgeDetails.m_BridgeName);
                Assert.Equal("12025550200", secure.m_BridgeDetails.m_BridgePhone);
                Assert.Equal("0200", secure.m_BridgeDetails.m_BridgeExtension);
            }
        }

        /// <summary>
        /// XElement.Parse succeeding already shows that the quotes and angle brackets in the title
        /// were escaped as XML; reading the attribute unescapes them, leaving only the ribbon's
        /// doubled ampersand to check.
        /// </summary>
        [Fact]
        public void ConferenceTitlesAreEscapedInTheMenuXml()
        {
            // This user owns a single conference, 1000003 on the first bridge, so First is that
            // one.
            Dictionary<string, string> bob = Settings("user.name", "bob", "user.password", "bob123");
            using (AddinSession session = new AddinSession(bob))
            {
                AppointmentInspector insp = Open(session, NewItem(session, "Lab"));
                XElement button = Buttons(Menu(session, insp, "ConferencesMenu")).First();

                // The title is Bob's "R&D" <Lab>; a ribbon label shows "&&" as one '&'.
                Assert.Equal("Bob's \"R&&D\" <Lab>", (string)button.Attribute("label"));
                Assert.Equal("1000003:" + Bridge1, (string)button.Attribute("tag"));
            }
        }

        // Word's editor or the plain body, per using.msoffice.word. Picking another conference
        // replaces the one in the body.
        [Theory]
        [InlineData("true")]
        [InlineData("false")]
        public void PickingAReservationlessConferenceWritesTheInvitationAndStoresIt(string useWord)
        {
            // Each data row runs the same two picks with the body written through Word and then
            // without it.
            using (AddinSession session = new AddinSession(Settings("using.msoffice.word", useWord)))
            {
                Appointment item = NewItem(session, "Weekly sync", "Agenda: budget");
                AppointmentInspector insp = Open(session, item);

                // An empty list means no message was shown. The first conference carries no
                // security PIN, so no PIN line is written.
                Assert.Empty(Insert(session, insp, "1000001"));
                Assert.Contains("Dial +1-2025550100 Ext 0100 and enter Conference ID 1000001 followed by #", item.Body);
                Assert.DoesNotContain("Security PIN", item.Body);

                // The second pick replaces the first invitation while keeping the agenda text that
                // was already in the body.
                Assert.Empty(Insert(session, insp, "2000001"));

                Assert.StartsWith("Agenda: budget", item.Body);
                Assert.Contains("You have been invited to a conference call.", item.Body);
                Assert.Contains("Dial +1-2025550200 Ext 0200 and enter Conference ID 2000001 followed by #", item.Body);
                Assert.Contains("When prompted for the Security PIN, enter 864200 followed by #", item.Body);
                // The earlier conference id leaves no trace anywhere in the body.
                Assert.DoesNotContain("1000001", item.Body);
                Assert.Equal("Weekly sync", item.Subject);
                // The properties record only the latest pick: type, ids, security PIN and account
                // code.
                Assert.Equal("yes", Property(item, "ISMMCONF"));
                Assert.Equal("2000001", Property(item, "MMCONFID"));
                Assert.Equal(Bridge2, Property(item, "MMBRIDGEID"));
                Assert.Equal("Reservationless", Property(item, "MMCONFTYPE"));
                Assert.Equal("864200", Property(item, "MMSECPIN"));
                Assert.Equal("4711", Property(item, "MMCONFACCTCODE"));
                // The moderator PIN is stored only in encrypted form; decrypting it with this key
                // string gives the PIN the server listed.
                Assert.Equal("246801", BWEncryptDecrypt.DecryptString(Property(item, "MMCONFMODKEY"), "ENCRYPTION_KEY_PLACEHOLDER"));

                // The item now holds a moderator key: the main menu shows the PIN and the launch.
                List<XElement> main = Buttons(Menu(session, insp, "MeetMeMainMenu"));
                // The main menu now labels the PIN button from the decrypted key.
                Assert.Equal("Moderator PIN: 246801", (string)main.Single(b => (string)b.Attribute("id") == "ModPinButton").Attribute("label"));
                Assert.Equal("OnLaunchModeratorClient_Click", (string)main.Single(b => (string)b.Attribute("id") == "LaunchModButton").Attribute("onAction"));
            }
        }

        // The link is the moderator-client URL (properties-escaped colons and the scheme mended),
        // /callmenow/index.jsp, and join=bridge*user*Base64(conference id) with country and
        // language; disabled, or with no URL, there is no call-me-now block, nor in the stored
        // invitation. Without the disable key it is enabled.
        [Theory]
        [InlineData("127.0.0.1\\:{0}", "false", true)]
        [InlineData("127.0.0.1:{0}", null, true)]
        [InlineData("http://127.0.0.1:{0}", "true", false)]
        [InlineData("", "false", false)]
        public void TheInvitationCarriesTheCallMeNowLink(string url, string disabled, bool shown)
        {
            // Each url row is a format string whose {0} takes the fixture's HTTP port, so the link
            // always points at the running server.
            string port = ServerFixture.Server.HttpPort.ToString();
            using (AddinSession session = new AddinSession(Settings("moderator.client.url", string.Format(url, port), "disable.callmenow.link", disabled)))
            {
                Appointment item = NewItem(session, "Weekly sync");
                AppointmentInspector insp = Open(session, item);
                Insert(session, insp, "1000001");

                // The expected link is written out literally rather than through CallMeNowLink, so
                // this row also pins down the exact format that helper builds.
                string link = "http://127.0.0.1:" + port + "/callmenow/index.jsp?join=meetme1@example.com*alice*MTAwMDAwMQ==&country=US&language=en";
                Assert.Contains("Conference ID 1000001", item.Body);
                // The shown flag governs every part of the block at once: label, link and lead-in
                // line in the body, and the link in the stored MMINVITATION text.
                Assert.Equal(shown, item.Body.Contains("Call Me Now:"));
                Assert.Equal(shown, item.Body.Contains(link));
                Assert.Equal(shown, item.Body.Contains("Request a callback using the following link"));
                Assert.Equal(shown, Property(item, "MMINVITATION").Contains("Call Me Now: " + link));
                // Whatever the row, the stored invitation never wraps the link in angle brackets.
                Assert.DoesNotContain("Call Me Now: <", Property(item, "MMINVITATION"));
            }
        }

        // The appointment got its conference while no moderator client URL was set; with one set
        // later, picking a conference adds the call-me-now block with its link (after the security
        // PIN line when that is added too).
        [Theory]
        [InlineData("1000001", Bridge1, null)]
        [InlineData("2000001", Bridge2, "When prompted for the Security PIN, enter 864200 followed by #")]
        public void ALinkSetLaterJoinsTheInvitationWhenAConferenceIsPicked(string conferenceId, string bridgeId, string pinLine)
        {
            // Word is off, so the body uses the plain layout of tab-indented lines separated by \n
            // that the final assert spells out.
            using (AddinSession session = new AddinSession(Settings("moderator.client.url", "", "using.msoffice.word", "false")))
            {
                Appointment item = NewItem(session, "Weekly sync");
                AppointmentInspector insp = Open(session, item);
                // The first pick happens while the URL is empty, so no call-me-now block is
                // written.
                Insert(session, insp, "1000001");
                Assert.DoesNotContain("Call Me Now:", item.Body);

                SetModeratorClientUrl(session, insp, "http://127.0.0.1:" + ServerFixture.Server.HttpPort);
                Insert(session, insp, conferenceId);

                // For 2000001 the expected text reads "Conference ID 2000001 followed by #", then
                // the PIN line, the callback line and the link line, each on its own line starting
                // with \n\t; for 1000001 the PIN line is absent.
                Assert.Contains("Conference ID " + conferenceId + " followed by #" + (pinLine == null ? "" : "\n\t" + pinLine) + "\n\tRequest a callback using the following link\n\tCall Me Now: " + CallMeNowLink(conferenceId, bridgeId) + "\n", item.Body);
            }
        }

        // The bridge's phone is in national form (the invitation shows it with its country code,
        // its national prefix cut off when it has one); a number already international is kept.
        [Theory]
        [InlineData("+12025550100", "1", "1", "+12025550100")]
        [InlineData("12025550100", "1", "1", "+1-2025550100")]
        [InlineData("2071234567", "44", "0", "+44-2071234567")]
        public void PhoneNumbersAreShownInInternationalForm(string phone, string countryCode, string nationalPrefix, string shown)
        {
            // The handler is built directly, with no session, because only its private formatter
            // is called.
            UserEventHandler handler = new UserEventHandler(new Dictionary<string, string>(), new Dictionary<string, string>(), 16, "US", "en");
            MethodInfo format = typeof(UserEventHandler).GetMethod("GetFormattedPhoneNumber", BindingFlags.NonPublic | BindingFlags.Instance);

            // Traced: with "12025550100", country 1 and prefix 1, the leading 1 is cut and "+1-"
            // is added to give "+1-2025550100"; "2071234567" has no leading 0, so it only gains
            // "+44-"; "+12025550100" already starts with + and is kept as it is.
            Assert.Equal(shown, format.Invoke(handler, new object[] { phone, countryCode, nationalPrefix }));
        }

        [Fact]
        public void CreateMakesAOneTimeConferenceForTheAppointment()
        {
            using (AddinSession session = new AddinSession(AddinSession.Alice()))
            {
                Appointment item = NewItem(session, "Budget");
                AppointmentInspector insp = Open(session, item);

                // Records what the form offered before the fill changed anything.
                string offered = null;
                List<string> seen = Create(session, insp, form =>
                {
                    ComboBox bridges = Dialogs.Find<ComboBox>(form).Single();
                    offered = string.Join(",", bridges.Items.Cast<string>()) + " | " + form.Subject + " | " + form.EstimatedParticipant;
                    // Index 1 is the second bridge, Secure Bridge, so the conference lands on the
                    // second bridge id.
                    bridges.SelectedIndex = 1;
                    form.Subject = "Budget review";
                    form.EstimatedParticipant = 12;
                    form.AccountCode = "77";
                    form.MuteAttendees = true;
                    form.NotificationType = AttendeeNotificationType.NoNotification;
                });

                // The bridge list, the appointment's subject, the first bridge's port count.
                Assert.Equal("Sales Bridge,Secure Bridge | Budget | 10", offered);
                OciServer.Conference conference = OnServer(item);
                Assert.Equal(Bridge2, conference.BridgeId);
                Assert.Equal("Budget review", conference.Title);
                Assert.Equal("One Time", conference.Type);
                Assert.Equal(12, conference.EstimatedParticipants);
                Assert.Equal("77", conference.AccountCode);
                Assert.True(conference.MuteAllAttendeesOnEntry);
                Assert.Equal(MeetMeConferencingConferenceAttendeeNotification.NoNotification, conference.AttendeeNotification);
                // A one-time conference stores a single start and duration; starts are compared in
                // UTC so the machine's time zone cannot shift them.
                MeetMeConferencingConferenceScheduleScheduleOneTime schedule = (MeetMeConferencingConferenceScheduleScheduleOneTime)conference.Schedule.Item;
                Assert.Equal(item.Start.ToUniversalTime(), schedule.startTime.ToUniversalTime());
                Assert.Equal(0, schedule.duration.hours);
                Assert.Equal(45, schedule.duration.minutes);

                // The creation notice is the second entry in the list, and it quotes the moderator
                // PIN the server generated.
                Assert.Contains("The requested conference has been created.\nModerator PIN " + conference.ModeratorPin, seen[1]);
                // The subject typed into the form replaces the appointment's own subject.
                Assert.Equal("Budget review", item.Subject);
                Assert.Contains("Dial +1-2025550200 Ext 0200 and enter Conference ID " + conference.ConferenceId + " followed by #", item.Body);
                Assert.Contains("When prompted for the Security PIN, enter " + conference.SecurityPin + " followed by #", item.Body);
                Assert.Equal("One Time", Property(item, "MMCONFTYPE"));
                Assert.Equal("12", Property(item, "MMESTIMATEDPARTICIPANTS"));
                Assert.Equal(conference.ModeratorPin, BWEncryptDecrypt.DecryptString(Property(item, "MMCONFMODKEY"), "ENCRYPTION_KEY_PLACEHOLDER"));
                // A one-time conference marks the item as not recurring.
                Assert.Equal("no", Property(item, "ISRECURRING"));
            }
        }

        // Create... again, on a bridge that requires a security PIN, once a moderator client URL is
        // set: the new conference replaces the first one in the body and on the server, and the
        // call-me-now block with its link follows the PIN line.
        [Theory]
        [InlineData("true")]
        [InlineData("false")]
        public void CreatingAnotherConferenceReplacesTheFirst(string useWord)
        {
            // The URL starts out empty, so the first conference is created without a call-me-now
            // block.
            using (AddinSession session = new AddinSession(Settings("moderator.client.url", "", "using.msoffice.word", useWord)))
            {
                Appointment item = NewItem(session, "Budget");
                AppointmentInspector insp = Open(session, item);
                Create(session, insp, form => Dialogs.Find<ComboBox>(form).Single().SelectedIndex = 0);
                // The first conference's ids are captured now, because the second creation
                // overwrites them on the item.
                OciServer.Conference first = OnServer(item);

                SetModeratorClientUrl(session, insp, "http://127.0.0.1:" + ServerFixture.Server.HttpPort);
                Create(session, insp, form => Dialogs.Find<ComboBox>(form).Single().SelectedIndex = 1);

                // The second conference's ids and PIN go into the regex as plain digits, while
                // Regex.Escape protects the link's '.', '?', '*', '+' and '='. The \s and optional
                // \n absorb the layout differences between Word and the plain body.
                OciServer.Conference second = OnServer(item);
                // The first conference is gone from its bridge on the server, not only from the
                // body.
                Assert.Null(ServerFixture.Server.FindConference(Bridge1, first.ConferenceId));
                // Word's editor puts the link on its own line.
                Assert.Matches("Conference ID " + second.ConferenceId + " followed by #\n\tWhen prompted for the Security PIN, enter " + second.SecurityPin
                    + " followed by #\n?\n\tRequest a callback using the following link\n\tCall Me Now:\\s" + Regex.Escape(CallMeNowLink(second.ConferenceId, Bridge2)), item.Body);
            }
        }

        // The form refuses and shows itself again; corrected, the conference is made.
        [Theory]
        [InlineData("", "5", "Conference name cannot be left blank")]
        [InlineData("Budget", "11", "Estimated number of participants must be a number between 1 and 10. This can be left blank")]
        public void TheFormRefusesBadEntries(string subject, string participants, string refusal)
        {
            using (AddinSession session = new AddinSession(AddinSession.Alice()))
            {
                Appointment item = NewItem(session, "Budget");
                AppointmentInspector insp = Open(session, item);
                // The count taken here shows that the refused attempt created nothing.
                int before = ServerFixture.Server.GetConferences().Count;

                // The participant box is found by its default text "10", the first bridge's port
                // count, and its raw text is set, so the form validates what was typed rather than
                // a number set in code.
                List<string> seen = Create(session, insp,
                    form => { form.Subject = subject; Dialogs.Find<TextBox>(form).Single(t => t.Text == "10").Text = participants; },
                    form => { form.Subject = "Fixed"; form.EstimatedParticipant = 3; });

                // The refusal is the second entry in the list of shown messages.
                Assert.Contains(refusal, seen[1]);
                // Exactly one conference is added, by the corrected second attempt.
                Assert.Equal(before + 1, ServerFixture.Server.GetConferences().Count);
                OciServer.Conference conference = OnServer(item);
                Assert.Equal("Fixed", conference.Title);
                Assert.Equal(3, conference.EstimatedParticipants);
            }
        }

        [Fact]
        public void AUserWithNoBridgeGetsTheNoBridgesMessage()
        {
            // This user has no bridges assigned.
            using (AddinSession session = new AddinSession(Settings("user.name", "carol", "user.password", "carol123")))
            {
                Appointment item = NewItem(session, "Budget");
                AppointmentInspector insp = Open(session, item);
                int before = ServerFixture.Server.GetConferences().Count;

                // The fill does nothing because the conference form never appears; only the
                // message is shown.
                List<string> seen = Create(session, insp, form => { });

                // The single entry holds the caption, the text and the button, in that order.
                Assert.Equal("DalsaDex Conferencing Outlook Plugin | You do not have any bridges assigned. Please ask your administrator to assign conference bridges to you. | OK", seen.Single());
                // Nothing reaches the server or the item: the body stays null and no conference id
                // is stored.
                Assert.Equal(before, ServerFixture.Server.GetConferences().Count);
                Assert.Null(item.Body);
                Assert.Null(Property(item, "MMCONFID"));
            }
        }

        // Outlook's pattern becomes the conference's recurrence on the server (2030-03-12 is the
        // second Tuesday of March), and the series is recorded in recurrencelist.xml.
        [Theory]
        [InlineData(OlRecurrenceType.olRecursDaily, "Recurring Daily", "RecurrenceRecurDaily interval=2")]
        [InlineData(OlRecurrenceType.olRecursWeekly, "Recurring Weekly", "RecurrenceRecurWeekly interval=2 days=Mon,Thu")]
        [InlineData(OlRecurrenceType.olRecursMonthly, "Recurring Monthly", "RecurrenceRecurMonthlyByDay interval=2 day=12")]
        [InlineData(OlRecurrenceType.olRecursMonthNth, "Recurring Monthly", "RecurrenceRecurMonthlyByWeek interval=2 Second tuesday")]
        [InlineData(OlRecurrenceType.olRecursYearly, "Recurring Yearly", "RecurrenceRecurYearlyByDay interval=2 day=12 March")]
        [InlineData(OlRecurrenceType.olRecursYearNth, "Recurring Yearly", "RecurrenceRecurYearlyByWeek Second tuesday March")]
        public void CreateForASeriesMakesARecurringConference(OlRecurrenceType type, string conferenceType, string recurrence)
        {
            using (AddinSession session = new AddinSession(AddinSession.Alice()))
            {
                Appointment item = NewItem(session, "Standup");
                // The pattern is set before the window opens: interval 2, Monday and Thursday for
                // the weekly case, and an end after 6 occurrences.
                RecurrencePattern pattern = item.GetRecurrencePattern();
                pattern.RecurrenceType = type;
                pattern.Interval = 2;
                if (type == OlRecurrenceType.olRecursWeekly)
                {
                    pattern.DayOfWeekMask = OlDaysOfWeek.olMonday | OlDaysOfWeek.olThursday;
                }
                pattern.Occurrences = 6;
                AppointmentInspector insp = Open(session, item);

                // The form's defaults are kept, which puts the conference on the first bridge, as
                // the series entry's master bridge shows below.
                Create(session, insp, form => { });

                OciServer.Conference conference = OnServer(item);
                Assert.Equal(conferenceType, conference.Type);
                // A recurring schedule holds the pattern in Item and the end date in Item1.
                MeetMeConferencingConferenceScheduleScheduleRecurring schedule = (MeetMeConferencingConferenceScheduleScheduleRecurring)conference.Schedule.Item;
                Recurrence stored = schedule.recurrence;
                Assert.Equal(recurrence, Describe(stored.Item));
                Assert.Equal(45, schedule.duration.minutes);
                // Only the date part is compared, since the pattern's end is a calendar date.
                Assert.Equal(pattern.PatternEndDate.Date, (DateTime)stored.Item1);
                Assert.Equal("yes", Property(item, "ISRECURRING"));
                Assert.Contains("Conference ID " + conference.ConferenceId + " followed by #", item.Body);

                // The add-in records each series in recurrencelist.xml under the user folder;
                // Single fails if more than one series was written.
                List<SeriesList> series = Connect.ReadFromXmlFile<List<SeriesList>>(Path.Combine(AddinSession.UserFolder, "conf", "recurrencelist.xml"));
                SeriesList entry = series.Single();
                Assert.Equal(conference.ConferenceId, entry.masterConferenceId);
                Assert.Equal(Bridge1, entry.masterBridgeId);
                // The occurrence count is taken from the Outlook pattern, not from the server.
                Assert.Equal(6, entry.occurrenceCount);
            }
        }

        /// <summary>
        /// Turns whichever recurrence class the server stored into comparable text with the fields
        /// that kind carries. Weekly days are listed in a fixed order starting with Sunday, so
        /// Monday and Thursday give "days=Mon,Thu", and a monthly-by-week rule gives "interval=2
        /// Second tuesday" from the enum names.
        /// </summary>
        private static string Describe(object recurrence)
        {
            string name = recurrence.GetType().Name;
            RecurrenceRecurDaily daily = recurrence as RecurrenceRecurDaily;
            RecurrenceRecurWeekly weekly = recurrence as RecurrenceRecurWeekly;
            RecurrenceRecurMonthlyByDay monthly = recurrence as RecurrenceRecurMonthlyByDay;
            RecurrenceRecurMonthlyByWeek monthNth = recurrence as RecurrenceRecurMonthlyByWeek;
            RecurrenceRecurYearlyByDay yearly = recurrence as RecurrenceRecurYearlyByDay;
            RecurrenceRecurYearlyByWeek yearNth = recurrence as RecurrenceRecurYearlyByWeek;
            if (daily != null)
                return name + " interval=" + daily.recurInterval;
            if (weekly != null)
                return name + " interval=" + weekly.recurInterval + " days=" + string.Join(",", new[] { weekly.sunday ? "Sun" : null, weekly.monday ? "Mon" : null,
                    weekly.tuesday ? "Tue" : null, weekly.wednesday ? "Wed" : null, weekly.thursday ? "Thu" : null, weekly.friday ? "Fri" : null, weekly.saturday ? "Sat" : null }.Where(d => d != null));
            if (monthly != null)
                return name + " interval=" + monthly.recurInterval + " day=" + monthly.dayOfMonth;
            if (monthNth != null)
                return name + " interval=" + monthNth.recurInterval + " " + monthNth.dayOfWeekInMonth + " " + monthNth.dayOfWeek;
            if (yearly != null)
                return name + " interval=" + yearly.recurInterval + " day=" + yearly.dayOfMonth + " " + yearly.month;
            return name + " " + yearNth.dayOfWeekInMonth + " " + yearNth.dayOfWeek + " " + yearNth.month;
        }

        /// <summary>
        /// Reads the server's private token map and counts the tokens issued for conference
        /// 2000001, so the launch test can compare the counts before and after.
        /// </summary>
        private static int Tokens()
        {
            object tokens = typeof(OciServer.Server).GetField("m_Tokens", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ServerFixture.Server);
            return ((Dictionary<string, OciServer.Conference>)tokens).Values.Count(c => c.ConferenceId == "2000001");
        }

        [Fact]
        public void TheLaunchButtonOpensTheModeratorClientWithTheServersToken()
        {
            using (AddinSession session = new AddinSession(AddinSession.Alice()))
            {
                Appointment item = NewItem(session, "Weekly sync");
                AppointmentInspector insp = Open(session, item);
                // Inserting a conference stores a moderator key, which is what makes the launch
                // button appear in the main menu.
                Insert(session, insp, "2000001");
                XElement launch = Buttons(Menu(session, insp, "MeetMeMainMenu")).Single(b => (string)b.Attribute("id") == "LaunchModButton");

                // The count is taken before the click, since earlier tests may already have issued
                // tokens for this conference.
                int tokens = Tokens();

                // The launch shows no message box.
                Assert.Empty(Click(session, insp, launch));

                // The window is open; its address carries a token the server issued to alice's
                // Basic credentials for this conference (Mono's browser keeps no address).
                LorraLin.WebBrowser window = System.Windows.Forms.Application.OpenForms.OfType<LorraLin.WebBrowser>().Single();
                // Single requires that exactly one browser window is open, and closing it keeps it
                // from being counted by later tests.
                window.Close();
                // One click issues exactly one new token for the conference.
                Assert.Equal(tokens + 1, Tokens());
                // The request allows no SSL 3.0, for any later request of the process either.
                Assert.Equal((System.Net.SecurityProtocolType)0, System.Net.ServicePointManager.SecurityProtocol & System.Net.SecurityProtocolType.Ssl3);
            }
        }
    }
}
