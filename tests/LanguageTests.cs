using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OutlookStandIn;
using Xunit;

namespace LorraLin.Tests
{
    /// <summary>
    /// Job 15: the Office UI language or the startup setting picks the language file, whose texts
    /// the ribbon, the menus and the messages show.
    /// </summary>
    public class LanguageTests
    {
        private static readonly string InstallFolder = Path.GetDirectoryName(typeof(ServerFixture).Assembly.Location);

        private static string Label(AddinSession session, string id)
        {
            return session.Connect.MeetMeConferencing_GetLabel(new RibbonControl(id, null, null));
        }

        [Fact]
        public void FrenchOfficeShowsFrenchRibbonAndMenus()
        {
            using (AddinSession session = new AddinSession(AddinSession.Alice(), language: 1036))
            {
                Assert.EndsWith("language_fr_FR.properties", Connect.GetLangPropFileName());
                Assert.Equal("Conférence Meet-Me", Label(session, "MeetMeMainMenu"));
                Assert.Equal("Paramètres...", Label(session, "SettingsButton"));
                Assert.Equal("À propos", Label(session, "AboutButton"));

                // The conferences menu the logged-in user opens offers "Create..." in French.
                string menu = session.Connect.ConferencesMenu_GetContent(new RibbonControl("ConferencesMenu", null, null));
                Assert.Contains("label=\"Créer...\"", menu);
            }
        }

        // Simplified Chinese of the mainland: the Chinese file.
        [Fact]
        public void ChineseOfficeShowsTheChineseRibbon()
        {
            using (AddinSession session = new AddinSession(AddinSession.Alice(), language: 2052))
            {
                Assert.EndsWith("language_zh_CN.properties", Connect.GetLangPropFileName());
                Assert.Equal("Meet-Me 会议", Label(session, "MeetMeMainMenu"));
            }
        }

        [Fact]
        public void CustomStartupSettingUsesTheAdministratorsFile()
        {
            // An administrator changes a text of the installed custom file; it wins over the
            // Office language.
            string installed = Path.Combine(InstallFolder, "resources", "conf", "customlanguage.properties");
            byte[] original = File.ReadAllBytes(installed);
            try
            {
                File.WriteAllText(installed, File.ReadAllText(installed).Replace("Application.MEET_ME_CONFERENCE=Meet-Me Conference", "Application.MEET_ME_CONFERENCE=Team Calls"));
                Dictionary<string, string> settings = new Dictionary<string, string> { { "language.startup.ext", "custom" } };
                using (AddinSession session = new AddinSession(settings, language: 1036))
                {
                    Assert.Equal(Path.Combine(AddinSession.UserFolder, "conf", "customlanguage.properties"), Connect.GetLangPropFileName().Replace('\\', '/'));
                    Assert.Equal("Team Calls", Label(session, "MeetMeMainMenu"));
                    Assert.Equal("Settings...", Label(session, "SettingsButton"));
                }
            }
            finally
            {
                File.WriteAllBytes(installed, original);
            }
        }

        [Fact]
        public void EveryShippedLanguageFileHasEveryKeyTheCodeReads()
        {
            string locale = Path.Combine(InstallFolder, "resources", "locale");
            IDictionary<string, string> english = ApplicationConfigHelper.ReadPropertiesFile(Path.Combine(locale, "language_en_US.properties"));

            // Keys the code indexes without a fallback (a missing one throws), the login error
            // codes, and the two newer keys.
            string[] direct = { "Application.WAIT", "Application.INFO_CONN_IN_PROGRESS", "Application.ERROR_NETWORK_NOT_AVAILABLE",
                "Application.ERROR_SERVER_NOT_REACHABLE", "Application.SERVER_ERROR_ACTIVE_CONFERENCES", "Application.INVALID_CONNECTION_SETTINGS",
                "Application.INVALID_USER_CREDENTIALS", "Application.MODERATOR_PIN", "Application.ERROR_TIME_OUT", "Application.ERROR_CONN_RESET",
                "Application.ERROR_CONNECT_TO_SERVER", "Application.JOIN", "AboutDialog.VERSION" };
            Assert.All(direct, k => Assert.True(english.ContainsKey(k), k));

            string[] files = new[] { "fr_FR", "de_DE", "it_IT", "es_ES", "es", "zh_CN" }.Select(l => Path.Combine(locale, "language_" + l + ".properties"))
                .Concat(new[] { Path.Combine(InstallFolder, "resources", "conf", "customlanguage.properties") }).ToArray();
            foreach (string file in files)
            {
                IDictionary<string, string> texts = ApplicationConfigHelper.ReadPropertiesFile(file);
                Assert.True(texts != null, file);
                Assert.Equal(new string[0], english.Keys.Where(k => !texts.ContainsKey(k)).Select(k => Path.GetFileName(file) + ": " + k));
                // Read as the add-in reads it (UTF-8): no broken letters; the %-tokens the code fills are kept.
                Assert.DoesNotContain(texts, p => p.Value.Contains('\uFFFD'));
                Assert.Equal(new string[0], english.Keys.Where(k => Tokens(english[k]) != Tokens(texts[k])).Select(k => Path.GetFileName(file) + ": " + k));

                // The add-in finds these words in meeting bodies (UserEventHandler.InvitationTextNoWord.cs), whatever the language.
                Assert.Contains(MeetMeLocalizationHelper.CONFERENCE_CALL_ME_NOW_LINK_TAG, texts["Conference.CALL_ME_NOW_LINK_TAG"]);
                Assert.Contains("Security PIN", texts["Conference.SECURITY_PIN_TAG"]);
            }
        }

        private static string Tokens(string text)
        {
            return string.Join(",", Regex.Matches(text, "%[a-zA-Z]").Cast<Match>().Select(m => m.Value).OrderBy(t => t, System.StringComparer.Ordinal));
        }
    }
}
