// Stand-in for the conferencing server: the users, bridges and conferences it keeps in memory.
using System;
using System.Collections.Generic;

namespace OciServer
{
    public class User
    {
        public string Id;
        public string Domain;
        public string Password;
        public string GroupId;
        public string ServiceProviderId;

        public string FullId
        {
            get { return Id + "@" + Domain; }
        }
    }

    public class Bridge
    {
        public string Id;
        public string Name;
        public string Phone;
        public string Extension;
        public string CountryCode;
        public string NationalPrefix;
        // A number, or "" for unlimited.
        public string Ports;
        public int SecurityPinLength;
        public bool RequireSecurityPin;
        public bool IsActive = true;
        // Full ids (user@domain) of the users who may use the bridge.
        public List<string> Users = new List<string>();
    }

    public class Conference
    {
        public string BridgeId;
        public string ConferenceId;
        // Full id of the owner.
        public string Owner;
        public string Title;
        // "Reservationless", "One Time", "Recurring Daily", "Recurring Weekly", ...
        public string Type;
        public string Status = "Active";
        public string ModeratorPin;
        public bool RequireSecurityPin;
        public string SecurityPin = "";
        public string AccountCode = "";
        // Null for reservationless conferences.
        public MeetMeConferencingConferenceSchedule Schedule;
        // -1 when the request gave none.
        public int EstimatedParticipants = -1;
        public bool ModeratorRequired;
        public bool MuteAllAttendeesOnEntry;
        public bool EndConferenceOnModeratorExit;
        public bool AllowUniqueIdentifier;
        public MeetMeConferencingConferenceAttendeeNotification AttendeeNotification;
    }

    /// <summary>
    /// One per client connection: the session id given at authentication, the nonce until login
    /// uses it, and the user once logged in.
    /// </summary>
    internal class Session
    {
        public string Id;
        public string UserId;
        public string Nonce;
        public User User;
    }
}
