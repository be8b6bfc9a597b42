/*
 * Builds and refreshes the Outlook 2003 command-bar buttons for one appointment window.
 * CreateToolbar stores the window's context and settings in fields, registers the toolbar with the
 * event handler, and then builds the buttons, so it must run before any helper here. Every button
 * goes through AddButton, which reads those fields for captions, images and tags, and takes each
 * tag from the running counter tagId. The conferences popup is rebuilt under m_LockObject each
 * time it is enabled. The join popup is created once and only updated on later calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using stdole;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;

namespace LorraLin
{
    public partial class Toolbar2003
    {
        //Implement the IBWToolbar interface
        public void CreateToolbar(UserEventHandler EventHandler, Outlook.Inspector Inspector, string installFolder, string imageFolder, IDictionary<string, string> properties, IDictionary<string, string> languageProp, string UserConfigFile, string ConferenceFile, string HelpFilePath)
        {
            m_Logger.LogEvent("Toolbar2003::CreateToolbar", "Enter", "", LogType.log_information);

            // These fields are read later by AddButton and by the popups, so they are assigned
            // before any button is built.
            m_UserEventHandler = EventHandler;
            m_Inspector = Inspector;
            m_InstallFolder = installFolder;
            m_ImagesFolder = imageFolder;
            m_Properties = properties;
            m_LanguageProperties = languageProp;
            m_UserConfigFile = UserConfigFile;
            m_ConferenceFile = ConferenceFile;
            m_HelpFilePath = HelpFilePath;

            // The handler finds the toolbar of an item through this appointment when the
            // moderator PIN changes.
            Outlook.AppointmentItem appt = AppointmentItemPropertiesHelper.GetIfAppointmentItem(Inspector.CurrentItem);
            m_MeetMeAppointment = new MeetMeAppointment(ref appt);

            m_UserEventHandler.Add2003Toolbar(this);

            AddToolbarButtons(Inspector);
        }

        // Enabling refills the popup with the user's reservationless conferences, followed by
        // the create button.
        public void EnableConferencesButton(bool bEnableConferencePopup)
        {
            // A window whose popup was never built returns here without taking the lock.
            if (m_ConferencesPopup == null)
                return;

            // The lock stops two refills from interleaving their deletions and additions on
            // m_ReservationLessBtns.
            lock (m_LockObject)
            {
                try
                {
                    // Disabling only greys out the popup. The old conference buttons stay until
                    // the next enable refills it.
                    m_ConferencesPopup.Enabled = bEnableConferencePopup;
                    if (bEnableConferencePopup)
                    {
                        AddReservationlessConferences();
                    }
                }
                catch (System.Exception ex)
                {
                    m_Logger.LogEvent("Toolbar2003::EnableConferencesButton", "Exception", ex.Message, LogType.log_error);
                }
            }
        }

        private void AddReservationlessConferences()
        {
            // Each old button is unhooked before it is deleted, so a removed control can no longer
            // raise ReservationlessConferenceButton_Click.
            foreach (CommandBarButton btn in m_ReservationLessBtns)
            {
                btn.Click -= ReservationlessConferenceButton_Click;
                btn.Delete(true);
            }
            m_ReservationLessBtns.Clear();

            // The create button is made once and kept across refills. It serves as the anchor that
            // the conference buttons are inserted before.
            if (m_CreateButton == null)
            {
                m_CreateButton = AddButton(m_ConferencesPopup.Controls, "Application.CONFERENCE_CREATE", MeetMeLocalizationHelper.CREATE_BUTTON, "conference.image", "Conference.png");
                m_CreateButton.Click += CreateConference_Click;
            }

            OCICommandHandler oCmdHandler = OCICommandHandler.GetInstance();
            // On failure the popup is left with only the create button, because the old conference
            // buttons were already removed above.
            if (!oCmdHandler.GetReservationlessActiveConferences(out m_ReservationlessConferences, true))
            {
                m_Logger.LogEvent("Toolbar2003::AddReservationlessConferences", "Error getting conferences", oCmdHandler.GetLastError(), LogType.log_error);
                return;
            }

            // With two conferences, each Add goes before the create button's current Index, which
            // moves down each time, so the order is first conference, second conference, then
            // create.
            for (int i = 0; i < m_ReservationlessConferences.GetCount(); i++)
            {
                MeetMeAppointment conference = m_ReservationlessConferences.GetAt(i);
                // The click inserts the invitation from these details, as the ribbon menu does.
                if (!oCmdHandler.GetReservationlessConferenceDetails(ref conference, true) || !oCmdHandler.GetBridgeDetails(ref conference, true))
                {
                    m_Logger.LogEvent("Toolbar2003::AddReservationlessConferences", "Error getting bridge details", oCmdHandler.GetLastError(), LogType.log_error);
                }

                // The conferences go above the create button. The tag is
                // "conferenceId:bridgeId:n"; n keeps tags unique over all open windows.
                CommandBarButton btn = (CommandBarButton)m_ConferencesPopup.Controls.Add(MsoControlType.msoControlButton, 1, "", m_CreateButton.Index, true);
                // Office treats a single & as an accelerator marker, so it is doubled to show
                // literally. For example, "R&D" is written as "R&&D" and displays as "R&D".
                btn.Caption = conference.m_CommonConferenceDetails.m_ConferenceTitle.Replace("&", "&&");
                // Conference "123" on bridge "b1" with a counter of 7 gives "123:b1:7", and the
                // counter becomes 8.
                btn.Tag = conference.m_CommonConferenceDetails.m_ConferenceId + ":" + conference.m_BridgeDetails.m_BridgeId + ":" + tagId++;
                btn.Visible = true;
                btn.Click += ReservationlessConferenceButton_Click;
                m_ReservationLessBtns.Add(btn);
            }
        }

        private void AddSettings(CommandBar bar)
        {
            m_SettingsBtn = AddButton(bar.Controls, "Application.SETTINGS", MeetMeLocalizationHelper.SETTINGS_BUTTON, "settings.image", "Settings.png");
            m_SettingsBtn.Click += UserSettingsButton_Click;
        }

        private void AddHelp(CommandBar bar)
        {
            m_HelpBtn = AddButton(bar.Controls, "Application.HELP", MeetMeLocalizationHelper.HELP_BUTTON, "help.image", "Help.png");
            m_HelpBtn.Click += HelpButton_Click;
        }

        private void AddAbout(CommandBar bar)
        {
            m_AboutBtn = AddButton(bar.Controls, "Application.ABOUT", MeetMeLocalizationHelper.ABOUT_BUTTON, "meetMe.image", "MeetMe.png");
            m_AboutBtn.Click += AboutButton_Click;
        }

        // The popup shows the moderator PIN and, when the appointment has a moderator client
        // link, the launch button. It is made once per window; a later call updates it.
        private void AddJoinPopup(CommandBar bar, string moderatorPin, bool flag)
        {
            m_Logger.LogEvent("Toolbar2003::AddJoinPopup", "Enter", "", LogType.log_debug);

            if (m_JoinPopup == null)
            {
                // Added while the bar is built (flag false) it already comes before help and
                // about; added later (flag true) it is put before help so they stay at the end.
                object before = System.Reflection.Missing.Value;
                if (flag && m_HelpBtn != null)
                {
                    // The index is read now, so the popup lands just before help wherever help
                    // sits at this moment.
                    before = m_HelpBtn.Index;
                }

                m_JoinPopup = (CommandBarPopup)bar.Controls.Add(MsoControlType.msoControlPopup, 1, "", before, true);
                m_JoinPopup.Caption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.JOIN", "Join");
                m_JoinPopup.Visible = true;

                m_ModPinButton = AddButton(m_JoinPopup.Controls, "Application.MODERATOR_PIN", "Moderator PIN", "moderator.pin.image", "ModeratorPin.png");
                m_LaunchModClientButton = AddButton(m_JoinPopup.Controls, "Application.LAUNCH_MOD_CLIENT", "Launch Moderator Client", "launch.moderator.image", "LaunchModerator.png");
                m_LaunchModClientButton.Click += m_LaunchModClientButton_Click;
            }

            // The PIN is passed on every call, not only when the popup is first created, so a
            // later call can update it.
            OnChangeModeratorPin(moderatorPin);

            Outlook.AppointmentItem appt = AppointmentItemPropertiesHelper.GetIfAppointmentItem(m_Inspector.CurrentItem);
            // The launch button is visible only when the appointment's MMLAUNCHMODCLIENT property
            // is non-empty. The value itself is not used here.
            m_LaunchModClientButton.Visible = AppointmentItemPropertiesHelper.GetUserPropertyValue(appt, "MMLAUNCHMODCLIENT").Length > 0;
        }

        // Adds a visible button with its localized caption, a tag unique over all open windows
        // and its picture.
        private CommandBarButton AddButton(CommandBarControls controls, string captionKey, string defaultCaption, string imageKey, string defaultImage)
        {
            // Missing.Value as the Before argument appends the button after the existing controls.
            CommandBarButton btn = (CommandBarButton)controls.Add(MsoControlType.msoControlButton, 1, "", System.Reflection.Missing.Value, true);
            btn.Style = MsoButtonStyle.msoButtonIconAndCaption;
            btn.Caption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, captionKey, defaultCaption);
            // For example, the key "Application.HELP" with a counter of 3 gives the tag
            // "Application.HELP3".
            btn.Tag = captionKey + tagId++;

            string strImageFName = defaultImage;
            // An entry under imageKey overrides the default file name. Otherwise the default, such
            // as "Help.png", is loaded from m_ImagesFolder.
            if (m_Properties.ContainsKey(imageKey))
            {
                strImageFName = m_Properties[imageKey];
            }

            // As in AddToolbarButtons, a missing or unreadable image is only logged and the
            // button stays without a picture.
            try
            {
                IPictureDisp imgPic;
                // The using block disposes the bitmap once it has been converted, which releases
                // the file that Image.FromFile holds open.
                using (System.Drawing.Image img = System.Drawing.Image.FromFile(Path.Combine(m_ImagesFolder, strImageFName)))
                {
                    imgPic = ConvertImage.Convert(img);
                }
                if (imgPic != null)
                {
                    btn.Picture = imgPic;
                }
            }
            catch (System.Exception ex)
            {
                m_Logger.LogEvent("Toolbar2003::AddButton", "Exception ", ex.Message, LogType.log_error);
            }

            // Visibility is set after the picture step, so a button whose image failed to load is
            // still shown.
            btn.Visible = true;
            return btn;
        }
    }
}
