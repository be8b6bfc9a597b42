using System;
using System.Windows.Forms;

namespace LorraLin
{
    /// <summary>
    /// The add-in's own window for the moderator client: a resizable form whose only control is
    /// a browser filling it. UserEventHandler keeps one in moderatorClientWindow and reuses it;
    /// when the window closes it clears moderatorClientWindow so the next launch makes a new
    /// window.
    /// </summary>
    public class WebBrowser : Form
    {
        public System.Windows.Forms.WebBrowser webBrowser1;
        private UserEventHandler m_Owner;

        public WebBrowser(UserEventHandler owner)
        {
            m_Owner = owner;
            InitializeComponent();
            this.Text = MeetMeLocalizationHelper.GetLocalizedString(ref owner.m_LanguageProperties, "Application.LAUNCH_MOD_CLIENT", "Launch Moderator Client");
        }

        private void WebBrowser_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (m_Owner.moderatorClientWindow == this)
            {
                m_Owner.moderatorClientWindow = null;
            }
        }

        private void InitializeComponent()
        {
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            //
            // webBrowser1
            //
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            //
            // WebBrowser
            //
            this.ClientSize = new System.Drawing.Size(1024, 768);
            this.Controls.Add(this.webBrowser1);
            this.Name = "WebBrowser";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WebBrowser_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
