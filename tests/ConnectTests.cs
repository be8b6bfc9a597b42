/*
 * Drives the add-in end to end through Connect's ribbon callbacks, the way Outlook calls them, and
 * covers startup login, the settings dialog, the ribbon group and menu, the about box and the
 * keep-alive. Each test opens an AddinSession from a settings dictionary and disposes it at the
 * end. Assertions read the OCICommandHandler singleton, the server fixture's per-request counters,
 * and private fields or methods through the reflection helpers at the bottom. Dialogs.Answer runs
 * an action, hands each form it opens to a callback, and returns one string per dialog, so tests
 * can check both the order and the text of what the user saw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Xunit;

namespace LorraLin.Tests
{
    /// <summary>
    /// Jobs 2, 3, 4, 5, 12 and 16: login, the settings dialog, the ribbon, about, and
    /// the keep-alive, through Connect's ribbon callbacks as Outlook calls them.
    /// </summary>
    public class ConnectTests
    {
        /// <summary>
        /// Folder of the test assembly. Installed and the tests expect the add-in's resources tree
        /// beneath it.
        /// </summary>
        private static readonly string InstallFolder = Path.GetDirectoryName(typeof(ServerFixture).Assembly.Location);
        /// <summary>
        /// English texts are read once per class load. Tests compare shown messages against these
        /// values, not literals, so an edit to the English file does not break them.
        /// </summary>
        private static readonly IDictionary<string, string> English = ApplicationConfigHelper.ReadPropertiesFile(Installed("locale", "language_en_US.properties"));

        /// <summary>
        /// Runs once over plain TCP and once with secure true. AddinSession.Alice(secure) picks the
        /// matching settings.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ConfiguredUserIsLoggedInAtStartupOverPlainTcpOrTls(bool secure)
        {
            // Startup login happens while the session is built, so the handler can be checked at
            // once.
            using (AddinSession session = new AddinSession(AddinSession.Alice(secure)))
            {
                OCICommandHandler oci = OCICommandHandler.GetInstance();
                Assert.True(oci.IsLoggedIn());
                // The private m_ServerPort must match the listener secure selects: SecurePort for
                // TLS, Port otherwise.
                Assert.Equal(secure ? ServerFixture.Server.SecurePort : ServerFixture.Server.Port, Field(oci, "m_ServerPort"));
                // Major version parsed at login from the version the server reports. The fixture's
                // default of "20.0" gives 20.
                Assert.Equal(20, oci.GetOCIMajorVersionInt());
                // Both domains are filled in from the server's answers during login and kept in
                // private fields of the event handler.
                Assert.Equal("example.com", Field(session.EventHandler, "m_SystemDomain"));
                Assert.Equal("example.com", Field(session.EventHandler, "m_UserDomain"));
            }
        }

        /// <summary>
        /// Two causes of failure. A wrong password gets the server's rejection. An unreachable
        /// server gets the connect failure, and the correct password shows that the port alone
        /// causes it.
        /// </summary>
        [Theory]
        [InlineData("wrong", false, "Invalid password")]
        [InlineData("alice123", true, "Failed to connect to server")]
        public void FailedLoginShowsWhyAndLeavesTheUserLoggedOut(string password, bool unreachable, string error)
        {
            Dictionary<string, string> settings = AddinSession.Alice();
            settings["user.password"] = password;
            if (unreachable)
            {
                // Port 0 lets the OS pick a free loopback port. Stopping the listener straight
                // away leaves a port nothing listens on, so the add-in's connect attempt fails.
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                settings["connection.host.port"] = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
                listener.Stop();
            }
            using (AddinSession session = new AddinSession(settings))
            {
                // The startup login has already failed here, before any dialog is opened.
                Assert.False(OCICommandHandler.GetInstance().IsLoggedIn());

                // Settings, OK unchanged: the add-in logs in again and shows the error.
                List<string> shown = Dialogs.Answer(() => session.Connect.OnSettingsButton_Click(C("SettingsButton")), f => Dialogs.Press(f, "OK"));
                // Index 0 is the settings form answered with OK. Index 1 is the error shown by the
                // second login attempt.
                Assert.Equal(2, shown.Count);
                Assert.Contains(error, shown[1]);
                Assert.False(OCICommandHandler.GetInstance().IsLoggedIn());
            }
        }

        [Fact]
        public void SettingsDialogShowsTheSettingsAndOkSavesThemAndLogsInAgain()
        {
            using (AddinSession session = new AddinSession(AddinSession.Alice()))
            {
                Dictionary<string, string> shown = null;
                bool advanced = false;
                // Baseline of handled login requests, so the test can prove that OK sends exactly
                // one more.
                int logins = ServerFixture.Server.Handled["LoginRequest14sp4"];
                session.App.CreateAppointment().Display();
                // Takes the onAction callback name from the SettingsButton element of the
                // generated menu XML. Invoking that method, not the handler directly, also checks
                // the menu's wiring. No match yields an empty string, and GetMethod then finds
                // nothing.
                string settingsButton = Regex("<button id=\"SettingsButton\"[^>]*onAction=\"(\\w+)\"", session.Connect.ConferencesMenu_GetContent(C("MeetMeMainMenu")));
                List<string> dialogs = Dialogs.Answer(() => typeof(Connect).GetMethod(settingsButton).Invoke(session.Connect, new object[] { C("SettingsButton") }), form =>
                {
                    // Any other form, such as a message box, is closed without answers, so only
                    // the settings form is filled in.
                    if (!(form is UserSettings))
                    {
                        form.Close();
                        return;
                    }
                    // Calls the private link handler with null sender and args. The server group
                    // box should become visible straight after.
                    Call(form, "AdvancedLinkControl_LinkClicked", null, null);
                    advanced = ((Control)Field(form, "ServerGroupBox")).Visible;
                    // Snapshot of every text box keyed by control name, taken before the edits, so
                    // it records what was loaded from the settings.
                    shown = Dialogs.Find<TextBox>(form).ToDictionary(t => t.Name, t => t.Text);
                    // Single() also asserts the form has exactly one check box, read as the secure
                    // flag.
                    shown["secure"] = Dialogs.Find<CheckBox>(form).Single().Checked.ToString();
                    Dialogs.Find<TextBox>(form).Single(t => t.Name == "UserNameTextBox").Text = "bob";
                    Dialogs.Find<TextBox>(form).Single(t => t.Name == "PasswordTextBox").Text = "bob123";
                    Dialogs.Press(form, "OK");
                });

                // Only the settings form appeared, so the new credentials raised no error dialog.
                Assert.Single(dialogs);
                Assert.True(advanced);
                Assert.Equal("alice", shown["UserNameTextBox"]);
                Assert.Equal("alice123", shown["PasswordTextBox"]);
                Assert.Equal("127.0.0.1", shown["ServerAddressTextBox"]);
                Assert.Equal(ServerFixture.Server.Port.ToString(), shown["ServerPortTextBox"]);
                Assert.Equal("False", shown["secure"]);
                Assert.Equal(AddinSession.Alice()["moderator.client.url"], shown["ModtextBox"]);

                IDictionary<string, string> saved = ApplicationConfigHelper.ReadPropertiesFile(AddinSession.UserSettingsFile);
                Assert.Equal("bob", saved["user.name"]);
                // The stored password must not be the plain text, yet decrypting it with the key
                // must give back what was typed.
                Assert.NotEqual("bob123", saved["user.password"]);
                Assert.Equal("bob123", BWEncryptDecrypt.DecryptString(saved["user.password"], "ENCRYPTION_KEY_PLACEHOLDER"));
                // Exactly one login request beyond the baseline: OK saved the settings and logged
                // in once with them.
                Assert.Equal(logins + 1, ServerFixture.Server.Handled["LoginRequest14sp4"]);
                Assert.True(OCICommandHandler.GetInstance().IsLoggedIn());
                Assert.Equal("bob", session.EventHandler.m_UserId);
            }
        }

        /// <summary>
        /// Blanking the host or the user name makes OK show the matching message from the English
        /// file. The handler is then no longer logged in, although the session began logged in.
        /// </summary>
        [Theory]
        [InlineData("ServerAddressTextBox", "Application.INVALID_CONNECTION_SETTINGS")]
        [InlineData("UserNameTextBox", "Application.INVALID_USER_CREDENTIALS")]
        public void EmptyHostOrUserGivesTheInvalidSettingsMessage(string emptied, string message)
        {
            using (AddinSession session = new AddinSession(AddinSession.Alice()))
            {
                List<string> shown = Dialogs.Answer(() => session.Connect.OnSettingsButton_Click(C("SettingsButton")), form =>
                {
                    // Clears only the text box with the given name. If none matched, nothing is
                    // changed.
                    Dialogs.Find<TextBox>(form).Where(t => t.Name == emptied).ToList().ForEach(t => t.Text = "");
                    Dialogs.Press(form, "OK");
                });
                Assert.Equal(2, shown.Count);
                Assert.Contains(English[message], shown[1]);
                Assert.False(OCICommandHandler.GetInstance().IsLoggedIn());
            }
        }

        /// <summary>
        /// The group is visible only in appointments the session user organises. Its texts come
        /// from the English file, and the menu is rebuilt on each request.
        /// </summary>
        [Fact]
        public void RibbonGroupShowsInOwnAppointmentsWithTextsFromTheLanguageFileAndItsMenuOnDemand()
        {
            using (AddinSession session = new AddinSession(AddinSession.Alice()))
            {
                Connect connect = session.Connect;
                Appointment other = session.App.CreateAppointment();
                // Giving this appointment another organizer makes it someone else's meeting, so
                // the group must be hidden in its window.
                other.OrganizerEntry = session.App.OutlookSession.AddAddressEntry("Bob", "bob@example.com");
                AppointmentInspector otherWindow = other.Display();
                Appointment own = session.App.CreateAppointment();
                AppointmentInspector ownWindow = own.Display();
                // Visibility depends on the window, so the control carries the inspector as
                // context. Callbacks tested through C() get no context.
                Assert.True(connect.MeetMeConferencingGroup_GetVisible(new RibbonControl("MeetMeConferencingGroup", null, ownWindow)));
                Assert.False(connect.MeetMeConferencingGroup_GetVisible(new RibbonControl("MeetMeConferencingGroup", null, otherWindow)));

                Assert.Equal(English["Application.Title"], connect.MeetMeConferencing_GetLabel(C("MeetMeConferencingGroup")));
                Assert.Equal(English["Application.MEET_ME_CONFERENCE"], connect.MeetMeConferencing_GetLabel(C("MeetMeMainMenu")));
                Assert.Equal(English["Application.SETTINGS_HELP_TIP"], connect.GetMeetMeScreenTip(C("MeetMeMainMenu")));
                Assert.True(connect.GetConferenceMenuEnabledState(C("MeetMeMainMenu")));

                string menu = connect.ConferencesMenu_GetContent(C("MeetMeMainMenu"));
                // Ids lists element ids in document order. Logged in without moderator data, the
                // menu has no moderator entries.
                Assert.Equal("ConferencesMenu SettingsButton separator5 HelpButton separator6 AboutButton", Ids(menu));

                // Stores an encrypted moderator key and a launch flag on the last displayed
                // appointment. The rebuilt menu then adds LaunchModButton and ModPinButton, and
                // shows the decrypted PIN 4321 in a label.
                own.UserProperties.Add("MMCONFMODKEY", OlUserPropertyType.olText, false, null).Value = BWEncryptDecrypt.EncryptString("4321", "ENCRYPTION_KEY_PLACEHOLDER");
                own.UserProperties.Add("MMLAUNCHMODCLIENT", OlUserPropertyType.olText, false, null).Value = "true";
                menu = connect.ConferencesMenu_GetContent(C("MeetMeMainMenu"));
                Assert.Equal("ConferencesMenu LaunchModButton ModPinButton SettingsButton separator5 HelpButton separator6 AboutButton", Ids(menu));
                Assert.Contains("label=\"" + English["Application.MODERATOR_PIN"] + ": 4321\"", menu);

                // Dropping the session disables the main menu and switches its supertip to the
                // not-logged-in text.
                OCICommandHandler.GetInstance().Uninitialize();
                Assert.False(connect.GetConferenceMenuEnabledState(C("MeetMeMainMenu")));
                Assert.Equal(English["Application.USER_NOT_LOGGED_IN_TIP"], connect.GetMeetMeSuperTip(C("MeetMeMainMenu")));
            }
        }

        [Fact]
        public void AboutShowsTheInstalledVersion()
        {
            using (AddinSession session = new AddinSession(AddinSession.Alice()))
            {
                // No callback is given, so the about box is dismissed by Dialogs itself. Its
                // title, texts and button come back joined with " | ".
                List<string> about = Dialogs.Answer(() => session.Connect.OnAboutButton_Click(C("AboutButton")));
                Assert.Equal("About | DalsaDex Conferencing Outlook Plugin | Version 1.0.0.1 | OK", about.Single());
            }
        }

        [Fact]
        public void SessionIsKeptAliveAndLoggedInAgainWhenTheServerAnswersAfterALoss()
        {
            // Both intervals are static, so they are shortened to 100 ms and restored in the outer
            // finally. Otherwise the short values would leak into other tests in the same process.
            int heartbeat = UserEventHandler.m_HeartbeatInterval, reconnect = UserEventHandler.m_ReconnectInterval;
            UserEventHandler.m_HeartbeatInterval = 100;
            UserEventHandler.m_ReconnectInterval = 100;
            try
            {
                using (AddinSession session = new AddinSession(AddinSession.Alice()))
                {
                    // The RibbonUI records the ids it is asked to invalidate. Ribbon_OnLoad hands
                    // it to Connect, so the test can see the menu being refreshed.
                    RibbonUI ribbon = new RibbonUI();
                    session.Connect.Ribbon_OnLoad(ribbon);
                    // SystemDomainGetListRequest is the heartbeat counted here. With a 100 ms
                    // interval, one second of pumping should give about ten, and the bound of
                    // three leaves room for timer jitter.
                    int heartbeats = ServerFixture.Server.Handled["SystemDomainGetListRequest"];
                    AddinSession.Pump(1000);
                    Assert.True(ServerFixture.Server.Handled["SystemDomainGetListRequest"] >= heartbeats + 3);

                    // The client notices the loss a few seconds later (its reader waits for itself).
                    ServerFixture.Server.Stop();
                    try
                    {
                        // After the loss, the handler must enter auto-login and invalidate the
                        // main menu, which is then disabled.
                        Assert.True(PumpUntil(() => session.EventHandler.AutoLoginActive && ribbon.Invalidated.Contains("MeetMeMainMenu")));
                        Assert.False(session.Connect.GetConferenceMenuEnabledState(C("MeetMeMainMenu")));
                        // About three reconnect intervals with the server still down: auto-login
                        // must keep retrying and not give up.
                        AddinSession.Pump(300);
                        Assert.True(session.EventHandler.AutoLoginActive);
                    }
                    finally
                    {
                        // Restarted in finally so the shared server runs again for later tests
                        // even if an assertion above fails.
                        ServerFixture.Server.Start();
                    }
                    // The handler counts as logged in before the login's last requests are answered.
                    Assert.True(PumpUntil(() => OCICommandHandler.GetInstance().IsLoggedIn() && !session.EventHandler.AutoLoginActive));
                    // After the reconnect, auto-login has ended and the menu is enabled again.
                    Assert.True(session.Connect.GetConferenceMenuEnabledState(C("MeetMeMainMenu")));
                    Assert.False(session.EventHandler.AutoLoginActive);
                }
            }
            finally
            {
                UserEventHandler.m_HeartbeatInterval = heartbeat;
                UserEventHandler.m_ReconnectInterval = reconnect;
            }
        }

        /// <summary>
        /// Polls up to 100 times, pumping 100 ms between checks, so it waits about ten seconds at
        /// most. The result is a final check. For example, a condition that turns true after three
        /// pumps returns true after about 300 ms.
        /// </summary>
        private static bool PumpUntil(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                AddinSession.Pump(100);
            }
            return condition();
        }

        /// <summary>
        /// Installed("locale", "language_en_US.properties") gives
        /// InstallFolder/resources/locale/language_en_US.properties.
        /// </summary>
        internal static string Installed(string folder, string file)
        {
            return Path.Combine(InstallFolder, "resources", folder, file);
        }

        /// <summary>
        /// Reads a public or non-public instance field by name. An unknown name makes GetField
        /// return null, so GetValue throws NullReferenceException.
        /// </summary>
        internal static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// Finds only non-public instance methods. A public method of that name is not found and
        /// the call throws.
        /// </summary>
        internal static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>
        /// A control with just an id and no tag or window context, for callbacks that do not depend
        /// on the window.
        /// </summary>
        private static RibbonControl C(string id)
        {
            return new RibbonControl(id, null, null);
        }

        /// <summary>
        /// Collects the id of each button, dynamicMenu and menuSeparator opening tag in order,
        /// joined by spaces. For example, a button SettingsButton, then a menuSeparator separator5,
        /// gives "SettingsButton separator5".
        /// </summary>
        private static string Ids(string menu)
        {
            return string.Join(" ", System.Text.RegularExpressions.Regex.Matches(menu, "<(?:button|dynamicMenu|menuSeparator) id=\"(\\w+)\"").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value));
        }

        /// <summary>
        /// First capture group of the first match, or an empty string when there is no match.
        /// </summary>
        private static string Regex(string pattern, string text)
        {
            return System.Text.RegularExpressions.Regex.Match(text, pattern).Groups[1].Value;
        }
    }
}
