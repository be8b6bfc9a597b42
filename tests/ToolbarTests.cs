using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using OutlookStandIn;
using Xunit;

namespace LorraLin.Tests
{
    /// <summary>
    /// Outlook 2003 (version 11): the jobs run from the toolbar Connect puts on each appointment window.
    /// </summary>
    public class ToolbarTests
    {
        /// <summary>
        /// xUnit constructs the class anew for each test, so the key exists before every session
        /// starts.
        /// </summary>
        public ToolbarTests()
        {
            // The add-in inserts invitations through Word when this key says Word is installed.
            Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Office\Word").Dispose();
        }

        private static AddinSession Outlook2003(IDictionary<string, string> settings)
        {
            // The reported version makes the add-in take the toolbar path.
            return new AddinSession(settings, version: "11.0.0.0");
        }

        // Opens a new appointment window and returns its toolbar's controls.
        private static IList<ToolControl> OpenWindow(AddinSession session, out Appointment appointment)
        {
            appointment = session.App.CreateAppointment();
            appointment.Subject = "Weekly sync";
            AppointmentInspector inspector = appointment.Display();
            // Single asserts that the window carries exactly one command bar.
            return inspector.Bars.Bars.Single().Items;
        }

        private static T Control<T>(IList<ToolControl> items, string caption) where T : ToolControl
        {
            // Prefix matching finds controls whose captions carry more text after the given start.
            return items.OfType<T>().Single(c => c.Caption.StartsWith(caption));
        }

        private static string Property(Appointment appointment, string name)
        {
            // Returns null when the appointment lacks the property.
            Microsoft.Office.Interop.Outlook.UserProperty property = appointment.UserProperties.Find(name);
            return property == null ? null : (string)property.Value;
        }

        [Fact]
        public void ReservationlessConferenceButtonInsertsIt()
        {
            using (AddinSession session = Outlook2003(AddinSession.Alice()))
            {
                Appointment a;
                IList<ToolControl> bar = OpenWindow(session, out a);
                ToolPopup conferences = Control<ToolPopup>(bar, "Conferences");
                // Alice's active reservationless conferences, then Create...
                Assert.Equal(new[] { "Alice's Meeting Room", "Alice's Secure Room", "Create..." }, conferences.Items.Select(c => c.Caption));

                // The button's Execute returns true when the click ran; the room is inserted with
                // no dialog shown.
                List<string> seen = Dialogs.Answer(() => Assert.True(Control<ToolButton>(conferences.Items, "Alice's Meeting Room").Execute()));

                Assert.Empty(seen);
                Assert.Contains("Conference ID 1000001", a.Body);
                Assert.Equal("1000001", Property(a, "MMCONFID"));
                Assert.Equal("meetme1@example.com", Property(a, "MMBRIDGEID"));
                Assert.Equal("Reservationless", Property(a, "MMCONFTYPE"));
                // The join popup shows the conference's moderator PIN.
                ToolPopup join = Control<ToolPopup>(bar, "Join");
                // The first item of the join popup shows the moderator PIN, and the second must be
                // visible once a conference is inserted.
                Assert.Equal("Moderator PIN: 135790", join.Items[0].Caption);
                Assert.True(join.Items[1].Visible);
            }
        }

        [Fact]
        public void CreateButtonMakesConferenceOnServer()
        {
            using (AddinSession session = Outlook2003(AddinSession.Alice()))
            {
                Appointment a;
                IList<ToolControl> bar = OpenWindow(session, out a);
                ToolButton create = Control<ToolButton>(Control<ToolPopup>(bar, "Conferences").Items, "Create...");

                // The form gets a subject typed into it before OK; any other form is closed.
                List<string> seen = Dialogs.Answer(() => create.Execute(), form =>
                {
                    if (form is NewConferenceForm)
                    {
                        Dialogs.Find<TextBox>(form).Single(t => t.Name == "SubjectTextbox").Text = "Toolbar review";
                        Dialogs.Press(form, "OK");
                    }
                    else
                    {
                        form.Close();
                    }
                });

                // The new conference is found by its title, so the title must be unique on the
                // shared server.
                OciServer.Conference made = ServerFixture.Server.GetConferences().Single(c => c.Title == "Toolbar review");
                try
                {
                    // Two dialogs are seen: the form first and the creation confirmation second.
                    Assert.Equal(2, seen.Count);
                    Assert.Contains("The requested conference has been created.", seen[1]);
                    Assert.Equal("One Time", made.Type);
                    Assert.Equal("alice@example.com", made.Owner);
                    Assert.Contains("Conference ID " + made.ConferenceId, a.Body);
                    Assert.Equal(made.ConferenceId, Property(a, "MMCONFID"));
                    Assert.Equal("Moderator PIN: " + made.ModeratorPin, Control<ToolPopup>(bar, "Join").Items[0].Caption);
                }
                finally
                {
                    // Removed in finally, so the shared server used by later tests does not keep
                    // it even when an assertion fails.
                    ServerFixture.Server.RemoveConference(made.BridgeId, made.ConferenceId);
                }
            }
        }

        [Fact]
        public void SettingsButtonLogsNewUserIn()
        {
            // Null settings leave the user unconfigured, so the conferences popup starts disabled.
            using (AddinSession session = Outlook2003(null))
            {
                Appointment a;
                IList<ToolControl> bar = OpenWindow(session, out a);
                ToolPopup conferences = Control<ToolPopup>(bar, "Conferences");
                // Not configured: the conferences cannot be reached, the settings can.
                Assert.False(conferences.Enabled);

                Dictionary<string, string> alice = AddinSession.Alice();
                // The settings form is filled with the stock user's host, port, name and password
                // and then confirmed.
                List<string> seen = Dialogs.Answer(() => Assert.True(Control<ToolButton>(bar, "Settings").Execute()), form =>
                {
                    List<TextBox> boxes = Dialogs.Find<TextBox>(form).ToList();
                    boxes.Single(t => t.Name == "ServerAddressTextBox").Text = alice["connection.host.name"];
                    boxes.Single(t => t.Name == "ServerPortTextBox").Text = alice["connection.host.port"];
                    boxes.Single(t => t.Name == "UserNameTextBox").Text = alice["user.name"];
                    boxes.Single(t => t.Name == "PasswordTextBox").Text = alice["user.password"];
                    Dialogs.Press(form, "OK");
                });
                // Login effects reach the toolbar only after pending work runs, so the assertions
                // follow the pump.
                AddinSession.Pump();

                // Only the settings form appears, with no error dialog.
                Assert.Single(seen);
                Assert.True(OCICommandHandler.GetInstance().IsLoggedIn());
                Assert.True(conferences.Enabled);
                Assert.Equal(new[] { "Alice's Meeting Room", "Alice's Secure Room", "Create..." }, conferences.Items.Select(c => c.Caption));
            }
        }

        [Fact]
        public void DroppedConnectionDisablesConferences()
        {
            using (AddinSession session = Outlook2003(AddinSession.Alice()))
            {
                Appointment a;
                IList<ToolControl> bar = OpenWindow(session, out a);
                ToolPopup conferences = Control<ToolPopup>(bar, "Conferences");
                ToolButton settings = Control<ToolButton>(bar, "Settings");
                // Pumping first lets the login enable the popup before the baseline checks.
                AddinSession.Pump();
                Assert.True(conferences.Enabled);
                Assert.True(settings.Enabled);

                ServerFixture.Server.DropConnections();
                // Disabling follows the dropped connection asynchronously, so the test polls for
                // up to five seconds, pumping in 100 ms steps.
                DateTime end = DateTime.Now.AddSeconds(5);
                while (conferences.Enabled && DateTime.Now < end)
                {
                    AddinSession.Pump(100);
                }

                Assert.False(conferences.Enabled);
                // With the popup disabled, Create's Execute returns false; Settings stays enabled
                // so the user can reconnect.
                Assert.False(Control<ToolButton>(conferences.Items, "Create...").Execute());
                Assert.True(settings.Enabled);
            }
        }
    }
}
