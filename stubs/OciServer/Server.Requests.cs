// Stand-in for the conferencing server: its state (loaded from the data file, then changed by
// clients) and the answer to every OCI-P request the add-in sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using BWOci;

namespace OciServer
{
    public partial class Server
    {
        private const string ConferenceNotFound = "[Error 8715] Conference does not exist.";

        private readonly object m_Lock = new object();
        private readonly Random m_Random = new Random();
        private readonly Dictionary<string, Conference> m_Tokens = new Dictionary<string, Conference>();
        private List<User> m_Users;
        private List<Bridge> m_Bridges;
        private List<Conference> m_Conferences;
        private string m_SystemDomain;
        private int m_NextConferenceId;

        /// <summary>
        /// How many requests of each name were answered (e.g. "SystemDomainGetListRequest").
        /// </summary>
        public readonly System.Collections.Concurrent.ConcurrentDictionary<string, int> Handled = new System.Collections.Concurrent.ConcurrentDictionary<string, int>();

        /// <summary>
        /// The conference with this key, or null.
        /// </summary>
        public Conference FindConference(string bridgeId, string conferenceId)
        {
            lock (m_Lock)
            {
                return m_Conferences.FirstOrDefault(c => c.BridgeId == bridgeId && c.ConferenceId == conferenceId);
            }
        }

        /// <summary>
        /// A copy of the list of all conferences.
        /// </summary>
        public List<Conference> GetConferences()
        {
            lock (m_Lock)
            {
                return new List<Conference>(m_Conferences);
            }
        }

        /// <summary>
        /// Removes a conference behind the clients' backs; false when there was none.
        /// </summary>
        public bool RemoveConference(string bridgeId, string conferenceId)
        {
            lock (m_Lock)
            {
                return m_Conferences.Remove(FindConference(bridgeId, conferenceId));
            }
        }

        private void Load(string path)
        {
            XElement root = XDocument.Load(path).Root;
            Func<XElement, string, string> attr = (e, name) => (string)e.Attribute(name) ?? "";
            m_SystemDomain = attr(root, "systemDomain");
            m_Users = root.Elements("user").Select(e => new User
            {
                Id = attr(e, "id"),
                Domain = attr(e, "domain"),
                Password = attr(e, "password"),
                GroupId = attr(e, "group"),
                ServiceProviderId = attr(e, "serviceProvider")
            }).ToList();
            m_Bridges = root.Elements("bridge").Select(e => new Bridge
            {
                Id = attr(e, "id"),
                Name = attr(e, "name"),
                Phone = attr(e, "phone"),
                Extension = attr(e, "extension"),
                CountryCode = attr(e, "countryCode"),
                NationalPrefix = attr(e, "nationalPrefix"),
                Ports = attr(e, "ports"),
                SecurityPinLength = attr(e, "securityPinLength") == "" ? 0 : int.Parse(attr(e, "securityPinLength")),
                RequireSecurityPin = attr(e, "requireSecurityPin") == "true",
                IsActive = attr(e, "active") != "false",
                Users = attr(e, "users").Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).ToList()
            }).ToList();
            m_Conferences = root.Elements("conference").Select(e => new Conference
            {
                BridgeId = attr(e, "bridgeId"),
                ConferenceId = attr(e, "id"),
                Owner = attr(e, "owner"),
                Title = attr(e, "title"),
                Type = attr(e, "type") == "" ? "Reservationless" : attr(e, "type"),
                Status = attr(e, "status") == "" ? "Active" : attr(e, "status"),
                ModeratorPin = attr(e, "moderatorPin"),
                SecurityPin = attr(e, "securityPin"),
                RequireSecurityPin = attr(e, "securityPin") != "",
                AccountCode = attr(e, "accountCode")
            }).ToList();
            int id;
            m_NextConferenceId = m_Conferences.Select(c => int.TryParse(c.ConferenceId, out id) ? id : 0)
                .DefaultIfEmpty(1000000).Max() + 1;
        }

        /// <summary>
        /// Answers every command of a document, in one document with the request's session id.
        /// A document that does not parse (for instance a command type this server does not know)
        /// gets an ErrorResponse for each command that can be found in it.
        /// </summary>
        private string HandleDocument(Session session, string xml)
        {
            OCIMessage reply = new OCIMessage();
            reply.ItemElementName = ItemChoiceType.SessionId;
            List<OCICommand> responses = new List<OCICommand>();
            try
            {
                OCIMessage request = m_Serializer.Deserialize(xml, false);
                reply.Item = request.Item;
                foreach (OCICommand command in request.command ?? new OCICommand[0])
                {
                    OCICommand response;
                    try
                    {
                        lock (m_Lock)
                        {
                            response = Handle(session, request.Item, command);
                        }
                    }
                    catch (Exception ex)
                    {
                        response = Error("Invalid request: " + ex.Message);
                    }
                    response.echo = command.echo;
                    responses.Add(response);
                }
            }
            catch (InvalidOperationException)
            {
                try
                {
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(xml);
                    XmlNode sessionId = document.DocumentElement.SelectSingleNode("sessionId");
                    reply.Item = sessionId != null ? sessionId.InnerText : "";
                    foreach (XmlElement command in document.DocumentElement.SelectNodes("command"))
                    {
                        OCICommand error = Error("Unsupported request: " + command.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance"));
                        error.echo = command.GetAttribute("echo");
                        responses.Add(error);
                    }
                }
                catch (XmlException)
                {
                }
            }
            if (responses.Count == 0)
            {
                responses.Add(Error("Invalid OCI document"));
            }
            reply.command = responses.ToArray();
            return m_Serializer.SerializeToString(reply);
        }

        private OCICommand Handle(Session session, string sessionId, OCICommand command)
        {
            string name = command.GetType().Name;
            Handled.AddOrUpdate(name, 1, (key, count) => count + 1);
            if (string.IsNullOrEmpty(sessionId))
            {
                return Error("Invalid session id");
            }
            if (name == "AuthenticationRequest")
            {
                session.Id = sessionId;
                session.UserId = ((AuthenticationRequest)command).userId;
                session.User = null;
                session.Nonce = Guid.NewGuid().ToString("N");
                AuthenticationResponse authentication = new AuthenticationResponse();
                authentication.nonce = session.Nonce;
                return authentication;
            }
            if (name == "LoginRequest14sp4")
            {
                return Login(session, sessionId, (LoginRequest14sp4)command);
            }
            if (session.User == null)
            {
                return Error("Not logged in");
            }
            if (sessionId != session.Id)
            {
                return Error("Invalid session id");
            }

            User user = session.User;
            switch (name)
            {
                case "SystemSoftwareVersionGetRequest":
                    SystemSoftwareVersionGetResponse version = new SystemSoftwareVersionGetResponse();
                    version.version = Version;
                    return version;
                case "SystemDomainGetListRequest":
                    SystemDomainGetListResponse domain = new SystemDomainGetListResponse();
                    domain.systemDefaultDomain = m_SystemDomain;
                    return domain;
                case "UserMeetMeConferencingGetBridgeListRequest":
                    if (FindUser(((UserMeetMeConferencingGetBridgeListRequest)command).userId) != user)
                    {
                        return AccessDenied();
                    }
                    UserMeetMeConferencingGetBridgeListResponse bridges = new UserMeetMeConferencingGetBridgeListResponse();
                    bridges.conferenceBridgeTable = Table(new string[] { "Bridge Id", "Name", "Phone Number", "Extension", "Ports", "Is Active" },
                        m_Bridges.Where(b => b.Users.Contains(user.FullId)).Select(b => new string[]
                        {
                            b.Id, b.Name, b.Phone, b.Extension, b.Ports == "" ? "Unlimited" : b.Ports, b.IsActive ? "true" : "false"
                        }));
                    return bridges;
                case "GroupMeetMeConferencingGetInstanceRequest17sp4":
                case "GroupMeetMeConferencingGetInstanceRequest19":
                case "GroupMeetMeConferencingGetInstanceRequest19sp1":
                    return GetInstance(user, (GroupMeetMeConferencingGetInstanceRequest17sp4)command);
                case "UserMeetMeConferencingGetConferenceListRequest":
                    if (FindUser(((UserMeetMeConferencingGetConferenceListRequest)command).userId) != user)
                    {
                        return AccessDenied();
                    }
                    UserMeetMeConferencingGetConferenceListResponse conferences = new UserMeetMeConferencingGetConferenceListResponse();
                    conferences.conferenceTable = Table(new string[] { "Bridge Id", "Conference Id", "Title", "Bridge Name", "Status", "Type", "Start Time" },
                        m_Conferences.Where(c => c.Owner == user.FullId).Select(c => new string[]
                        {
                            c.BridgeId, c.ConferenceId, c.Title, BridgeName(c.BridgeId), c.Status, c.Type, StartTime(c.Schedule)
                        }));
                    return conferences;
                case "UserMeetMeConferencingGetConferenceRequest":
                case "UserMeetMeConferencingGetConferenceRequest19":
                case "UserMeetMeConferencingGetConferenceRequest20":
                    return GetConference(user, name, (UserMeetMeConferencingGetConferenceRequest)command);
                case "UserMeetMeConferencingAddConferenceRequest":
                case "UserMeetMeConferencingAddConferenceRequest19":
                    return AddConference(user, (UserMeetMeConferencingAddConferenceRequest)command);
                case "UserMeetMeConferencingModifyConferenceRequest":
                    return ModifyConference(user, (UserMeetMeConferencingModifyConferenceRequest)command);
                case "UserMeetMeConferencingDeleteConferenceListRequest":
                    return DeleteConferences(user, (UserMeetMeConferencingDeleteConferenceListRequest)command);
            }
            return Error("Unsupported request: " + name);
        }

        /// <summary>
        /// The signed password is MD5(nonce + ":" + SHA1(password)) in lower-case hex; the nonce
        /// of the session's last AuthenticationRequest is good for one try.
        /// </summary>
        private OCICommand Login(Session session, string sessionId, LoginRequest14sp4 login)
        {
            string nonce = session.Nonce;
            session.Nonce = null;
            if (nonce == null || sessionId != session.Id || login.userId != session.UserId)
            {
                return Error("Authentication required before login");
            }
            User user = FindUser(login.userId);
            if (user == null || login.signedPassword != Hex(MD5.Create(), nonce + ":" + Hex(SHA1.Create(), user.Password)))
            {
                return Error("[Error 4962] Invalid password");
            }
            session.User = user;
            LoginResponse14sp4 response = new LoginResponse14sp4();
            response.loginType = LoginType.User;
            response.groupId = user.GroupId;
            response.serviceProviderId = user.ServiceProviderId;
            response.isEnterprise = true;
            response.userDomain = user.Domain;
            response.locale = "en_US";
            response.encoding = "ISO-8859-1";
            return response;
        }

        private OCICommand GetInstance(User user, GroupMeetMeConferencingGetInstanceRequest17sp4 request)
        {
            Bridge bridge = m_Bridges.FirstOrDefault(b => b.Id == request.serviceUserId && b.Users.Contains(user.FullId));
            if (bridge == null)
            {
                return Error("Bridge not found: " + request.serviceUserId);
            }
            GroupMeetMeConferencingGetInstanceResponse17sp4 response;
            if (request.GetType() != typeof(GroupMeetMeConferencingGetInstanceRequest17sp4))
            {
                // 19 and 19sp1 both get the 19 response: the add-in has no 19sp1 response class.
                GroupMeetMeConferencingGetInstanceResponse19 response19 = new GroupMeetMeConferencingGetInstanceResponse19();
                response19.securityPinLength = bridge.SecurityPinLength;
                response = response19;
            }
            else
            {
                response = new GroupMeetMeConferencingGetInstanceResponse17sp4();
            }
            response.serviceInstanceProfile = new ServiceInstanceReadProfile17sp4();
            response.serviceInstanceProfile.phoneNumber = bridge.Phone;
            response.serviceInstanceProfile.extension = bridge.Extension;
            response.serviceInstanceProfile.countryCode = bridge.CountryCode;
            response.serviceInstanceProfile.nationalPrefix = bridge.NationalPrefix;
            // Unlimited ports are left out, which the add-in shows as "unlimited".
            if (bridge.Ports != "")
            {
                response.allocatedPorts = new MeetMeConferencingConferencePorts();
                response.allocatedPorts.Item = int.Parse(bridge.Ports);
            }
            return response;
        }

        private OCICommand GetConference(User user, string name, UserMeetMeConferencingGetConferenceRequest request)
        {
            Conference conference = OwnedConference(user, request.userId, request.conferenceKey);
            if (conference == null)
            {
                return Error(ConferenceNotFound);
            }
            UserMeetMeConferencingGetConferenceResponse response;
            if (name == "UserMeetMeConferencingGetConferenceRequest")
            {
                response = new UserMeetMeConferencingGetConferenceResponse();
            }
            else
            {
                UserMeetMeConferencingGetConferenceResponse19 response19 = name.EndsWith("20")
                    ? new UserMeetMeConferencingGetConferenceResponse20() : new UserMeetMeConferencingGetConferenceResponse19();
                response19.requireSecurityPin = conference.RequireSecurityPin;
                response19.securityPin = conference.SecurityPin;
                response = response19;
            }
            response.title = conference.Title;
            response.moderatorPin = conference.ModeratorPin;
            response.accountCode = conference.AccountCode;
            return response;
        }

        /// <summary>
        /// A new conference gets the next id and a moderator PIN; a security PIN of the bridge's
        /// length when the bridge or a version 19 request asks for one.
        /// </summary>
        private OCICommand AddConference(User user, UserMeetMeConferencingAddConferenceRequest request)
        {
            if (FindUser(request.userId) != user)
            {
                return AccessDenied();
            }
            Bridge bridge = m_Bridges.FirstOrDefault(b => b.Id == request.bridgeId && b.Users.Contains(user.FullId));
            if (bridge == null)
            {
                return Error("Bridge not found: " + request.bridgeId);
            }
            if (string.IsNullOrEmpty(request.title) || request.conferenceSchedule == null || request.conferenceSchedule.Item == null)
            {
                return Error("A conference needs a title and a schedule");
            }
            UserMeetMeConferencingAddConferenceRequest19 request19 = request as UserMeetMeConferencingAddConferenceRequest19;
            Conference conference = new Conference();
            conference.BridgeId = bridge.Id;
            conference.ConferenceId = (m_NextConferenceId++).ToString();
            conference.Owner = user.FullId;
            conference.Title = request.title;
            conference.Schedule = request.conferenceSchedule;
            conference.Type = ScheduleType(request.conferenceSchedule);
            conference.ModeratorPin = Digits(6);
            conference.AccountCode = request.accountCode ?? "";
            conference.EstimatedParticipants = request.estimatedParticipantsSpecified ? request.estimatedParticipants : -1;
            conference.ModeratorRequired = request.moderatorRequired;
            conference.MuteAllAttendeesOnEntry = request.muteAllAttendeesOnEntry;
            conference.EndConferenceOnModeratorExit = request.endConferenceOnModeratorExit;
            conference.AttendeeNotification = request.attendeeNotification;
            conference.AllowUniqueIdentifier = request19 != null && request19.allowUniqueIdentifier;
            SetSecurityPin(conference, bridge.RequireSecurityPin || (request19 != null && request19.requireSecurityPin));
            m_Conferences.Add(conference);

            UserMeetMeConferencingAddConferenceResponse response = new UserMeetMeConferencingAddConferenceResponse();
            if (request19 != null)
            {
                UserMeetMeConferencingAddConferenceResponse19 response19 = new UserMeetMeConferencingAddConferenceResponse19();
                response19.securityPin = conference.SecurityPin;
                response = response19;
            }
            response.conferenceId = conference.ConferenceId;
            response.moderatorPin = conference.ModeratorPin;
            return response;
        }

        private OCICommand ModifyConference(User user, UserMeetMeConferencingModifyConferenceRequest request)
        {
            Conference conference = OwnedConference(user, request.userId, request.conferenceKey);
            if (conference == null)
            {
                return Error(ConferenceNotFound);
            }
            if (request.title != null)
            {
                conference.Title = request.title;
            }
            if (request.accountCode != null)
            {
                conference.AccountCode = request.accountCode;
            }
            if (request.conferenceSchedule != null && request.conferenceSchedule.Item != null)
            {
                conference.Schedule = request.conferenceSchedule;
                if (conference.Type != "Reservationless")
                {
                    conference.Type = ScheduleType(request.conferenceSchedule);
                }
            }
            if (request.requireSecurityPinSpecified)
            {
                SetSecurityPin(conference, request.requireSecurityPin);
            }
            return new SuccessResponse();
        }

        /// <summary>
        /// All or nothing: one unknown key fails the whole list.
        /// </summary>
        private OCICommand DeleteConferences(User user, UserMeetMeConferencingDeleteConferenceListRequest request)
        {
            if (request.conferenceKey == null || request.conferenceKey.Length == 0)
            {
                return Error("No conference given");
            }
            List<Conference> found = request.conferenceKey.Select(k => OwnedConference(user, request.userId, k)).ToList();
            if (found.Contains(null))
            {
                return Error(ConferenceNotFound);
            }
            foreach (Conference conference in found)
            {
                m_Conferences.Remove(conference);
            }
            return new SuccessResponse();
        }

        private void SetSecurityPin(Conference conference, bool required)
        {
            conference.RequireSecurityPin = required;
            if (!required)
            {
                conference.SecurityPin = "";
            }
            else if (string.IsNullOrEmpty(conference.SecurityPin))
            {
                int length = m_Bridges.Where(b => b.Id == conference.BridgeId).Select(b => b.SecurityPinLength).FirstOrDefault();
                conference.SecurityPin = Digits(length > 0 ? length : 6);
            }
        }

        /// <summary>
        /// The conference with this key when userId is the logged-in user and owns it, else null.
        /// </summary>
        private Conference OwnedConference(User user, string userId, MeetMeConferencingConferenceKey key)
        {
            if (key == null || FindUser(userId) != user)
            {
                return null;
            }
            return m_Conferences.FirstOrDefault(c => c.BridgeId == key.bridgeId && c.ConferenceId == key.conferenceId && c.Owner == user.FullId);
        }

        /// <summary>
        /// A user is named by id or by id@domain, in any case.
        /// </summary>
        private User FindUser(string userId)
        {
            return m_Users.FirstOrDefault(u => string.Equals(u.Id, userId, StringComparison.OrdinalIgnoreCase)
                || string.Equals(u.FullId, userId, StringComparison.OrdinalIgnoreCase));
        }

        private string BridgeName(string bridgeId)
        {
            return m_Bridges.Where(b => b.Id == bridgeId).Select(b => b.Name).FirstOrDefault() ?? "";
        }

        private static string ScheduleType(MeetMeConferencingConferenceSchedule schedule)
        {
            MeetMeConferencingConferenceScheduleScheduleRecurring recurring = schedule.Item as MeetMeConferencingConferenceScheduleScheduleRecurring;
            if (recurring == null)
            {
                return "One Time";
            }
            object pattern = recurring.recurrence != null ? recurring.recurrence.Item : null;
            if (pattern is RecurrenceRecurDaily)
            {
                return "Recurring Daily";
            }
            if (pattern is RecurrenceRecurWeekly)
            {
                return "Recurring Weekly";
            }
            if (pattern is RecurrenceRecurMonthlyByDay || pattern is RecurrenceRecurMonthlyByWeek)
            {
                return "Recurring Monthly";
            }
            return "Recurring Yearly";
        }

        private static string StartTime(MeetMeConferencingConferenceSchedule schedule)
        {
            if (schedule == null)
            {
                return "";
            }
            MeetMeConferencingConferenceScheduleScheduleOneTime oneTime = schedule.Item as MeetMeConferencingConferenceScheduleScheduleOneTime;
            DateTime start = oneTime != null ? oneTime.startTime : ((MeetMeConferencingConferenceScheduleScheduleRecurring)schedule.Item).startTime;
            return start.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        /// <summary>
        /// Null cells would be dropped by the serializer and shift the columns, so they become "".
        /// </summary>
        private static OCITable Table(string[] headings, IEnumerable<string[]> rows)
        {
            OCITable table = new OCITable();
            table.colHeading = headings;
            table.row = rows.Select(r =>
            {
                OCITableRow row = new OCITableRow();
                row.col = r.Select(c => c ?? "").ToArray();
                return row;
            }).ToArray();
            return table;
        }

        private string Digits(int count)
        {
            StringBuilder digits = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                digits.Append((char)('0' + m_Random.Next(10)));
            }
            return digits.ToString();
        }

        private static string Hex(HashAlgorithm algorithm, string text)
        {
            using (algorithm)
            {
                return string.Concat(algorithm.ComputeHash(Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        private static ErrorResponse Error(string summary)
        {
            ErrorResponse error = new ErrorResponse();
            error.summary = summary;
            error.summaryEnglish = summary;
            return error;
        }

        private static ErrorResponse AccessDenied()
        {
            return Error("Access denied: a user may only act for itself");
        }
    }
}
