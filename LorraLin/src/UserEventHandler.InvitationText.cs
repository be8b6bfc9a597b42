using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using System.Reflection;
using System.Security.Permissions;
using Microsoft.Win32;
using Microsoft.Office.Interop.Word;
using Core = Microsoft.Office.Interop;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml.Serialization;
using System.IO;
using System.Linq.Expressions;

namespace LorraLin
{
	public partial class UserEventHandler
	{

        /// <summary>
        /// Updates MMAppt in place for a newly created or changed conference. callMeNowLink is only
        /// stored in m_CallMeNowLink; the link that goes into the body comes from
        /// MMAppt.m_ConferenceUserDetails. occurrence turns on the recurrence-list bookkeeping at
        /// the end, and callFromCalendar makes the generated invitation text replace the whole body
        /// before the fallback insertion step. Every exception is caught and logged at the bottom,
        /// so a failure partway through leaves the edits made up to that point on the item and
        /// returns normally.
        /// </summary>
        public void InsertConferenceInvitationText(ref MeetMeAppointment MMAppt, string callMeNowLink, bool occurrence = false, bool callFromCalendar = false)
		{
			try
			{
				// True when the item already carries a conference invitation. This single flag
				// decides whether old details are read, whether the existing body is edited in
				// place, and whether server-side deletion of the old conference is attempted.
				bool is_already_add_inv = AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(MMAppt.AppointmentItem);
                Boolean skipOldConferenceDelete = false;
                Boolean savedProperty = false;
                bool matchingConfIdPresent = false;
                // The property value is compared with the string "true" through object.Equals, so
                // only a string value "true" counts as saved; a boolean true stored in the
                // property would not match.
                Outlook.UserProperty SavedProp = MMAppt.AppointmentItem.UserProperties.Find("SavedProperty", System.Reflection.Missing.Value);
                if (SavedProp != null && object.Equals(SavedProp.Value, "true"))
                {
                    savedProperty = true;
                }
                // For a saved master or a non-recurring item that already has an invitation,
                // skipOldConferenceDelete is set to true. This stops the later delete of the old
                // conference, so only the matchingConfIdPresent path can delete it.
                if (is_already_add_inv)
                {
                    if (savedProperty)
                    {
                        if (MMAppt.AppointmentItem.RecurrenceState == Outlook.OlRecurrenceState.olApptMaster || MMAppt.AppointmentItem.RecurrenceState == Outlook.OlRecurrenceState.olApptNotRecurring)
                        {
                            skipOldConferenceDelete = true;
                        }
                    }
                }
                // oldSavedConfId is left from an earlier call, so this depends on history: a saved
                // item whose previous call recorded a conference ID will later delete that stored
                // conference through the matchingConfIdPresent branch. Only the empty string is
                // excluded here, so a null field also sets the flag.
                if(savedProperty && oldSavedConfId!="")
                {
                    matchingConfIdPresent = true;
                }
                // For an item that has not been saved, the IDs remembered from earlier calls are
                // dropped, so they are not carried into this edit.
                if(!savedProperty)
                {
                    oldSavedBridgeId = "";
                    oldSavedConfId = "";
                    oldSavedConfType = "";
                }
                // The new* fields are cleared on every call and only refilled in the logged-in
                // master/non-recurring path or after a successful delete, so they never keep a
                // value from a previous appointment unless one of those paths runs.
                newSavedBridgeId = "";
                newSavedConfId = "";
                newSavedConfType = "";
				if (MMAppt == null)
				{
					m_Logger.LogEvent("UserEventHandler::OnReservationlessConferenceClick", "Invalid parameter", "MeetMeAppointment is null", LogType.log_information);
                    return;
				}
                m_Logger.LogEvent("UserEventHandler::OnReservationlessConferenceClick", "Enter", "Conference Title: " + MMAppt.m_CommonConferenceDetails.m_ConferenceTitle, LogType.log_debug);
                // These hold the previous conference's details; each stays empty when the item had
                // no invitation, which makes the old dial string below match nothing but the bare
                // template.
                System.String oldDialInURL = "";
                System.String oldConfType = "";
                System.String oldBridgeId = "";
                System.String oldBridgePhone = "";
                System.String oldCountryCode = "";
                System.String oldNatPrefix = "";
                System.String oldSecurityPin = "";
                System.String oldBridgeExten = "";
                System.String oldLocation = "";
                System.String oldConfID = "";
                System.String oldHostUrl = "";
                String oldModKey = "";
                // The old values must be read here, before RemoveAllUserProperties runs a few
                // lines below; after that call the item no longer holds them.
                if (is_already_add_inv)
                {
                    string invitationString1 = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMINVITATION");
                    oldLocation = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "APPOINTMENTLOCATION");
                    oldModKey = (AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMCONFMODKEY"));
                    string encryptedModPin = BWEncryptDecrypt.EncryptString(oldModKey, "ENCRYPTION_KEY_PLACEHOLDER");
                    oldConfID = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMCONFID");
                    oldBridgePhone = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMBRIDGEPHONE");
                    oldCountryCode = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMBRIDGECOUNTRYCODE");
                    oldNatPrefix = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMBRIDGENATIONALPREFIX");
                    oldConfType = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMCONFTYPE");
                    oldBridgeId = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMBRIDGEID");
                    oldSecurityPin = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMSECPIN");
                    oldBridgeExten = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMBRIDGEEXTN");
                    oldDialInURL = GetFormattedPhoneNumber(oldBridgePhone, oldCountryCode, oldNatPrefix);
                    oldHostUrl = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMLAUNCHMODCLIENT");
                }
                // initialConfID is captured only once, on the first call where it is still null.
                // Later calls keep that first value, and it may be "" if the item had no
                // invitation then.
                if (initialConfID == null)
                {
                    initialConfID = oldConfID;
                    initialBridgeID = oldBridgeId;
                }
                // The properties are cleared only when the body exists, so an item with no body
                // keeps its user properties.
                if (is_already_add_inv && MMAppt.AppointmentItem.Body != null)
                {
                    oldApptItem = MMAppt;                   
                    AppointmentItemPropertiesHelper.RemoveAllUserProperties(MMAppt.AppointmentItem);
                }
                // A null location also passes this test, so oldLocation can become null; the
                // location merge further down checks for null before using it.
                if (MMAppt.AppointmentItem.Location != "")
                {
                    oldLocation = MMAppt.AppointmentItem.Location;

                }
                m_CallMeNowLink = callMeNowLink;
                string enableCMN = "";
                if (m_Properties.ContainsKey("disable.callmenow.link"))
                {
                    enableCMN = m_Properties["disable.callmenow.link"];
                }

                // Only non-Reservationless conferences overwrite the subject with the conference
                // title; a Reservationless item keeps whatever subject the user typed.
                if (MMAppt.m_CommonConferenceDetails.m_Type.CompareTo("Reservationless") != 0)
                {
                    MMAppt.AppointmentItem.Subject = MMAppt.m_CommonConferenceDetails.m_ConferenceTitle;
                }

                // The meeting subject is copied first so that GetFormattedInvitation receives
                // MMAppt with the subject as it now stands on the item.
                MMAppt.m_MeetingSubject = MMAppt.AppointmentItem.Subject;
                GetFormattedInvitation(ref MMAppt);

                string callMeNowOption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.CALL_ME_OPTION_TAG", CONFERENCE_CALL_ME_OPTION_TAG);
                string callMeNowLinkTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.CALL_ME_NOW_LINK_TAG", CONFERENCE_CALL_ME_NOW_LINK_TAG);
                string phoneTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.PHONE_TAG", "Phone");
                string conferenceIdTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.CONFERENCE_ID_TAG", "Conference Id");
                // The localized location template uses %p, %c and %x; they are first turned into
                // the angle-bracket tokens that the dial template also uses, then filled. For
                // example, "Phone: %p, Conference Id: %c" with phone 5550100 and ID 123456 becomes
                // "Phone: 5550100, Conference Id: 123456".
                m_LocationTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.LOCATION_TAG", "Phone: %p, Conference Id: %c");
                m_LocationTag = m_LocationTag.Replace("%p", "<CONFERENCE_PHONE_NUMBER>");
                m_LocationTag = m_LocationTag.Replace("%c", "<CONFERENCE_ID>");
                m_LocationTag = m_LocationTag.Replace("%x", "<BRIDGE_EXTENSION>");
                string strPhoneNumber = GetFormattedPhoneNumber(MMAppt.m_BridgeDetails.m_BridgePhone, MMAppt.m_BridgeDetails.m_CountryCode, MMAppt.m_BridgeDetails.m_NationalPrefix);
                string strConferenceId = MMAppt.m_CommonConferenceDetails.m_ConferenceId;
                string strExtens = MMAppt.m_BridgeDetails.m_BridgeExtension;
                if (m_LocationTag != null)
                {
                    // With no extension on this appointment, the extension is taken from the
                    // appointment that OCICommandHandler currently holds.
                    if (strExtens == null)
                    {
                        OCICommandHandler ocicmdhandler = OCICommandHandler.GetInstance();
                        strExtens = ocicmdhandler.getMeetMeAppt().m_BridgeDetails.m_BridgeExtension;
                    }
                    m_LocationTag = m_LocationTag.Replace("<CONFERENCE_PHONE_NUMBER>", strPhoneNumber);
                    m_LocationTag = m_LocationTag.Replace("<CONFERENCE_ID>", strConferenceId);
                    // A template without %x is unchanged by either branch; the empty replacement
                    // only matters when the tag contains the extension token.
                    if (strExtens != null)
                    {
                        m_LocationTag = m_LocationTag.Replace("<BRIDGE_EXTENSION>", strExtens);
                    }
                    else
                    {
                        m_LocationTag = m_LocationTag.Replace("<BRIDGE_EXTENSION>", "");
                    }
                }


                Boolean m_invitation_set_Flag = false;
                Boolean m_confLocation_set_Flag = false;

                string newCallMeNowLink =  MMAppt.m_ConferenceUserDetails.m_CallMeNowLink;
                // m_DialTag is filled twice, once with the old values to locate the existing dial
                // line in the body and once with the new values to replace it. The two strings
                // differ only where the phone, ID or extension changed.
                string oldDialString = m_DialTag;
                oldDialString = oldDialString.Replace("<CONFERENCE_PHONE_NUMBER>", oldDialInURL);
                oldDialString = oldDialString.Replace("<CONFERENCE_ID>", oldConfID);
                oldDialString = oldDialString.Replace("<BRIDGE_EXTENSION>", oldBridgeExten);
                string newDial = m_DialTag;
                newDial = newDial.Replace("<CONFERENCE_PHONE_NUMBER>", strPhoneNumber);
                newDial = newDial.Replace("<CONFERENCE_ID>", strConferenceId);
                // A null extension removes the token here, because string.Replace treats a null
                // replacement as an empty string.
                newDial = newDial.Replace("<BRIDGE_EXTENSION>", strExtens);

                string securityPin = MMAppt.m_OtherConferenceDetails.m_SecurityPin;

                if (is_already_add_inv)
                {
                    // For an existing invitation the location is overwritten with the new tag and
                    // the flag is set, which sends the final location step down the branch that
                    // merges in oldLocation, captured before this overwrite.
                    if (MMAppt.AppointmentItem.Location != null)
                    {
                        MMAppt.AppointmentItem.Location = m_LocationTag;
                        m_confLocation_set_Flag = true;
                    }
                    bool invitationFound = false;
                    bool hostUrlFound = false;
                    bool isReservationless = false;
                    bool securityPinInserted = false;
                    if (MMAppt.AppointmentItem.Body != null)
                    {
                        invitationFound = MMAppt.AppointmentItem.Body.Contains(oldDialString);
                        hostUrlFound = false;
                        // The old host URL is only searched for when one was stored and
                        // call-me-now is not disabled, so with the setting at "true" hostUrlFound
                        // always stays false.
                        if (oldHostUrl != "" && enableCMN != "true")
                        {
                            hostUrlFound = MMAppt.AppointmentItem.Body.Contains(oldHostUrl);
                        }

                        // Either the new or the old type being Reservationless is enough, so
                        // switching between Reservationless and another type still runs the PIN
                        // reconciliation below.
                        if (MMAppt.m_CommonConferenceDetails.m_Type.CompareTo("Reservationless") == 0 || oldConfType.CompareTo("Reservationless") == 0)
                        {
                            isReservationless = true;
                        }
                        if (isReservationless)
                        {
                            // If the body already shows the current PIN, that PIN is treated as
                            // the old one so its paragraph can be found. Otherwise the PIN
                            // remembered from the previous call is tried. For example, with
                            // oldSecurityPinTag "1111" present in the body and a new PIN "2222",
                            // oldSecurityPin becomes "1111" and oldSecurityPinTag becomes "2222"
                            // for the next call.
                            if (MMAppt.AppointmentItem.Body.Contains(securityPin))
                            {
                                oldSecurityPin = securityPin;
                            }
                            else
                            {
                                if (oldSecurityPinTag != "" && MMAppt.AppointmentItem.Body.Contains(oldSecurityPinTag))
                                {
                                    oldSecurityPin = oldSecurityPinTag;
                                    oldSecurityPinTag = "";
                                }
                                if (securityPin != "")
                                {
                                    oldSecurityPinTag = securityPin;
                                }
                            }
                        }
                    }
                    if (MMAppt.AppointmentItem.Body != null)
                    {
                        // When no PIN is required, each paragraph that contains the old PIN is
                        // deleted, so a stale PIN line does not stay in the invitation.
                        if (!MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired)
                        {
                            Outlook.Inspector inspector = MMAppt.AppointmentItem.GetInspector;
                            Microsoft.Office.Interop.Word.Document invitationEditor = (Microsoft.Office.Interop.Word.Document)inspector.WordEditor;
                            Microsoft.Office.Interop.Word.Paragraphs bodyParagraphs = invitationEditor.Paragraphs;
                            foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                            {
                                // The non-empty check matters because Contains("") is true for
                                // every string; without it every paragraph in the body would be
                                // deleted.
                                if(oldSecurityPin != "" && itemParagraph!=null && itemParagraph.Range!=null && itemParagraph.Range.Text!=null && itemParagraph.Range.Text.Trim() != null &&  itemParagraph.Range.Text.Trim().Contains(oldSecurityPin))
                                {
                                    itemParagraph.Range.Select();
                                    object start = Missing.Value;
                                    object end = Missing.Value;
                                    invitationEditor.Application.Selection.Delete(ref start, ref end);
                                }
                            }
                        }

                        if (MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired && oldSecurityPin == "")
                        {
                            Outlook.Inspector inspector = MMAppt.AppointmentItem.GetInspector;
                            Microsoft.Office.Interop.Word.Document invitationEditor = (Microsoft.Office.Interop.Word.Document)inspector.WordEditor;
                            string strSecurityPin = "\t" + m_SecurityPinTag + Environment.NewLine;

                            strSecurityPin = strSecurityPin.Replace("<SECURITY_PIN>", MMAppt.m_OtherConferenceDetails.m_SecurityPin);
                            Microsoft.Office.Interop.Word.Paragraphs bodyParagraphs = invitationEditor.Paragraphs;
                            foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                            {
                                if (FindAndExecute(itemParagraph.Range, oldDialString))
                                {
                                    itemParagraph.Range.InsertAfter(strSecurityPin);
                                    securityPinInserted = true;
                                    break;
                                }
                            }

                        }
                        // PIN required and an old PIN line exists: the first paragraph containing
                        // the old PIN is deleted and the new PIN line is written in its place. The
                        // current PIN is then remembered for the next call.
                        if (MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired && oldSecurityPin != "")
                        {
                            Outlook.Inspector inspector = MMAppt.AppointmentItem.GetInspector;
                            Microsoft.Office.Interop.Word.Document invitationEditor = (Microsoft.Office.Interop.Word.Document)inspector.WordEditor;
                            string strSecurityPin = "\t" + m_SecurityPinTag + Environment.NewLine;

                            strSecurityPin = strSecurityPin.Replace("<SECURITY_PIN>", MMAppt.m_OtherConferenceDetails.m_SecurityPin);
                            Microsoft.Office.Interop.Word.Paragraphs bodyParagraphs = invitationEditor.Paragraphs;
                            foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                            {

                                if (itemParagraph != null && itemParagraph.Range != null && itemParagraph.Range.Text != null && itemParagraph.Range.Text.Trim() != null && itemParagraph.Range.Text.Trim().Contains(oldSecurityPin))
                                {
                                    itemParagraph.Range.Select();
                                    object start = Missing.Value;
                                    object end = Missing.Value;
                                    invitationEditor.Application.Selection.Delete(ref start, ref end);
                                    itemParagraph.Range.InsertBefore(strSecurityPin);
                                    securityPinInserted = true;
                                    break;
                                }

                            }
                            oldSecurityPinTag = securityPin;

                        }
                        if(securityPin!= "")
                        {
                            if(isReservationless && !securityPinInserted && oldSecurityPinTag == securityPin)
                            {
                                Outlook.Inspector inspector = MMAppt.AppointmentItem.GetInspector;
                                Microsoft.Office.Interop.Word.Document invitationEditor = (Microsoft.Office.Interop.Word.Document)inspector.WordEditor;
                                string strSecurityPin = "\t" + m_SecurityPinTag + Environment.NewLine;

                                strSecurityPin = strSecurityPin.Replace("<SECURITY_PIN>", MMAppt.m_OtherConferenceDetails.m_SecurityPin);
                                Microsoft.Office.Interop.Word.Paragraphs bodyParagraphs = invitationEditor.Paragraphs;
                                foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                                {
                                    if (FindAndExecute(itemParagraph.Range, oldDialString))
                                    {
                                        itemParagraph.Range.InsertAfter(strSecurityPin);
                                        break;
                                    }
                                }
                       
                            }
                        }
                        if (invitationFound)
                        {
                            Outlook.Inspector invitationInspector = MMAppt.AppointmentItem.GetInspector;
                            Microsoft.Office.Interop.Word.Document invitationEditor = (Microsoft.Office.Interop.Word.Document)invitationInspector.WordEditor;
                            if (FindAndReplace(invitationEditor, oldDialString, newDial))
                            {
                                m_invitation_set_Flag = true;
                            }
                        }

                    
                        // When the body holds the old call-me-now URL and a new link exists, the
                        // URL text is swapped. The first paragraph that then contains the new link
                        // gets a hyperlink covering the whole paragraph range.
                        if (hostUrlFound && newCallMeNowLink != null && enableCMN != "true")
                        {
                            Outlook.Inspector invitationInspector = MMAppt.AppointmentItem.GetInspector;
                            Microsoft.Office.Interop.Word.Document invitationEditor = (Microsoft.Office.Interop.Word.Document)invitationInspector.WordEditor;
                            if (FindAndReplace(invitationEditor, oldHostUrl, newCallMeNowLink))
                            {
                                hostUrlFound = true;
                            }

                            Microsoft.Office.Interop.Word.Paragraphs bodyParagraphs = invitationEditor.Paragraphs;
                            object missingValue = System.Type.Missing;
                            object documentUrl = newCallMeNowLink;
                            foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                            {
                                if (FindAndExecute(itemParagraph.Range, newCallMeNowLink))
                                {
                                    Microsoft.Office.Interop.Word.Hyperlinks hyperlinks = itemParagraph.Range.Hyperlinks;
                                    object missing1 = Missing.Value;
                                    object missing2 = Missing.Value;
                                    object missing3 = Missing.Value;
                                    object missing4 = Missing.Value;
                                    hyperlinks.Add(itemParagraph.Range, ref documentUrl, ref missing1, ref missing2, ref missing3, ref missing4);
                                    break;
                                }
                            }
                        }
                        if (!hostUrlFound && newCallMeNowLink != null && enableCMN == "true")
                        {
                        
                            Outlook.Inspector invitationInspector = MMAppt.AppointmentItem.GetInspector;
                            Microsoft.Office.Interop.Word.Document invitationEditor = (Microsoft.Office.Interop.Word.Document)invitationInspector.WordEditor;

                            Microsoft.Office.Interop.Word.Paragraphs bodyParagraphs = invitationEditor.Paragraphs;
                            // Both layouts of the link line are matched: the tag, a space and the
                            // URL, or the tag directly followed by the URL. For tag "T" and URL
                            // "U", these are "T U" and "TU".
                            string combinedCMNString = callMeNowLinkTag + " " + oldHostUrl;
                            string separateCMNString = callMeNowLinkTag + oldHostUrl;
                            foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                            {
                                if (itemParagraph.Range.Text.Trim() == callMeNowOption)
                                {
                                    itemParagraph.Range.Select();
                                    object start = Missing.Value;
                                    object end = Missing.Value;
                                    invitationEditor.Application.Selection.Delete(ref start, ref end);
                                }
                                if (itemParagraph.Range.Text.Trim() == callMeNowLinkTag)
                                {
                                    itemParagraph.Range.Select();
                                    object start = Missing.Value;
                                    object end = Missing.Value;
                                    invitationEditor.Application.Selection.Delete(ref start, ref end);
                                }
                                if (itemParagraph.Range.Text.Trim() == oldHostUrl || itemParagraph.Range.Text.Trim() == combinedCMNString || itemParagraph.Range.Text.Trim() == separateCMNString)
                                {
                                    itemParagraph.Range.Select();
                                    object start = Missing.Value;
                                    object end = Missing.Value;
                                    invitationEditor.Application.Selection.Delete(ref start, ref end);
                                    break;
                                }
                            }
                            hostUrlFound = false;


                        }
                        // Adds call-me-now text when the body lacks the URL, a non-empty link
                        // exists, it is not disabled and no PIN line was just inserted. The option
                        // and tag lines go after the paragraph with the new dial line, which the
                        // replacement above has written.
                        if (!hostUrlFound && newCallMeNowLink != null && newCallMeNowLink!= "" && enableCMN != "true" && !securityPinInserted)
                        {
                            Outlook.Inspector invitationInspector = MMAppt.AppointmentItem.GetInspector;
                            Microsoft.Office.Interop.Word.Document invitationEditor = (Microsoft.Office.Interop.Word.Document)invitationInspector.WordEditor;
                            // The inserted block is a newline, then the tab-indented option line,
                            // then the tab-indented link tag line, then a newline, so the link has
                            // its own line after the tag.
                            string textforCMN = "\n\t" + callMeNowOption + "\n\t" + callMeNowLinkTag + "\n";

                            Microsoft.Office.Interop.Word.Paragraphs bodyParagraphs = invitationEditor.Paragraphs;
                            object missingValue = System.Type.Missing;
                            object documentUrl = newCallMeNowLink;
                            foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                            {
                                if (FindAndExecute(itemParagraph.Range, newDial))
                                {
                                    itemParagraph.Range.InsertAfter(textforCMN);
                                    break;
                                }
                            }
                            foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                            {
                                if (FindAndExecute(itemParagraph.Range, callMeNowLinkTag))
                                {

                                    // The hyperlink goes on the paragraph after the tag. If
                                    // FindAndExecute with an empty string succeeds on it, that
                                    // range is linked directly; otherwise a newline is inserted
                                    // before it and the range before it is linked.
                                    Microsoft.Office.Interop.Word.Range range = itemParagraph.Range.Next();
                                    if (FindAndExecute(range, string.Empty))
                                    {
                                        Microsoft.Office.Interop.Word.Hyperlinks rangeHyperlinks = range.Hyperlinks;
                                        object subAddress = Missing.Value;
                                        object screenTip = Missing.Value;
                                        object textToDisplay = Missing.Value;
                                        object target = Missing.Value;
                                        rangeHyperlinks.Add(range, ref documentUrl, ref subAddress, ref screenTip, ref textToDisplay, ref target);
                                        break;
                                    }
                                
                                    range.InsertBefore("\n");
                                    range = range.Previous();
                                    Microsoft.Office.Interop.Word.Hyperlinks hyperlinks = range.Hyperlinks;
                                    object missing1 = Missing.Value;
                                    object missing2 = Missing.Value;
                                    object missing3 = Missing.Value;
                                    object missing4 = Missing.Value;
                                    hyperlinks.Add(range, ref documentUrl, ref missing1, ref missing2, ref missing3, ref missing4);

                                    break;
                                }
                            }
                        }
                        // This mirrors the block above but anchors on the PIN line just written.
                        if (!hostUrlFound && newCallMeNowLink != null && newCallMeNowLink != "" && enableCMN != "true")
                        {
                            if(securityPinInserted)
                            {
                                Outlook.Inspector invitationInspector = MMAppt.AppointmentItem.GetInspector;
                                Microsoft.Office.Interop.Word.Document invitationEditor = (Microsoft.Office.Interop.Word.Document)invitationInspector.WordEditor;
                                string textforCMN = "\n\t" + callMeNowOption + "\n\t" + callMeNowLinkTag + "\n";

                                Microsoft.Office.Interop.Word.Paragraphs bodyParagraphs = invitationEditor.Paragraphs;
                                object missingValue = System.Type.Missing;
                                object documentUrl = newCallMeNowLink;
                                foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                                {
                                    if (FindAndExecute(itemParagraph.Range, m_SecurityPinTag.Replace("<SECURITY_PIN>", securityPin)))
                                    {
                                        itemParagraph.Range.InsertAfter(textforCMN);
                                        break;
                                    }
                                }
                                foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                                {
                                    if (FindAndExecute(itemParagraph.Range, callMeNowLinkTag))
                                    {

                                        Microsoft.Office.Interop.Word.Range range = itemParagraph.Range.Next();
                                        if (FindAndExecute(range, string.Empty))
                                        {
                                            Microsoft.Office.Interop.Word.Hyperlinks rangeHyperlinks = range.Hyperlinks;
                                            object subAddress = Missing.Value;
                                            object screenTip = Missing.Value;
                                            object textToDisplay = Missing.Value;
                                            object target = Missing.Value;
                                            rangeHyperlinks.Add(range, ref documentUrl, ref subAddress, ref screenTip, ref textToDisplay, ref target);
                                            break;
                                        }
                                        range.InsertBefore("\n");
                                        range = range.Previous();
                                        Microsoft.Office.Interop.Word.Hyperlinks hyperlinks = range.Hyperlinks;
                                        object missing1 = Missing.Value;
                                        object missing2 = Missing.Value;
                                        object missing3 = Missing.Value;
                                        object missing4 = Missing.Value;
                                        hyperlinks.Add(range, ref documentUrl, ref missing1, ref missing2, ref missing3, ref missing4);

                                        break;
                                    }
                                }
                            }
                        }
                        if (hostUrlFound && newCallMeNowLink == null )
                        {
                            Outlook.Inspector invitationInspector = MMAppt.AppointmentItem.GetInspector;
                            Microsoft.Office.Interop.Word.Document invitationEditor = (Microsoft.Office.Interop.Word.Document)invitationInspector.WordEditor;

                            Microsoft.Office.Interop.Word.Paragraphs bodyParagraphs = invitationEditor.Paragraphs;
                            string combinedCMNString = callMeNowLinkTag + " " + oldHostUrl;
                            string separateCMNString = callMeNowLinkTag + oldHostUrl;
                            foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                            {
                                if (itemParagraph.Range.Text.Trim() == callMeNowOption)
                                {
                                    itemParagraph.Range.Select();
                                    object start = Missing.Value;
                                    object end = Missing.Value;
                                    invitationEditor.Application.Selection.Delete(ref start, ref end);
                                }
                                if (itemParagraph.Range.Text.Trim() == callMeNowLinkTag)
                                {
                                    itemParagraph.Range.Select();
                                    object start = Missing.Value;
                                    object end = Missing.Value;
                                    invitationEditor.Application.Selection.Delete(ref start, ref end);
                                }
                                if (itemParagraph.Range.Text.Trim() == oldHostUrl || itemParagraph.Range.Text.Trim() == combinedCMNString || itemParagraph.Range.Text.Trim() == separateCMNString)
                                {
                                    itemParagraph.Range.Select();
                                    object start = Missing.Value;
                                    object end = Missing.Value;
                                    invitationEditor.Application.Selection.Delete(ref start, ref end);
                                    break;
                                }
                            }
                            hostUrlFound = false;


                        }

                    }
                    else
                    {
                        m_invitation_set_Flag = false;
                    }

                    // Server-side deletion of the replaced conference is only tried in a logged-in
                    // session; when logged out, the old conference is left on the server and the
                    // saved ID fields keep their prior values.
                    OCICommandHandler ocicmdhandler = OCICommandHandler.GetInstance();
                    string confType = MMAppt.m_CommonConferenceDetails.m_Type;
                    if (ocicmdhandler.IsLoggedIn())
                    {
                        m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Delete", "Conference : ?" + MMAppt.m_CommonConferenceDetails.m_ConferenceTitle, LogType.log_debug);

                   
                        OlRecurrenceState recurringState = MMAppt.AppointmentItem.RecurrenceState;
                        m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Recurring appointment", recurringState.ToString(), LogType.log_debug);
                        // When a single occurrence or exception is edited, the old conference is
                        // never deleted through the !skipOldConferenceDelete branch below; only
                        // the matchingConfIdPresent path can still delete one.
                        if (recurringState == OlRecurrenceState.olApptOccurrence || recurringState == OlRecurrenceState.olApptException)
                        {
                            m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Recurring appointment modified for single occurence - Delete conference will not be called", recurringState.ToString(), LogType.log_debug);
                            skipOldConferenceDelete = true;

                        }
                        // For a master or non-recurring item, this call's old IDs become the
                        // oldSaved* values and the new conference's IDs become the newSaved*
                        // values. The matchingConfIdPresent check below then reads these fresh
                        // values, not the ones left from the previous call.
                        if (recurringState == OlRecurrenceState.olApptMaster || recurringState == OlRecurrenceState.olApptNotRecurring)
                        {
                            newSavedConfId = "";
                            newSavedBridgeId = "";
                            newSavedConfType = "";
                            if (!savedProperty)
                            {
                                oldSavedBridgeId = "";
                                oldSavedConfId = "";
                                oldSavedConfType = "";
                            }
                            oldSavedBridgeId = oldBridgeId;
                            oldSavedConfId = oldConfID;
                            oldSavedConfType = oldConfType;
                            newSavedConfId = MMAppt.m_CommonConferenceDetails.m_ConferenceId;
                            newSavedBridgeId = MMAppt.m_BridgeDetails.m_BridgeId;
                            newSavedConfType = MMAppt.m_CommonConferenceDetails.m_Type;
                        }
                        // The type check short-circuits, so a Reservationless conference is never
                        // passed to DeleteConference. A failed delete is only logged; the
                        // localized caption and error text are fetched but not shown here.
                        if (matchingConfIdPresent)
                        {
                            if(oldSavedConfType.ToLower() != "reservationless" && !ocicmdhandler.DeleteConference(oldSavedBridgeId, oldSavedConfId))
                            {
                                m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Unable to deleted conference for Bridge: " + oldBridgeId + "; ConferenceId: " + oldConfID, ocicmdhandler.GetLastError(), LogType.log_error);

                                System.String strCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                                System.String strError = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.ERROR_CONFERENCE_DELETE", "Conference associated with this meeting or appointment could not be deleted.");
                            }
                            else
                            {
                                m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Deleted the confernece associated with the meeting. " +  oldBridgeId + "; ConferenceId: " + oldConfID, "", LogType.log_debug);
                            }
                        }
                        // Example: an unsaved, non-recurring item changing conference reaches this
                        // branch and deletes the old IDs read from the item. A saved one has
                        // skipOldConferenceDelete set at the top and relies on the
                        // matchingConfIdPresent branch instead. A successful delete records the
                        // old and new IDs, and for a master the exceptions tied to the old IDs are
                        // also removed.
                        if (!skipOldConferenceDelete)
                        {
                            if(oldSavedConfType.ToLower() != "reservationless" && !ocicmdhandler.DeleteConference(oldBridgeId, oldConfID))
                            {
                                m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Unable to deleted conference for Bridge: " + oldBridgeId + "; ConferenceId: " + oldConfID, ocicmdhandler.GetLastError(), LogType.log_error);

                                System.String strCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                                System.String strError = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.ERROR_CONFERENCE_DELETE", "Conference associated with this meeting or appointment could not be deleted.");
                            }
                            else
                            {
                                m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Deleted the confernece associated with the meeting. " + oldBridgeId + "; ConferenceId: " + oldConfID, "", LogType.log_debug);
                                oldSavedBridgeId = oldBridgeId;
                                oldSavedConfId = oldConfID;
                                oldSavedConfType = oldConfType;
                                newSavedConfId = MMAppt.m_CommonConferenceDetails.m_ConferenceId;
                                newSavedBridgeId = MMAppt.m_BridgeDetails.m_BridgeId;
                                newSavedConfType = MMAppt.m_CommonConferenceDetails.m_Type;
                                if (recurringState == OlRecurrenceState.olApptMaster)
                                {
                                    if (checkIfExceptionExistAndDelete(oldConfID, oldBridgeId))
                                    {
                                        m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Exceptions deleted - InsertConferenceInvitationText.", "", LogType.log_debug);
                                    }
                                }

                           
                            }
                        }

                    }

                    // Each toolbar that shows this same appointment is told the new moderator PIN.
                    // A failure in one toolbar is logged and the loop goes on to the next.
                    if (m_2003Toolbars!= null)
                    {
                        foreach (IBWToolbar toolbar in m_2003Toolbars)
                        {
                            if (toolbar != null)
                            {
                                MeetMeAppointment appt = toolbar.GetMeetMeAppointment();
                                if (AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(appt.AppointmentItem))
                                {
                                    if (appt.AppointmentItem.Equals(MMAppt.AppointmentItem))
                                    {
                                        try
                                        {
                                            toolbar.OnChangeModeratorPin(MMAppt.m_CommonConferenceDetails.m_ModeratorPin);
                                        }
                                        catch (System.Exception exOnChngModeratorPin)
                                        {
                                            m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Exception while calling OnChangeModeratorPin", "", LogType.log_error);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                
                // The location was not set in the block above, either because the item is new to
                // conferencing or because its location was null. A null location gets just the
                // tag; otherwise the tag is appended after a space, so "Room 4" becomes "Room 4
                // Phone: 5550100, Conference Id: 123456".
                if (!m_confLocation_set_Flag)
                {
                    if (MMAppt.AppointmentItem.Location == null)
                    {
                        MMAppt.AppointmentItem.Location = "";
                        MMAppt.AppointmentItem.Location = m_LocationTag;
                    }
                    else
                    {
                        MMAppt.AppointmentItem.Location = MMAppt.AppointmentItem.Location + " " + m_LocationTag;
                    }
                }
                else
                {
                    if (oldLocation != null && oldLocation != "")
                    {
                        if (m_LocationTag != null && m_LocationTag != "")
                        {
                            // tagvalues[0] is the text before the first colon of the new tag, such
                            // as "Phone", and it marks where the old tag starts inside the old
                            // location.
                            string[] tagvalues = m_LocationTag.Split(':');
                            try
                            {
                                if (oldConfID != "")
                                {
                                    // The old tag is taken to end at the last occurrence of the
                                    // old conference ID's final character. Example: "Room 4 Phone:
                                    // 5550100, Conference Id: 123456" with old ID 123456 gives
                                    // firstindex 7 and lastindex 43, so 37 characters are replaced
                                    // by the new tag and "Room 4 " is kept.
                                    char[] charstr = oldConfID.ToCharArray(0, oldConfID.Length);
                                    string lastchar = charstr[charstr.Length - 1].ToString();
                                    if (oldLocation.Length > tagvalues.Length)
                                    {
                                        int firstindex = oldLocation.IndexOf(tagvalues[0]);
                                        int lastindex = oldLocation.LastIndexOf(lastchar);

                                        int countChars = lastindex - firstindex + 1;

                                        // If the label is not found, IndexOf returns -1 and
                                        // Substring throws; the catch below then falls back to
                                        // appending the new tag after the old location.
                                        string replaceStr = oldLocation.Substring(firstindex, countChars);

                                        oldLocation = oldLocation.Replace(replaceStr, m_LocationTag);
                                        MMAppt.AppointmentItem.Location = oldLocation;
                                    }
                                }
                                else
                                {
                                    MMAppt.AppointmentItem.Location = oldLocation + " " + m_LocationTag;
                                }


                            }
                            catch (System.Exception exlocation)
                            {
                                MMAppt.AppointmentItem.Location = oldLocation + " " + m_LocationTag;
                            }

                        }
                        else
                        {
                            MMAppt.AppointmentItem.Location = oldLocation + " " + m_LocationTag;
                        }

                    }

                    else
                    {
                        // With no previous location text, the location is simply the new tag.
                        MMAppt.AppointmentItem.Location = "";
                        MMAppt.AppointmentItem.Location = m_LocationTag;
                    }
                }


                // The appointment object mirrors whatever location text ended up on the item.
                MMAppt.m_MeetingLocation = MMAppt.AppointmentItem.Location;
                if (callFromCalendar)
                {
                    // The generated invitation replaces the whole body here, so the fallback below
                    // sees that text as oldbody rather than what the user had written.
                    MMAppt.AppointmentItem.Body = MMAppt.m_ConferenceUserDetails.m_Invitation;
                }
                // Fallback for when the in-place dial replacement did not happen: a new item, a
                // missing body, or an old dial line no longer found.
                if (!m_invitation_set_Flag)
                {
                    string generatedInvitationText = MMAppt.m_ConferenceUserDetails.m_Invitation;
                    Boolean isModified = false;
                    string oldbody = MMAppt.AppointmentItem.Body;
                   m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "oldbody :", oldbody, LogType.log_debug);
                    // Only a null body or a body that is exactly one space gets the full formatted
                    // invitation; an empty string goes to the branch below instead.
                    if (oldbody == null || oldbody == " ")
                    {
                        insertFormattedInvitation(ref MMAppt);
                    }
                    else
                    {
                        m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Invitation text already has" , oldbody, LogType.log_debug);
                        Outlook.Inspector invitationInspector = MMAppt.AppointmentItem.GetInspector;
                        Microsoft.Office.Interop.Word.Document invitationEditor = (Microsoft.Office.Interop.Word.Document)invitationInspector.WordEditor;
                        Microsoft.Office.Interop.Word.Range NewRange = invitationEditor.Content;
                        string callMeNowstring = "\n\t" + callMeNowOption + "\n\t" + callMeNowLinkTag + "\n";
                        string callMeNowStringForSecPin = "\n";
                        Microsoft.Office.Interop.Word.Paragraphs bodyParagraphs = invitationEditor.Paragraphs;
                        string replaceStr = null;
                        // Because && binds tighter than ||, and the first alternative implies the
                        // second, this holds exactly when the body contains the join-options tag
                        // and an old conference ID exists.
                        if (oldbody.Contains(m_JoinOptionsTag) && oldDialInURL != "" && oldBridgeExten != "" && oldConfID != "" || oldbody.Contains(m_JoinOptionsTag) && oldConfID != "")
                        {
                            foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                            {
                                if (itemParagraph.Range.Text.Trim() == oldDial)
                                {
                                    Microsoft.Office.Interop.Word.Range range = itemParagraph.Range.Next();
                                    ReplaceRange(range, oldDial, newDial);
                                    break;
                                }
                            }
                            // A call-me-now line is only added when the generated invitation has
                            // the link, the body lacks it, the old host URL differs from the new
                            // link and the feature is not disabled.
                            if (MMAppt.m_ConferenceUserDetails.m_CallMeNowLink != null && generatedInvitationText.Contains(MMAppt.m_ConferenceUserDetails.m_CallMeNowLink) && !oldbody.Contains(MMAppt.m_ConferenceUserDetails.m_CallMeNowLink) && oldHostUrl != newCallMeNowLink && !MMAppt.AppointmentItem.Body.Contains(newCallMeNowLink) && enableCMN != "true")
                            {
                                isModified = true;
                            }

                        }
                        else
                        {
                            // A completely empty body with no previous conference details gets the
                            // new location tag, and the document is cleared before the invitation
                            // block is appended.
                            if (oldbody == "" && oldDialInURL == "" && oldBridgeExten == "" && oldConfID == "")
                            {
                                MMAppt.AppointmentItem.Location = m_LocationTag;
                                NewRange.Select();
                                object start = Missing.Value;
                                object end = Missing.Value;
                                invitationEditor.Application.Selection.Delete(ref start, ref end);
                            }
                            object missingValue = System.Type.Missing;
                            // The appended block is a newline, the invitation tag, a blank line,
                            // the join-options tag, then the tab-indented new dial line, so later
                            // searches for newDial can find it.
                            string invitationBlock = Environment.NewLine + m_InvitationTag + Environment.NewLine + Environment.NewLine + m_JoinOptionsTag + Environment.NewLine + "\t" + newDial + Environment.NewLine;

                            NewRange.InsertAfter(invitationBlock);
                            if (MMAppt.m_ConferenceUserDetails.m_CallMeNowLink != null && generatedInvitationText.Contains(MMAppt.m_ConferenceUserDetails.m_CallMeNowLink) && !oldbody.Contains(MMAppt.m_ConferenceUserDetails.m_CallMeNowLink) && oldHostUrl != newCallMeNowLink && !MMAppt.AppointmentItem.Body.Contains(newCallMeNowLink) && enableCMN != "true")
                            {
                                isModified = true;
                            }
                        }
                        if (isModified)
                        {
                            if (enableCMN != "true")
                            {
                                foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                                {
                                    if (FindAndExecute(itemParagraph.Range, newDial))
                                    {
                                        itemParagraph.Range.InsertAfter(callMeNowstring);
                                        break;
                                    }
                                }
                                Object documentUrl = MMAppt.m_ConferenceUserDetails.m_CallMeNowLink;
                                foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                                {
                                    if (FindAndExecute(itemParagraph.Range, callMeNowLinkTag))
                                    {

                                        Microsoft.Office.Interop.Word.Range range = itemParagraph.Range.Next();
                                        if (FindAndExecute(range, string.Empty))
                                        {
                                            Microsoft.Office.Interop.Word.Hyperlinks rangeHyperlinks = range.Hyperlinks;
                                            object subAddress = Missing.Value;
                                            object screenTip = Missing.Value;
                                            object textToDisplay = Missing.Value;
                                            object target = Missing.Value;
                                            rangeHyperlinks.Add(range, ref documentUrl, ref subAddress, ref screenTip, ref textToDisplay, ref target);
                                            break;
                                        }
                                        range.InsertBefore("\n");
                                        range = range.Previous();
                                        Microsoft.Office.Interop.Word.Hyperlinks hyperlinks = range.Hyperlinks;
                                        object missing1 = Missing.Value;
                                        object missing2 = Missing.Value;
                                        object missing3 = Missing.Value;
                                        object missing4 = Missing.Value;
                                        hyperlinks.Add(range, ref documentUrl, ref missing1, ref missing2, ref missing3, ref missing4);
                                        break;
                                    }
                                }
                            }
                        }
                        // The PIN line goes after the new dial line, unless the body already has
                        // it.
                        if (MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired && !MMAppt.AppointmentItem.Body.Contains(m_SecurityPinTag.Replace("<SECURITY_PIN>", MMAppt.m_OtherConferenceDetails.m_SecurityPin)))
                        {
                            string strSecurityPin = "\t" + m_SecurityPinTag + Environment.NewLine;
                            strSecurityPin = strSecurityPin.Replace("<SECURITY_PIN>", MMAppt.m_OtherConferenceDetails.m_SecurityPin);
                            foreach (Microsoft.Office.Interop.Word.Paragraph itemParagraph in bodyParagraphs)
                            {
                                if (FindAndExecute(itemParagraph.Range, newDial))
                                {
                                    itemParagraph.Range.InsertAfter(strSecurityPin);
                                    break;
                                }
                            }
                        }

                        oldDial = newDial;
                    }
                }
                // The appointment is stamped with the connection settings of this handler.
                MMAppt.m_ConferenceUserDetails.m_Port = m_Port;
                MMAppt.m_ConferenceUserDetails.m_ServerAddress = m_Address;
                MMAppt.m_ConferenceUserDetails.m_UserName = m_UserId;
                m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Invitation text inserted", MMAppt.m_ConferenceUserDetails.m_Invitation, LogType.log_debug);

                //Write into a file for recurring meeting
                if (occurrence)
                {
                    Boolean matchfound;
                    string listFilePath = "";
                    // The list lives at conf\recurrencelist.xml under a fixed folder inside the
                    // roaming application data folder. A missing or zero-length file skips all
                    // bookkeeping, and nothing here creates it.
                    listFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                    listFilePath = Path.Combine(listFilePath, @"DorlaVex\DalsaDex Conferencing Outlook Plugin"); 
                    listFilePath = Path.Combine(listFilePath, "conf");
                    listFilePath = Path.Combine(listFilePath, "recurrencelist.xml");

                    if (File.Exists(listFilePath) && new FileInfo(listFilePath).Length != 0)
                    {
                        List<SeriesList> SeriesLists = Connect.ReadFromXmlFile<List<SeriesList>>(listFilePath);
                        matchfound = false;
                        // A series whose master IDs equal this item's old IDs gets a new exception
                        // entry with the new conference IDs and title, and the file is rewritten
                        // at once; only the first matching series is updated.
                        for (int i = 0; i < SeriesLists.Count; i++)//every group
                        {
                            if (string.Equals(SeriesLists[i].masterConferenceId, oldConfID) && string.Equals(oldBridgeId, SeriesLists[i].masterBridgeId))
                            {
                                matchfound = true;

                                SeriesLists[i].ExceptionLists.Add(new ExceptionList { exceptionBridgeId = MMAppt.m_BridgeDetails.m_BridgeId, exceptionConfId = strConferenceId, exceptionTitle = MMAppt.m_CommonConferenceDetails.m_ConferenceTitle });

                                WriteToXmlFile(listFilePath, SeriesLists, false);
                                break;
                            }
                        }

                        if (!matchfound)
                        {
                            m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "match not found", "add newly", LogType.log_debug);
                            // The occurrence count comes from the item's recurrence pattern and is
                            // stored with any new series entry.
                            int conferenceOccurrenceCount = (MMAppt.AppointmentItem).GetRecurrencePattern().Occurrences;
                            // An empty list is replaced by a list holding one series keyed on the
                            // new conference IDs, with no exceptions yet.
                            if (SeriesLists.Count == 0)
                            {
                                SeriesLists = null;
                                List<SeriesList> newSeriesLists = new List<SeriesList>
                                {   
                                    new SeriesList {   
                                        masterConferenceId = MMAppt.m_CommonConferenceDetails.m_ConferenceId, 
                                        masterBridgeId = MMAppt.m_BridgeDetails.m_BridgeId, 
                                        occurrenceCount = conferenceOccurrenceCount, 
                                        ExceptionLists = null    
                                    }
                                };
                                WriteToXmlFile(listFilePath, newSeriesLists, false);
                            }
                            else
                            {
                                // Otherwise, an exception entry matching the old IDs is swapped
                                // for one with the new IDs, and the file is written after each
                                // swap. break only leaves the inner loop, so matching entries in
                                // later series are swapped too.
                                for (int i = 0; i < SeriesLists.Count; i++)
                                {
                                    List<ExceptionList> listOfExceptions = SeriesLists[i].ExceptionLists;
                                    for (int j = 0; j < listOfExceptions.Count; j++)
                                    {
                                        string oldExceptionConfId = listOfExceptions[j].exceptionConfId;
                                        string oldExceptionBridgeId = listOfExceptions[j].exceptionBridgeId;
                                        if ((string.Equals(oldConfID, oldExceptionConfId) && string.Equals(oldBridgeId, oldExceptionBridgeId)))
                                        {
                                            SeriesLists[i].ExceptionLists.Remove(listOfExceptions[j]);
                                            SeriesLists[i].ExceptionLists.Add(new ExceptionList { exceptionBridgeId = MMAppt.m_BridgeDetails.m_BridgeId, exceptionConfId = strConferenceId, exceptionTitle = MMAppt.m_CommonConferenceDetails.m_ConferenceTitle });
                                            matchfound = true;
                                            WriteToXmlFile(listFilePath, SeriesLists, false);
                                            break;
                                        }
                                    }
                                }
                                // When an exception entry was swapped, the old conference is
                                // deleted on the server. This call is not gated by the login check
                                // used earlier, and a failure is only logged.
                                if (matchfound) //exception,delete
                                {
                                    OCICommandHandler ocicmdhandler = OCICommandHandler.GetInstance();

                                    if (!ocicmdhandler.DeleteConference(oldBridgeId, oldConfID))
                                    {
                                        m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Unable to deleted conference for Bridge: " + oldBridgeId + "; ConferenceId: " + oldConfID, ocicmdhandler.GetLastError(), LogType.log_error);

                                        System.String strCaption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                                        System.String strError = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.ERROR_CONFERENCE_DELETE", "Conference associated with this meeting or appointment could not be deleted.");
                                    }
                                    else
                                    {
                                        m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Deleted the confernece associated with the meeting and create new exception " + oldBridgeId + "; ConferenceId: " + oldConfID, "", LogType.log_debug);
                                    }
                                }
                                else
                                {
                                    // With no matching series or exception, the new IDs are added
                                    // as another series.
                                    SeriesLists.Add(new SeriesList { masterConferenceId = MMAppt.m_CommonConferenceDetails.m_ConferenceId, masterBridgeId = MMAppt.m_BridgeDetails.m_BridgeId, occurrenceCount = conferenceOccurrenceCount, ExceptionLists = null });
                                    WriteToXmlFile(listFilePath, SeriesLists, false);
                                }
                            }
                        }
                    }
                }
			}

			catch (System.Exception ex)
			{
				// Every failure lands here and is logged at debug level with the stack trace. Any
				// edits already made to the item stay in place, and the caller gets no sign of the
				// failure.
				m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText Exception",ex.StackTrace, ex.Message, LogType.log_debug);
			}
		}

	}
}
