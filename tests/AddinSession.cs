using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Extensibility;
using OutlookStandIn;

namespace LorraLin.Tests
{
    /// <summary>
    /// The add-in as Outlook loads it: an Outlook stand-in application, Connect's OnConnection and
    /// OnStartupComplete, and the per-user folder fresh for each session.
    /// </summary>
    public sealed class AddinSession : IDisposable
    {
        public static readonly string UserFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DorlaVex", "DalsaDex Conferencing Outlook Plugin");
        public static string UserSettingsFile { get { return Path.Combine(UserFolder, "conf", "usersettings.properties"); } }

        public readonly OutlookApplication App;
        public readonly Connect Connect = new Connect();

        /// <summary>
        /// settings: per-user settings written before the start (a user who has configured the
        /// add-in); null starts as a new user. The password is stored encrypted, as the settings
        /// dialog stores it.
        /// </summary>
        public AddinSession(IDictionary<string, string> settings = null, string version = "16.0.0.0", int language = 1033)
        {
            OCICommandHandler.GetInstance().Uninitialize();
            WriteSettings(settings);
            App = new OutlookApplication(version, language, "Alice", "alice@example.com");
            Array custom = new object[0];
            Connect.OnConnection(App, ext_ConnectMode.ext_cm_Startup, new AddInInstance(), ref custom);
            Connect.OnStartupComplete(ref custom);
        }

        /// <summary>A fresh per-user folder, with these settings when not null (a null value leaves its key out).</summary>
        public static void WriteSettings(IDictionary<string, string> settings)
        {
            // The install step (installPath in the registry) comes with the server fixture.
            OciServer.Server server = ServerFixture.Server;
            if (Directory.Exists(UserFolder))
            {
                Directory.Delete(UserFolder, true);
            }
            if (settings != null)
            {
                string installed = Path.Combine(Path.GetDirectoryName(typeof(ServerFixture).Assembly.Location), "resources", "conf", "usersettings.properties");
                Dictionary<string, string> props = File.ReadAllLines(installed).Where(l => l.Contains("=") && !l.StartsWith("#"))
                    .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
                foreach (KeyValuePair<string, string> p in settings)
                {
                    props[p.Key] = p.Key == "user.password" ? BWEncryptDecrypt.EncryptString(p.Value, "ENCRYPTION_KEY_PLACEHOLDER") : p.Value;
                    if (p.Value == null)
                    {
                        props.Remove(p.Key);
                    }
                }
                Directory.CreateDirectory(Path.GetDirectoryName(UserSettingsFile));
                File.WriteAllLines(UserSettingsFile, props.Select(p => p.Key + "=" + p.Value));
            }
        }

        /// <summary>Settings of alice, who has configured the add-in for the server stand-in.</summary>
        public static Dictionary<string, string> Alice(bool secure = false)
        {
            return new Dictionary<string, string>
            {
                { "connection.host.name", "127.0.0.1" },
                { "connection.host.port", ServerFixture.Server.Port.ToString() },
                { "connection.secure.host.port", ServerFixture.Server.SecurePort.ToString() },
                { "useEncryptedConnection", secure ? "true" : "false" },
                { "user.name", "alice" },
                { "user.password", "alice123" },
                { "moderator.client.url", "http://127.0.0.1:" + ServerFixture.Server.HttpPort },
            };
        }

        public UserEventHandler EventHandler
        {
            get { return (UserEventHandler)typeof(Connect).GetField("m_UserEventHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Connect); }
        }

        /// <summary>Runs the UI thread's queued work (what the add-in posts back to it).</summary>
        public static void Pump(int milliseconds = 200)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            while (DateTime.Now < end);
        }

        public void Dispose()
        {
            // Outlook's process ends here; this session's keep-alive must not log in again later,
            // not even from the retry that closing the connection below schedules.
            System.Timers.Timer keepAlive = null;
            if (EventHandler != null)
            {
                keepAlive = (System.Timers.Timer)typeof(UserEventHandler).GetField("m_KeepAliveTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(EventHandler);
                MethodInfo elapsed = typeof(UserEventHandler).GetMethod("KeepAliveTimer_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance);
                keepAlive.Elapsed -= (System.Timers.ElapsedEventHandler)Delegate.CreateDelegate(typeof(System.Timers.ElapsedEventHandler), EventHandler, elapsed);
            }
            Array custom = new object[0];
            Connect.OnBeginShutdown(ref custom);
            Connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            OCICommandHandler.GetInstance().Uninitialize();
            if (keepAlive != null)
            {
                typeof(UserEventHandler).GetField("m_AutoLoginActive", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(EventHandler, false);
                keepAlive.Stop();
            }
        }
    }

    /// <summary>
    /// Answers the modal windows the add-in opens while an action runs: each is described (title,
    /// message and control texts) and handed to the answer, which by default closes it.
    /// </summary>
    public static class Dialogs
    {
        public static List<string> Answer(Action action, Action<Form> answer = null)
        {
            List<string> seen = new List<string>();
            HashSet<Form> handled = new HashSet<Form>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !handled.Contains(f)).ToList())
                {
                    handled.Add(form);
                    seen.Add(Describe(form));
                    (answer ?? (f => f.Close()))(form);
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return seen;
        }

        public static string Describe(Control control)
        {
            FieldInfo message = control.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            string text = control.Text + (message != null ? " | " + message.GetValue(control) : "");
            foreach (Control child in control.Controls)
            {
                text += " | " + Describe(child);
            }
            return text;
        }

        /// <summary>Clicks the button with this text, anywhere in the window.</summary>
        public static void Press(Control window, string text)
        {
            Button button = Find<Button>(window).First(b => b.Text.Replace("&", "") == text);
            button.PerformClick();
        }

        public static IEnumerable<T> Find<T>(Control window) where T : Control
        {
            foreach (Control child in window.Controls)
            {
                if (child is T)
                {
                    yield return (T)child;
                }
                foreach (T inner in Find<T>(child))
                {
                    yield return inner;
                }
            }
        }
    }
}
