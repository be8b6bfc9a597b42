/*
 * Describes the XML shape of each OCI-P message for XmlSerializer. A DorlavexDocument root holds
 * the session id and a list of commands, and each request or response is a class deriving from
 * OCICommand. Its public fields become child elements of the same name, in declaration order, with
 * base class fields first. Numbered versions such as 19 or 20 inherit the older command and either
 * add fields or only take a new name. Fields typed object carry several XmlElement attributes, so
 * the runtime type picks the element name on writing and the element name picks the type on
 * reading.
 */
using System;
using System.Xml.Serialization;

// The OCI-P document and its commands. These types are in the global namespace on purpose:
// OciMessageDelegateTable finds handlers by GetType().ToString(), which must be the bare names
// ("ErrorResponse", ...), and the global DayOfWeek must win over System.DayOfWeek.
// Only the members the add-in and the server stand-in use are declared.

/// <summary>
/// The wire document: a session id and one or more typed commands.
/// </summary>
[XmlRoot("DorlavexDocument")]
public class OCIMessage
{
    /// <summary>
    /// With XmlChoiceIdentifier the serializer takes the element name for Item from
    /// ItemElementName; since ItemChoiceType has only SessionId, the session id is written and read
    /// as sessionId.
    /// </summary>
    [XmlElement("sessionId")]
    [XmlChoiceIdentifier("ItemElementName")]
    public string Item;

    /// <summary>
    /// Not written as an element itself; a new message gets the default value, SessionId, without
    /// setting it.
    /// </summary>
    [XmlIgnore]
    public ItemChoiceType ItemElementName;

    /// <summary>
    /// Each entry becomes a sibling command element straight under the root, with no wrapper. A
    /// derived class is marked by its xsi:type, so reading builds that class again.
    /// </summary>
    [XmlElement("command")]
    public OCICommand[] command;
}

public enum ItemChoiceType
{
    [XmlEnum("sessionId")]
    SessionId
}

/// <summary>
/// Base of every request and response; the serializer knows every class derived from it.
/// </summary>
public abstract class OCICommand
{
    /// <summary>
    /// Written as an attribute of the command element; a null echo is left out.
    /// </summary>
    [XmlAttribute]
    public string echo;
}

public enum LoginType
{
    /// <summary>
    /// XmlSerializer writes an enum as its member name, so these names, with their case, are the
    /// wire text, for example Provisioning.
    /// </summary>
    System,
    Provisioning,
    ServiceProvider,
    Group,
    User
}

public enum MeetMeConferencingConferenceAttendeeNotification
{
    PlayTone,
    PlayRecordedName,
    NoNotification
}

/// <summary>
/// The lowercase names are the wire text, so monday is written as monday.
/// </summary>
public enum DayOfWeek
{
    sunday,
    monday,
    tuesday,
    wednesday,
    thursday,
    friday,
    saturday
}

public enum DayOfWeekInMonth
{
    First,
    Second,
    Third,
    Fourth,
    Last
}

public enum Month
{
    January,
    February,
    March,
    April,
    May,
    June,
    July,
    August,
    September,
    October,
    November,
    December
}

// Generic responses

public class ErrorResponse : OCICommand
{
    /// <summary>
    /// Any of these elements missing from the XML leaves its field null.
    /// </summary>
    public string summary;
    public string summaryEnglish;
    public string detail;
}

public class SuccessResponse : OCICommand
{
}

// Login

public class AuthenticationRequest : OCICommand
{
    public string userId;
}

public class AuthenticationResponse : OCICommand
{
    public string nonce;
}

public class LoginRequest14sp4 : OCICommand
{
    public string userId;
    public string signedPassword;
}

public class LoginResponse14sp4 : OCICommand
{
    public LoginType loginType;
    public string groupId;
    public string serviceProviderId;
    public bool isEnterprise;
    /// <summary>
    /// passwordExpiresDays is only written when passwordExpiresDaysSpecified is true, and reading
    /// sets that flag when the element is present. A 0 with the flag false therefore means no value
    /// was sent.
    /// </summary>
    public int passwordExpiresDays;
    [XmlIgnore]
    public bool passwordExpiresDaysSpecified;
    public string userDomain;
    public string locale;
    public string encoding;
}

// System

public class SystemSoftwareVersionGetRequest : OCICommand
{
}

public class SystemSoftwareVersionGetResponse : OCICommand
{
    public string version;
}

public class SystemDomainGetListRequest : OCICommand
{
}

public class SystemDomainGetListResponse : OCICommand
{
    public string systemDefaultDomain;
}

// Tables

public class OCITable
{
    /// <summary>
    /// Headings and rows are repeated elements with no wrapper; each row holds its cells as
    /// repeated col elements.
    /// </summary>
    [XmlElement("colHeading")]
    public string[] colHeading;

    [XmlElement("row")]
    public OCITableRow[] row;
}

public class OCITableRow
{
    [XmlElement("col")]
    public string[] col;
}

// Bridges

public class UserMeetMeConferencingGetBridgeListRequest : OCICommand
{
    public string userId;
}

public class UserMeetMeConferencingGetBridgeListResponse : OCICommand
{
    public OCITable conferenceBridgeTable;
}

public class GroupMeetMeConferencingGetInstanceRequest17sp4 : OCICommand
{
    public string serviceUserId;
}

/// <summary>
/// Has the same fields as the 17sp4 request; only the class name, and so the xsi:type sent,
/// differs.
/// </summary>
public class GroupMeetMeConferencingGetInstanceRequest19 : GroupMeetMeConferencingGetInstanceRequest17sp4
{
}

public class GroupMeetMeConferencingGetInstanceRequest19sp1 : GroupMeetMeConferencingGetInstanceRequest17sp4
{
}

public class GroupMeetMeConferencingGetInstanceResponse17sp4 : OCICommand
{
    public ServiceInstanceReadProfile17sp4 serviceInstanceProfile;
    public MeetMeConferencingConferencePorts allocatedPorts;
}

/// <summary>
/// Adds securityPinLength, which is written after the inherited profile and ports.
/// </summary>
public class GroupMeetMeConferencingGetInstanceResponse19 : GroupMeetMeConferencingGetInstanceResponse17sp4
{
    public int securityPinLength;
}

public class ServiceInstanceReadProfile17sp4
{
    public string phoneNumber;
    public string extension;
    public string countryCode;
    public string nationalPrefix;
}

/// <summary>
/// Item is true (unlimited) or the number of ports.
/// </summary>
public class MeetMeConferencingConferencePorts
{
    /// <summary>
    /// An Item holding true writes &lt;unlimited&gt;true&lt;/unlimited&gt; and one holding 10
    /// writes &lt;quantity&gt;10&lt;/quantity&gt;; any other type makes serialization throw.
    /// </summary>
    [XmlElement("unlimited", typeof(bool))]
    [XmlElement("quantity", typeof(int))]
    public object Item;
}

// Conferences

public class MeetMeConferencingConferenceKey
{
    public string bridgeId;
    public string conferenceId;
}

public class MeetMeConferencingConferenceDuration
{
    public int hours;
    public int minutes;
}

public class MeetMeConferencingConferenceSchedule
{
    /// <summary>
    /// A ScheduleOneTime instance writes scheduleOneTime and a ScheduleRecurring writes
    /// scheduleRecurring; reading picks the class from the element name.
    /// </summary>
    [XmlElement("scheduleOneTime", typeof(MeetMeConferencingConferenceScheduleScheduleOneTime))]
    [XmlElement("scheduleRecurring", typeof(MeetMeConferencingConferenceScheduleScheduleRecurring))]
    public object Item;
}

public class MeetMeConferencingConferenceScheduleScheduleOneTime
{
    /// <summary>
    /// A DateTime field is written in xs:dateTime form, with the date and time together.
    /// </summary>
    public DateTime startTime;
    public MeetMeConferencingConferenceDuration duration;
}

public class MeetMeConferencingConferenceScheduleScheduleRecurring
{
    public DateTime startTime;
    public MeetMeConferencingConferenceDuration duration;
    public Recurrence recurrence;
}

/// <summary>
/// Item is the pattern; Item1 is true (neverEnds) or the end date.
/// </summary>
public class Recurrence
{
    [XmlElement("recurDaily", typeof(RecurrenceRecurDaily))]
    [XmlElement("recurWeekly", typeof(RecurrenceRecurWeekly))]
    [XmlElement("recurMonthlyByDay", typeof(RecurrenceRecurMonthlyByDay))]
    [XmlElement("recurMonthlyByWeek", typeof(RecurrenceRecurMonthlyByWeek))]
    [XmlElement("recurYearlyByDay", typeof(RecurrenceRecurYearlyByDay))]
    [XmlElement("recurYearlyByWeek", typeof(RecurrenceRecurYearlyByWeek))]
    public object Item;

    /// <summary>
    /// DataType date writes only the date part of endDate, dropping the time of day.
    /// </summary>
    [XmlElement("neverEnds", typeof(bool))]
    [XmlElement("endDate", typeof(DateTime), DataType = "date")]
    public object Item1;
}

public class RecurrenceRecurDaily
{
    /// <summary>
    /// recurInterval goes out only when recurIntervalSpecified is true, so leaving the flag false
    /// sends the pattern without an interval.
    /// </summary>
    public int recurInterval;
    [XmlIgnore]
    public bool recurIntervalSpecified;
}

public class RecurrenceRecurWeekly
{
    public int recurInterval;
    [XmlIgnore]
    public bool recurIntervalSpecified;
    public bool sunday;
    public bool monday;
    public bool tuesday;
    public bool wednesday;
    public bool thursday;
    public bool friday;
    public bool saturday;
}

public class RecurrenceRecurMonthlyByDay
{
    public int recurInterval;
    [XmlIgnore]
    public bool recurIntervalSpecified;
    public int dayOfMonth;
}

public class RecurrenceRecurMonthlyByWeek
{
    public int recurInterval;
    [XmlIgnore]
    public bool recurIntervalSpecified;
    public DayOfWeek dayOfWeek;
    public DayOfWeekInMonth dayOfWeekInMonth;
}

public class RecurrenceRecurYearlyByDay
{
    public int recurInterval;
    [XmlIgnore]
    public bool recurIntervalSpecified;
    public int dayOfMonth;
    public Month month;
}

public class RecurrenceRecurYearlyByWeek
{
    /// <summary>
    /// Unlike the other patterns, this one has no recurInterval.
    /// </summary>
    public DayOfWeek dayOfWeek;
    public DayOfWeekInMonth dayOfWeekInMonth;
    public Month month;
}

public class UserMeetMeConferencingAddConferenceRequest : OCICommand
{
    public string userId;
    public string bridgeId;
    public string title;
    /// <summary>
    /// estimatedParticipants follows the same Specified rule: without the flag no count is sent,
    /// whatever its value.
    /// </summary>
    public int estimatedParticipants;
    [XmlIgnore]
    public bool estimatedParticipantsSpecified;

    /// <summary>
    /// isOpen.
    /// </summary>
    [XmlElement("isOpen", typeof(bool))]
    public object Item;

    public string accountCode;
    public bool muteAllAttendeesOnEntry;
    public bool endConferenceOnModeratorExit;
    public bool moderatorRequired;
    public MeetMeConferencingConferenceAttendeeNotification attendeeNotification;
    public MeetMeConferencingConferenceSchedule conferenceSchedule;
}

/// <summary>
/// Adds two flags, written after every inherited field.
/// </summary>
public class UserMeetMeConferencingAddConferenceRequest19 : UserMeetMeConferencingAddConferenceRequest
{
    public bool requireSecurityPin;
    public bool allowUniqueIdentifier;
}

public class UserMeetMeConferencingAddConferenceResponse : OCICommand
{
    public string conferenceId;
    public string moderatorPin;
}

public class UserMeetMeConferencingAddConferenceResponse19 : UserMeetMeConferencingAddConferenceResponse
{
    public string securityPin;
}

/// <summary>
/// Any string or object left null is not written, so only the fields that are set get sent.
/// requireSecurityPin needs its Specified flag because a bool would otherwise always be written.
/// </summary>
public class UserMeetMeConferencingModifyConferenceRequest : OCICommand
{
    public string userId;
    public MeetMeConferencingConferenceKey conferenceKey;
    public string title;
    public string accountCode;
    public bool requireSecurityPin;
    [XmlIgnore]
    public bool requireSecurityPinSpecified;
    public MeetMeConferencingConferenceSchedule conferenceSchedule;
}

public class UserMeetMeConferencingDeleteConferenceListRequest : OCICommand
{
    public string userId;

    /// <summary>
    /// Each key becomes a sibling conferenceKey element, so one request can name several
    /// conferences.
    /// </summary>
    [XmlElement("conferenceKey")]
    public MeetMeConferencingConferenceKey[] conferenceKey;
}

public class UserMeetMeConferencingGetConferenceRequest : OCICommand
{
    public string userId;
    public MeetMeConferencingConferenceKey conferenceKey;
}

/// <summary>
/// Has the same fields as the base; the class name alone sets the version requested.
/// </summary>
public class UserMeetMeConferencingGetConferenceRequest19 : UserMeetMeConferencingGetConferenceRequest
{
}

public class UserMeetMeConferencingGetConferenceRequest20 : UserMeetMeConferencingGetConferenceRequest
{
}

public class UserMeetMeConferencingGetConferenceResponse : OCICommand
{
    public string title;
    public string moderatorPin;
    public string accountCode;
}

public class UserMeetMeConferencingGetConferenceResponse19 : UserMeetMeConferencingGetConferenceResponse
{
    public bool requireSecurityPin;
    public string securityPin;
}

/// <summary>
/// Has the same fields as the 19 response; reading builds this class when the xsi:type names it.
/// </summary>
public class UserMeetMeConferencingGetConferenceResponse20 : UserMeetMeConferencingGetConferenceResponse19
{
}

public class UserMeetMeConferencingGetConferenceListRequest : OCICommand
{
    public string userId;
}

public class UserMeetMeConferencingGetConferenceListResponse : OCICommand
{
    /// <summary>
    /// Holds the conference rows, with every cell as a string.
    /// </summary>
    public OCITable conferenceTable;
}
