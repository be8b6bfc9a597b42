/*
 * Builds a fixed-size dialog with two labels and an OK button in the constructor. Initialize then
 * swaps the English defaults for localized captions and fills in the version line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LorraLin
{
    /// <summary>
    /// Modal about box: the product name and the installed version from the user settings, and an
    /// OK button that closes it. Call Initialize before ShowDialog.
    /// </summary>
    public class AboutForm : Form
    {
        private System.Windows.Forms.Label ProductNameLabelControl;
        private System.Windows.Forms.Label VersionLabelControl;
        private System.Windows.Forms.Button OkButton;

        //  Labels as constants
        private string TitleLabel = "About";
        private string ProductNameLabel = "DalsaDex Conferencing Outlook Plugin";
        private string VersionLabel = "Version";
        private string OKButtonLabel = "OK";

        public AboutForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any language key that is absent keeps the built-in English caption. The version is
        /// "bwmeetme.app.version" followed by "bwmeetme.app.build.friendlyname", as the add-in
        /// logs it at start; without a version only the product name shows.
        /// </summary>
        public void Initialize(ref IDictionary<string, string> languageProps, ref IDictionary<string, string> props)
        {
            // Each lookup passes the current English field as its fallback, so afterwards the
            // fields hold the captions shown.
            TitleLabel = MeetMeLocalizationHelper.GetLocalizedString(ref languageProps, "Application.ABOUT", TitleLabel);
            ProductNameLabel = MeetMeLocalizationHelper.GetLocalizedString(ref languageProps, "Application.NAME", ProductNameLabel);
            VersionLabel = MeetMeLocalizationHelper.GetLocalizedString(ref languageProps, "AboutDialog.VERSION", VersionLabel);
            OKButtonLabel = MeetMeLocalizationHelper.GetLocalizedString(ref languageProps, "Application.OK", OKButtonLabel);

            string version = "";
            if ((props != null) && props.ContainsKey("bwmeetme.app.version"))
            {
                version = props["bwmeetme.app.version"];
                if (props.ContainsKey("bwmeetme.app.build.friendlyname"))
                {
                    // The friendly name is appended with no separator, so "1.0" and " beta" show
                    // as "1.0 beta". A friendly name with no version is ignored.
                    version += props["bwmeetme.app.build.friendlyname"];
                }
            }

            this.Text = TitleLabel;
            this.ProductNameLabelControl.Text = ProductNameLabel;
            // With version "1.0" this shows "Version 1.0"; an empty version clears the label
            // rather than showing "Version" alone.
            this.VersionLabelControl.Text = (version.Length > 0) ? VersionLabel + " " + version : "";
            this.OkButton.Text = OKButtonLabel;
        }

        /// <summary>
        /// OK is both AcceptButton and CancelButton, so Enter, Escape and a click all close the
        /// dialog with DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.ProductNameLabelControl = new System.Windows.Forms.Label();
            this.VersionLabelControl = new System.Windows.Forms.Label();
            this.OkButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // ProductNameLabelControl
            //
            this.ProductNameLabelControl.AutoSize = true;
            this.ProductNameLabelControl.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
            this.ProductNameLabelControl.Location = new System.Drawing.Point(20, 20);
            this.ProductNameLabelControl.Name = "ProductNameLabelControl";
            //
            // VersionLabelControl
            //
            this.VersionLabelControl.AutoSize = true;
            this.VersionLabelControl.Location = new System.Drawing.Point(20, 50);
            this.VersionLabelControl.Name = "VersionLabelControl";
            //
            // OkButton
            //
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(285, 85);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.UseVisualStyleBackColor = true;
            //
            // AboutForm
            //
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.OkButton;
            this.ClientSize = new System.Drawing.Size(380, 125);
            this.Controls.Add(this.ProductNameLabelControl);
            this.Controls.Add(this.VersionLabelControl);
            this.Controls.Add(this.OkButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = TitleLabel;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
