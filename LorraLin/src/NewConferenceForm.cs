/*
 * Runs a dialog that collects the settings for a new conference: the bridge, the conference name,
 * an account code, an estimated participant count, three option checkboxes, a security PIN option
 * and the join/leave notification. Callers call SetLabels before the form loads, then fill it
 * through the public properties, and assign BridgeList to fill the bridge combo. Choosing a bridge
 * prefills the estimate from that bridge's port count, limited by a per-user properties file and
 * by UNLIMITED_PORT_COUNT. An OK click moves focus between boxes to fire their Validating
 * handlers, which share m_bValidationFailed. A pass stores the chosen bridge and sets
 * DialogResult.OK, and a failure sets DialogResult.Retry.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace LorraLin
{
    /// <summary>
    /// A fixed-size dialog with no control box, minimize or maximize buttons. Its properties read
    /// and write the controls directly, so values are only meaningful after InitializeComponent has
    /// run in the constructor.
    /// </summary>
    public class NewConferenceForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Kept by reference, not copied, so later edits to the caller's dictionary show up in the
        /// warning texts. It stays null if SetLabels is never called.
        /// </summary>
        private IDictionary<string, string> m_LanguageProperties;

        /// <summary>
        /// English defaults for every caption. SetLabels may overwrite each one, and Load copies
        /// them into the controls, so a change made after Load has no visible effect.
        /// </summary>
        private string TITLE = "Create a new conference";
        private string BRIDGE_NAME = "Bridge name";
        private string CONFERENCE_NAME = "Conference name";
        private string ACCOUNT_CODE = "Account code";
        private string ESTIMATED_PARTICIPANTS = "Estimated number of participants";
        private string MUTE_ATTENDEES = "Mute all attendees on entry";
        private string END_CONF_MOD_DEPART = "End conference when moderator departs";
        private string MOD_REQUIRED_TO_START = "Moderator required to start conference";
        /// <summary>
        /// Load writes this value over the checkbox text set in InitializeComponent, so the caption
        /// shown is this field's value, not the designer text.
        /// </summary>
        private string ENABLE_SECURITY_PIN = "Security PIN";
        private string WHEN_ATTENDEES_JOIN_LEAVE = "When attendees join/leave";
        private string PLAY_TONE = "Play tone";
        private string PLAY_RECORDED = "Play recorded name";
        private string NO_NOTIFICATION = "No notification";
        private string OK_BUTTON = "OK";
        private string CANCEL_BUTTON = "Cancel";
        /// <summary>
        /// Upper bound for the participant count. It is used for "Unlimited" bridges and caps any
        /// larger port count.
        /// </summary>
        public const Int32 UNLIMITED_PORT_COUNT = 294;

        /// <summary>
        /// Set by the Validating handlers and read by OkButton_Click between forced focus changes.
        /// </summary>
        public bool m_bValidationFailed;
        /// <summary>
        /// Written only by OkButton_Click on success. The cast of SelectedItem stores null when
        /// nothing is selected, and SelectedBridgeName turns that into "".
        /// </summary>
        private string m_SelectedBridge = "";
        /// <summary>
        /// Source of port counts for both the prefill and the range check. While it is null, the
        /// prefill does nothing and the range check gets -1.
        /// </summary>
        private List<BridgeDetails> m_BridgeList = null;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created in InitializeComponent and placed in tableLayoutPanel1. The public properties
        /// read and write these controls directly.
        /// </summary>
        private Label EstimateParticipantsLabelControl;
        private Label AccountCodeLabelControl;
        /// <summary>
        /// The three radio buttons share AttendeeGroupBox, so checking one clears the others. Play
        /// tone starts checked.
        /// </summary>
        private RadioButton PlayNameRadioButton;
        private RadioButton PlayToneRadioButton;
        private CheckBox MuteAttendeesCheckBox;
        private CheckBox EndConfOnModExitCheckBox;
        private CheckBox ModRequiredCheckBox;
        private GroupBox AttendeeGroupBox;
        /// <summary>
        /// Limited to 50 characters. Its CausesValidation is false, so moving focus into it does
        /// not validate the control being left.
        /// </summary>
        private TextBox AccountCodeTextBox;
        /// <summary>
        /// This is the form's AcceptButton, so pressing Enter runs the same click handler and the
        /// same focus-driven validation.
        /// </summary>
        private Button OkButton;
        /// <summary>
        /// Its DialogResult of Cancel closes a modal form without any click handler. Because its
        /// CausesValidation is false, leaving a box for it runs no Validating check.
        /// </summary>
        private Button CancelBtn;
        private Label BridgeNameLabelControl;
        /// <summary>
        /// A drop-down list holding bridge names only. The matching BridgeDetails is looked up
        /// again by name in m_BridgeList.
        /// </summary>
        private ComboBox BridgeNameCombo;
        private Label ConferenceNameLabelControl;
        private RadioButton NoNotificationRadioButton;
        private TextBox SubjectTextbox;
        /// <summary>
        /// UpdateFeatureState may disable or hide this box. Its text is checked against the
        /// selected bridge's capacity in EstimatedParticipantsTextBox_Validating.
        /// </summary>
        private TextBox EstimatedParticipantsTextBox;
        private CheckBox enableSecurityPinCheckBox;
        /// <summary>
        /// Lays the controls out in ten rows of two columns. AttendeeGroupBox spans both columns.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// Only builds the controls. InitializeComponent also queries the feature state for the
        /// estimate box. The bridge list, labels and values are supplied afterwards through the
        /// public members.
        /// </summary>
        public NewConferenceForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Never returns null; before a successful OK this is "".
        /// </summary>
        public string SelectedBridgeName
        {
            get
            {
                if (m_SelectedBridge == null)
                {
                    return "";
                }
                else
                {
                    return m_SelectedBridge;
                }
            }
        }


        /// <summary>
        /// Passes the text through unchanged. No validation runs on it.
        /// </summary>
        public string AccountCode
        {
            get
            {
                return AccountCodeTextBox.Text;
            }
            set
            {
                AccountCodeTextBox.Text = value;
            }
        }

        /// <summary>
        /// Setter only. The value must not be null, because it is enumerated. The list is stored by
        /// reference, so later changes by the caller affect the port lookups but not the combo
        /// entries, which are copied in as strings here.
        /// </summary>
        public List<BridgeDetails> BridgeList
        {
            set
            {
                // Replaces every entry, including the designer's placeholder items. An empty list
                // leaves the combo with no selection, and SelectedBridgeName then falls back to
                // "".
                BridgeNameCombo.Items.Clear();
                BridgeNameCombo.Update();
                // Duplicate names are added twice, and both name lookups then stop at the first
                // matching entry.
                foreach (BridgeDetails s in value)
                {
                    BridgeNameCombo.Items.Add(s.m_BridgeName);
                }
                m_BridgeList = value;

                if (value.Count > 0)
                {
                    // Clear leaves SelectedIndex at -1, so setting it to 0 raises
                    // SelectedIndexChanged. m_BridgeList already holds the new list, so the
                    // handler finds the first bridge and prefills its participant count.
                    BridgeNameCombo.SelectedIndex = 0;
                }
                BridgeNameCombo.Update();
            }
        }

        public bool EndConfOnModExit
        {
            get
            {
                return this.EndConfOnModExitCheckBox.Checked;
            }
            set
            {
                this.EndConfOnModExitCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Returns -1 both for a blank box and for text that does not convert to an Int32. Callers
        /// cannot tell these two cases apart.
        /// </summary>
        public int EstimatedParticipant
        {
            get
            {
                if (this.EstimatedParticipantsTextBox.Text == null ||
                    this.EstimatedParticipantsTextBox.Text.Length == 0)
                {
                    return -1;
                }

                try
                {
                    // For example, "25" gives 25, while "abc" and "3000000000" (beyond Int32) both
                    // land in the catch and give -1.
                    return System.Convert.ToInt32(this.EstimatedParticipantsTextBox.Text);
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            set
            {
                // Writes the value as text without checking it, so a negative value is shown as
                // entered.
                this.EstimatedParticipantsTextBox.Text = value.ToString();
            }
        }

        public bool Modrequired
        {
            get
            {
                return this.ModRequiredCheckBox.Checked;
            }
            set
            {
                this.ModRequiredCheckBox.Checked = value;
            }
        }

        public bool MuteAttendees
        {
            get
            {
                return this.MuteAttendeesCheckBox.Checked;
            }
            set
            {
                this.MuteAttendeesCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Tone and No notification are checked explicitly. Anything else, including no button
        /// checked, reports PlayRecordedName.
        /// </summary>
        public AttendeeNotificationType NotificationType
        {
            get
            {
                if (this.PlayToneRadioButton.Checked)
                {
                    return AttendeeNotificationType.PlayTone;
                }
                else if (this.NoNotificationRadioButton.Checked)
                {
                    return AttendeeNotificationType.NoNotification;
                }
                else
                {
                    return AttendeeNotificationType.PlayRecordedName;
                }
            }
            set
            {
                // All three buttons are cleared first so exactly one ends up checked. Any value
                // other than PlayTone or PlayRecordedName selects No notification.
                PlayToneRadioButton.Checked = false;
                PlayNameRadioButton.Checked = false;
                NoNotificationRadioButton.Checked = false;

                if (value == AttendeeNotificationType.PlayTone)
                {
                    PlayToneRadioButton.Checked = true;
                }
                else if (value == AttendeeNotificationType.PlayRecordedName)
                {
                    PlayNameRadioButton.Checked = true;
                }
                else
                {
                    NoNotificationRadioButton.Checked = true;
                }
            }
        }

        /// <summary>
        /// Hiding the checkbox in Load does not clear Checked, so a value set here is still
        /// reported when the checkbox is not shown.
        /// </summary>
        public Boolean SecurityPinEnabled
        {
            get
            {
                return this.enableSecurityPinCheckBox.Checked;
            }
            set
            {
                this.enableSecurityPinCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Holds the text set in InitializeComponent until a caller assigns it. The only check at
        /// OK is that it is not empty.
        /// </summary>
        public string Subject
        {
            get
            {
                return this.SubjectTextbox.Text;
            }
            set
            {
                SubjectTextbox.Text = value;
            }
        }

        /// <summary>
        /// Missing keys keep the English defaults. This must run before the form loads, because
        /// Load copies these fields into the controls. The dictionary is kept so the validation
        /// warnings can be localized later.
        /// </summary>
        public void SetLabels(ref IDictionary<string, string> LanguageProperties)
        {
            // LanguageProperties must not be null, because ContainsKey is called on it directly.
            // Each key below is looked up separately, so any subset of keys may be given.
            this.m_LanguageProperties = LanguageProperties;
            if (LanguageProperties.ContainsKey("CreateConferenceDialog.TITLE"))
            {
                this.TITLE = LanguageProperties["CreateConferenceDialog.TITLE"];
            }

            if (LanguageProperties.ContainsKey("CreateConferenceDialog.BRIDGE_NAME"))
            {
                this.BRIDGE_NAME = LanguageProperties["CreateConferenceDialog.BRIDGE_NAME"];
            }

            if (LanguageProperties.ContainsKey("CreateConferenceDialog.CONFERENCE_NAME"))
            {
                this.CONFERENCE_NAME = LanguageProperties["CreateConferenceDialog.CONFERENCE_NAME"];
            }

            if (LanguageProperties.ContainsKey("CreateConferenceDialog.ACCOUNT_CODE"))
            {
                this.ACCOUNT_CODE = LanguageProperties["CreateConferenceDialog.ACCOUNT_CODE"];
            }

            if (LanguageProperties.ContainsKey("CreateConferenceDialog.ESTIMATED_PARTICIPANTS"))
            {
                this.ESTIMATED_PARTICIPANTS = LanguageProperties["CreateConferenceDialog.ESTIMATED_PARTICIPANTS"];
            }

            if (LanguageProperties.ContainsKey("CreateConferenceDialog.MUTE_ATTENDEES"))
            {
                this.MUTE_ATTENDEES = LanguageProperties["CreateConferenceDialog.MUTE_ATTENDEES"];
            }

            if (LanguageProperties.ContainsKey("CreateConferenceDialog.END_CONF_MOD_DEPART"))
            {
                this.END_CONF_MOD_DEPART = LanguageProperties["CreateConferenceDialog.END_CONF_MOD_DEPART"];
            }

            if (LanguageProperties.ContainsKey("CreateConferenceDialog.MOD_REQUIRED_TO_START"))
            {
                this.MOD_REQUIRED_TO_START = LanguageProperties["CreateConferenceDialog.MOD_REQUIRED_TO_START"];
            }

            // The key name differs from the field it fills: SECURITY_PIN sets ENABLE_SECURITY_PIN.
            if (LanguageProperties.ContainsKey("CreateConferenceDialog.SECURITY_PIN"))
            {
                this.ENABLE_SECURITY_PIN = LanguageProperties["CreateConferenceDialog.SECURITY_PIN"];
            }

            if (LanguageProperties.ContainsKey("CreateConferenceDialog.WHEN_ATTENDEES_JOIN_LEAVE"))
            {
                this.WHEN_ATTENDEES_JOIN_LEAVE = LanguageProperties["CreateConferenceDialog.WHEN_ATTENDEES_JOIN_LEAVE"];
            }

            // The OK and Cancel captions come from shared Application keys rather than the
            // dialog-specific keys used above.
            if (LanguageProperties.ContainsKey("Application.OK"))
            {
                this.OK_BUTTON = LanguageProperties["Application.OK"];
            }

            if (LanguageProperties.ContainsKey("Application.CANCEL"))
            {
                this.CANCEL_BUTTON = LanguageProperties["Application.CANCEL"];
            }

            if (LanguageProperties.ContainsKey("CreateConferenceDialog.PLAY_TONE"))
            {
                this.PLAY_TONE = LanguageProperties["CreateConferenceDialog.PLAY_TONE"];
            }

            if (LanguageProperties.ContainsKey("CreateConferenceDialog.PLAY_RECORDED"))
            {
                this.PLAY_RECORDED = LanguageProperties["CreateConferenceDialog.PLAY_RECORDED"];
            }

            if (LanguageProperties.ContainsKey("CreateConferenceDialog.NO_NOTIFICATION"))
            {
                this.NO_NOTIFICATION = LanguageProperties["CreateConferenceDialog.NO_NOTIFICATION"];
            }
        }




        /// <summary>
        /// Applies version-dependent layout and then pushes the label fields into the controls.
        /// </summary>
        private void NewConferenceForm_Load(object sender, System.EventArgs e)
        {
            //Determine which OCI is being used and if it is 19 or greater, show conference security pin checkbox
            int ocimajor = 18;

            //Get the OCI version major number
            try
            {
                // Only a FormatException is absorbed, and it leaves the version at 18, which hides
                // the PIN checkbox. Other exceptions propagate out of Load.
                ocimajor = OCICommandHandler.GetInstance().GetOCIMajorVersionInt();
            }
            catch (FormatException)
            {
                //If there was an issue with the version, default to 18
            }

            // Below major version 19 the PIN checkbox is hidden and disabled, and the three option
            // checkboxes are each moved down by 10 pixels.
            if (ocimajor < 19)
            {
                //Adjust the view to remove the conference security pin checkbox
                this.enableSecurityPinCheckBox.Enabled = false;
                this.enableSecurityPinCheckBox.Visible = false;

                // Point is a struct and Location returns a copy, so the copy is changed and
                // assigned back. Assigning to Location.Y directly would not compile.
                Point tmpPoint = this.MuteAttendeesCheckBox.Location;
                tmpPoint.Y = tmpPoint.Y + 10;
                this.MuteAttendeesCheckBox.Location = tmpPoint;

                tmpPoint = this.EndConfOnModExitCheckBox.Location;
                tmpPoint.Y = tmpPoint.Y + 10;
                this.EndConfOnModExitCheckBox.Location = tmpPoint;

                tmpPoint = this.ModRequiredCheckBox.Location;
                tmpPoint.Y = tmpPoint.Y + 10;
                this.ModRequiredCheckBox.Location = tmpPoint;

            }
            else
            {
                //Otherwise, show the control
                this.enableSecurityPinCheckBox.Enabled = true;
                this.enableSecurityPinCheckBox.Visible = true;
                // Gives the visible PIN checkbox tab position 8, in place of the designer's 25.
                this.enableSecurityPinCheckBox.TabIndex = 8;
            }

            // Captions are applied after the version branch and in both cases, so the PIN checkbox
            // gets its text even when it is hidden.
            this.Text = this.TITLE;
            this.BridgeNameLabelControl.Text = this.BRIDGE_NAME;
            this.ConferenceNameLabelControl.Text = this.CONFERENCE_NAME;
            this.AccountCodeLabelControl.Text = this.ACCOUNT_CODE;
            this.EstimateParticipantsLabelControl.Text = this.ESTIMATED_PARTICIPANTS;
            this.MuteAttendeesCheckBox.Text = this.MUTE_ATTENDEES;
            this.EndConfOnModExitCheckBox.Text = this.END_CONF_MOD_DEPART;
            this.ModRequiredCheckBox.Text = this.MOD_REQUIRED_TO_START;
            this.enableSecurityPinCheckBox.Text = this.ENABLE_SECURITY_PIN;
            this.AttendeeGroupBox.Text = this.WHEN_ATTENDEES_JOIN_LEAVE;
            this.PlayNameRadioButton.Text = this.PLAY_RECORDED;
            this.PlayToneRadioButton.Text = this.PLAY_TONE;
            this.NoNotificationRadioButton.Text = this.NO_NOTIFICATION;
            this.OkButton.Text = this.OK_BUTTON;
            this.CancelBtn.Text = this.CANCEL_BUTTON;
        }

        private void OkButton_Click(object sender, System.EventArgs e)
        {
            // The flag is reset first because only the Validating handlers set it. Each Focus pair
            // moves focus into a box and then onto OkButton, and that makes the box that lost
            // focus raise its Validating event. A handler that fails sets m_bValidationFailed and
            // cancels, which keeps focus in that box.
            m_bValidationFailed = false;
            this.SubjectTextbox.Focus();
            OkButton.Focus();
            // On a failed check the caller gets Retry instead of OK. The later boxes are not
            // validated in that round, so only one warning is shown at a time.
            if (m_bValidationFailed)
            {
                // Assigning DialogResult ends a modal ShowDialog, so the form closes with Retry
                // after the warning instead of staying open for correction.
                DialogResult = DialogResult.Retry;
            }
            else
            {
                // No Validating handler is attached to AccountCodeTextBox in InitializeComponent,
                // so with the handlers shown here this round leaves the flag as it was.
                this.AccountCodeTextBox.Focus();
                OkButton.Focus();
                if (m_bValidationFailed)
                {
                    DialogResult = DialogResult.Retry;
                }
                else
                {
                    // If UpdateFeatureState has hidden or disabled the estimate box, it cannot
                    // take focus. Its Validating handler then does not run, and whatever text it
                    // holds passes.
                    this.EstimatedParticipantsTextBox.Focus();
                    OkButton.Focus();
                    if (m_bValidationFailed)
                    {
                        DialogResult = DialogResult.Retry;
                    }
                    else
                    {
                        // The bridge is captured only on success, so SelectedBridgeName stays
                        // empty after a Retry or a Cancel.
                        m_SelectedBridge = (string)this.BridgeNameCombo.SelectedItem;
                        // This is the only path that stores the bridge and reports OK. Hide also
                        // takes the form off screen if it was shown without ShowDialog.
                        DialogResult = DialogResult.OK;
                        this.Hide();
                    }
                }
            }
        }

        private void SubjectTextbox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only an empty name is rejected; whitespace-only text passes. Cancelling keeps focus
            // in the box.
            if (this.SubjectTextbox.Text == null || this.SubjectTextbox.Text.Length == 0)
            {
                e.Cancel = true;
                m_bValidationFailed = true;
                string title = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties,
                    "Application.NAME",
                    "DalsaDex Conferencing Outlook Plugin");
                string errorMessage = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties,
                    "Application.VALIDATION_ERROR_CONFERENCE_NAME",
                    "Conference name cannot be left blank");
                MessageBox.Show(errorMessage, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }

        /// <summary>
        /// Returns true only for Hidden. Disabled leaves the box visible but read-only, and any
        /// other state changes nothing. It runs from InitializeComponent and again from
        /// GetCustomParticipantsCount.
        /// </summary>
        private bool UpdateFeatureState()
        {
            bool hidden = false;
            // The state is asked for on every call. This method only ever disables or hides the
            // box and never enables or shows it again, so a later call can only narrow what
            // InitializeComponent left.
            FeatureState state = FeatureAvailabilityHelper.GetInstance().GetFeatureState(Features.EstimatedNumberOfParticipants);
            switch (state)
            {
                case FeatureState.Disabled:
                    {
                        this.EstimatedParticipantsTextBox.Enabled = false;
                        break;
                    }
                case FeatureState.Hidden:
                    {
                        this.EstimatedParticipantsTextBox.Visible = false;
                        this.EstimateParticipantsLabelControl.Visible = false;
                        hidden = true;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            return hidden;
        }
        /// <summary>
        /// Returns the participant count to prefill for a bridge whose capacity is
        /// defaultParticipant. It reads a per-user properties file under the roaming application
        /// data folder, and the file is read again on every call, before the feature check.
        /// </summary>
        public int GetCustomParticipantsCount(int defaultParticipant)
        {
            IDictionary<string, string> addinConfigProperties = null;

            //load add-in config file for provisioned participant count
            string AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string AddinAppPath = System.IO.Path.Combine(AppDataPath, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
            string AddinConfDirPath = System.IO.Path.Combine(AddinAppPath, "conf");
            string ConfigFilePath = System.IO.Path.Combine(AddinConfDirPath, "usersettings.properties");
            // The result is used without a null check, so ContainsKey below needs
            // ReadPropertiesFile to return a dictionary even when the file is absent.
            addinConfigProperties = ApplicationConfigHelper.ReadPropertiesFile(ConfigFilePath);

            // A Hidden feature state wins over the config file and always yields -1.
            bool hidden = UpdateFeatureState();
            if(hidden)
            {
                return -1;
            }
            // Worked examples with defaultParticipant 294: a config value of 500 is capped to 294;
            // 50 stays 50; 0 becomes -1. With defaultParticipant 100 and a config value of 150,
            // the result is 100. A missing or unparsable value gives min(defaultParticipant, 294).
            int participantsCount = 0;            
            if (addinConfigProperties.ContainsKey("connection.unlimited.port"))
            {            
                bool isSuccess = Int32.TryParse(addinConfigProperties["connection.unlimited.port"], out participantsCount);
                if (isSuccess && !String.IsNullOrEmpty(addinConfigProperties["connection.unlimited.port"]))
                {

                    participantsCount = participantsCount > UNLIMITED_PORT_COUNT ? UNLIMITED_PORT_COUNT : participantsCount;
                    participantsCount = participantsCount <= defaultParticipant ? participantsCount : defaultParticipant;
                    // Zero maps to -1 so that callers, which only apply positive counts, leave the
                    // box alone. A negative config value passes through unchanged and is ignored
                    // by the caller for the same reason.
                    participantsCount = participantsCount == 0 || hidden ? -1 : participantsCount;
                }
                else
                {
                    participantsCount = defaultParticipant > UNLIMITED_PORT_COUNT ? UNLIMITED_PORT_COUNT : defaultParticipant;
                }
            }
            else
            {
                participantsCount = defaultParticipant > UNLIMITED_PORT_COUNT ? UNLIMITED_PORT_COUNT : defaultParticipant;
            }
            return participantsCount;
        }

        /// <summary>
        /// Returns the capacity cap for the selected bridge: "Unlimited" (exact, case-sensitive
        /// match) or an unparsable port count gives 294, and a numeric count is capped at 294. For
        /// example, "40" gives 40 and "500" gives 294. It returns -1 when there is no list or no
        /// bridge matches.
        /// </summary>
        private int MaxParticipantsInSelectedBridge()
        {
            if (this.m_BridgeList == null)
            {
                return -1;
            }

            string selectedItem = (string)this.BridgeNameCombo.SelectedItem;
            foreach (BridgeDetails s in m_BridgeList)
            {
                // Null entries are skipped. A null SelectedItem matches no name, because
                // string.CompareTo(null) returns 1, so the result is then -1.
                if (s != null && s.m_BridgeName.CompareTo(selectedItem) == 0)
                {
                    if (s.m_NumPorts.CompareTo("Unlimited") == 0)
                    {
                        return UNLIMITED_PORT_COUNT;
                    }

                    try
                    {
                        // Convert.ToInt32 throws both on non-integer text and on values outside
                        // Int32, and both cases land in the catch. A negative count is returned
                        // unchanged, for example "-5" gives -5, and then every entry fails the
                        // range check.
                        int numPorts = Convert.ToInt32(s.m_NumPorts);
                        return ((numPorts <= UNLIMITED_PORT_COUNT) ? numPorts : UNLIMITED_PORT_COUNT);
                    }
                    catch (Exception)
                    {
                        return UNLIMITED_PORT_COUNT;
                    }
                }
            }
            return -1;
        }


        private void EstimatedParticipantsTextBox_Validating(object sender, CancelEventArgs e)
        {
            // If maxPorts is -1, every non-blank entry fails the range check below.
            int maxPorts = MaxParticipantsInSelectedBridge();
            try
            {
                // A blank estimate is allowed and passes without a check.
                if (this.EstimatedParticipantsTextBox.Text == null || this.EstimatedParticipantsTextBox.Text.Length == 0)
                {
                    return;
                }
                else
                {
                    // int.Parse throws on non-digits or values outside Int32. Both cases are
                    // caught below and get the same warning as an out-of-range number.
                    int estimatedParticipants = int.Parse(this.EstimatedParticipantsTextBox.Text);
                    // Example with maxPorts 40: "0" and "41" are rejected, while "1" and "40"
                    // pass.
                    if (estimatedParticipants < 1 || estimatedParticipants > maxPorts)
                    {
                        e.Cancel = true;
                        m_bValidationFailed = true;
                        string title = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties,
                            "Application.NAME",
                            "DalsaDex Conferencing Outlook Plugin");
                        string errorMessage = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties,
                            "Application.VALIDATION_ERROR_ESTIMATED_PARTICIPANTS",
                            "Estimated number of participants must be a number between 1 and %s. This can be left blank");
                        // The localized text carries a "%s" placeholder, which is filled with the
                        // bridge maximum.
                        errorMessage = errorMessage.Replace("%s", maxPorts.ToString());
                        MessageBox.Show(errorMessage, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch (OverflowException x)
            {
                e.Cancel = true;
                m_bValidationFailed = true;
                string title = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties,
                    "Application.NAME",
                    "DalsaDex Conferencing Outlook Plugin");
                string errorMessage = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties,
                    "Application.VALIDATION_ERROR_ESTIMATED_PARTICIPANTS",
                    "Estimated number of participants must be a number between 1 and 294");
                errorMessage = errorMessage.Replace("%s", maxPorts.ToString());
                MessageBox.Show(errorMessage, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (FormatException x)
            {
                // Text that is only spaces counts as non-blank: " " has length 1, reaches
                // int.Parse and ends here. The same happens with text such as "12a".
                e.Cancel = true;
                m_bValidationFailed = true;
                string title = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties,
                    "Application.NAME",
                    "DalsaDex Conferencing Outlook Plugin");
                string errorMessage = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties,
                    "Application.VALIDATION_ERROR_ESTIMATED_PARTICIPANTS",
                    "Estimated number of participants must be a number between 1 and 294");
                errorMessage = errorMessage.Replace("%s", maxPorts.ToString());
                MessageBox.Show(errorMessage, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void SubjectTextbox_Validated(object sender, System.EventArgs e)
        {
        }

        private void EstimatedParticipantsTextBox_Validated(object sender, System.EventArgs e)
        {
        }

        private void BridgeNameCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An empty or unset list leaves the estimate box untouched.
            if (m_BridgeList == null || m_BridgeList.Count <= 0)
            {
                return;
            }

            // Bridge names are matched case-insensitively here, while
            // MaxParticipantsInSelectedBridge matches them exactly.
            string numPorts =m_BridgeList.Where(s => s.m_BridgeName.ToLower() == this.BridgeNameCombo.Text.ToLower()).
                Select(s => s.m_NumPorts).FirstOrDefault();

            // "unlimited" is also compared case-insensitively here. A port value that does not
            // parse as an integer counts as unlimited, as in MaxParticipantsInSelectedBridge.
            int ports;
            // For example, a bridge with "40" ports and no config value gives
            // GetCustomParticipantsCount(40), which is 40. An "Unlimited" bridge with a config
            // value of 120 gives min(120, 294), which is 120.
            int participants = (numPorts.ToLower() == "unlimited" || !Int32.TryParse(numPorts, out ports)) ? GetCustomParticipantsCount(UNLIMITED_PORT_COUNT) : GetCustomParticipantsCount(ports);
            // Only a positive count overwrites the box, so -1 (hidden, zero or no value) keeps
            // what the user typed.
            if (participants > 0)
            {
                // Writing through the property replaces any estimate typed for the previously
                // selected bridge.
                this.EstimatedParticipant = participants;
            }
        }
      

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // components is disposed only on an explicit Dispose, when disposing is true, and not
            // on the finalizer path.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            // Runs in both cases. The Form base class disposes the child controls, including
            // tableLayoutPanel1 and everything it holds.
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.EstimateParticipantsLabelControl = new System.Windows.Forms.Label();
            this.AccountCodeLabelControl = new System.Windows.Forms.Label();
            this.PlayNameRadioButton = new System.Windows.Forms.RadioButton();
            this.PlayToneRadioButton = new System.Windows.Forms.RadioButton();
            this.MuteAttendeesCheckBox = new System.Windows.Forms.CheckBox();
            this.EndConfOnModExitCheckBox = new System.Windows.Forms.CheckBox();
            this.ModRequiredCheckBox = new System.Windows.Forms.CheckBox();
            this.AttendeeGroupBox = new System.Windows.Forms.GroupBox();
            this.NoNotificationRadioButton = new System.Windows.Forms.RadioButton();
            this.AccountCodeTextBox = new System.Windows.Forms.TextBox();
            this.OkButton = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.BridgeNameLabelControl = new System.Windows.Forms.Label();
            this.BridgeNameCombo = new System.Windows.Forms.ComboBox();
            this.ConferenceNameLabelControl = new System.Windows.Forms.Label();
            this.SubjectTextbox = new System.Windows.Forms.TextBox();
            this.EstimatedParticipantsTextBox = new System.Windows.Forms.TextBox();
            this.enableSecurityPinCheckBox = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.AttendeeGroupBox.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // EstimateParticipantsLabelControl
            // 
            this.EstimateParticipantsLabelControl.AutoSize = true;
            this.EstimateParticipantsLabelControl.Location = new System.Drawing.Point(3, 102);
            this.EstimateParticipantsLabelControl.Name = "EstimateParticipantsLabelControl";
            this.EstimateParticipantsLabelControl.Padding = new System.Windows.Forms.Padding(20, 10, 0, 0);
            this.EstimateParticipantsLabelControl.Size = new System.Drawing.Size(263, 30);
            this.EstimateParticipantsLabelControl.TabIndex = 1;
            this.EstimateParticipantsLabelControl.Text = "Estimated number of participants";
            // 
            // AccountCodeLabelControl
            // 
            this.AccountCodeLabelControl.AutoSize = true;
            this.AccountCodeLabelControl.Location = new System.Drawing.Point(3, 68);
            this.AccountCodeLabelControl.Name = "AccountCodeLabelControl";
            this.AccountCodeLabelControl.Padding = new System.Windows.Forms.Padding(20, 10, 0, 0);
            this.AccountCodeLabelControl.Size = new System.Drawing.Size(130, 30);
            this.AccountCodeLabelControl.TabIndex = 2;
            this.AccountCodeLabelControl.Text = "Account Code";
            // 
            // PlayNameRadioButton
            // 
            this.PlayNameRadioButton.AutoSize = true;
            this.PlayNameRadioButton.Location = new System.Drawing.Point(22, 42);
            this.PlayNameRadioButton.Name = "PlayNameRadioButton";
            this.PlayNameRadioButton.Size = new System.Drawing.Size(174, 24);
            this.PlayNameRadioButton.TabIndex = 9;
            this.PlayNameRadioButton.Text = "Play recorded name";
            this.PlayNameRadioButton.UseVisualStyleBackColor = true;
            // 
            // PlayToneRadioButton
            // 
            this.PlayToneRadioButton.AutoSize = true;
            this.PlayToneRadioButton.Checked = true;
            this.PlayToneRadioButton.Location = new System.Drawing.Point(22, 19);
            this.PlayToneRadioButton.Name = "PlayToneRadioButton";
            this.PlayToneRadioButton.Size = new System.Drawing.Size(99, 24);
            this.PlayToneRadioButton.TabIndex = 8;
            this.PlayToneRadioButton.TabStop = true;
            this.PlayToneRadioButton.Text = "Play tone";
            this.PlayToneRadioButton.UseVisualStyleBackColor = true;
            // 
            // MuteAttendeesCheckBox
            // 
            this.MuteAttendeesCheckBox.AutoSize = true;
            this.MuteAttendeesCheckBox.Location = new System.Drawing.Point(3, 144);
            this.MuteAttendeesCheckBox.Name = "MuteAttendeesCheckBox";
            this.MuteAttendeesCheckBox.Padding = new System.Windows.Forms.Padding(20, 0, 0, 0);
            this.MuteAttendeesCheckBox.Size = new System.Drawing.Size(247, 24);
            this.MuteAttendeesCheckBox.TabIndex = 5;
            this.MuteAttendeesCheckBox.Text = "Mute all attendees on entry";
            this.MuteAttendeesCheckBox.UseVisualStyleBackColor = true;
            // 
            // EndConfOnModExitCheckBox
            // 
            this.EndConfOnModExitCheckBox.AutoSize = true;
            this.EndConfOnModExitCheckBox.Location = new System.Drawing.Point(3, 176);
            this.EndConfOnModExitCheckBox.Name = "EndConfOnModExitCheckBox";
            this.EndConfOnModExitCheckBox.Padding = new System.Windows.Forms.Padding(20, 0, 0, 0);
            this.EndConfOnModExitCheckBox.Size = new System.Drawing.Size(345, 24);
            this.EndConfOnModExitCheckBox.TabIndex = 6;
            this.EndConfOnModExitCheckBox.Text = "End conference when moderator departs";
            this.EndConfOnModExitCheckBox.UseVisualStyleBackColor = true;
            // 
            // ModRequiredCheckBox
            // 
            this.ModRequiredCheckBox.AutoSize = true;
            this.ModRequiredCheckBox.Location = new System.Drawing.Point(3, 208);
            this.ModRequiredCheckBox.Name = "ModRequiredCheckBox";
            this.ModRequiredCheckBox.Padding = new System.Windows.Forms.Padding(20, 0, 0, 0);
            this.ModRequiredCheckBox.Size = new System.Drawing.Size(328, 24);
            this.ModRequiredCheckBox.TabIndex = 7;
            this.ModRequiredCheckBox.Text = "Moderator required to start conference";
            this.ModRequiredCheckBox.UseVisualStyleBackColor = true;
            // 
            // AttendeeGroupBox
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.AttendeeGroupBox, 2);
            this.AttendeeGroupBox.Controls.Add(this.NoNotificationRadioButton);
            this.AttendeeGroupBox.Controls.Add(this.PlayNameRadioButton);
            this.AttendeeGroupBox.Controls.Add(this.PlayToneRadioButton);
            this.AttendeeGroupBox.Location = new System.Drawing.Point(3, 272);
            this.AttendeeGroupBox.Name = "AttendeeGroupBox";
            this.AttendeeGroupBox.Size = new System.Drawing.Size(621, 106);
            this.AttendeeGroupBox.TabIndex = 8;
            this.AttendeeGroupBox.TabStop = false;
            this.AttendeeGroupBox.Text = "When attendees join/leave";
            // 
            // NoNotificationRadioButton
            // 
            this.NoNotificationRadioButton.AutoSize = true;
            this.NoNotificationRadioButton.Location = new System.Drawing.Point(22, 65);
            this.NoNotificationRadioButton.Name = "NoNotificationRadioButton";
            this.NoNotificationRadioButton.Size = new System.Drawing.Size(135, 24);
            this.NoNotificationRadioButton.TabIndex = 10;
            this.NoNotificationRadioButton.TabStop = true;
            this.NoNotificationRadioButton.Text = "No notification";
            this.NoNotificationRadioButton.UseVisualStyleBackColor = true;
            // 
            // AccountCodeTextBox
            // 
            this.AccountCodeTextBox.CausesValidation = false;
            this.AccountCodeTextBox.Location = new System.Drawing.Point(370, 71);
            this.AccountCodeTextBox.MaxLength = 50;
            this.AccountCodeTextBox.Name = "AccountCodeTextBox";
            this.AccountCodeTextBox.Size = new System.Drawing.Size(143, 26);
            this.AccountCodeTextBox.TabIndex = 3;
            // 
            // OkButton
            // 
            this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.OkButton.Location = new System.Drawing.Point(289, 403);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 31);
            this.OkButton.TabIndex = 11;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.CausesValidation = false;
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(370, 403);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(75, 31);
            this.CancelBtn.TabIndex = 12;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            // 
            // BridgeNameLabelControl
            // 
            this.BridgeNameLabelControl.AutoSize = true;
            this.BridgeNameLabelControl.Location = new System.Drawing.Point(3, 0);
            this.BridgeNameLabelControl.Name = "BridgeNameLabelControl";
            this.BridgeNameLabelControl.Padding = new System.Windows.Forms.Padding(20, 10, 0, 0);
            this.BridgeNameLabelControl.Size = new System.Drawing.Size(121, 30);
            this.BridgeNameLabelControl.TabIndex = 22;
            this.BridgeNameLabelControl.Text = "Bridge Name";
            // 
            // BridgeNameCombo
            // 
            this.BridgeNameCombo.CausesValidation = false;
            this.BridgeNameCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BridgeNameCombo.FormattingEnabled = true;
            this.BridgeNameCombo.Items.AddRange(new object[] {
            "MMC001a",
            "MMC001b"});
            this.BridgeNameCombo.Location = new System.Drawing.Point(370, 3);
            this.BridgeNameCombo.Name = "BridgeNameCombo";
            this.BridgeNameCombo.Size = new System.Drawing.Size(143, 28);
            this.BridgeNameCombo.TabIndex = 1;
            this.BridgeNameCombo.SelectedIndexChanged += new System.EventHandler(this.BridgeNameCombo_SelectedIndexChanged);
            // 
            // ConferenceNameLabelControl
            // 
            this.ConferenceNameLabelControl.AutoSize = true;
            this.ConferenceNameLabelControl.Location = new System.Drawing.Point(3, 34);
            this.ConferenceNameLabelControl.Name = "ConferenceNameLabelControl";
            this.ConferenceNameLabelControl.Padding = new System.Windows.Forms.Padding(20, 10, 0, 0);
            this.ConferenceNameLabelControl.Size = new System.Drawing.Size(166, 30);
            this.ConferenceNameLabelControl.TabIndex = 24;
            this.ConferenceNameLabelControl.Text = "Conference Name: ";
            // 
            // SubjectTextbox
            // 
            this.SubjectTextbox.Location = new System.Drawing.Point(370, 37);
            this.SubjectTextbox.Name = "SubjectTextbox";
            this.SubjectTextbox.Size = new System.Drawing.Size(274, 26);
            this.SubjectTextbox.TabIndex = 2;
            this.SubjectTextbox.Text = "Development - Conferencing Internal FS Review";
            this.SubjectTextbox.Validating += new System.ComponentModel.CancelEventHandler(this.SubjectTextbox_Validating);
            // 
            // EstimatedParticipantsTextBox
            // 
            this.EstimatedParticipantsTextBox.Location = new System.Drawing.Point(370, 105);
            this.EstimatedParticipantsTextBox.Name = "EstimatedParticipantsTextBox";
            this.EstimatedParticipantsTextBox.Size = new System.Drawing.Size(143, 26);
            this.EstimatedParticipantsTextBox.TabIndex = 4;
            this.EstimatedParticipantsTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.EstimatedParticipantsTextBox_Validating);
            UpdateFeatureState();
            // 
            // enableSecurityPinCheckBox
            // 
            this.enableSecurityPinCheckBox.AutoSize = true;
            this.enableSecurityPinCheckBox.Location = new System.Drawing.Point(3, 240);
            this.enableSecurityPinCheckBox.Name = "enableSecurityPinCheckBox";
            this.enableSecurityPinCheckBox.Padding = new System.Windows.Forms.Padding(20, 0, 0, 0);
            this.enableSecurityPinCheckBox.Size = new System.Drawing.Size(196, 24);
            this.enableSecurityPinCheckBox.TabIndex = 25;
            this.enableSecurityPinCheckBox.Text = "Enable Security PIN";
            this.enableSecurityPinCheckBox.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 49F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 51F));
            this.tableLayoutPanel1.Controls.Add(this.enableSecurityPinCheckBox, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.ConferenceNameLabelControl, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.ModRequiredCheckBox, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.EndConfOnModExitCheckBox, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.EstimateParticipantsLabelControl, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.MuteAttendeesCheckBox, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.AccountCodeLabelControl, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.BridgeNameCombo, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.EstimatedParticipantsTextBox, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.AccountCodeTextBox, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.AttendeeGroupBox, 0, 8);
            this.tableLayoutPanel1.Controls.Add(this.BridgeNameLabelControl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.SubjectTextbox, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.CancelBtn, 1, 9);
            this.tableLayoutPanel1.Controls.Add(this.OkButton, 0, 9);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 10;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 7.79092F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 7.790921F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 7.790921F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 8.818726F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 7.233325F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 7.233325F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 7.233325F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 7.233325F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 29.61391F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 9.261295F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(749, 443);
            this.tableLayoutPanel1.TabIndex = 26;
            // 
            // NewConferenceForm
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(750, 469);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewConferenceForm";
            this.Text = "Create a new conference";
            this.Load += new System.EventHandler(this.NewConferenceForm_Load);
            this.AttendeeGroupBox.ResumeLayout(false);
            this.AttendeeGroupBox.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
