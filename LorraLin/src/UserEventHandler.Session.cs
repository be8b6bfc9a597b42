using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Office = Microsoft.Office.Core;

namespace LorraLin
{
    public partial class UserEventHandler
    {
        #region Member
        private const string CONFERENCE_CALL_ME_NOW_LINK_TAG = MeetMeLocalizationHelper.CONFERENCE_CALL_ME_NOW_LINK_TAG;
        private const string CONFERENCE_CALL_ME_OPTION_TAG = MeetMeLocalizationHelper.CONFERENCE_CALL_ME_OPTION_TAG;
        // Key of the stored password and of the moderator PIN on the items.
        private const string PassPhrase = "ENCRYPTION_KEY_PLACEHOLDER";

        // Keep-alive period while logged in, and the retry period while the server cannot be reached (ms).
        public static int m_HeartbeatInterval = 60000;
        public static int m_ReconnectInterval = 10000;

        public IDictionary<string, string> m_Properties;
        public IDictionary<string, string> m_LanguageProperties;
        private MeetMeLogger m_Logger = MeetMeLogger.GetInstance();
        private int m_iMajorVersion;
        private string m_Country = "US";
        private string m_Language = "en";

        // Connection settings, filled by SetHostAddress, SetHostPort, SetUserId and SetUserPassword
        private string m_Address = "";
        private int m_Port;
        public string m_UserId = "";
        private string m_Password = "";
        // Filled by the login
        private string m_UserDomain = "";
        private string m_SystemDomain = "";

        private Office.IRibbonUI m_RibbonUI;
        private List<IBWToolbar> m_2003Toolbars = new List<IBWToolbar>();
        public WebBrowser moderatorClientWindow;

        // Invitation templates, built by LoadLocalizedInvitationTags
        private string m_InvitationTag;
        private string m_JoinOptionsTag;
        private string m_DialTag;
        private string m_SecurityPinTag;
        private string m_HostPinTag;
        private string m_CallMeNowOptionTag;
        private string m_CallMeNowLinkTag;
        private string m_CallMeNowTag;
        private string m_LocationTag;
        private string m_CallMeNowLink;
        private string m_Invitation;

        // Conference ids remembered between the invitation, save and close of a window
        public string initialBridgeID = null;
        public string initialConfID = null;
        public string oldSavedBridgeId = "";
        public string oldSavedConfId = "";
        public string oldSavedConfType = "";
        public string newSavedBridgeId = "";
        public string newSavedConfId = "";
        public string newSavedConfType = "";
        private MeetMeAppointment oldApptItem;
        public bool m_noDelete = false;
        private bool errorConference = false;

        // Created on Outlook's UI thread; work from the socket reader and the timer is posted back through it.
        private Control m_UIControl;
        private System.Timers.Timer m_KeepAliveTimer;
        private bool m_AutoLoginActive = false;
        // Set by a successful login. OCICommandHandler.IsLoggedIn clears its own flag as soon as the
        // connection is down, so OnDisconnected's wasLoggedIn can already be false for a lost session.
        private bool m_SessionActive = false;
        #endregion

        public UserEventHandler(IDictionary<string, string> Properties, IDictionary<string, string> LanguageProperties, int iMajorVersion, string Country, string Language)
        {
            m_Properties = Properties;
            m_LanguageProperties = LanguageProperties;
            m_iMajorVersion = iMajorVersion;
            m_Country = Country;
            m_Language = Language;

            m_UIControl = new Control();
            m_UIControl.CreateControl();

            m_KeepAliveTimer = new System.Timers.Timer();
            m_KeepAliveTimer.AutoReset = false;
            m_KeepAliveTimer.Elapsed += KeepAliveTimer_Elapsed;

            // The language is fixed for the session, so the invitation templates are built once.
            LoadLocalizedInvitationTags();
        }

        /// <summary>
        /// True while the server cannot be reached: the session was lost or the server did not
        /// answer, and the add-in keeps logging in again by itself until it answers.
        /// </summary>
        public bool AutoLoginActive
        {
            get
            {
                return m_AutoLoginActive;
            }
        }

        /// <summary>
        /// Connects and logs in with the stored settings. Invalid settings are returned in
        /// errorMessage and not shown; a connect or login error is shown when bShowError, and
        /// returned in errorMessage otherwise.
        /// </summary>
        public bool OnInitializeOCIHandler(ref string errorMessage, bool bShowError)
        {
            m_Logger.LogEvent("UserEventHandler::OnInitializeOCIHandler", "Enter", "Show error: " + bShowError.ToString(), LogType.log_debug);

            if (!SetHostAddress(ref errorMessage) || !SetHostPort(ref errorMessage) || !SetUserId(ref errorMessage) || !SetUserPassword(ref errorMessage))
            {
                m_AutoLoginActive = false;
                OnLoginStateChanged(false, errorMessage);
                ScheduleKeepAlive();
                return false;
            }

            OCICommandHandler ocihandler = OCICommandHandler.GetInstance();
            bool bLoggedIn = false;
            string loginError = "";
            EnableSettingsUI(false);
            try
            {
                bool useSecurePort = m_Properties.ContainsKey("useEncryptedConnection") && String.Compare(m_Properties["useEncryptedConnection"], "true", true) == 0;
                if (ocihandler.Initialize(m_Address, m_Port, this, useSecurePort))
                {
                    bLoggedIn = ocihandler.Login(m_UserId, m_Password, ref m_UserDomain, ref m_SystemDomain);
                }

                if (!bLoggedIn)
                {
                    loginError = ocihandler.GetLastError();
                    string errorCode = ocihandler.GetLastErrorCode();
                    if (errorCode != null && errorCode.Length > 0)
                    {
                        loginError = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, errorCode, loginError);
                    }
                }
            }
            catch (Exception ex)
            {
                m_Logger.LogEvent("UserEventHandler::OnInitializeOCIHandler", "Exception", ex.Message, LogType.log_error);
            }
            EnableSettingsUI(true);

            if (!bLoggedIn && (loginError == null || loginError.Length == 0))
            {
                loginError = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.ERROR_CONNECT_TO_SERVER", "Failed to connect to server");
            }

            // Without an answer from the server (no connection left), the add-in keeps trying.
            m_AutoLoginActive = !bLoggedIn && !ocihandler.IsConnected();
            m_SessionActive = bLoggedIn;
            m_Logger.LogEvent("UserEventHandler::OnInitializeOCIHandler", bLoggedIn ? "Logged in" : "Login failed", "User: " + m_UserId + "; Error: " + loginError + "; Auto login: " + m_AutoLoginActive.ToString(), LogType.log_information);

            if (!bLoggedIn)
            {
                if (bShowError)
                {
                    string appName = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "DalsaDex Conferencing Outlook Plugin");
                    MessageBox.Show(loginError, appName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    errorMessage = loginError;
                }
            }

            OnLoginStateChanged(bLoggedIn, loginError);
            ScheduleKeepAlive();
            return bLoggedIn;
        }

        /// <summary>
        /// Called by OCICommandHandler when the connection closes, on the socket reader's thread
        /// while the handler holds its lock, so the windows are only updated through the UI thread.
        /// </summary>
        public void OnDisconnected(bool wasLoggedIn, string error)
        {
            m_Logger.LogEventMT("UserEventHandler::OnDisconnected", "Connection closed", error + " Was logged in: " + wasLoggedIn.ToString() + "; Session: " + m_SessionActive.ToString(), LogType.log_information);

            // A lost session is logged in again by itself. The settings dialog closes the connection
            // too, but logs in again itself right after, which sets the state anew.
            if (wasLoggedIn || m_SessionActive)
            {
                m_AutoLoginActive = true;
            }
            m_SessionActive = false;
            ShowLoggedOut();
            ScheduleKeepAlive();
        }

        public void SetRibbonControl(Office.IRibbonUI ribbon)
        {
            m_RibbonUI = ribbon;
        }

        public void Add2003Toolbar(IBWToolbar toolbar)
        {
            if (!m_2003Toolbars.Contains(toolbar))
            {
                m_2003Toolbars.Add(toolbar);
            }
        }

        public void Remove2003Toolbar(IBWToolbar toolbar)
        {
            m_2003Toolbars.Remove(toolbar);
        }

        // ConnectDelegate: the main menu and the toolbars show the login state.
        private void OnLoginStateChanged(Boolean Connected, String error)
        {
            if (m_UIControl.InvokeRequired)
            {
                m_UIControl.BeginInvoke(new ConnectDelegate(OnLoginStateChanged), Connected, error);
                return;
            }

            if (m_RibbonUI != null)
            {
                m_RibbonUI.InvalidateControl("MeetMeMainMenu");
            }
            foreach (IBWToolbar toolbar in m_2003Toolbars.ToArray())
            {
                toolbar.OnLoggedIn(Connected, error);
            }
        }

        // DisconnectedDelegate: the main menu and the toolbars show the user logged out.
        private void ShowLoggedOut()
        {
            if (m_UIControl.InvokeRequired)
            {
                m_UIControl.BeginInvoke(new DisconnectedDelegate(ShowLoggedOut));
                return;
            }

            OnLoginStateChanged(false, MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.ERROR_CONN_RESET", "Connection has been reset"));
        }

        // SettingsUIDelegate: the toolbars' settings button is off while a login runs.
        private void EnableSettingsUI(Boolean enableSettings)
        {
            if (m_UIControl.InvokeRequired)
            {
                m_UIControl.BeginInvoke(new SettingsUIDelegate(EnableSettingsUI), enableSettings);
                return;
            }

            foreach (IBWToolbar toolbar in m_2003Toolbars.ToArray())
            {
                toolbar.EnableSettingsButton(enableSettings);
            }
        }

        // Keep-alive while logged in, login retries while auto-login is active, nothing otherwise.
        private void ScheduleKeepAlive()
        {
            m_KeepAliveTimer.Stop();
            if (OCICommandHandler.GetInstance().GetCurrentLoggedInStatus())
            {
                m_KeepAliveTimer.Interval = m_HeartbeatInterval;
                m_KeepAliveTimer.Start();
            }
            else if (m_AutoLoginActive)
            {
                m_KeepAliveTimer.Interval = m_ReconnectInterval;
                m_KeepAliveTimer.Start();
            }
        }

        private void KeepAliveTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                OCICommandHandler ocihandler = OCICommandHandler.GetInstance();
                if (ocihandler.IsLoggedIn())
                {
                    ocihandler.SendHeartbeat();
                }
                else if (m_AutoLoginActive && !OCICommandHandler.m_ConnectInProgress)
                {
                    m_Logger.LogEvent("UserEventHandler::KeepAliveTimer_Elapsed", "Logging in again", "", LogType.log_information);
                    string errorMessage = "";
                    OnInitializeOCIHandler(ref errorMessage, false);
                    return;
                }
            }
            catch (Exception ex)
            {
                m_Logger.LogEvent("UserEventHandler::KeepAliveTimer_Elapsed", "Exception", ex.Message, LogType.log_error);
            }
            ScheduleKeepAlive();
        }
    }
}
