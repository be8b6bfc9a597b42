/*
 * Stores a conference's settings as named text user properties on a calendar appointment and reads
 * them back, so that later edits can be found by comparing the appointment's live fields with the
 * stored copies. AddAllUserProperties writes the settings of a MeetMeAppointment through
 * AddUserProperty, GetMeetMeApptFromOLAppt rebuilds a MeetMeAppointment from them through
 * GetUserPropertyValue, and the Is...Modified methods compare subject, location, start, duration
 * and recurrence pattern against what was written. Because every value is compared as text, a
 * reader must format a value exactly as the writer did, including culture-dependent
 * DateTime.ToString output and the rounding of durations up to a multiple of 15. The class keeps
 * static state shared by all callers: the last changed property with its stored value, a flag for
 * a changed recurrence type and a call counter. PIN values are kept out of log messages, and the
 * moderator PIN is stored encrypted.
 */
using System;
using System.Collections.Generic;

namespace LorraLin
{
    /// <summary>
    /// All members are static, so the fields below are shared by every caller in the process and
    /// nothing is tied to one appointment.
    /// </summary>
    public class AppointmentItemPropertiesHelper
    {
        /// <summary>
        /// Names of the user properties kept on an appointment. Every value is stored as text, so
        /// readers turn numbers, dates and booleans back with Convert and the comparisons work on
        /// the text form.
        /// </summary>
        public const string  IS_MEET_ME_CONF_KEY        = @"ISMMCONF";
        public const string  SERVER_ADDRESS_KEY         = @"MMSERVERADDRESS";
        public const string  SERVER_PORT_KEY            = @"MMSERVERPORT";
        public const string  USER_NAME_KEY              = @"MMUSERNAME";
        public const string  CONF_INVITATION_KEY        = @"MMINVITATION";
        public const string  LAUNCH_MOD_CLIENT_KEY      = @"MMLAUNCHMODCLIENT";
       
        public const string  BRIDGE_ID_KEY              = @"MMBRIDGEID";
        public const string  BRIDGE_NAME_KEY            = @"MMBRIDGENAME";
        public const string  BRIDGE_PHONE_KEY           = @"MMBRIDGEPHONE";
        public const string  BRIDGE_COUNTRY_CODE_KEY    = @"MMBRIDGECOUNTRYCODE";
        public const string  BRIDGE_NATIONAL_PREFIX     = @"MMBRIDGENATIONALPREFIX";
        public const string  BRIDGE_EXTN_KEY            = @"MMBRIDGEEXTN";
        public const string  BRIDGE_PORTS_KEY           = @"MMBRIDGEPORTS";
        public const string  BRIDGE_IS_ACTIVE_KEY       = @"MMBRIDGEACTIVE";

        public const string  CONF_ID_KEY                = @"MMCONFID";
        public const string  CONF_TYPE                  = @"MMCONFTYPE";

        public const string  CONF_NAME_KEY              = @"MMCONFNAME";
        public const string  CONF_STATUS_KEY            = @"MMCONFSTATUS";
        public const string  CONF_TIMESTAMP_KEY         = @"MMCONFTIMESTAMP";
        public const string  CONF_MODERATOR_PIN_KEY     = @"MMCONFMODKEY";
        public const string  CONF_ACCT_CODE_KEY         = @"MMCONFACCTCODE";
        public const string  CONF_DURATION_KEY          = @"MMDURATION";
        public const string  CONF_END_CONF_ON_MOD_EXIT_KEY = @"MMENDONMODEXIT";
        public const string  CONF_ESTIMATED_PARTICIPANTS_KEY = @"MMESTIMATEDPARTICIPANTS";
        public const string CONF_MODREQUIRED_KEY = @"MMMODREQUIRED";
        public const string  CONF_MUTE_ON_ENTRY_KEY    = @"MMMUTEONENTRY";
        public const string  CONF_SECURITY_PIN_REQUIRED = @"MMSECPINREQ";
        public const string  CONF_SECURITY_PIN = @"MMSECPIN";

        /// <summary>
        /// Copies of the subject and location taken from the MeetMeAppointment at save time; the
        /// modification checks compare them with the item's live Subject and Location.
        /// </summary>
        public const string  APPT_SUBJECT               = @"APPOINTMENTSUBJECT";
        public const string  APPT_LOCATION              = @"APPOINTMENTLOCATION";
        /// <summary>
        /// Organizer name, email and default calendar folder entry id are written once and never
        /// overwritten, and IsMeetMeConferenceAppointment compares them with the current profile.
        /// </summary>
        public const string  APPT_ORGANIZER_NAME        = @"APPOINTMENTORGANIZERNAME";
        public const string  APPT_ORGANIZER_EMAIL       = @"APPOINTMENTORGANIZEREMAIL";

        public const string APPT_DEF_CALFOLDER_ENTRYID = @"DEFAULTFOLDERENTRYID";

        /// <summary>
        /// Recurrence keys are filled only when the item is recurring at save time; the day-of-week
        /// mask is kept as the integer value of the bit mask.
        /// </summary>
        public const string  APPT_IS_RECURRING = @"ISRECURRING";
        public const string  APPT_RECUR_PATTERN_TYPE   = @"RECURPATTERNTYPE";
        public const string  APPT_RECUR_PATTERN_INTERVAL = @"RECURPATTERNINTERVAL";
        public const string  APPT_RECUR_PATTERN_END_DATE = @"RECURPATTERNENDDATE";
        public const string  APPT_RECUR_PATTERN_DOW_MASK = @"RECURPATTERNDOWMASK";
        public const string  APPT_RECUR_PATTERN_DOM_MASK = @"RECURPATTERNDOMMASK";
        public const string  APPT_RECUR_PATTERN_WIM_MASK = @"RECURPATTERNWIMMASK";
        public const string APPT_RECUR_PATTERN_MOY_MASK = @"RECURPATTERNMOYMASK";

        /// <summary>
        /// Null until retainProperty first runs; each call replaces it with a new dictionary
        /// holding a single entry.
        /// </summary>
        private static Dictionary<string, string> UserDefinedProperties;
        /// <summary>
        /// Set to true by both modification checks when the recurrence type text differs from the
        /// stored one. Nothing in this class sets it back to false, so it stays true until some
        /// caller clears it.
        /// </summary>
        public static bool recurPatternModified = false;
        /// <summary>
        /// Incremented once per IsAppointmentConferenceModified call, before any check runs, and
        /// read in its occurrence branch.
        /// </summary>
        public static int count = 0;

        /// <summary>
        /// Used to log an empty string instead of the value for the security PIN and moderator PIN
        /// keys.
        /// </summary>
        private static bool IsPinProperty(string PropertyName)
        {
            return PropertyName == CONF_SECURITY_PIN || PropertyName == CONF_MODERATOR_PIN_KEY;
        }

        /// <summary>
        /// Reads one user property by exact name and hands back its value as a string. Callers use
        /// the result directly with CompareTo and Length, relying on the empty-string fallbacks
        /// described inside.
        /// </summary>
        static public string GetUserPropertyValue(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem, string PropertyName)
        {
            MeetMeLogger Logger = MeetMeLogger.GetInstance();

            if (AppointmentItem == null)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::GetUserPropertyValue", "Null property name passed. Returning empty string.", "", LogType.log_information);
                return "";
            }

            if (AppointmentItem.UserProperties == null)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::GetUserPropertyValue", "User properties is null. This appointment does not have any associated meet me conference. Returning empty string.", "", LogType.log_debug);
                return "";
            }
            
            try
            {
                // Find returns null when no property has this name, which is handled separately
                // from a property that exists with a null value.
                Microsoft.Office.Interop.Outlook.UserProperty Property = AppointmentItem.UserProperties.Find(PropertyName, true);
                if (Property == null)
                {
                    Logger.LogEventMT("AppointmentItemPropertiesHelper::GetUserPropertyValue", "Property name not found. Returning empty string.", "", LogType.log_debug);
                    return "";
                }

                // Every path in this method yields a string and never null. A missing item,
                // missing collection, missing property, null value or COM error all give "". The
                // casts below assume the property holds text.
                if (Property.Value == null)
                {
                    Logger.LogEventMT("AppointmentItemPropertiesHelper::GetUserPropertyValue", "Property name was found, but the property value is empty string.", "", LogType.log_debug);
                    return "";
                }

                // For the two PIN keys the logged detail is blank, while the real value is still
                // returned.
                Logger.LogEventMT("AppointmentItemPropertiesHelper::GetUserPropertyValue", "Property name was found", IsPinProperty(PropertyName) ? "" : (string)Property.Value, LogType.log_debug);
                return (string)Property.Value;

            }

            catch (Exception ex)
            {
                // Any exception, including a COM error from the item or a failed string cast, is
                // logged and turned into the empty-string result below.
                Logger.LogEventMT("AppointmentItemPropertiesHelper::GetUserPropertyValue", "Exception occured. Return empty string.", ex.Message, LogType.log_error);
            }
            return "";

        }

        /// <summary>
        /// Creates a text user property or updates an existing one. Returns true when the value was
        /// written, and false when the property exists and bOverwrite is false, when the name is
        /// null or empty or the collection is missing, or when any exception occurs.
        /// bAddToFolderFields is passed to UserProperties.Add, so it matters only when the property
        /// is first created.
        /// </summary>
        static public Boolean AddUserProperty(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem, string
        PropertyName, string PropertyValue, Boolean bOverwrite, Boolean bAddToFolderFields)
        {
            MeetMeLogger Logger = MeetMeLogger.GetInstance();

            // AppointmentItem itself must be non-null here, since its UserProperties is read
            // before the try block.
            if (AppointmentItem.UserProperties == null || PropertyName == null || PropertyName.Length == 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::AddUserProperty", "Empty property name passed. Returning empty string.", "", LogType.log_information);
                return false;
            }

            try
            {

                // A null value is stored as "", so properties written here never read back as
                // null.
                if (PropertyValue == null)
                    PropertyValue = "";

                // Worked out once before the write, so the PIN values never reach any of the log
                // calls below.
                string LoggedValue = IsPinProperty(PropertyName) ? "" : PropertyValue;

                Microsoft.Office.Interop.Outlook.UserProperty Property = AppointmentItem.UserProperties.Find(PropertyName, true);
                if (Property == null)
                {
                    // New properties get type olText, which keeps GetUserPropertyValue's string
                    // cast valid for them; Type.Missing leaves the last optional argument at its
                    // default.
                    Property = AppointmentItem.UserProperties.Add(PropertyName,
                        Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText,
                        bAddToFolderFields, Type.Missing);
                    Property.Value = PropertyValue;
                    Logger.LogEventMT("AppointmentItemPropertiesHelper::AddUserProperty", "Property value added for appointment.", LoggedValue, LogType.log_debug);
                    return true;
                }
                else
                {
                    // With bOverwrite false the first stored value is kept; AddAllUserProperties
                    // relies on this so the organizer fields keep the profile from the first save.
                    if (bOverwrite)
                    {
                        Property.Value = PropertyValue;
                        Logger.LogEventMT("AppointmentItemPropertiesHelper::AddUserProperty", "Property value modified for appointment.", LoggedValue, LogType.log_debug);
                        return true;
                    }
                    else
                    {
                        Logger.LogEventMT("AppointmentItemPropertiesHelper::AddUserProperty", "Property value not set for appointment.", LoggedValue, LogType.log_information);
                        return false;
                    }
                }
            }

            catch (Exception ex)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::AddUserProperty", "Exception....", ex.Message, LogType.log_error);
            }
            return false;
        }

        /// <summary>
        /// Removes the first user property whose Name compares equal to PropertyName and returns
        /// true. Returns false when no name matches, when any argument is null, or when an
        /// exception occurs; exceptions are swallowed without logging. Only one property is removed
        /// even if several share the name.
        /// </summary>
        static public Boolean RemoveUserProperties(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem, string PropertyName)
        {
            if (AppointmentItem == null || AppointmentItem.UserProperties == null || PropertyName == null)
                return false;

            try
            {
                int i = 0;

                // Office collections are indexed from 1, so the loop runs from 1 to Count
                // inclusive, reading Count again on each pass.
                for (i = 1; i <= AppointmentItem.UserProperties.Count; i++)
                {
                    string AttributeName = AppointmentItem.UserProperties[i].Name;
                    if (AttributeName != null)
                    {
                        if (AttributeName.CompareTo(PropertyName) == 0)
                        {
                            // Returning right after Remove means the loop never goes on with
                            // indexes that the removal has shifted.
                            AppointmentItem.UserProperties.Remove(i);
                            return true;
                        }
                    }
                }
                return false;
            }

            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Removes every user property on the item, including ones this class did not create.
        /// Returns true also when there was nothing to remove, and false on null input or an
        /// exception.
        /// </summary>
        static public Boolean RemoveAllUserProperties(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem)
        {
            if (AppointmentItem == null || AppointmentItem.UserProperties == null)
                return false;

            try
            {
                if (AppointmentItem.UserProperties.Count > 0)
                {
                    // Each removal shifts the remaining properties down, so removing index 1 until
                    // Count reaches 0 empties the collection.
                    while (AppointmentItem.UserProperties.Count > 0)
                    {
                        AppointmentItem.UserProperties.Remove(1);
                    }
                }
                return true;
            }

            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Decides whether the item is a conference appointment saved under the current profile.
        /// The stored flag must be present first; then each non-empty stored organizer field must
        /// equal the value from Connect for the current profile.
        /// </summary>
        static public Boolean IsMeetMeConferenceAppointment(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem)
        {
            MeetMeLogger Logger = MeetMeLogger.GetInstance();

            //Check the ISMEETMECONF key. If it is not available return false.
            string sKeyValue = GetUserPropertyValue(AppointmentItem, AppointmentItemPropertiesHelper.IS_MEET_ME_CONF_KEY);
           
            

            // Only the exact text "yes" passes; "no", an empty value or a missing property all
            // return false here.
            if (sKeyValue.CompareTo("yes") != 0)
            {
                Logger.LogEventMT("Connect::IsMeetMeConferenceAppointment", "Not a meet me appointment. IS MM KeY is not available", "", LogType.log_debug);
                return false;
            }

            // Compare the private user properties DEFAULTFOLDERENTRYID, APPOINTMENTORGANIZEREMAIL and APPOINTMENTORGANIZERNAME with the corrseponding profile info in the current system

            string ApptOrganizerEmail            = GetUserPropertyValue(AppointmentItem, APPT_ORGANIZER_EMAIL);
            string ApptOrganizerName = GetUserPropertyValue(AppointmentItem, APPT_ORGANIZER_NAME);
            string ApptDefCalFolderEntryId = GetUserPropertyValue(AppointmentItem, APPT_DEF_CALFOLDER_ENTRYID);

            Logger.LogEventMT("Connect::IsMeetMeConferenceAppointment", "MMProfile Name: " + ApptOrganizerName + "MMProfile Email: " + ApptOrganizerEmail, "", LogType.log_debug);
           
           
            // Current-profile values come from Connect and are compared as whole strings with the
            // stored copies below.
            string CurrentProfileEmail = Connect.GetCurrentProfileEmail();
            string CurrentProfileName = Connect.GetCurrentProfileName();
            string CurrentProfileCalEntryId = Connect.DefaultCalendarFolderEntryId();
          
            Logger.LogEventMT("Connect::IsMeetMeConferenceAppointment", "Current Outlook Profile Name: " + CurrentProfileName + "Current Outlook Profile Email: " + CurrentProfileEmail , "", LogType.log_debug);

            /*** We also need to compare the calendar store ids because, Outlook might create * duplicate profiles  like Profile, Profile and Profile0 etc. Hence, while comparing the user
             *      name and profile name, we can't always assume we have a match. So, we compare the store id also to be sure ***/
             

           

            if (ApptOrganizerEmail.Length > 0 && ApptOrganizerEmail.CompareTo(CurrentProfileEmail) != 0)
            {
                Logger.LogEventMT("Connect::IsMeetMeConferenceAppointment", "This Item is not Meet-Me Conference. Email Ids are different.", "", LogType.log_debug);
                return false;
            }
            // As with the email check above, an empty stored value skips this comparison, so an
            // item that lacks the organizer fields still passes; only a non-empty value that
            // differs returns false.
            if (ApptOrganizerName.Length > 0 && ApptOrganizerName.CompareTo(CurrentProfileName) != 0)
            {
                Logger.LogEventMT("Connect::IsMeetMeConferenceAppointment", "This Item is not Meet-Me Conference. Profile names are different.", "", LogType.log_debug);
                return false;
            }
            if (ApptDefCalFolderEntryId.Length > 0 && ApptDefCalFolderEntryId.CompareTo(CurrentProfileCalEntryId) != 0)
            {
                Logger.LogEventMT("Connect::IsMeetMeConferenceAppointment", "This Item is not Meet-Me Conference. Calendar Store Ids are same.", "", LogType.log_debug);
                return false;
            }


            if (ApptOrganizerEmail.CompareTo(CurrentProfileEmail) == 0 && ApptOrganizerName.CompareTo(CurrentProfileName) == 0 && ApptDefCalFolderEntryId.CompareTo(CurrentProfileCalEntryId) == 0)
            {
                Logger.LogEventMT("Connect::IsMeetMeConferenceAppointment", "MM Key was available and compare parameters are same.", "", LogType.log_debug);
                return true;
            }

            Logger.LogEventMT("Connect::IsMeetMeConferenceAppointment", "MM Key was available, but the profile and store id compare returns false.", "", LogType.log_debug);
            return true;
        }

        /// <summary>
        /// Reads the value currently stored under PropertyName, which is the old value before any
        /// caller rewrites it, and keeps it as the only entry of a new dictionary, dropping
        /// whatever was retained before. IsAppointmentConferenceModified calls it for the first
        /// difference it finds.
        /// </summary>
        static public void retainProperty(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem, string PropertyName)
        {
            string CurrentValue = GetUserPropertyValue(AppointmentItem, PropertyName);
            UserDefinedProperties = new Dictionary<string, string>();
            UserDefinedProperties.Add(PropertyName, CurrentValue);
        }
        /// <summary>
        /// Returns the shared dictionary itself, not a copy: null if retainProperty has never run,
        /// and a different instance after the next retainProperty call.
        /// </summary>
        static public IDictionary<string, string> returnProperty()
        {
            return UserDefinedProperties;
        }

        

        /// <summary>
        /// Compares the live appointment with the stored properties in a fixed order and returns
        /// true at the first difference, recording through retainProperty which property differed
        /// and its stored value. Returns false for items that are not conference appointments, for
        /// reservationless conferences whose subject and location match, and when every check
        /// passes. Moving checks changes which property gets retained when several have changed.
        /// </summary>
        static public Boolean IsAppointmentConferenceModified(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem)
        {
            // The counter grows before any check, so it also counts calls for items that are not
            // conferences.
            count=count+1;
            MeetMeLogger Logger = MeetMeLogger.GetInstance();
         

            // A changed pattern type of a recurring master (for example, daily to weekly) counts
            // as a modification.
            if (AppointmentItem.IsRecurring && (AppointmentItem.RecurrenceState == Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptMaster))
            {
                // The stored type is the enum name text, for example "olRecursDaily", as written
                // by AddAllUserProperties. This early check only sets the flag and does not
                // return, so the flag can be set even when the item is later judged not to be a
                // conference.
                Microsoft.Office.Interop.Outlook.RecurrencePattern Pattern = AppointmentItem.GetRecurrencePattern();
                string PatternType = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_TYPE);
                if (PatternType.CompareTo(Pattern.RecurrenceType.ToString()) != 0)
                {
                    Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment recurring type has been modified. return true", "", LogType.log_debug);
                    recurPatternModified = true;

                }
            }

            if (IsMeetMeConferenceAppointment(AppointmentItem) == false)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment does not have any associated Conference. return false", "", LogType.log_debug);
                return false;
            }

            // A null Subject is treated as "", which matches what AddUserProperty stores for a
            // null subject.
            string txt = AppointmentItem.Subject;
            if (txt == null)
                txt = "";
            if (txt.CompareTo(GetUserPropertyValue(AppointmentItem, APPT_SUBJECT)) != 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment subject has been modified. return true", "", LogType.log_debug);
                retainProperty(AppointmentItem, APPT_SUBJECT);
                return true;
            }

            txt = AppointmentItem.Location;
            if (txt == null)
                txt = "";
            if (txt.CompareTo(GetUserPropertyValue(AppointmentItem, APPT_LOCATION)) != 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment Location has been modified. return true", "", LogType.log_debug);
                retainProperty(AppointmentItem, APPT_LOCATION);
                return true;
            }

            // For a reservationless conference, start, duration and recurrence are not checked,
            // which matches AddAllUserProperties not storing timestamp and duration for that type.
            string ConfType = GetUserPropertyValue(AppointmentItem, CONF_TYPE);
            ///For a reservationless confernece, if any of the above metioned content is committed no need to do further matching
            if (ConfType.CompareTo("Reservationless") == 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Reservationless confernece does not have any modification. return false", "", LogType.log_debug);
                return false;
            }

            string PropertyValue;
            // The live start is turned into UTC and then into text with the current culture; the
            // stored text must have the same format to compare equal, so a change of culture
            // between save and check reads as a modification.
            txt = AppointmentItem.Start.ToUniversalTime().ToString();
            if (txt == null)
                txt = "";
            PropertyValue = GetUserPropertyValue(AppointmentItem, CONF_TIMESTAMP_KEY);
            if (AppointmentItem.IsRecurring && (AppointmentItem.RecurrenceState != Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptMaster))
            {
                // For an occurrence or exception of a recurring series, only the times of day of
                // both timestamps are compared, whatever the length of the date text. The stored
                // timestamp is read back with Convert.ToDateTime, which throws FormatException on
                // text that is not a date, and nothing here catches it.
                txt = AppointmentItem.Start.ToUniversalTime().TimeOfDay.ToString();
                PropertyValue = Convert.ToDateTime(PropertyValue).TimeOfDay.ToString();

            }

             // For a single appointment or a recurring master the full date and time text is
             // compared; for an occurrence or exception only the time-of-day text set just above.
             if (txt.CompareTo(PropertyValue) != 0)
            {
                if (AppointmentItem.IsRecurring && (AppointmentItem.RecurrenceState != Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptMaster))
                {

                    // When the start differs for an occurrence or exception, the Parent is tried
                    // as an AppointmentItem and the master's Start, not converted to UTC, is
                    // compared as text with the stored timestamp.
                    Microsoft.Office.Interop.Outlook.AppointmentItem masterAppointment = AppointmentItem.Parent as Microsoft.Office.Interop.Outlook.AppointmentItem;

                    if (masterAppointment != null)
                    {
                        txt = masterAppointment.Start.ToString();
                        if ((txt.CompareTo(GetUserPropertyValue(AppointmentItem, CONF_TIMESTAMP_KEY)) == 0) && (count > 0) && ((AppointmentItem.RecurrenceState == Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptOccurrence) || (AppointmentItem.RecurrenceState == Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptException)))
                        {
                           // This case is reported as a duration change and retains the duration
                           // key instead of the timestamp.
                           Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified special case", "Appointment Duration has been modified. return true", txt, LogType.log_debug);
                            retainProperty(AppointmentItem, CONF_DURATION_KEY);
                            return true;
                        }
                    }
                    else
                    {
                        Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment Start Time has been modified. return true", txt, LogType.log_debug);
                        retainProperty(AppointmentItem, CONF_TIMESTAMP_KEY);

                    }

                }

                // Every other start difference logs both texts and retains the stored timestamp.
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment Start Time has been modified. return true", txt+PropertyValue, LogType.log_debug);
                retainProperty(AppointmentItem, CONF_TIMESTAMP_KEY);
           
                return true;
            }

            // The live duration in minutes is rounded up to a multiple of 15 before the compare.
            // Example: 50 has remainder 5, so 50 + 10 = 60; 45 stays 45. A stored "60" therefore
            // matches any live duration from 46 to 60.
            txt = AppointmentItem.Duration.ToString();

            if (txt == null)
                txt = "";
            else
            {
                int totalDuration = AppointmentItem.Duration;
                int remainder = totalDuration % 15;
                if (remainder != 0)
                {
                    totalDuration = totalDuration + (15 - remainder);
                }
                txt = totalDuration.ToString();
            }
            if (txt.CompareTo(GetUserPropertyValue(AppointmentItem, CONF_DURATION_KEY)) != 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment Duration has been modified. return true", "", LogType.log_debug);
                retainProperty(AppointmentItem, CONF_DURATION_KEY);
                return true;
            }

            // The stored flag is "yes" or "no". A single appointment whose flag is not "yes" was
            // single at save time too, so there is no recurrence change to report.
            string attr = GetUserPropertyValue(AppointmentItem, APPT_IS_RECURRING);
            if (!AppointmentItem.IsRecurring && (attr.CompareTo("yes") != 0))
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment was not recurring and modifications have not chaged recurring pattern. So there is no modification. return false", "", LogType.log_debug);
                return false;
            }

            // A series made a single appointment again is a change. Its pattern is not read, since
            // asking a single appointment for its pattern makes it recurring.
            if (!AppointmentItem.IsRecurring)
            {
                return true;
            }

            // Reached only for recurring items, so reading the pattern cannot change the item.
            Microsoft.Office.Interop.Outlook.RecurrencePattern pattern = AppointmentItem.GetRecurrencePattern();

            // A type change also sets the shared flag before retaining the stored type and
            // returning.
            PropertyValue = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_TYPE);
            if (PropertyValue.CompareTo(pattern.RecurrenceType.ToString()) != 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment recurring type has been modified. return true", "", LogType.log_debug);
                recurPatternModified = true;
                retainProperty(AppointmentItem, APPT_RECUR_PATTERN_TYPE);
                return true;
            }

            PropertyValue = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_INTERVAL);
            if (PropertyValue.CompareTo(pattern.Interval.ToString()) != 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment recurring interval has been modified. return true", "", LogType.log_debug);
                retainProperty(AppointmentItem, APPT_RECUR_PATTERN_INTERVAL);
                return true;
            }

            // The mask is compared as the integer text of its bits; for example Monday (2) plus
            // Wednesday (8) is stored as "10".
            PropertyValue = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_DOW_MASK);
            txt = ((int)pattern.DayOfWeekMask).ToString();
            if (txt == null)
                txt = "";
            if (PropertyValue.CompareTo(txt) != 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment recurring Day of Week Mask has been modified. return true", "", LogType.log_debug);
                retainProperty(AppointmentItem, APPT_RECUR_PATTERN_DOW_MASK);
                return true;
            }

            // Date keeps only the day, so the text holds midnight in the current culture's format,
            // matching how AddAllUserProperties wrote it.
            PropertyValue = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_END_DATE);
            txt = (pattern.PatternEndDate).Date.ToString();
            if (PropertyValue.CompareTo(txt) != 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment recurring End Date has been modified. return true", txt, LogType.log_debug);
                retainProperty(AppointmentItem, APPT_RECUR_PATTERN_END_DATE);
                return true;
            }

            // DayOfMonth, Instance and MonthOfYear below are compared as plain integer text, in
            // the same forms AddAllUserProperties stores them.
            PropertyValue = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_DOM_MASK);
            txt = pattern.DayOfMonth.ToString();
            if (txt == null)
                txt = "";
            if (PropertyValue.CompareTo(txt) != 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment recurring Day of Month has been modified. return true", "", LogType.log_debug);
                retainProperty(AppointmentItem, APPT_RECUR_PATTERN_DOM_MASK);
                return true;
            }

            PropertyValue = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_WIM_MASK);
            txt = pattern.Instance.ToString();
            if (txt == null)
                txt = "";
            if (PropertyValue.CompareTo(txt) != 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment recurring Week In Month has been modified. return true", "", LogType.log_debug);
                retainProperty(AppointmentItem, APPT_RECUR_PATTERN_WIM_MASK);
                return true;
            }

            PropertyValue = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_MOY_MASK);
            txt = pattern.MonthOfYear.ToString();
            if (txt == null)
                txt = "";
            if (PropertyValue.CompareTo(txt) != 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment recurring Month of Year has been modified. return true", "", LogType.log_debug);
                retainProperty(AppointmentItem, APPT_RECUR_PATTERN_MOY_MASK);
                return true;
            }

            // The item is recurring at this point, so this returns true only when the stored flag
            // is not "yes", for example "no" or empty; no property is retained for this case.
            string storedIsRecurring = GetUserPropertyValue(AppointmentItem, APPT_IS_RECURRING);
            if (AppointmentItem.IsRecurring && (storedIsRecurring.CompareTo("yes") != 0) || !AppointmentItem.IsRecurring && (storedIsRecurring.CompareTo("no") != 0))
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment was not recurring and modifications have not chaged recurring pattern. So there is no modification. return false", "", LogType.log_debug);
                return true;
            }


            Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment has not been modified. return false", "", LogType.log_debug);
            return false;

        }

         /// <summary>
         /// Builds a MeetMeAppointment from the item and fills it from the stored properties. If
         /// the conference flag is empty the snapshot comes back with only what its constructor
         /// set; any non-empty flag, "no" included, goes on to load the rest.
         /// </summary>
         static public MeetMeAppointment GetMeetMeApptFromOLAppt(ref Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem)
        {
           
            MeetMeAppointment ApptSnapShot = new MeetMeAppointment(ref AppointmentItem);
            string IsConfAppt = GetUserPropertyValue(AppointmentItem, IS_MEET_ME_CONF_KEY);

             

            if (IsConfAppt.Length == 0)
            {
                return ApptSnapShot;
            }

            ApptSnapShot.m_ConferenceUserDetails.m_CallMeNowLink = GetUserPropertyValue(AppointmentItem, LAUNCH_MOD_CLIENT_KEY);
            ApptSnapShot.m_ConferenceUserDetails.m_Invitation    = GetUserPropertyValue(AppointmentItem, CONF_INVITATION_KEY);

            // The port is parsed only when present; non-numeric text makes Convert.ToInt32 throw,
            // and the exception reaches the caller.
            string port = GetUserPropertyValue(AppointmentItem, SERVER_PORT_KEY);
            if (port.Length > 0)
            {
                ApptSnapShot.m_ConferenceUserDetails.m_Port = Convert.ToInt32(port);
            }
            ApptSnapShot.m_ConferenceUserDetails.m_ServerAddress = GetUserPropertyValue(AppointmentItem, SERVER_ADDRESS_KEY);
            ApptSnapShot.m_ConferenceUserDetails.m_UserName      = GetUserPropertyValue(AppointmentItem, USER_NAME_KEY);

            ApptSnapShot.m_BridgeDetails.m_BridgeExtension  = GetUserPropertyValue(AppointmentItem, BRIDGE_EXTN_KEY);
            ApptSnapShot.m_BridgeDetails.m_BridgeId         = GetUserPropertyValue(AppointmentItem, BRIDGE_ID_KEY);
            ApptSnapShot.m_BridgeDetails.m_BridgeName       = GetUserPropertyValue(AppointmentItem, BRIDGE_NAME_KEY);
            ApptSnapShot.m_BridgeDetails.m_BridgePhone      = GetUserPropertyValue(AppointmentItem, BRIDGE_PHONE_KEY);
            ApptSnapShot.m_BridgeDetails.m_CountryCode      = GetUserPropertyValue(AppointmentItem, BRIDGE_COUNTRY_CODE_KEY);
            ApptSnapShot.m_BridgeDetails.m_NationalPrefix   = GetUserPropertyValue(AppointmentItem, BRIDGE_NATIONAL_PREFIX);

            // Only the exact text "true" sets the bridge active; AddAllUserProperties writes
            // "true" or "false" in lower case.
            string active = GetUserPropertyValue(AppointmentItem, BRIDGE_IS_ACTIVE_KEY);
            ApptSnapShot.m_BridgeDetails.m_IsActive = false;
            if (active.CompareTo("true") == 0)
            {
                ApptSnapShot.m_BridgeDetails.m_IsActive = true;
            }

            // The number of ports stays as text, as it is stored.
            ApptSnapShot.m_BridgeDetails.m_NumPorts = GetUserPropertyValue(AppointmentItem, BRIDGE_PORTS_KEY);

            ApptSnapShot.m_CommonConferenceDetails.m_AccountCode    = GetUserPropertyValue(AppointmentItem, CONF_ACCT_CODE_KEY);
            ApptSnapShot.m_CommonConferenceDetails.m_ConferenceId   = GetUserPropertyValue(AppointmentItem, CONF_ID_KEY);
            ApptSnapShot.m_CommonConferenceDetails.m_ConferenceTitle = GetUserPropertyValue(AppointmentItem, CONF_NAME_KEY);
            // The stored moderator PIN is encrypted; it is decrypted with the same key string that
            // AddAllUserProperties uses to encrypt it, and the two must stay the same.
            string modPin = GetUserPropertyValue(AppointmentItem, CONF_MODERATOR_PIN_KEY);
            ApptSnapShot.m_CommonConferenceDetails.m_ModeratorPin = BWEncryptDecrypt.DecryptString(modPin, "ENCRYPTION_KEY_PLACEHOLDER");
            // The status text is turned back by CommonConferenceDetails.GetStatus; it was written
            // from m_Status.ToString().
            ApptSnapShot.m_CommonConferenceDetails.m_Status         = CommonConferenceDetails.GetStatus(GetUserPropertyValue(AppointmentItem, CONF_STATUS_KEY));
            ApptSnapShot.m_CommonConferenceDetails.m_Type           = GetUserPropertyValue(AppointmentItem, CONF_TYPE);

           
            // Reservationless conferences stop here, so the timestamp, duration, option flags,
            // security PIN, location and subject below are not loaded for them.
            if (ApptSnapShot.m_CommonConferenceDetails.m_Type.CompareTo("Reservationless") == 0)
                return ApptSnapShot;

            
            // Parsed with the current culture from text written by DateTime.ToString, so both
            // sides need the same culture settings.
            string storedValue = GetUserPropertyValue(AppointmentItem, CONF_TIMESTAMP_KEY);
            if (storedValue.Length > 0)
            {
                ApptSnapShot.m_OtherConferenceDetails.m_ConferenceDateTime = Convert.ToDateTime(storedValue);
            }
            // The stored duration is rounded up to a multiple of 15 in the same way the
            // modification checks round the live duration, for example 50 becomes 60.
            storedValue = GetUserPropertyValue(AppointmentItem, CONF_DURATION_KEY);
            if (storedValue.Length > 0)
            {
                int totalDuration = Convert.ToInt32(storedValue);
                int remainder = totalDuration % 15;
                if (remainder != 0)
                {
                    totalDuration = totalDuration + (15 - remainder);
                }
                ApptSnapShot.m_OtherConferenceDetails.m_Duration = totalDuration;
            }
           


            // The booleans were written by bool.ToString as "True" or "False", which
            // Convert.ToBoolean accepts; other non-empty text throws.
            storedValue = GetUserPropertyValue(AppointmentItem, CONF_END_CONF_ON_MOD_EXIT_KEY);
            if (storedValue.Length > 0)
            {
                ApptSnapShot.m_OtherConferenceDetails.m_EndConferenceOnModeratorExit = Convert.ToBoolean(storedValue);
            }
            storedValue = GetUserPropertyValue(AppointmentItem, CONF_ESTIMATED_PARTICIPANTS_KEY);
            if (storedValue.Length > 0)
            {
                ApptSnapShot.m_OtherConferenceDetails.m_EstimatedParticipants = Convert.ToInt32(storedValue);
            }
            storedValue = GetUserPropertyValue(AppointmentItem, CONF_SECURITY_PIN_REQUIRED);
            if (storedValue.Length > 0)
            {
                ApptSnapShot.m_OtherConferenceDetails.m_SecurityPinRequired = Convert.ToBoolean(storedValue);
            }
            // The security PIN is copied as stored, without decryption.
            storedValue = GetUserPropertyValue(AppointmentItem, CONF_SECURITY_PIN);
            if (storedValue.Length > 0)
            {
                ApptSnapShot.m_OtherConferenceDetails.m_SecurityPin = storedValue;
            }
            storedValue = GetUserPropertyValue(AppointmentItem, CONF_MODREQUIRED_KEY);
            if (storedValue.Length > 0)
            {
                ApptSnapShot.m_OtherConferenceDetails.m_ModRequired = Convert.ToBoolean(storedValue);
            }

            ApptSnapShot.m_MeetingLocation = GetUserPropertyValue(AppointmentItem, APPT_LOCATION);
            ApptSnapShot.m_MeetingSubject = GetUserPropertyValue(AppointmentItem, APPT_SUBJECT);

            return ApptSnapShot;
        }

        /// <summary>
        /// Writes every setting of MMAppt as user properties on its appointment item, in the text
        /// forms the readers and modification checks expect. Results of the individual writes are
        /// ignored, and nothing happens when the item is null.
        /// </summary>
        static public void AddAllUserProperties(ref MeetMeAppointment MMAppt, bool IsMeetMeConf)
        {
            Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem = MMAppt.AppointmentItem;

            if (AppointmentItem == null)
                return;

            // The conference flag is the one property added with folder fields turned on.
            if (IsMeetMeConf == true)
            {
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, IS_MEET_ME_CONF_KEY, "yes", true, true);
            }

            else
            {
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, IS_MEET_ME_CONF_KEY, "no", true, true);
            }

            // These three use bOverwrite false, so later saves keep the profile recorded on the
            // first save, which IsMeetMeConferenceAppointment then compares with the current
            // profile.
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_ORGANIZER_NAME, Connect.GetCurrentProfileName(), false, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_ORGANIZER_EMAIL, Connect.GetCurrentProfileEmail(), false, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_DEF_CALFOLDER_ENTRYID, Connect.DefaultCalendarFolderEntryId(), false, false);

            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, LAUNCH_MOD_CLIENT_KEY, MMAppt.m_ConferenceUserDetails.m_CallMeNowLink, true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_INVITATION_KEY, MMAppt.m_ConferenceUserDetails.m_Invitation, true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, SERVER_PORT_KEY, MMAppt.m_ConferenceUserDetails.m_Port.ToString(), true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, SERVER_ADDRESS_KEY, MMAppt.m_ConferenceUserDetails.m_ServerAddress, true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, USER_NAME_KEY, MMAppt.m_ConferenceUserDetails.m_UserName, true, false);

            // A null bridge extension is taken from the current appointment held by the
            // OCICommandHandler instance, and is also written back into MMAppt.
            if (MMAppt.m_BridgeDetails.m_BridgeExtension == null)
            {
                OCICommandHandler OCIHandler = OCICommandHandler.GetInstance();
                MMAppt.m_BridgeDetails.m_BridgeExtension = OCIHandler.getMeetMeAppt().m_BridgeDetails.m_BridgeExtension;
            }
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, BRIDGE_EXTN_KEY, MMAppt.m_BridgeDetails.m_BridgeExtension, true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, BRIDGE_ID_KEY, MMAppt.m_BridgeDetails.m_BridgeId, true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, BRIDGE_NAME_KEY, MMAppt.m_BridgeDetails.m_BridgeName, true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, BRIDGE_PHONE_KEY, MMAppt.m_BridgeDetails.m_BridgePhone, true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, BRIDGE_COUNTRY_CODE_KEY, MMAppt.m_BridgeDetails.m_CountryCode, true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, BRIDGE_NATIONAL_PREFIX, MMAppt.m_BridgeDetails.m_NationalPrefix, true, false);

            if (MMAppt.m_BridgeDetails.m_IsActive == true)
            {
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, BRIDGE_IS_ACTIVE_KEY, "true", true, false);
            }
            else
            {
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, BRIDGE_IS_ACTIVE_KEY, "false", true, false);
            }
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, BRIDGE_PORTS_KEY, MMAppt.m_BridgeDetails.m_NumPorts, true, false);

            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_ACCT_CODE_KEY, MMAppt.m_CommonConferenceDetails.m_AccountCode, true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_ID_KEY, MMAppt.m_CommonConferenceDetails.m_ConferenceId, true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_NAME_KEY, MMAppt.m_CommonConferenceDetails.m_ConferenceTitle, true, false);
            // Only the moderator PIN is encrypted before storage; GetMeetMeApptFromOLAppt decrypts
            // it with the same key string.
            string encryptedModPin = BWEncryptDecrypt.EncryptString(MMAppt.m_CommonConferenceDetails.m_ModeratorPin, "ENCRYPTION_KEY_PLACEHOLDER");
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_MODERATOR_PIN_KEY, encryptedModPin, true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_STATUS_KEY, MMAppt.m_CommonConferenceDetails.m_Status.ToString(), true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_TYPE, MMAppt.m_CommonConferenceDetails.m_Type, true, false);

            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_LOCATION, MMAppt.m_MeetingLocation, true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_SUBJECT, MMAppt.m_MeetingSubject, true, false);

            // The "yes" or "no" flag written here is what the modification checks compare with the
            // item's IsRecurring.
            if (AppointmentItem.IsRecurring)
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_IS_RECURRING, "yes", true, false);
            else
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_IS_RECURRING, "no", true, false);

            // Each recurrence value is stored in exactly the text form the modification checks
            // build from the live pattern, so a save followed by a check compares equal.
            if (AppointmentItem.IsRecurring)
            {
                Microsoft.Office.Interop.Outlook.RecurrencePattern Pattern = AppointmentItem.GetRecurrencePattern();
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_RECUR_PATTERN_TYPE, Pattern.RecurrenceType.ToString(), true, false);
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_RECUR_PATTERN_INTERVAL, Pattern.Interval.ToString(), true, false);
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_RECUR_PATTERN_END_DATE, Pattern.PatternEndDate.Date.ToString(), true, false);
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_RECUR_PATTERN_DOW_MASK, ((int)Pattern.DayOfWeekMask).ToString(), true, false);
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_RECUR_PATTERN_DOM_MASK, (Pattern.DayOfMonth).ToString(), true, false);
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_RECUR_PATTERN_WIM_MASK, Pattern.Instance.ToString(), true, false);
                AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, APPT_RECUR_PATTERN_MOY_MASK, Pattern.MonthOfYear.ToString(), true, false);
                // A pattern with no end date is recorded as 999 occurrences; otherwise Occurrences
                // is stored. The key is a literal, which IsRecurringApptOccurrenceCountModified
                // reads with the same text.
                if (AppointmentItem.GetRecurrencePattern().NoEndDate == true)
                {
                    AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, "OccurrenceCount", Convert.ToString(999), true, false);
                }
                else
                {
                    AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, "OccurrenceCount", Convert.ToString(Pattern.Occurrences), true, false);
                }
            }

            // The security PIN is written for every conference type, before the reservationless
            // return, and is stored as given.
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_SECURITY_PIN, MMAppt.m_OtherConferenceDetails.m_SecurityPin, true, false);

            if (MMAppt.m_CommonConferenceDetails.m_Type.CompareTo("Reservationless") == 0)
                return;

            // The modification checks compare this text with Start.ToUniversalTime().ToString(),
            // so m_ConferenceDateTime must hold the start in UTC for them to match.
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_TIMESTAMP_KEY, MMAppt.m_OtherConferenceDetails.m_ConferenceDateTime.ToString(), true, false);
            // The duration is written as given, without rounding, while the checks round the live
            // value. Example: a stored "50" never matches, because a live 50 rounds to "60".
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_DURATION_KEY, MMAppt.m_OtherConferenceDetails.m_Duration.ToString(), true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_END_CONF_ON_MOD_EXIT_KEY, MMAppt.m_OtherConferenceDetails.m_EndConferenceOnModeratorExit.ToString(), true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_ESTIMATED_PARTICIPANTS_KEY, MMAppt.m_OtherConferenceDetails.m_EstimatedParticipants.ToString(), true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_SECURITY_PIN_REQUIRED, MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired.ToString(), true, false);
            AppointmentItemPropertiesHelper.AddUserProperty(AppointmentItem, CONF_MODREQUIRED_KEY, MMAppt.m_OtherConferenceDetails.m_ModRequired.ToString(), true, false);
        }

        /// <summary>
        /// Casts an item object to AppointmentItem, returning null when the cast throws
        /// InvalidCastException; a null input also comes back as null.
        /// </summary>
        static public Microsoft.Office.Interop.Outlook.AppointmentItem GetIfAppointmentItem(object item)
        {
            Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem = null;
            try
            {
                AppointmentItem = (Microsoft.Office.Interop.Outlook.AppointmentItem)item;
                return AppointmentItem;
            }
            catch (System.InvalidCastException)
            {
                return null;
            }

        }


        /// <summary>
        /// Returns true for any pattern with no end date, whatever is stored; otherwise compares
        /// the pattern's Occurrences as text with the stored "OccurrenceCount". Example: stored
        /// "10" and a pattern now with 12 occurrences returns true. It calls GetRecurrencePattern,
        /// which makes a single appointment recurring, so callers should pass recurring items only.
        /// </summary>
        static public Boolean IsRecurringApptOccurrenceCountModified(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem)
        {
            string attr = GetUserPropertyValue(AppointmentItem, "OccurrenceCount");


            if (AppointmentItem.GetRecurrencePattern().NoEndDate == true)
            {
                return true;
            }

            String OccurrenceCount = Convert.ToString(AppointmentItem.GetRecurrencePattern().Occurrences);
            if (OccurrenceCount.CompareTo(attr) != 0)
            {
                return true;
            }

            return false;
        }





        /// <summary>
        /// Compares only subject and location with their stored copies, with null treated as "".
        /// Unlike IsAppointmentConferenceModified it does not check the conference flag and retains
        /// no property.
        /// </summary>
        static public Boolean IsAppointmentRecurringConferenceSubjAndLocModified(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem)
        {
            MeetMeLogger Logger = MeetMeLogger.GetInstance();

            string txt = AppointmentItem.Subject;
            if (txt == null)
                txt = "";
            if (txt.CompareTo(GetUserPropertyValue(AppointmentItem, APPT_SUBJECT)) != 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment subject has been modified. return true", "", LogType.log_debug);
                return true;
            }

            txt = AppointmentItem.Location;
            if (txt == null)
                txt = "";
            if (txt.CompareTo(GetUserPropertyValue(AppointmentItem, APPT_LOCATION)) != 0)
            {
                Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentConferenceModified", "Appointment Location has been modified. return true", "", LogType.log_debug);
                return true;
            }

            
            return false;
        }

         /// <summary>
         /// Checks start, duration, recurrence flag and pattern against the stored values,
         /// returning true at the first difference. Unlike IsAppointmentConferenceModified it skips
         /// the conference, subject, location and reservationless checks, always compares the full
         /// UTC start text, and retains no property; a type change still sets the shared flag.
         /// </summary>
         static public Boolean IsAppointmentRecurringConferenceModified(Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem)
         {
             MeetMeLogger Logger = MeetMeLogger.GetInstance();

             string txt = "";
             string startUtcText = AppointmentItem.Start.ToUniversalTime().ToString();

             if (startUtcText == null)
                 txt = "";
             if (startUtcText.CompareTo(GetUserPropertyValue(AppointmentItem, CONF_TIMESTAMP_KEY)) != 0)
             {
                 Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment Timestamp has been modified. return true", "", LogType.log_debug);
                 return true;
             }

             txt = AppointmentItem.Duration.ToString();

             if (txt == null)
                 txt = "";
             else
             {
                 int totalDuration = AppointmentItem.Duration;
                 int remainder = totalDuration % 15;
                 if (remainder != 0)
                 {
                     totalDuration = totalDuration + (15 - remainder);
                 }
                 txt = totalDuration.ToString();
             }
             // Uses the same rounding up to a multiple of 15 as IsAppointmentConferenceModified,
             // so a live 50 compares as "60".
             if (txt.CompareTo(GetUserPropertyValue(AppointmentItem, CONF_DURATION_KEY)) != 0)
             {
                 Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment Duration has been modified. return true", "", LogType.log_debug);
                 return true;
             }

             string attr = GetUserPropertyValue(AppointmentItem, APPT_IS_RECURRING);
             if (!AppointmentItem.IsRecurring && (attr.CompareTo("yes") != 0))
             {
                 Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment was not recurring and modifications have not chaged recurring pattern. So there is no modification. return false", "", LogType.log_debug);
                 return false;
             }

             // After the check above, this is true for a recurring item whose stored flag is not
             // "yes", and for a single item whose stored flag is "yes".
             if (AppointmentItem.IsRecurring && (attr.CompareTo("yes") != 0) || !AppointmentItem.IsRecurring && (attr.CompareTo("no") != 0))
             {
                 Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment was not recurring and modifications have not chaged recurring pattern. So there is no modification. return false", "", LogType.log_debug);
                 return true;
             }

             // Reached only for a recurring item whose stored flag is "yes", so reading the
             // pattern does not change the item.
             Microsoft.Office.Interop.Outlook.RecurrencePattern pattern = AppointmentItem.GetRecurrencePattern();

             attr = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_TYPE);
             if (attr.CompareTo(pattern.RecurrenceType.ToString()) != 0)
             {
                 Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment recurring type has been modified. return true", "", LogType.log_debug);
                 recurPatternModified = true;

                 return true;
             }

             attr = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_INTERVAL);
             if (attr.CompareTo(pattern.Interval.ToString()) != 0)
             {
                 Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment recurring interval has been modified. return true", "", LogType.log_debug);
                 return true;
             }

             attr = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_DOW_MASK);
             txt = ((int)pattern.DayOfWeekMask).ToString();
             if (txt == null)
                 txt = "";
             if (attr.CompareTo(txt) != 0)
             {
                 Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment recurring Day of Week Mask has been modified. return true", "", LogType.log_debug);
                 return true;
             }

             attr = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_END_DATE);


             txt = (pattern.PatternEndDate).Date.ToString();
             if (attr.CompareTo(txt) != 0)
             {
                 Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment recurring End Date has been modified. return true", txt, LogType.log_debug);
                 return true;
             }

             attr = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_DOM_MASK);
             txt = pattern.DayOfMonth.ToString();
             if (txt == null)
                 txt = "";
             if (attr.CompareTo(txt) != 0)
             {
                 Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment recurring Day of Month has been modified. return true", "", LogType.log_debug);
                 return true;
             }

             attr = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_WIM_MASK);
             txt = pattern.Instance.ToString();
             if (txt == null)
                 txt = "";
             if (attr.CompareTo(txt) != 0)
             {
                 Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment recurring Week In Month has been modified. return true", "", LogType.log_debug);
                 return true;
             }

             attr = GetUserPropertyValue(AppointmentItem, APPT_RECUR_PATTERN_MOY_MASK);
             txt = pattern.MonthOfYear.ToString();
             if (txt == null)
                 txt = "";
             if (attr.CompareTo(txt) != 0)
             {
                 Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment recurring Month of Year has been modified. return true", "", LogType.log_debug);
                 return true;
             }

             Logger.LogEventMT("AppointmentItemPropertiesHelper::IsAppointmentRecurringConferenceModified", "Appointment has not been modified. return false", "", LogType.log_debug);
             return false;

         }



    }
}
