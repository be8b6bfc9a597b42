/*
 * Builds a custom command bar on an Outlook inspector window and handles its button clicks for
 * conference appointments. AddToolbarButtons creates the bar and then, in order, an icon button,
 * the conferences popup, settings, a join popup and help/about. Each of those sections has its own
 * try block, so one failure does not stop the rest. Click handlers read the inspector's current
 * item as an appointment, hand the work to m_UserEventHandler, and then update the bar. Login
 * state from the OCICommandHandler singleton decides whether the conferences popup is enabled. The
 * config and language dictionaries are shared by all the steps.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using stdole;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;
using System.IO;

namespace LorraLin
{
    public partial class Toolbar2003 : IBWToolbar
    {
        /// <summary>
        /// Receives every user action from this toolbar, and also owns the toolbar's removal (see
        /// DestroyToolbar).
        /// </summary>
        private UserEventHandler m_UserEventHandler;
        /// <summary>
        /// The window whose CurrentItem each handler reads; it must be set before any button is
        /// clicked.
        /// </summary>
        private Outlook.Inspector m_Inspector;
        /// <summary>
        /// Settings read from m_UserConfigFile; ReservationlessConferenceButton_Click reloads them
        /// on every click.
        /// </summary>
        private IDictionary<string, string> m_Properties;
        /// <summary>
        /// Translated UI texts keyed like "Application.NAME"; they are passed by ref to
        /// MeetMeLocalizationHelper.GetLocalizedString.
        /// </summary>
        private IDictionary<string, string> m_LanguageProperties;
        private string m_InstallFolder = "";
        private string m_UserConfigFile = "";
        private string m_ImagesFolder = "";
        private MeetMeAppointment m_MeetMeAppointment;
        private ReservationlessConferences m_ReservationlessConferences;
        private string m_ConferenceFile = "";
        private MeetMeLogger m_Logger = MeetMeLogger.GetInstance();

        private object m_LockObject = new object();
        private string m_HelpFilePath = "";
        private List<CommandBarButton> m_ReservationLessBtns = new List<CommandBarButton>();       

        CommandBar m_ConferenceCommandBar;
        CommandBarButton m_AudioButton;
        CommandBarPopup m_ConferencesPopup;
        CommandBarPopup m_JoinPopup;
        CommandBarButton m_ModPinButton;
        CommandBarButton m_LaunchModClientButton;
        CommandBarButton m_CreateButton;
        CommandBarButton m_SettingsBtn;
        CommandBarButton m_HelpBtn;
        CommandBarButton m_AboutBtn;       

        //Implement the IBWToolbar interface
        public void OnLoggedIn(bool bLoggedIn, string error)
        {
            // On a failed login the error text is only logged, and the conferences popup is
            // disabled so no conference can be created while logged out.
            if (!bLoggedIn)
            {
                m_Logger.LogEvent("Toolbar2003::OnLoggedIn", "Login failed", error, LogType.log_debug);
                EnableConferencesButton(false);
                return;
            }

            EnableConferencesButton(true);


        }

        public void EnableSettingsButton(bool bEnable)
        {
            // The settings button exists only after the bar has been built, so a call made before
            // that does nothing.
            if (m_SettingsBtn == null)
                return;

            try
            {
                // Any exception raised while setting Enabled on the Office control is ignored.
                m_SettingsBtn.Enabled = bEnable;
            }
            catch (System.Exception)
            {
            }

        }

        public MeetMeAppointment GetMeetMeAppointment()
        {
            return m_MeetMeAppointment;
        }



        public void DestroyToolbar()
        {
            // The event handler keeps track of this toolbar, so removal is delegated to it.
            m_UserEventHandler.Remove2003Toolbar(this);
        }

        private void AddToolbarButtons(Outlook.Inspector Inspector)
        {
            m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Enter", "", LogType.log_information);

            // Arguments are name, top position, not a menu bar, and temporary, so Office does not
            // keep the bar after the session.
            m_ConferenceCommandBar = Inspector.CommandBars.Add("custom", MsoBarPosition.msoBarTop, false, true);
            m_ConferenceCommandBar.Visible = true;

            // Arguments are type, id, parameter, no "before" control so it is appended, and
            // temporary.
            m_AudioButton = (CommandBarButton)m_ConferenceCommandBar.Controls.Add
                (MsoControlType.msoControlButton, 1, "", System.Reflection.Missing.Value, true);

            m_AudioButton.Style = MsoButtonStyle.msoButtonIcon;

            // The default image name is used unless the config sets "meetme.small.image". The name
            // is joined to m_ImagesFolder, so "MeetMe_small.png" becomes
            // imagesFolder\MeetMe_small.png.
            string strImageFName = "MeetMe_small.png";
            if (m_Properties.ContainsKey("meetme.small.image"))
            {
                strImageFName = m_Properties["meetme.small.image"];
            }

            m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "[meetme.small.image] is ", strImageFName, LogType.log_debug);

            string strImage = Path.Combine(m_ImagesFolder, strImageFName);

            IPictureDisp imgPic = null;

            try
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Converting image", strImageFName, LogType.log_debug);
                // The using block releases the image file right after conversion. A missing or
                // unreadable file is only logged, leaving imgPic null so the button is shown
                // without a picture.
                using (System.Drawing.Image img = System.Drawing.Image.FromFile(strImage))
                {
                    imgPic = ConvertImage.Convert(img);
                }
            }
            catch (System.Exception ex)
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Exception ", ex.Message, LogType.log_error);
            }

            if (imgPic != null)
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Got a picture object for DalsaDex Conferencing Outlook Plugin button ", strImageFName, LogType.log_debug);
                m_AudioButton.Picture = imgPic;
            }

            m_AudioButton.Visible = true;

            // Caption and DescriptionText, set below, both come from the "Application.NAME" key,
            // whatever the log texts say. Without that key both use the fixed application name.
            if (m_LanguageProperties.ContainsKey("Application.NAME"))
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Application.Title key found", "", LogType.log_debug);
                m_AudioButton.Caption = m_LanguageProperties["Application.NAME"];
            }
            else
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Application.Title key not found", "", LogType.log_debug);
                m_AudioButton.Caption = "DalsaDex Conferencing Outlook Plugin";
            }

            if (m_LanguageProperties.ContainsKey("Application.NAME"))
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Application.NAME key found", "", LogType.log_debug);
                m_AudioButton.DescriptionText = m_LanguageProperties["Application.NAME"];
            }
            else
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Application.NAME key not found", "", LogType.log_debug);
                m_AudioButton.DescriptionText = "DalsaDex Conferencing Outlook Plugin";
            }

            try
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Add conferences", "", LogType.log_debug);        
                AddConferences(m_ConferenceCommandBar);
            }
            catch (System.Exception ex)
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Exception adding conference toolbar", ex.Message, LogType.log_error);
            }

            try
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Add Settings", "", LogType.log_debug);
                AddSettings(m_ConferenceCommandBar);
            }
            catch (System.Exception ex)
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Exception adding settins toolbar", ex.Message, LogType.log_error);
            }

            try
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Add Join", "", LogType.log_debug);
                // When the opened item already holds an encrypted moderator key, the join popup is
                // restored as the window opens. Non-appointment items skip this step.
                Outlook.AppointmentItem appt = AppointmentItemPropertiesHelper.GetIfAppointmentItem(m_Inspector.CurrentItem);
                if (appt != null)
                {
                    string uprop = AppointmentItemPropertiesHelper.GetUserPropertyValue(appt, "MMCONFMODKEY");
                    string modpin = BWEncryptDecrypt.DecryptString(uprop, "ENCRYPTION_KEY_PLACEHOLDER");
                    if (modpin != null && modpin.Length > 0)
                    {
                        // This path passes false, while the two click handlers pass true for the
                        // same popup.
                        AddJoinPopup(m_ConferenceCommandBar, modpin, false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Exception adding settins toolbar", ex.Message, LogType.log_error);
            }

            //Add help, about button at the end
            try
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Add Settings", "", LogType.log_debug);
                // Help and About share one try block, so if AddHelp throws, About is not added.
                AddHelp(m_ConferenceCommandBar);
                AddAbout(m_ConferenceCommandBar);
            }
            catch (System.Exception ex)
            {
                m_Logger.LogEvent("Toolbar2003::AddToolbarButtons", "Exception adding settins toolbar", ex.Message, LogType.log_error);
            }


        }//end AddToolbarButtons


        private void InitializeOCIHandlerAndLogin(bool bShowError)
        {
            try
            {
                String strError = "";
                m_Logger.LogEvent("Toolbar2003::InitializeOCIHandlerAndLogin", "Enter", "", LogType.log_debug);

                // bShowError is passed through so the caller decides whether a failed login shows
                // UI. Failure is only logged here, and the result is not returned, so callers must
                // re-check IsLoggedIn.
                bool bResult = m_UserEventHandler.OnInitializeOCIHandler(ref strError, bShowError);
                if (!bResult)
                {
                    m_Logger.LogEvent("Toolbar2003::InitializeOCIHandlerAndLogin", "OnInitializeOCIHandler failed", strError, LogType.log_debug);
                    return;
                }

            }
            catch (System.Exception ex)
            {
                m_Logger.LogEvent("Toolbar2003::InitializeOCIHandlerAndLogin", "Exception", ex.Message, LogType.log_error);
            }

        }

        private void AddConferences(CommandBar ConferenceCommandBar)
        {

            m_Logger.LogEvent("Toolbar2003::AddConferences", "Enter", "", LogType.log_debug);
            OCICommandHandler oCmdHandler = OCICommandHandler.GetInstance();

            if (oCmdHandler.IsLoggedIn() == false)
            {
                m_Logger.LogEvent("Toolbar2003::AddConferences", "user not logged in, calling InitializeOCIHandlerAndLogin", "", LogType.log_debug);
                // The silent login (false) avoids error dialogs while the bar is being built. Its
                // result is read at the end of this method.
                InitializeOCIHandlerAndLogin(false);
            }

            // A missing key, or a key that is present with no value, gives "Conferences".
            string strConferencesMenu = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.CONFERENCES", "Conferences");
            if (strConferencesMenu == null || strConferencesMenu.Length == 0)
            {
                strConferencesMenu = "Conferences";
            }

            // The popup is built even when the login failed; only its enabled state reflects the
            // login.
            m_ConferencesPopup = (CommandBarPopup)ConferenceCommandBar.Controls.Add(MsoControlType.msoControlPopup, 1, "", System.Reflection.Missing.Value, true);
            m_ConferencesPopup.Caption = strConferencesMenu;
            m_ConferencesPopup.Visible = true;

            string strMeetMeConference = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.MEET_ME_CONFERENCE", MeetMeLocalizationHelper.MEET_ME_CONFERENCE);
            m_ConferencesPopup.TooltipText = strMeetMeConference;

            // This second IsLoggedIn call picks up the outcome of the login attempt above.
            EnableConferencesButton(oCmdHandler.IsLoggedIn());
        }

        //Handlers for popup/buttons

        private void m_LaunchModClientButton_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Outlook.AppointmentItem appt = null;
            try
            {
                // Clicks on a window that does not hold an appointment are ignored.
                appt = AppointmentItemPropertiesHelper.GetIfAppointmentItem(m_Inspector.CurrentItem);
                if (appt == null)
                {
                    return;
                }

                // A null result means the appointment holds no conference, so nothing is launched.
                MeetMeAppointment meetMeAppointment = AppointmentItemPropertiesHelper.GetMeetMeApptFromOLAppt(ref appt);
                if (meetMeAppointment != null)
                {
                    m_UserEventHandler.OnLaunchModeratorClient(ref meetMeAppointment);
                }

            }
            catch (Exception ex)
            {
                m_Logger.LogEvent("Toolbar2003::m_LaunchModClientButton_Click", "Exception", ex.Message, LogType.log_error);
            }
        }

        void appt_PropertyChange(string Name)
        {
        }

        void appt_Write(ref bool Cancel)
        {

        }

        private void ReservationlessConferenceButton_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // The settings are reloaded on every click, so changes saved from the settings dialog
            // apply without reopening the window.
            m_Properties = ApplicationConfigHelper.ReadPropertiesFile(m_UserConfigFile);
            Outlook.AppointmentItem appt = AppointmentItemPropertiesHelper.GetIfAppointmentItem(m_Inspector.CurrentItem);
            if (appt == null)
            {
                return;
            }

                // The tag is "conferenceId:bridgeId:n" (see AddReservationlessConferences); a tag
                // with no colon throws IndexOutOfRangeException.
                string[] strTags = Ctrl.Tag.Split(':');
                string strConferenceId = strTags[0];
                string strBridgeId = strTags[1];

                // Find takes the bridge id first, the reverse of the order in the tag.
                MeetMeAppointment bridgeNConference = m_ReservationlessConferences.Find(strBridgeId, strConferenceId);                
                // The handler works on the Clone() result, not on the entry kept in
                // m_ReservationlessConferences, because the appointment is attached next.
                MeetMeAppointment conferenceInfo = bridgeNConference.Clone();
                string strModClientUrl = "";
                if (m_Properties.ContainsKey("moderator.client.url"))
                {
                    strModClientUrl = m_Properties["moderator.client.url"];
                    if (strModClientUrl == null)
                        strModClientUrl = "";
                }
                
                // Only conferences whose type equals "Reservationless" are inserted; any other
                // type makes the click do nothing.
                if (conferenceInfo.m_CommonConferenceDetails.m_Type.CompareTo("Reservationless") == 0)
                {
                    conferenceInfo.AppointmentItem = appt;

                    string useWordSetting = "";                    
                    // This setting is read from the event handler's dictionary, not from the
                    // m_Properties loaded above.
                    if (m_UserEventHandler.m_Properties.ContainsKey("using.msoffice.word"))
                    {
                        useWordSetting = m_UserEventHandler.m_Properties["using.msoffice.word"];
                    }
                    // Only the exact, case-sensitive text "true" selects the Word-based insertion.
                    if (useWordSetting == "true")
                    {

                        Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Word");
                        // A missing Word registry key only shows a notice; the Word-based
                        // insertion below still runs.
                        if (key == null)
                        {
                            String strCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", MeetMeLocalizationHelper.APPLICATION_NAME);
                            MessageBox.Show("MS Word is not installed in your machine.", strCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            // The registry handle is closed because the key was opened only to
                            // test that it exists.
                            key.Close();
                        }

                        m_UserEventHandler.InsertConferenceInvitationText(ref conferenceInfo, strModClientUrl, false, false);
                    }
                    else
                    {
                        m_UserEventHandler.InsertConferenceInvitationTextNoWord(ref conferenceInfo, strModClientUrl, false, false);
                    }

                    //Reserverationless conference - add all the user specific properties
                    AppointmentItemPropertiesHelper.AddAllUserProperties(ref conferenceInfo, true);

                    //Add join for the moderator
                    string strModPin = m_UserEventHandler.GetModeratorPin(appt);
                    // The join popup is added only when the handler returns a non-empty moderator
                    // PIN.
                    if(strModPin.Length>0)
                    {
                        AddJoinPopup(m_ConferenceCommandBar, strModPin, true);
                    }
                }
        }

        public void OnChangeModeratorPin(string NewPin)
        {
            if (m_ModPinButton != null)
            {
                string strModPin = "Moderator PIN";
                if (m_LanguageProperties.ContainsKey("Application.MODERATOR_PIN"))
                {
                    strModPin = m_LanguageProperties["Application.MODERATOR_PIN"];
                }
                
                // The PIN is appended to the label, so NewPin "1234" gives "Moderator PIN: 1234"
                // when no translation exists. Before the PIN button exists, the call does nothing.
                m_ModPinButton.Caption = strModPin + ": " + NewPin;

            }
        }


        private void CreateConference_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                Outlook.AppointmentItem appt = AppointmentItemPropertiesHelper.GetIfAppointmentItem(m_Inspector.CurrentItem);
                if (appt == null)
                {
                    m_Logger.LogEvent("Toolbar2003::CreateConference_Click", "Null appointment item", "Cannot create new conference.", LogType.log_error);
                    return;
                }

                List<BridgeDetails> vBridges = null;
                // Returns whether the conference was created, and the caller's bridges through
                // vBridges.
                bool bSuccess = m_UserEventHandler.OnNewConferenceClicked(appt, out vBridges);

                if (bSuccess)
                {                    
                    // Only a non-null empty list means no bridges are assigned; a null list skips
                    // this notice.
                    if ((vBridges != null) && (vBridges.Count <= 0))
                    {
                        String strCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", MeetMeLocalizationHelper.APPLICATION_NAME);
                        String strMessage = "You do not have any bridges assigned. Please ask you administrator to assign conference bridges to you.";
                        // A translation under "Conference.BRIDGE_NOT_ASSIGNED" replaces the
                        // English message.
                        strMessage = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.BRIDGE_NOT_ASSIGNED", strMessage);
                        MessageBox.Show(strMessage, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    //Add join for the moderator
                    string uprop = AppointmentItemPropertiesHelper.GetUserPropertyValue(appt, "MMCONFMODKEY");
                    // The moderator PIN is read back from the appointment in the same way as in
                    // AddToolbarButtons.
                    string modpin = BWEncryptDecrypt.DecryptString(uprop, "ENCRYPTION_KEY_PLACEHOLDER");
                    if (modpin != null && modpin.Length >0)
                    {
                        AddJoinPopup(m_ConferenceCommandBar, modpin, true);
                    }
                }
                else if (OCICommandHandler.GetInstance().IsLoggedIn() == false)
                {
                    // A failed create disables conferences only when the failure left the user
                    // logged out.
                    EnableConferencesButton(false);
                }

            }
            catch (ArgumentException ex)
            {
                // ArgumentException is logged apart from other errors, with a hint to log in
                // again.
                m_Logger.LogEvent("Connect::OnNewConference_Clicked", ex.Message, "If this is due to connection then try login again", LogType.log_debug);

            }
            catch (System.Exception ex)
            {
                m_Logger.LogEvent("Connect::OnNewConference_Clicked", "Exception: ", ex.Message, LogType.log_debug);

            }

        }//end OnNewConference

        private void UserSettingsButton_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // The dialog sets 1 to enable or 0 to disable conferences; any other value,
                // including the starting -1, leaves the popup as it is.
                int nResult = -1;
                m_UserEventHandler.OnUserSettingsClicked(m_UserConfigFile, ref nResult);
                if (nResult == 1)
                {
                    EnableConferencesButton(true);
                }
                else if (nResult == 0)
                {
                    EnableConferencesButton(false);
                }
            }
            catch (System.Exception)
            {

            }
        }


        private void HelpButton_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // The path is passed by ref, so the handler can update the stored help path for
                // later clicks.
                m_UserEventHandler.OnHelpButtonClicked(ref m_HelpFilePath);
            }
            catch (System.Exception)
            {

            }
        }


        private void AboutButton_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {              
                // Errors from the About dialog are swallowed so they do not reach Outlook.
                m_UserEventHandler.OnAboutButtonClicked();
            }
            catch (System.Exception)
            {

            }
        }
        //end button handlers

        private static int tagId = 1;
    }//end class Toolbar2003

}//emd namespace LorraLin
