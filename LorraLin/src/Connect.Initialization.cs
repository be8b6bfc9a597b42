using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace LorraLin
{
    public partial class Connect
    {
        /// <summary>
        /// Sets the add-in up when Outlook loads it: settings, log, language, the current profile,
        /// the event handler, the tracking of new windows, and the first login.
        /// </summary>
        private void InitializeAddin(int iVersion)
        {
            m_iMajorVersion = iVersion;

            // Install folder, per-user settings (copied or merged), the log, and m_Properties.
            CopyUserConfig();
            m_Logger.LogEvent("Connect::InitializeAddin", "Outlook version", m_Version, LogType.log_information);

            // Also sets m_Country and m_Language.
            m_langFile = GetLanguagePropertiesFile();
            m_LanguageProperties = ApplicationConfigHelper.ReadPropertiesFile(m_langFile);

            // The profile tells the meetings this user organizes from the others.
            try
            {
                m_CurrentProfileName = Session.CurrentUser.Name;
                m_CurrentProfileEmail = Session.CurrentUser.Address;
                m_DefaultCalendarFolderEntryId = Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar).EntryID;
            }
            catch (Exception e)
            {
                m_Logger.LogEvent("Connect::InitializeAddin", "Unable to read the current profile", e.Message, LogType.log_error);
            }
            m_Logger.LogEvent("Connect::InitializeAddin", "Current profile", "Name: " + m_CurrentProfileName + "; Email: " + m_CurrentProfileEmail, LogType.log_debug);

            m_Windows = new List<OutlookInspector>();
            m_UserEventHandler = new UserEventHandler(m_Properties, m_LanguageProperties, m_iMajorVersion, m_Country, m_Language);

            m_Inspectors = Application.Inspectors;
            m_Inspectors.NewInspector += Inspectors_NewInspector;

            // A user with complete settings is logged in at once; errors are only logged.
            if (IsUserConfigured())
            {
                InitializeOCIHandlerAndLogin(false);
            }
        }
    }
}
