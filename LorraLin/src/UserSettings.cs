/*
 * Modal dialog that edits sign-in credentials and server connection settings through properties
 * that read and write its controls directly. The caller passes translated captions with SetLabels,
 * then shows the dialog. UserSettings_Load copies those captions into the controls, hides the
 * server section, lays the controls out with DPI-scaled gaps from GetHeightWithResolution, and
 * applies the AdvancedUserSettings feature state. The link toggles the server section with the
 * same layout rule. Changing the secure-connection checkbox refills Port from
 * usersettings.properties, read through ApplicationConfigHelper. Cancel needs no code because the
 * designer gives CancelBtn DialogResult.Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace LorraLin
{
    /// <summary>
    /// Modal dialog whose public properties read and write the controls directly, so they always
    /// reflect what is on screen. OK sets DialogResult.OK and hides the form instead of closing it,
    /// so the caller can still read the properties after ShowDialog returns.
    /// </summary>
    public class UserSettings : Form
    {        
        /// <summary>
        /// Selects whose bottom edge GetHeightWithResolution measures from.
        /// </summary>
        public enum ControlsLocationRespective
        {            
            /// <summary>
            /// Only these three values are matched in GetHeightWithResolution. Any other value
            /// returns just the scaled gap.
            /// </summary>
            CredentialsGrpBox           = 0,
            ServerGrpBox                = 1,
            OkBtn                       = 2
        }
        
        /// <summary>
        /// Vertical gaps in pixels at 96 DPI. GetHeightWithResolution scales them to the actual
        /// DPI.
        /// </summary>
        public const int BaseAddedHeightforOK = 10;
        /// <summary>
        /// BaseAddedHeightforOK is the gap between a group box and the link and buttons below it.
        /// BaseAddedHeight is the gap below the OK button that sets the form's height.
        /// </summary>
        public const int BaseAddedHeight = 20;
        /// <summary>
        /// The divisor of the DPI scale. At 96 DPI the scale is 100 percent, so the gaps keep their
        /// base values.
        /// </summary>
        public const int BaseDPIY = 96;   

        /// <summary>
        /// Dispose releases this only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox ServerGroupBox;
        private System.Windows.Forms.GroupBox CredentialsGroupBox;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Button CancelBtn;
        /// <summary>
        /// Backs the Port property, and useSecureConnectCheckBox_CheckedChanged overwrites it.
        /// </summary>
        private System.Windows.Forms.TextBox ServerPortTextBox;
        private System.Windows.Forms.TextBox ServerAddressTextBox;
        private System.Windows.Forms.Label HostPortLabelControl;
        private System.Windows.Forms.Label HostAddrLabelControl;
        private System.Windows.Forms.TextBox UserNameTextBox;
        private System.Windows.Forms.Label PasswordLabelControl;
        private System.Windows.Forms.Label UserNameLabelControl;
        private System.Windows.Forms.TextBox PasswordTextBox;
        private System.Windows.Forms.LinkLabel AdvancedLinkControl;
        /// <summary>
        /// Backs the ModClientURL property.
        /// </summary>
        private System.Windows.Forms.TextBox ModtextBox;
        private System.Windows.Forms.Label ModLabelControl;
        /// <summary>
        /// Added to the form itself rather than to ServerGroupBox, so hiding or disabling the group
        /// box does not reach it.
        /// </summary>
        private System.Windows.Forms.CheckBox useSecureConnectCheckBox;

        //  Labels as constants
        // Window label
        private string TitleLabel = "DalsaDex Conferencing Outlook Plugin Settings";

        // User credentials label
        private string UserCredentialsLabel = "Account Sign-In Information";
        private string UserNameLabel = "Username";
        private string PasswordLabel = "Password";

        // Server info label
        private string ServerDetailsLabel = "Service Connection Information";
        private string HostAddrLabel = "Host Address";
        private string HostPortLabel = "Host Port";

        // General
        private string OKButtonLabel = "OK";
        private string CancelButtonLabel = "Cancel";

        /// <summary>
        /// The link shows this text while the server section is collapsed, and AdvancedHideLabel
        /// while it is expanded.
        /// </summary>
        private string AdvancedShowLabel = "Show Advanced";
        private string AdvancedHideLabel = "Hide Advanced";

        // Moderator Client URL
        private string ModeratorClientURL = "Moderator client url";
        // Secure connection
        private string useSecureConnectLabel = "Use Secure Connection";

        ///////////////////////////////
        #region - Constructor
        public UserSettings()
        {
            // Must run before any property is used, because every property reads or writes a
            // control that is created here.
            InitializeComponent();
        }
        #endregion

        #region Other Public Functions
        /// <summary>
        /// Any key that is absent keeps the built-in English caption. Call this before the form
        /// loads, because UserSettings_Load copies these fields into the controls.
        /// </summary>
        public void SetLabels(ref IDictionary<string, string> LanguageProperties)
        {
            // A null dictionary throws a NullReferenceException on this first lookup.
            if (LanguageProperties.ContainsKey("UserSettingsDialog.SETTINGS"))
            {
                TitleLabel = LanguageProperties["UserSettingsDialog.SETTINGS"];
            }
            if (LanguageProperties.ContainsKey("UserSettingsDialog.CREDENTIALS"))
            {
                UserCredentialsLabel = LanguageProperties["UserSettingsDialog.CREDENTIALS"];
            }
            if (LanguageProperties.ContainsKey("UserSettingsDialog.NAME"))
            {
                UserNameLabel = LanguageProperties["UserSettingsDialog.NAME"];
            }
            if (LanguageProperties.ContainsKey("UserSettingsDialog.PASSWORD"))
            {
                PasswordLabel = LanguageProperties["UserSettingsDialog.PASSWORD"];
            }
            if (LanguageProperties.ContainsKey("UserSettingsDialog.SERVER_DETAILS"))
            {
                ServerDetailsLabel = LanguageProperties["UserSettingsDialog.SERVER_DETAILS"];
            }
            if (LanguageProperties.ContainsKey("UserSettingsDialog.ADDRESS"))
            {
                HostAddrLabel = LanguageProperties["UserSettingsDialog.ADDRESS"];
            }
            if (LanguageProperties.ContainsKey("UserSettingsDialog.PORT"))
            {
                HostPortLabel = LanguageProperties["UserSettingsDialog.PORT"];
            }
            if (LanguageProperties.ContainsKey("UserSettingsDialog.SETTINGS"))
            {
                TitleLabel = LanguageProperties["UserSettingsDialog.SETTINGS"];
            }
            if (LanguageProperties.ContainsKey("Application.OK"))
            {
                OKButtonLabel = LanguageProperties["Application.OK"];
            }
            if (LanguageProperties.ContainsKey("Application.CANCEL"))
            {
                CancelButtonLabel = LanguageProperties["Application.CANCEL"];
            }
            if (LanguageProperties.ContainsKey("UserSettingsDialog.ADVANCED_SHOW"))
            {
                AdvancedShowLabel = LanguageProperties["UserSettingsDialog.ADVANCED_SHOW"];
            }
            if (LanguageProperties.ContainsKey("UserSettingsDialog.ADVANCED_HIDE"))
            {
                AdvancedHideLabel = LanguageProperties["UserSettingsDialog.ADVANCED_HIDE"];
            }
            if (LanguageProperties.ContainsKey("UserSettingsDialog.MODERATOR_CLIENT_URL"))
            {
                ModeratorClientURL = LanguageProperties["UserSettingsDialog.MODERATOR_CLIENT_URL"];
            }
            if (LanguageProperties.ContainsKey("UserSettingsDialog.USE_SECURE_CONNECTION"))
            {
                useSecureConnectLabel = LanguageProperties["UserSettingsDialog.USE_SECURE_CONNECTION"];
            }
        }
        #endregion       

        #region Event Handlers

        // Ok clicked
        private void OkButton_Click(System.Object sender, System.EventArgs e)
        {
            this.useSecureConnect = this.useSecureConnect;
            this.Port = ServerPortTextBox.Text;

            // ShowDialog then returns OK to the caller. Because the form is only hidden, the
            // controls behind the properties still hold their values.
            DialogResult = DialogResult.OK;
            this.Hide();
        }

        // Cancel clicked
        private void CancelBtn_Click(System.Object sender, System.EventArgs e)
        {
        }
        #endregion

        #region Getter/Setter properties
        public String UserName
        {
            get
            {
                return UserNameTextBox.Text;
            }
            set
            {
                UserNameTextBox.Text = value;
            }
        }

        /// <summary>
        /// PasswordChar masks only the display. Text still returns the typed password in plain
        /// form.
        /// </summary>
        public String Password
        {
            get
            {
                return PasswordTextBox.Text;
            }
            set
            {
                PasswordTextBox.Text = value;
            }
        }

        public String ServerAddress
        {
            get
            {
                return ServerAddressTextBox.Text;
            }
            set
            {
                ServerAddressTextBox.Text = value;
            }
        }

        /// <summary>
        /// Returns whatever is in the text box, with no check that it is a number.
        /// </summary>
        public String Port
        {
            get
            {
                return ServerPortTextBox.Text;
            }

            set
            {
                ServerPortTextBox.Text = value;
            }
        }

        // tracks the status of secure connection checkbox
        public Boolean useSecureConnect
        {
            get
            {
                return useSecureConnectCheckBox.Checked;
            }

            // Changing Checked to a different value raises CheckedChanged, which rewrites Port.
            // When filling the dialog from saved values, set this before Port, or the saved port
            // is replaced.
            set
            {
                useSecureConnectCheckBox.Checked = value;
            }
        }

        public String ModClientURL
        {
            get
            {
                return ModtextBox.Text;
            }

            set
            {
                ModtextBox.Text = value;
            }
        }
        #endregion

        #region Resolution handling functions   
        /// <summary>
        /// Returns a Y coordinate: the bottom edge of ctrl plus nBaseAddedH scaled by DPI. For
        /// OkBtn the title bar height (client top minus window top) is added, because that result
        /// is assigned to Height, which includes the non-client area.
        /// </summary>
        public int GetHeightWithResolution(ControlsLocationRespective ctrl, int nBaseAddedH)
        {
            // The client rectangle is converted to screen coordinates so it can be compared with
            // the window's own Top, which is also a screen coordinate. The difference is the
            // height of the title bar and top border.
            var locationOnScreen = this.RectangleToScreen(this.ClientRectangle);
            var titleBarTop = locationOnScreen.Top - this.Top;

            // A temporary Graphics is made only to read the vertical DPI, and it is disposed at
            // once.
            Graphics graphics = this.CreateGraphics();
            float nDPIY = graphics.DpiY;
            graphics.Dispose();
            // DPI as a percentage of 96. For example, 144 DPI gives 150.
            float fScaleY = nDPIY * 100 / BaseDPIY;
            // Multiplies before dividing to limit truncation. At 120 DPI fScaleY is 125, so 20
            // becomes 20*125/100 = 25 and 10 becomes 12.
            int nScaledBaseAddedHeight = nBaseAddedH * (int)fScaleY / 100;

            int nActualHeight = nScaledBaseAddedHeight;
            // For a group box the result is its bottom edge plus the gap. With the designer's
            // values at 96 DPI, CredentialsGroupBox gives 13 + 115 + 10 = 138.
            if (ctrl == ControlsLocationRespective.CredentialsGrpBox)
            {
                nActualHeight += CredentialsGroupBox.Location.Y + CredentialsGroupBox.Height;
            }
            else if (ctrl == ControlsLocationRespective.ServerGrpBox)
            {
                nActualHeight += ServerGroupBox.Location.Y + ServerGroupBox.Height;
            }
            else if (ctrl == ControlsLocationRespective.OkBtn)
            {
                nActualHeight += OkButton.Location.Y + OkButton.Height + titleBarTop;
            }
            // The result is a Y coordinate in client space for the two group boxes, and a window
            // height for OkBtn.
            return nActualHeight;
        }
        #endregion

        #region Advanced Link Show/hide

        /// <summary>
        /// Toggles the server section and moves the link and both buttons to just below whichever
        /// group box is now the lowest visible one, keeping their X positions. The form is then
        /// resized to fit.
        /// </summary>
        private void AdvancedLinkControl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The X positions are saved so that only the Y of each control changes.
            int advConfigCtrlXPos = AdvancedLinkControl.Location.X;
            int okBtnXPos = OkButton.Location.X;
            int CancelBtnXPos = CancelBtn.Location.X;

            if (this.ServerGroupBox.Visible)
            {
                // Visibility does not change Location or Height, so the measurement below is the
                // same whether the box is shown or hidden.
                this.ServerGroupBox.Visible = false;

                int nActualHeight = GetHeightWithResolution(ControlsLocationRespective.CredentialsGrpBox, BaseAddedHeightforOK);
                Point newLocation = new Point(advConfigCtrlXPos, nActualHeight);
                AdvancedLinkControl.Location = newLocation;
                newLocation = new Point(okBtnXPos, nActualHeight);
                OkButton.Location = newLocation;
                newLocation = new Point(CancelBtnXPos, nActualHeight);
                CancelBtn.Location = newLocation;
                // Must come after the OkButton move, since the height is measured from OkButton's
                // new location.
                this.Height = GetHeightWithResolution(ControlsLocationRespective.OkBtn, BaseAddedHeight);

                AdvancedLinkControl.Text = AdvancedShowLabel;
            }
            else
            {
                // Expanding places the link and buttons under the server box. With the designer's
                // values at 96 DPI that is 151 + 195 + 10 = 356.
                this.ServerGroupBox.Visible = true;

                int nActualServerGrpHeight = GetHeightWithResolution(ControlsLocationRespective.ServerGrpBox, BaseAddedHeightforOK);
                Point newLocation = new Point(advConfigCtrlXPos, nActualServerGrpHeight);
                AdvancedLinkControl.Location = newLocation;
                newLocation = new Point(okBtnXPos, nActualServerGrpHeight);
                OkButton.Location = newLocation;
                newLocation = new Point(CancelBtnXPos, nActualServerGrpHeight);
                CancelBtn.Location = newLocation;
                this.Height = GetHeightWithResolution(ControlsLocationRespective.OkBtn, BaseAddedHeight);

                AdvancedLinkControl.Text = AdvancedHideLabel;
            }
        }

        #endregion
        ///////////////////////////////
        #region Constructors/initializers

        private void UserSettings_Load(object sender, EventArgs e)
        {
            //by default hide the server details           
            ServerGroupBox.Visible = false;
            // Same layout as the collapse branch of AdvancedLinkControl_LinkClicked, so the dialog
            // always opens collapsed.
            int okBtnXPos = OkButton.Location.X;
            int CancelBtnXPos = CancelBtn.Location.X;
            // The X positions are kept and only Y is recomputed, as in the link handler.
            int advConfigCtrlXPos = AdvancedLinkControl.Location.X;

            //based on resolution adjust the height
            int okBtnYPos = GetHeightWithResolution(ControlsLocationRespective.CredentialsGrpBox, BaseAddedHeightforOK);
            Point newLocation = new Point(advConfigCtrlXPos, okBtnYPos);
            AdvancedLinkControl.Location = newLocation;

            newLocation = new Point(okBtnXPos, okBtnYPos);
            OkButton.Location = newLocation;

            newLocation = new Point(CancelBtnXPos, okBtnYPos);
            CancelBtn.Location = newLocation;

            this.Height = GetHeightWithResolution(ControlsLocationRespective.OkBtn, BaseAddedHeight);

            AdvancedLinkControl.Text = AdvancedShowLabel;
            // TopLeft replaces the designer's TopRight, so a longer translated caption grows to
            // the right from the link's fixed X.
            AdvancedLinkControl.AutoSize = true;
            AdvancedLinkControl.TextAlign = ContentAlignment.TopLeft;
            // Puts the link at the back of the z-order, so where it overlaps a button the button
            // is drawn on top.
            AdvancedLinkControl.SendToBack();

            // The captions are applied only here, so SetLabels called after the form has loaded
            // does not change what is shown.
            Text = TitleLabel;
            CredentialsGroupBox.Text = UserCredentialsLabel;
            UserNameLabelControl.Text = UserNameLabel;
            PasswordLabelControl.Text = PasswordLabel;
            AdvancedLinkControl.Text = AdvancedShowLabel;
            ServerGroupBox.Text = ServerDetailsLabel;
            HostAddrLabelControl.Text = HostAddrLabel;
            HostPortLabelControl.Text = HostPortLabel;
            ModLabelControl.Text = ModeratorClientURL;
            useSecureConnectCheckBox.Text = useSecureConnectLabel;
            OkButton.Text = OKButtonLabel;
            CancelBtn.Text = CancelButtonLabel;

            // Disabled lets the section be expanded but read-only. Hidden removes the link, so the
            // section can never be opened. Any other state leaves everything usable.
            FeatureState AdvancedSettingsState = FeatureAvailabilityHelper.GetInstance().GetFeatureState(Features.AdvancedUserSettings);
            // Any state other than Disabled and Hidden leaves every control as the designer
            // created it.
            switch (AdvancedSettingsState)
            {
                case FeatureState.Disabled:
                    ServerGroupBox.Enabled = false;
                    HostAddrLabelControl.Enabled = false;
                    HostPortLabelControl.Enabled = false;
                    ModLabelControl.Enabled = false;
                    ServerAddressTextBox.Enabled = false;
                    ServerPortTextBox.Enabled = false;
                    ModtextBox.Enabled = false;
                    // The checkbox is outside ServerGroupBox, so it needs its own Enabled change.
                    useSecureConnectCheckBox.Enabled = false;
                    break;

                case FeatureState.Hidden:
                    // The server section stays hidden because it was hidden earlier in this method
                    // and only the link can show it again.
                    AdvancedLinkControl.Enabled = false;
                    AdvancedLinkControl.Visible = false;
                    break;

                default:
                    break;
            }
        }

        // Switch Port values based on checkbox status
        private void useSecureConnectCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Overwrites Port on every change of the checkbox, including changes made through
            // useSecureConnect, so a port typed by the user is replaced. The values come from
            // usersettings.properties under the roaming application data folder.
            string hostPort = "";
            string hostSecurePort = "";
            string userSettingsFilePath = "";
            IDictionary<string, string> m_ConfigurationProperties = null;

            // Builds the path under the roaming application data folder, one Path.Combine per
            // part.
            userSettingsFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			userSettingsFilePath = Path.Combine(userSettingsFilePath, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");
            userSettingsFilePath = Path.Combine(userSettingsFilePath, "conf");
            userSettingsFilePath = Path.Combine(userSettingsFilePath, "usersettings.properties");
            m_ConfigurationProperties = ApplicationConfigHelper.ReadPropertiesFile(userSettingsFilePath);

            // ReadPropertiesFile returns null on any read failure. The ports then stay empty and
            // the fallbacks below apply.
            if (m_ConfigurationProperties != null)
            {
                if (m_ConfigurationProperties.ContainsKey("connection.host.port"))
                {
                    hostPort = m_ConfigurationProperties["connection.host.port"];
                    // A key that is present but empty falls back to the same value as a missing
                    // key.
                    if (hostPort == null || hostPort == "")
                    {
                        // A present but empty key gets the same default that a missing key gets
                        // below, so an empty entry and a missing one behave the same.
                        hostPort = "2208";
                    }
                }

                if (m_ConfigurationProperties.ContainsKey("connection.secure.host.port"))
                {
                    hostSecurePort = m_ConfigurationProperties["connection.secure.host.port"];
                    if (hostSecurePort == null || hostSecurePort == "")
                    {
                        hostSecurePort = "2209";
                    }
                }
            }

            // Example: checked, with connection.secure.host.port=5000 in the file, Port becomes
            // "5000". If the file cannot be read, hostSecurePort stays empty and Port becomes
            // "2209".
            if (useSecureConnectCheckBox.Checked)
            {
                if (hostSecurePort == "")
                {
                    this.Port = "2209";
                }
                else
                {
                    this.Port = hostSecurePort;
                }
            }

            else
            {
                // Together with the block below, the unchecked state always sets Port: the file's
                // plain port if one was found, otherwise "2208".
                if (hostPort == "")
                {
                    this.Port = "2208";
                }
            }

            // When unchecked and the file gives connection.host.port=7000, this sets Port to
            // "7000". The earlier block sets "2208" only when no plain port was found.
            if (!useSecureConnectCheckBox.Checked)
            {
                if (hostPort != "")
                {
                   this.Port = hostPort;
                }
            }
        }
        #endregion

        /// <summary>
        /// Standard Form disposal. The controls created in InitializeComponent are added to the
        /// form's Controls, so base.Dispose disposes them with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Creates and places all controls and wires the Load, Click, LinkClicked and
        /// CheckedChanged handlers. The ServerGroupBox starts hidden, and the form's height set
        /// here is replaced when Load recomputes it. AcceptButton and CancelButton map Enter to OK
        /// and Esc to Cancel. With ControlBox off there is no close button, so OK and Cancel are
        /// the only ways out.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServerGroupBox = new System.Windows.Forms.GroupBox();
            this.ModtextBox = new System.Windows.Forms.TextBox();
            this.ModLabelControl = new System.Windows.Forms.Label();
            this.ServerPortTextBox = new System.Windows.Forms.TextBox();
            this.ServerAddressTextBox = new System.Windows.Forms.TextBox();
            this.HostPortLabelControl = new System.Windows.Forms.Label();
            this.HostAddrLabelControl = new System.Windows.Forms.Label();
            this.useSecureConnectCheckBox = new System.Windows.Forms.CheckBox();
            this.CredentialsGroupBox = new System.Windows.Forms.GroupBox();
            this.PasswordTextBox = new System.Windows.Forms.TextBox();
            this.UserNameTextBox = new System.Windows.Forms.TextBox();
            this.PasswordLabelControl = new System.Windows.Forms.Label();
            this.UserNameLabelControl = new System.Windows.Forms.Label();
            this.OkButton = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.AdvancedLinkControl = new System.Windows.Forms.LinkLabel();
            this.ServerGroupBox.SuspendLayout();
            this.CredentialsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // ServerGroupBox
            // 
            this.ServerGroupBox.Controls.Add(this.ModtextBox);
            this.ServerGroupBox.Controls.Add(this.ModLabelControl);
            this.ServerGroupBox.Controls.Add(this.ServerPortTextBox);
            this.ServerGroupBox.Controls.Add(this.ServerAddressTextBox);
            this.ServerGroupBox.Controls.Add(this.HostPortLabelControl);
            this.ServerGroupBox.Controls.Add(this.HostAddrLabelControl);
            this.ServerGroupBox.Location = new System.Drawing.Point(16, 151);
            this.ServerGroupBox.Margin = new System.Windows.Forms.Padding(4);
            this.ServerGroupBox.Name = "ServerGroupBox";
            this.ServerGroupBox.Padding = new System.Windows.Forms.Padding(4);
            this.ServerGroupBox.Size = new System.Drawing.Size(477, 195);
            this.ServerGroupBox.TabIndex = 3;
            this.ServerGroupBox.TabStop = false;
            this.ServerGroupBox.Text = "Server Details";
            this.ServerGroupBox.Visible = false;
            // 
            // ModtextBox
            // 
            this.ModtextBox.Location = new System.Drawing.Point(164, 119);
            this.ModtextBox.Margin = new System.Windows.Forms.Padding(4);
            this.ModtextBox.Name = "ModtextBox";
            this.ModtextBox.Size = new System.Drawing.Size(232, 22);
            this.ModtextBox.TabIndex = 6;
            // 
            // ModLabelControl
            // 
            this.ModLabelControl.AutoSize = true;
            this.ModLabelControl.Location = new System.Drawing.Point(9, 123);
            this.ModLabelControl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.ModLabelControl.Name = "ModLabelControl";
            this.ModLabelControl.Size = new System.Drawing.Size(130, 17);
            this.ModLabelControl.TabIndex = 5;
            this.ModLabelControl.Text = "Moderator client url";
            // 
            // ServerPortTextBox
            // 
            this.ServerPortTextBox.Location = new System.Drawing.Point(164, 76);
            this.ServerPortTextBox.Margin = new System.Windows.Forms.Padding(4);
            this.ServerPortTextBox.Name = "ServerPortTextBox";
            this.ServerPortTextBox.Size = new System.Drawing.Size(232, 22);
            this.ServerPortTextBox.TabIndex = 4;
            // 
            // ServerAddressTextBox
            // 
            this.ServerAddressTextBox.Location = new System.Drawing.Point(164, 32);
            this.ServerAddressTextBox.Margin = new System.Windows.Forms.Padding(4);
            this.ServerAddressTextBox.Name = "ServerAddressTextBox";
            this.ServerAddressTextBox.Size = new System.Drawing.Size(232, 22);
            this.ServerAddressTextBox.TabIndex = 3;
            // 
            // HostPortLabelControl
            // 
            this.HostPortLabelControl.AutoSize = true;
            this.HostPortLabelControl.Location = new System.Drawing.Point(9, 78);
            this.HostPortLabelControl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.HostPortLabelControl.Name = "HostPortLabelControl";
            this.HostPortLabelControl.Size = new System.Drawing.Size(67, 17);
            this.HostPortLabelControl.TabIndex = 1;
            this.HostPortLabelControl.Text = "Host Port";
            // 
            // HostAddrLabelControl
            // 
            this.HostAddrLabelControl.AutoSize = true;
            this.HostAddrLabelControl.Location = new System.Drawing.Point(9, 32);
            this.HostAddrLabelControl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.HostAddrLabelControl.Name = "HostAddrLabelControl";
            this.HostAddrLabelControl.Size = new System.Drawing.Size(93, 17);
            this.HostAddrLabelControl.TabIndex = 0;
            this.HostAddrLabelControl.Text = "Host Address";
            // 
            // useSecureConnectCheckBox
            // 
            this.useSecureConnectCheckBox.AutoSize = true;
            this.useSecureConnectCheckBox.Location = new System.Drawing.Point(200, 302);
            this.useSecureConnectCheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.useSecureConnectCheckBox.Name = "useSecureConnectCheckBox";
            this.useSecureConnectCheckBox.Padding = new System.Windows.Forms.Padding(27, 0, 0, 0);
            this.useSecureConnectCheckBox.Size = new System.Drawing.Size(206, 21);
            this.useSecureConnectCheckBox.TabIndex = 26;
            this.useSecureConnectCheckBox.Text = "Use Secure Connection";
            this.useSecureConnectCheckBox.UseVisualStyleBackColor = true;
            this.useSecureConnectCheckBox.CheckedChanged += new System.EventHandler(this.useSecureConnectCheckBox_CheckedChanged);
            // 
            // CredentialsGroupBox
            // 
            this.CredentialsGroupBox.Controls.Add(this.PasswordTextBox);
            this.CredentialsGroupBox.Controls.Add(this.UserNameTextBox);
            this.CredentialsGroupBox.Controls.Add(this.PasswordLabelControl);
            this.CredentialsGroupBox.Controls.Add(this.UserNameLabelControl);
            this.CredentialsGroupBox.Location = new System.Drawing.Point(16, 13);
            this.CredentialsGroupBox.Margin = new System.Windows.Forms.Padding(4);
            this.CredentialsGroupBox.Name = "CredentialsGroupBox";
            this.CredentialsGroupBox.Padding = new System.Windows.Forms.Padding(4);
            this.CredentialsGroupBox.Size = new System.Drawing.Size(477, 115);
            this.CredentialsGroupBox.TabIndex = 1;
            this.CredentialsGroupBox.TabStop = false;
            this.CredentialsGroupBox.Text = "User Credentials";
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.Location = new System.Drawing.Point(164, 68);
            this.PasswordTextBox.Margin = new System.Windows.Forms.Padding(4);
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.PasswordTextBox.PasswordChar = '*';
            this.PasswordTextBox.Size = new System.Drawing.Size(232, 22);
            this.PasswordTextBox.TabIndex = 2;
            // 
            // UserNameTextBox
            // 
            this.UserNameTextBox.Location = new System.Drawing.Point(164, 23);
            this.UserNameTextBox.Margin = new System.Windows.Forms.Padding(4);
            this.UserNameTextBox.Name = "UserNameTextBox";
            this.UserNameTextBox.Size = new System.Drawing.Size(232, 22);
            this.UserNameTextBox.TabIndex = 1;
            // 
            // PasswordLabelControl
            // 
            this.PasswordLabelControl.AutoSize = true;
            this.PasswordLabelControl.Location = new System.Drawing.Point(9, 78);
            this.PasswordLabelControl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.PasswordLabelControl.Name = "PasswordLabelControl";
            this.PasswordLabelControl.Size = new System.Drawing.Size(69, 17);
            this.PasswordLabelControl.TabIndex = 1;
            this.PasswordLabelControl.Text = "Password";
            // 
            // UserNameLabelControl
            // 
            this.UserNameLabelControl.AutoSize = true;
            this.UserNameLabelControl.Location = new System.Drawing.Point(9, 34);
            this.UserNameLabelControl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.UserNameLabelControl.Name = "UserNameLabelControl";
            this.UserNameLabelControl.Size = new System.Drawing.Size(73, 17);
            this.UserNameLabelControl.TabIndex = 0;
            this.UserNameLabelControl.Text = "Username";
            // 
            // OkButton
            // 
            this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.OkButton.AutoSize = true;
            this.OkButton.Location = new System.Drawing.Point(257, 149);
            this.OkButton.Margin = new System.Windows.Forms.Padding(4);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(110, 27);
            this.OkButton.TabIndex = 5;
            this.OkButton.Text = "OK";
            this.OkButton.UseCompatibleTextRendering = true;
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.AutoSize = true;
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(382, 145);
            this.CancelBtn.Margin = new System.Windows.Forms.Padding(4);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(110, 27);
            this.CancelBtn.TabIndex = 6;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseCompatibleTextRendering = true;
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // AdvancedLinkControl
            // 
            this.AdvancedLinkControl.AutoEllipsis = true;
            this.AdvancedLinkControl.AutoSize = true;
            this.AdvancedLinkControl.Location = new System.Drawing.Point(16, 132);
            this.AdvancedLinkControl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.AdvancedLinkControl.MaximumSize = new System.Drawing.Size(178, 40);
            this.AdvancedLinkControl.Name = "AdvancedLinkControl";
            this.AdvancedLinkControl.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.AdvancedLinkControl.Size = new System.Drawing.Size(84, 20);
            this.AdvancedLinkControl.TabIndex = 4;
            this.AdvancedLinkControl.TabStop = true;
            this.AdvancedLinkControl.Text = "Advanced >>";
            this.AdvancedLinkControl.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.AdvancedLinkControl.UseCompatibleTextRendering = true;
            this.AdvancedLinkControl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.AdvancedLinkControl_LinkClicked);
            // 
            // UserSettings
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(515, 336);
            this.ControlBox = false;
            this.Controls.Add(this.useSecureConnectCheckBox);
            this.Controls.Add(this.AdvancedLinkControl);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.CredentialsGroupBox);
            this.Controls.Add(this.ServerGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "User Settings";
            this.Load += new System.EventHandler(this.UserSettings_Load);
            this.ServerGroupBox.ResumeLayout(false);
            this.ServerGroupBox.PerformLayout();
            this.CredentialsGroupBox.ResumeLayout(false);
            this.CredentialsGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
