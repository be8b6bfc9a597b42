/*
 * Contract for a toolbar attached to an Inspector window: CreateToolbar receives the event
 * handler, folders, property maps and file paths, DestroyToolbar removes it, and the other members
 * push login, button and pin changes.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace LorraLin
{
    public interface IBWToolbar
 	{
		void CreateToolbar(UserEventHandler EventHandler, Inspector Inspector, string installFolder, string imageFolder, IDictionary<string, string> properties, IDictionary<string, string> languageProp, string UserConfigFile, string ConferenceFile, string HelpFilePath);
		void DestroyToolbar();
		void OnLoggedIn(bool bLoggedIn, string error);
		void EnableSettingsButton(bool bEnable);
        void EnableConferencesButton(bool bEnableConferencePopup);
        void OnChangeModeratorPin(string NewPin);
        MeetMeAppointment GetMeetMeAppointment();
    }
}
