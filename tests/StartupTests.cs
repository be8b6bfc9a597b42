/*
 * Starts add-in sessions with chosen settings and language and checks the start-up results: the
 * per-user settings file, the log, the login state and the windows the add-in tracks. The rules
 * behind the start are tested directly on a Connect instance, with private methods called and
 * private fields read or set through the ConnectTests reflection helpers. These rules are the
 * version comparison that decides whether settings are merged, the language file choice, and the
 * configured-user check. No session is then needed.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace LorraLin.Tests
{
    /// <summary>
    /// Job 1: Outlook loads the add-in. And the rules the start rests on: the merge of the per-user
    /// settings, the choice of the language file, and when a user counts as configured.
    /// </summary>
    public class StartupTests
    {
        [Fact]
        public void NewUserGetsTheInstalledSettingsTheLogAndTrackedWindows()
        {
            // A session with no settings stands for a user with no settings file of their own yet.
            using (AddinSession session = new AddinSession())
            {
                Assert.Equal(File.ReadAllText(ConnectTests.Installed("conf", "usersettings.properties")), File.ReadAllText(AddinSession.UserSettingsFile));
                // The file is opened with FileShare.ReadWrite so it can be read while another
                // handle has it open for writing.
                using (StreamReader log = new StreamReader(new FileStream(Path.Combine(AddinSession.UserFolder, "logs", "meetme.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    Assert.Contains("Connect::CopyUserConfig", log.ReadToEnd());
                }
                Assert.False(OCICommandHandler.GetInstance().IsLoggedIn());

                session.App.CreateAppointment().Display();
                // Opening one window must add exactly one entry to the add-in's private window
                // list.
                Assert.Single((IList)ConnectTests.Field(session.Connect, "m_Windows"));
            }
        }

        [Fact]
        public void OlderUserSettingsAreMergedWithTheNewerInstalledOnes()
        {
            Dictionary<string, string> settings = AddinSession.Alice();
            // An older user version than the installed 1.0.0 triggers the merge: installed keys
            // such as the version and startup language win, while keys only the user has, such as
            // own.key and the account, stay.
            settings["bwmeetme.app.version"] = "0.9.0";
            settings["language.startup.ext"] = "de_DE";
            settings["own.key"] = "kept";
            using (new AddinSession(settings))
            {
                IDictionary<string, string> merged = ApplicationConfigHelper.ReadPropertiesFile(AddinSession.UserSettingsFile);
                Assert.Equal("1.0.0", merged["bwmeetme.app.version"]);
                Assert.Equal("en_US", merged["language.startup.ext"]);
                Assert.Equal("kept", merged["own.key"]);
                // The user's account survives the upgrade.
                Assert.Equal("alice", merged["user.name"]);
                // The stored password is encrypted, so it is decrypted with the same key string
                // before it is compared.
                Assert.Equal("alice123", BWEncryptDecrypt.DecryptString(merged["user.password"], "ENCRYPTION_KEY_PLACEHOLDER"));
            }
        }

        /// <summary>
        /// Rows, for example: 1.0.0 against 0.9.9 is newer; equal versions fall back to the
        /// revision, 2 against 1; 1.0.0 rev 9 against 1.0.1 rev 0 is not newer, because the version
        /// decides before the revision; 1.2.0 against 1.10.0 is not newer, so parts compare as
        /// numbers; no user settings counts as newer.
        /// </summary>
        [Theory]
        [InlineData("1.0.0", "1", "0.9.9", "1", true)]
        [InlineData("1.0.0", "2", "1.0.0", "1", true)]
        [InlineData("1.0.0", "1", "1.0.0", "1", false)]
        [InlineData("1.0.0", "9", "1.0.1", "0", false)]
        [InlineData("1.2.0", "0", "1.10.0", "0", false)]
        [InlineData("1.0.0", "1", null, null, true)]
        public void InstalledVersionIsNewerByMajorMinorTrainThenRevision(string installed, string installedRevision, string existing, string existingRevision, bool newer)
        {
            Dictionary<string, string> install = new Dictionary<string, string> { { "bwmeetme.app.version", installed }, { "bwmeetme.app.revision", installedRevision } };
            Dictionary<string, string> user = existing == null ? null : new Dictionary<string, string> { { "bwmeetme.app.version", existing }, { "bwmeetme.app.revision", existingRevision } };
            Assert.Equal(newer, ConnectTests.Call(new Connect(), "IsInstalledVersionNew", install, user));
        }

        /// <summary>
        /// Rows: for 1033 and 3082 the Office language picks the file even against another startup
        /// setting, and 3082 leaves the country empty; for 1041 the startup setting decides, and an
        /// unknown or empty one falls back to en_US.
        /// </summary>
        [Theory]
        [InlineData(1033, "fr_FR", "language_en_US.properties", "US")]
        [InlineData(3082, "de_DE", "language_es.properties", "")]
        [InlineData(1041, "it_IT", "language_it_IT.properties", "IT")]
        [InlineData(1041, "xx_XX", "language_en_US.properties", "US")]
        [InlineData(1041, "", "language_en_US.properties", "US")]
        public void OfficeLanguageWinsOverTheStartupSettingWhichWinsOverEnglish(int officeLanguage, string startup, string file, string country)
        {
            using (AddinSession session = new AddinSession(new Dictionary<string, string> { { "language.startup.ext", startup } }, language: officeLanguage))
            {
                // Backslashes are turned into slashes so the returned path matches the installed
                // path on this platform.
                Assert.Equal(ConnectTests.Installed("locale", file), Connect.GetLangPropFileName().Replace('\\', '/'));
                Assert.Equal(country, ConnectTests.Field(session.EventHandler, "m_Country"));
            }
        }

        /// <summary>
        /// Rows: a null key sets an unrelated key empty and the user stays configured; an empty
        /// host, user name or password makes the user unconfigured; a removed user name still
        /// counts as configured.
        /// </summary>
        [Theory]
        [InlineData(null, "", true)]
        [InlineData("connection.host.name", "", false)]
        [InlineData("user.name", "", false)]
        [InlineData("user.password", "", false)]
        [InlineData("user.name", null, true)]
        public void UserIsConfiguredUnlessHostNameOrPasswordIsEmpty(string key, string value, bool configured)
        {
            // A key left out is not checked here: the login then reports it.
            Dictionary<string, string> settings = AddinSession.Alice();
            if (value != null)
            {
                settings[key ?? "unrelated"] = value;
            }
            else
            {
                settings.Remove(key);
            }
            Connect connect = new Connect();
            // The settings are placed straight into the private field, so the check runs without a
            // settings file or a session.
            typeof(Connect).GetField("m_Properties", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(connect, settings);
            Assert.Equal(configured, ConnectTests.Call(connect, "IsUserConfigured"));
        }
    }
}
