/*
 * Holds the fixed English texts the add-in shows and a lookup that prefers a translated text from
 * a language dictionary. When no translation is found, the lookup falls back to whichever of these
 * constants the caller passes as the default.
 */
using System;
using System.Collections.Generic;

namespace LorraLin
{
    public class MeetMeLocalizationHelper
    {

        //Application GUI
        public const String APPLICATION_NAME = "DalsaDex Conferencing Outlook Plugin";
        public const String MEET_ME_CONFERENCE = "Meet-Me Conference";
        public const String APPLICATION_TITLE = "Collaboration";
        public const string APP_USER_NOT_LOGGED_IN_TIP = "User not logged in";
        public const String APP_SETTINGS_HELP_TIP = "Add a Meet-Me Conference to your meeting";
        public const String SETTINGS_BUTTON = "Settings...";
        public const String HELP_BUTTON = "Help...";
        public const String ABOUT_BUTTON = "About";
        public const String CONFERENCE_MENU = "Conferences";
        public const String CREATE_BUTTON = "Create...";

        //Conference
        public const String ERROR_GETTING_BRIDGE_DETAILS = "Error getting bridge details";
        public const String CONFERENCE_MODIFIED = "Your conference has been modified with the changes in the appointment or the meeting";
        public const String SINGLEOCURRENCE_MODIFIED = "This is an occurrence or exception to the Series. Please Open and modify to make any changes.";
        /// <summary>
        /// The %-prefixed tokens in these texts are returned exactly as written; GetLocalizedString
        /// does no substitution on them.
        /// </summary>
        public const String CONFERENCE_DOESNOTEXIST = "Conference %c does not exist.";
        public const String CONFERENCE_INVITATION = "You have been invited to a conference call.";
        public const String CONFERENCE_JOIN_OPTIONS = "To join the call, you have the following options:";
        public const String CONFERENCE_DIAL_TAG = "Dial %p Ext %x and enter Conference ID %c followed by #";
        public const String CONFERENCE_LOCATION_TAG = "Phone: %p, Conference Id: %c";
        public const String SECURITY_PIN_TAG = "When prompted for the Security PIN, enter %S followed by #";
        public const String CONFERENCE_HOST_PIN_TAG = "Host PIN:";
        public const String CONFERENCE_CALL_ME_OPTION_TAG = "Request a callback using the following link";
        public const String CONFERENCE_CALL_ME_NOW_LINK_TAG = "Call Me Now:";

        /// <summary>
        /// Returns the translation for key, or defaultVal when the dictionary is null, the key is
        /// null or the key is absent. A key that is present always wins, even if its value is null
        /// or empty, so callers that need text must check the result. For example, with no
        /// "Application.CONFERENCES" entry, passing "Conferences" returns "Conferences". The ref
        /// parameter is never reassigned here.
        /// </summary>
        public static string GetLocalizedString(ref IDictionary<String, String> LocalizationProperties, String key, String defaultVal)
        {
            if (LocalizationProperties == null)
                return defaultVal;

            // A Dictionary<,> throws ArgumentNullException for a null key in ContainsKey, so a
            // null key returns the default first.
            if (key == null)
                return defaultVal;

            if (LocalizationProperties.ContainsKey(key))
            {
                return LocalizationProperties[key];
            }
           else return defaultVal;
        }
    }
}
