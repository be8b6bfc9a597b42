/*
 * Models a conference as the add-in keeps it. MeetMeAppointment bundles four detail objects, the
 * meeting subject and location, and an optional Outlook appointment. ReservationlessConferences
 * keeps a list of these keyed by bridge id plus conference id. Add, Find and Remove all match on
 * that pair with string.CompareTo, which compares by the current culture, and Add relies on Find
 * so the list holds at most one entry per pair. GetStatus turns a status string into a
 * ConferenceStatus, and Clone copies a MeetMeAppointment field by field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Timers;
using Outlook = Microsoft.Office.Interop.Outlook;


namespace LorraLin
{
    /// <summary>
    /// Entries stay in insertion order, and replacing one moves it to the end, which shifts the
    /// indexes GetAt uses.
    /// </summary>
    public class ReservationlessConferences
    {
        //* Private members.
        private List<MeetMeAppointment> m_ReservationlessConferences = new List<MeetMeAppointment>();

        /// <summary>
        /// Add a conferences object to itself.
        /// </summary>
        /// <param name="Conference">The conferences to add.</param>
        public void Add(MeetMeAppointment Conference)
        {
            if (Conference == null)
            {
                throw new ArgumentNullException("Cannot add null Conference");
            }
            else
            {
               // Find throws ArgumentNullException when either id of the new conference is null,
               // so such a conference cannot be added.
               MeetMeAppointment existingConference = Find(Conference.m_BridgeDetails.m_BridgeId,
                    Conference.m_CommonConferenceDetails.m_ConferenceId);

              if(existingConference == null)
              {
                 this.m_ReservationlessConferences.Add(Conference);
                 return;
              }
              else if(existingConference != null)
              {
                 // The old entry is dropped and the new one appended. With [A, B], adding B' keyed
                 // like B gives [A, B'], and then adding A' gives [B', A'].
                 this.m_ReservationlessConferences.Remove(existingConference);
              }
              this.m_ReservationlessConferences.Add(Conference);

                 
            }
        }


        /// <summary>
        /// Remove a conference object from itself.
        /// </summary>
        /// <param name="Conference">The conference to remove.</param>
        public void Remove(MeetMeAppointment Conference)
        {
            if (Conference == null)
            {
                throw new ArgumentNullException("Conference is null");
            }
            else
            {
                foreach (MeetMeAppointment conference in m_ReservationlessConferences)
                {
                    // A null id on the argument throws NullReferenceException here once the list
                    // holds an entry, since Remove, unlike Find, does not check the ids first.
                    if (Conference.m_BridgeDetails.m_BridgeId.CompareTo(conference.m_BridgeDetails.m_BridgeId) == 0 &&
                        Conference.m_CommonConferenceDetails.m_ConferenceId.CompareTo(conference.m_CommonConferenceDetails.m_ConferenceId) == 0)
                    {
                        // Returning right after Remove is what allows the list to change inside
                        // the foreach, because moving the enumerator on after a change would throw
                        // InvalidOperationException. Only the first match is removed, and no match
                        // leaves the list unchanged.
                        this.m_ReservationlessConferences.Remove(conference);
                        return;

                    }

                    
                }
            }
        }

        /// <summary>
        /// Remove all the conference objects.
        /// </summary>
        public void Clear()
        {
            // Drops every entry; the Outlook items the entries reference are left as they are.
            this.m_ReservationlessConferences.Clear();
        }

        /// <summary>
        /// Scans the list in order and returns the first entry whose bridge id and conference id
        /// both compare equal, or null when none does. Since Add keeps one entry per pair, that
        /// first match is the only one.
        /// </summary>
        public MeetMeAppointment Find(string BridgeId, string ConferenceId)
        {
            // Null ids throw instead of matching nothing.
            if (BridgeId == null || ConferenceId == null)
            {
                throw new ArgumentNullException("Either BridgeId or the ConferenceId is null");
            }
            else
            {
                foreach(MeetMeAppointment mmConference in m_ReservationlessConferences)
                {
                    // A stored entry with a null id never matches, since CompareTo against null
                    // returns a positive value.
                    if (BridgeId.CompareTo(mmConference.m_BridgeDetails.m_BridgeId) == 0 &&
                        ConferenceId.CompareTo(mmConference.m_CommonConferenceDetails.m_ConferenceId) == 0)
                    {
                        return mmConference;
                    }
                }
            }

            return null;
        }



        /// <summary>
        /// Get the conference at a particular index in the list.
        /// </summary>
        /// <param name="index">The index to get the conference from</param>
        /// <returns>A valid conference object or null incase of invalid index</returns>
        public MeetMeAppointment GetAt(int index)
        {
            // An index outside 0 to Count - 1 returns null instead of throwing, so with 3 entries
            // GetAt(3) and GetAt(-1) both give null.
            if (index < 0 || index >= this.m_ReservationlessConferences.Count)
            {
                return null;
            }
            else
            {
                return this.m_ReservationlessConferences[index];
            }
        }

        /// <summary>
        /// One entry per bridge and conference id pair, so GetAt accepts 0 up to this minus 1.
        /// </summary>
        public int GetCount()
        {
            return this.m_ReservationlessConferences.Count;
        }
    }

    //*A supporting structure for storing stuff related to the conference user id.
    public class ConferenceUserDetails
    {
        public string m_UserName;
        public string m_ServerAddress;
        public int m_Port;
        public string m_CallMeNowLink;
        public string m_Invitation;
    }

    public class BridgeDetails
    {
        public int m_SecurityPinLength;
        public String m_BridgeId;
        public String m_BridgeName;
        public String m_BridgePhone;
        public String m_BridgeExtension;
        public String m_CountryCode;
        public String m_NationalPrefix;
        /// <summary>
        /// The port count is kept as text, not as a number.
        /// </summary>
        public String m_NumPorts;
        /// <summary>
        /// A new BridgeDetails counts as active until set otherwise.
        /// </summary>
        public bool m_IsActive = true;
    }

    //* Stores the common conference details like the id and moderator pin.
    public class CommonConferenceDetails
    {
        public string m_ConferenceId;
        public string m_ModeratorPin;
        public string m_ConferenceTitle;
        /// <summary>
        /// Filled from a status string by GetStatus, which only returns Active, Inactive or
        /// Expired.
        /// </summary>
        public ConferenceStatus m_Status;
        public string m_Type;
        public string m_AccountCode;

        /// <summary>
        /// Matching is exact and case-sensitive: "Expired" gives Expired, while "expired", any
        /// unknown text and null all fall through to Active.
        /// </summary>
        public static ConferenceStatus GetStatus(string sStatus)
        {
            switch (sStatus)
            {
                case "Active":
                {
                    return ConferenceStatus.Active;
                }

                case "Inactive":
                {
                    return ConferenceStatus.Inactive;
                }

                case "Expired":
                {
                    return ConferenceStatus.Expired;
                }
            }

            return ConferenceStatus.Active;
        }   
    }

    public class OtherConferenceDetails
    {
        public AttendeeNotificationType m_NotificationType;
        public bool m_EndConferenceOnModeratorExit;
        public int m_EstimatedParticipants;
        public bool m_ModRequired;
        public bool m_MuteOnEntry;
        public DateTime m_ConferenceDateTime;
        public int m_Duration;
        public bool m_SecurityPinRequired;
        public string m_SecurityPin;
        public bool m_allowUniqueIdentifier;
        
    }

    /// <summary>
    /// Holds one conference plus the meeting it belongs to; both constructors create every detail
    /// object, so none is null on a new instance.
    /// </summary>
    public class MeetMeAppointment
    {
        public ConferenceUserDetails m_ConferenceUserDetails;
        public BridgeDetails         m_BridgeDetails;

        public CommonConferenceDetails m_CommonConferenceDetails;
        public OtherConferenceDetails  m_OtherConferenceDetails;

        public string m_MeetingSubject;
        public string m_MeetingLocation;

        /// <summary>
        /// Private and reached through the AppointmentItem property; it is null when the
        /// parameterless constructor is used.
        /// </summary>
        Outlook.AppointmentItem m_AppointmentItem;

        public MeetMeAppointment()
        {
            m_ConferenceUserDetails = new ConferenceUserDetails();
            m_BridgeDetails         = new BridgeDetails();

            m_CommonConferenceDetails = new CommonConferenceDetails();
            m_OtherConferenceDetails  = new OtherConferenceDetails();
            m_AppointmentItem = null;
        }

        /// <summary>
        /// The ref argument is only read: the stored item is the same Outlook object the caller
        /// holds, and the caller's variable is not changed.
        /// </summary>
        public MeetMeAppointment(ref Outlook.AppointmentItem AppointmentItem)
        {
            m_ConferenceUserDetails = new ConferenceUserDetails();
            m_BridgeDetails = new BridgeDetails();

            m_CommonConferenceDetails = new CommonConferenceDetails();
            m_OtherConferenceDetails = new OtherConferenceDetails();

            m_AppointmentItem = AppointmentItem;
        }

        public Outlook.AppointmentItem AppointmentItem
        {
            get
            {
                return m_AppointmentItem;
            }
            set
            {
                m_AppointmentItem = value;
            }
        }

        /// <summary>
        /// The nested object initializers set fields on the sub-objects the constructor just made,
        /// so those sub-objects are new. The Outlook item itself is shared with the clone.
        /// </summary>
        public MeetMeAppointment Clone()
        {
            // Every field of the four detail objects is listed here, so a field added to any of
            // them keeps its default in the clone unless it is added to this list too.
            return new MeetMeAppointment(ref m_AppointmentItem)
            {
                m_BridgeDetails =
                    {m_BridgeExtension = m_BridgeDetails.m_BridgeExtension,
                                    m_BridgeId = m_BridgeDetails.m_BridgeId,
                                    m_BridgeName = m_BridgeDetails.m_BridgeName,
                                    m_BridgePhone = m_BridgeDetails.m_BridgePhone,
                                    m_CountryCode = m_BridgeDetails.m_CountryCode,
                                    m_NationalPrefix = m_BridgeDetails.m_NationalPrefix,
                                    m_SecurityPinLength = m_BridgeDetails.m_SecurityPinLength,
                                    m_NumPorts = m_BridgeDetails.m_NumPorts,
                                    m_IsActive = m_BridgeDetails.m_IsActive
                    },

                 m_CommonConferenceDetails =
                    {m_AccountCode = m_CommonConferenceDetails.m_AccountCode,
                                    m_ConferenceId = m_CommonConferenceDetails.m_ConferenceId,
                                    m_ConferenceTitle = m_CommonConferenceDetails.m_ConferenceTitle,
                                    m_ModeratorPin = m_CommonConferenceDetails.m_ModeratorPin,
                                    m_Status = m_CommonConferenceDetails.m_Status,
                                    m_Type = m_CommonConferenceDetails.m_Type
                    },
                m_ConferenceUserDetails =
                    {m_CallMeNowLink = m_ConferenceUserDetails.m_CallMeNowLink,
                                    m_Invitation = m_ConferenceUserDetails.m_Invitation,
                                    m_Port = m_ConferenceUserDetails.m_Port,
                                    m_ServerAddress = m_ConferenceUserDetails.m_ServerAddress,
                                    m_UserName = m_ConferenceUserDetails.m_UserName
                    },

                m_OtherConferenceDetails =
                                   {
                                    m_ConferenceDateTime = m_OtherConferenceDetails.m_ConferenceDateTime,
                                    m_Duration = m_OtherConferenceDetails.m_Duration,
                                    m_EndConferenceOnModeratorExit = m_OtherConferenceDetails.m_EndConferenceOnModeratorExit,
                                    m_EstimatedParticipants = m_OtherConferenceDetails.m_EstimatedParticipants,
                                    m_ModRequired = m_OtherConferenceDetails.m_ModRequired,
                                    m_MuteOnEntry = m_OtherConferenceDetails.m_MuteOnEntry,
                                    m_NotificationType = m_OtherConferenceDetails.m_NotificationType,
                                    m_SecurityPin = m_OtherConferenceDetails.m_SecurityPin,
                                    m_SecurityPinRequired = m_OtherConferenceDetails.m_SecurityPinRequired,
                                    m_allowUniqueIdentifier = m_OtherConferenceDetails.m_allowUniqueIdentifier
                                    },
                m_MeetingLocation = m_MeetingLocation,
                m_MeetingSubject = m_MeetingSubject
            };
        }
    }

}
