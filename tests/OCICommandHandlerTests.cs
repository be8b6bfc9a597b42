/*
 * Tests OCICommandHandler's server operations directly against the fixture server, calling them as
 * the add-in does. The handler is a shared singleton that picks request variants from the server
 * version read at login. Login therefore sets the server's version, uninitializes, then
 * initializes and logs in. Dispose resets the version to 20.0 and drops the session after each
 * test. Conferences built by NewConference are added with AddOneTime, which asserts success and
 * then looks up the server's record by the bridge and conference ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BWOci;
using Xunit;

namespace LorraLin.Tests
{
    /// <summary>
    /// OCICommandHandler's server jobs against the server stand-in, called the way the add-in
    /// calls them. The handler is a singleton that keeps its session and the server version read
    /// at login, so every test connects and logs in afresh.
    /// </summary>
    public class OCICommandHandlerTests : IDisposable
    {
        /// <summary>
        /// User and bridge ids as the server fixture knows them. Per the version test, Bridge2
        /// always requires a security PIN.
        /// </summary>
        private const string UserId = "alice@example.com";
        private const string Bridge1 = "meetme1@example.com";
        private const string Bridge2 = "meetme2@example.com";

        /// <summary>
        /// Every test instance holds the same singleton, which is why Login and Dispose both
        /// uninitialize it.
        /// </summary>
        private readonly OCICommandHandler m_Handler = OCICommandHandler.GetInstance();
        private readonly UserEventHandler m_EventHandler =
            new UserEventHandler(new Dictionary<string, string>(), new Dictionary<string, string>(), 14, "US", "en");

        /// <summary>
        /// xUnit calls this after each test. It puts the version back to the default for the next
        /// test.
        /// </summary>
        public void Dispose()
        {
            ServerFixture.Server.Version = "20.0";
            m_Handler.Uninitialize();
        }

        // As UserEventHandler.OnInitializeOCIHandler: Initialize, then Login with the stored user.
        private bool Login(string password = "alice123", string version = "20.0")
        {
            // Must be set before the login below, because the handler reads the version during
            // login.
            ServerFixture.Server.Version = version;
            m_Handler.Uninitialize();
            // Plain TCP to the fixture's non-secure port, with the event handler as the callback
            // target.
            Assert.True(m_Handler.Initialize("127.0.0.1", ServerFixture.Server.Port, m_EventHandler, false));
            // The domains come back through ref parameters, which these tests ignore.
            string userDomain = "";
            string systemDomain = "";
            return m_Handler.Login("alice", password, ref userDomain, ref systemDomain);
        }

        // As UserEventHandler.OnNewConferenceClicked fills it from the appointment and the form.
        private static MeetMeAppointment NewConference(string bridgeId, string title, int minutes, bool securityPin)
        {
            MeetMeAppointment appt = new MeetMeAppointment();
            appt.m_ConferenceUserDetails.m_UserName = UserId;
            appt.m_BridgeDetails.m_BridgeId = bridgeId;
            appt.m_CommonConferenceDetails.m_ConferenceTitle = title;
            appt.m_CommonConferenceDetails.m_Type = "One Time";
            // A fixed future UTC start, so the schedule does not depend on when the test runs.
            appt.m_OtherConferenceDetails.m_ConferenceDateTime = new DateTime(2030, 5, 6, 9, 30, 0, DateTimeKind.Utc);
            appt.m_OtherConferenceDetails.m_Duration = minutes;
            appt.m_OtherConferenceDetails.m_EstimatedParticipants = 5;
            // Decides whether a version-19 add request asks the server for a security PIN.
            appt.m_OtherConferenceDetails.m_SecurityPinRequired = securityPin;
            return appt;
        }

        private static OciServer.Conference OnServer(MeetMeAppointment appt)
        {
            // FindConference returns null when the conference is absent. The assertion turns that
            // into a clear failure.
            OciServer.Conference conference = ServerFixture.Server.FindConference(appt.m_BridgeDetails.m_BridgeId, appt.m_CommonConferenceDetails.m_ConferenceId);
            Assert.NotNull(conference);
            return conference;
        }

        private OciServer.Conference AddOneTime(MeetMeAppointment appt)
        {
            // AddConference fills in the conference id through ref, and OnServer needs that id for
            // its lookup. GetLastError serves as the failure message.
            Assert.True(m_Handler.AddConference(ref appt), m_Handler.GetLastError());
            return OnServer(appt);
        }

        /// <summary>
        /// Lookups need only the bridge and conference ids, so nothing else is set.
        /// </summary>
        private static MeetMeAppointment Key(string bridgeId, string conferenceId)
        {
            MeetMeAppointment appt = new MeetMeAppointment();
            appt.m_BridgeDetails.m_BridgeId = bridgeId;
            appt.m_CommonConferenceDetails.m_ConferenceId = conferenceId;
            return appt;
        }

        [Fact]
        public void GetUserBridgeListListsTheUsersBridges()
        {
            Assert.True(Login());
            List<BridgeDetails> bridges;

            Assert.True(m_Handler.GetUserBridgeList(out bridges, UserId));
            // Both bridges come back in the server's order, with names, port counts as strings
            // ("Unlimited" included) and the extension of the first.
            Assert.Equal(new[] { Bridge1, Bridge2 }, bridges.Select(b => b.m_BridgeId));
            Assert.Equal(new[] { "Sales Bridge", "Secure Bridge" }, bridges.Select(b => b.m_BridgeName));
            Assert.Equal(new[] { "10", "Unlimited" }, bridges.Select(b => b.m_NumPorts));
            Assert.Equal("0100", bridges[0].m_BridgeExtension);
            Assert.True(bridges.All(b => b.m_IsActive));
        }

        [Fact]
        public void GetBridgeDetailsReadsTheBridgeProfile()
        {
            Assert.True(Login());
            MeetMeAppointment appt = Key(Bridge1, null);

            Assert.True(m_Handler.GetBridgeDetails(ref appt, true));
            Assert.Equal("12025550100", appt.m_BridgeDetails.m_BridgePhone);
            Assert.Equal("1", appt.m_BridgeDetails.m_CountryCode);
            Assert.Equal("1", appt.m_BridgeDetails.m_NationalPrefix);
            Assert.Equal("10", appt.m_BridgeDetails.m_NumPorts);
            // A version-20 login uses the 19 instance request, which reports the PIN length.
            Assert.Equal(4, appt.m_BridgeDetails.m_SecurityPinLength);
        }

        [Fact]
        public void RepeatedDeleteIsNotSentAgain()
        {
            Assert.True(Login());
            MeetMeAppointment appt = NewConference(Bridge1, "Deleted twice", 30, false);
            AddOneTime(appt);
            string conferenceId = appt.m_CommonConferenceDetails.m_ConferenceId;
            Assert.True(m_Handler.DeleteConference(Bridge1, conferenceId));
            // Cleared so the test can see that the second delete sets it.
            m_Handler.confAlreadyDeleted = false;

            // Sent again, the server would answer that the conference does not exist.
            Assert.True(m_Handler.DeleteConference(Bridge1, conferenceId));
            // The handler recognizes the already deleted conference and reports success without an
            // error, setting the flag and not sending the request again.
            Assert.True(m_Handler.confAlreadyDeleted);
            Assert.Equal("", m_Handler.GetLastError());
        }

        /// <summary>
        /// 50 minutes rounds up to 60 and is sent as 1 h 0 min. 1440 minutes, a full day, stays
        /// 1440 on the appointment but is sent as 23 h 45 min, the largest quarter-hour value below
        /// a day.
        /// </summary>
        [Theory]
        [InlineData(50, 60, 1, 0)]
        [InlineData(1440, 1440, 23, 45)]
        public void OneTimeDurationIsRoundedUpToQuarterHoursAndCappedBelowADay(int minutes, int rounded, int hours, int mins)
        {
            Assert.True(Login());
            MeetMeAppointment appt = NewConference(Bridge1, "Duration " + minutes, minutes, false);

            OciServer.Conference conference = AddOneTime(appt);
            Assert.Equal(rounded, appt.m_OtherConferenceDetails.m_Duration);
            // The server-side schedule item is cast to the one-time schedule to read the duration
            // actually sent.
            MeetMeConferencingConferenceDuration duration = ((MeetMeConferencingConferenceScheduleScheduleOneTime)conference.Schedule.Item).duration;
            Assert.Equal(hours, duration.hours);
            Assert.Equal(mins, duration.minutes);
        }

        // Below 19: legacy requests, no security PIN anywhere. 19: the 19 requests. Above 19: the
        // 20 conference request, 19 for the rest.
        [Theory]
        [InlineData("18.0", false)]
        [InlineData("19sp1", true)]
        [InlineData("21.0", true)]
        public void RequestVariantFollowsTheServerVersionReadAtLogin(string version, bool from19)
        {
            Assert.True(Login(version: version));

            // The 19 instance request reports the bridge's security PIN length.
            MeetMeAppointment bridge = Key(Bridge1, null);
            Assert.True(m_Handler.GetBridgeDetails(ref bridge, true));
            // The 19 instance request reports a PIN length of 4. Legacy requests leave it at 0.
            Assert.Equal(from19 ? 4 : 0, bridge.m_BridgeDetails.m_SecurityPinLength);

            // Only the 19 add request asks for a security PIN.
            MeetMeAppointment added = NewConference(Bridge1, "PIN on " + version, 30, true);
            OciServer.Conference conference = AddOneTime(added);
            Assert.Equal(from19, conference.RequireSecurityPin);
            // The PIN the server generates is copied onto the appointment only with the 19 add
            // request. Otherwise it stays null.
            Assert.Equal(from19 ? conference.SecurityPin : null, added.m_OtherConferenceDetails.m_SecurityPin);

            // Only the 19 and 20 conference requests read requireSecurityPin.
            MeetMeAppointment secure = Key(Bridge2, "2000001");
            Assert.True(m_Handler.GetReservationlessConferenceDetails(ref secure, true));
            Assert.Equal(from19, secure.m_OtherConferenceDetails.m_SecurityPinRequired);
            // Expected PIN length after the conference read: 0 with the 19 and 20 requests, and -1
            // with the legacy one, which leaves it unset.
            Assert.Equal(from19 ? 0 : -1, secure.m_BridgeDetails.m_SecurityPinLength);

            // Only from 19 on does a modify send requireSecurityPin: turning the PIN off on the
            // bridge that always gives one reaches the server only then.
            MeetMeAppointment onSecureBridge = NewConference(Bridge2, "Secure " + version, 30, false);
            OciServer.Conference secured = AddOneTime(onSecureBridge);
            // Bridge2 turns the PIN on even though it was not asked for.
            Assert.True(secured.RequireSecurityPin);
            onSecureBridge.m_OtherConferenceDetails.m_SecurityPinRequired = false;
            Assert.True(m_Handler.ModifyConference(ref onSecureBridge, UserId, BWConferenceRecurrenceType.recurNone, 0, DateTime.MinValue, -1, -1, -1, -1, false, false), m_Handler.GetLastError());
            // From 19 on, the modify sends requireSecurityPin false and the server turns the PIN
            // off. Legacy requests leave it on.
            Assert.Equal(!from19, secured.RequireSecurityPin);
        }
    }
}
