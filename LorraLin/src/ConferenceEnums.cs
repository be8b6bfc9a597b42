/*
 * Enumerations for conference recurrence patterns, attendee notification choices and conference
 * status, each member with an explicit numeric value.
 */
namespace LorraLin
{
    public enum BWConferenceRecurrenceType
    {
        recurDaily = 0,
        recurMonthlyByDay = 1,
        recurMonthlyByWeek = 2,
        recurWeekly = 3,
        recurYearlyByDay = 4,
        recurYearlyByWeek = 5,
        recurNone = 6
    }

    public enum AttendeeNotificationType
    {
        PlayTone = 0,
        PlayRecordedName = 1,
        NoNotification = 2
    }

	public enum ConferenceStatus
	{
		Active = 0,
		Inactive = 1,
		Expired = 2
	}
}
