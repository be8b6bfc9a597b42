using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using System.Resources;
using System.Net.NetworkInformation;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Linq;

using System.Xml.Schema;

using System.Xml.XPath;
using System.Reflection;


namespace LorraLin
{
    /////////////////////////////////////
    // Class Definition
    /////////////////////////////////////
    
    /// <summary>
    /// Handles user events for a conference appointment
    /// </summary>
    public partial class UserEventHandler
    {
           /// <summary>
           /// MMAppt carries both the Outlook item and the new conference details. occurrence true
           /// turns on the series bookkeeping at the end, and callFromCalendar true replaces the
           /// body with the invitation text before the dial-string check. The catch at the end logs
           /// any exception at debug level, so callers never see one, and whatever body or location
           /// edits were already made stay on the item.
           /// </summary>
           public void InsertConferenceInvitationTextNoWord(ref MeetMeAppointment MMAppt, string callMeNowLink, bool occurrence = false, bool callFromCalendar = false)
           {

            try
            {
                m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Entered", "", LogType.log_debug);

                // This is computed once, before the user properties are cleared further down, so
                // every later test of this flag still sees the item as it arrived.
                Boolean bIsMeetMeConferenceAppointment = AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(MMAppt.AppointmentItem);
                Boolean skipOldConferenceDelete = false;
                Boolean saveFlag = false;
                Boolean boolSaveMeeting = false;
                Outlook.UserProperty saveProp;
                ////////////
                saveProp = MMAppt.AppointmentItem.UserProperties.Find("SavedProperty");

                // The saved flag is set only when the property value equals the exact string
                // "true". object.Equals uses the value's own Equals, so a Boolean true or the
                // string "True" leaves the flag false.
                if (!(saveProp == null))
                {
                    if (object.Equals(saveProp.Value, "true"))
                    {
                        saveFlag = true;
                    }
                }


                if(bIsMeetMeConferenceAppointment)
                {
                    if (saveFlag == true)
                    {
                        // For a saved master or non-recurring meeting, this keeps the delete of the
                        // old (stored) conference further down from running.
                        if (MMAppt.AppointmentItem.RecurrenceState == OlRecurrenceState.olApptMaster || MMAppt.AppointmentItem.RecurrenceState == OlRecurrenceState.olApptNotRecurring) 
                        {
                            skipOldConferenceDelete = true;
                        }
                    }
                }

                // This is decided before any saved field is reset or overwritten. It uses the
                // oldSavedConfId left by an earlier call, and it later makes the method delete the
                // conference held in the oldSaved* fields.
                if (saveFlag == true && oldSavedConfId != "")
                {
                    boolSaveMeeting = true;
                }
                // For an item that was never saved, the ids remembered from earlier calls are
                // dropped, so that no stored conference is deleted for it. The newSaved* fields
                // are cleared on every call.
                if (saveFlag == false)
                {
                    oldSavedBridgeId = "";
                    oldSavedConfId = "";
                    oldSavedConfType = "";
                 }
                newSavedBridgeId = "";
                newSavedConfId = "";
                newSavedConfType = "";

                if (null == MMAppt)
                {
                    m_Logger.LogEvent("UserEventHandler::OnReservationlessConferenceClick", "Invalid parameter", "MeetMeAppointment is null", LogType.log_information);
                    return;
                }
                m_Logger.LogEvent("UserEventHandler::OnReservationlessConferenceClick", "Enter", "Conference Title: " + MMAppt.m_CommonConferenceDetails.m_ConferenceTitle, LogType.log_debug);

                // Default Values
                string old_conf_phone = "";
                // Each of these stays empty when the item is not a conference appointment, so the
                // template replacements below then put empty text where the old values would go.
                string old_conf_type = "";
                string old_conf_bridgeid = "";
                string old_conf_confid = "";
                string old_country_code = "";
                string old_national_prefix = "";
                string conf_invitation = "";
                string conf_location = "";
                string conf_SecurityPin = "";
                ////////////
                string old_conf_extension = "";
                string launch_client = "";

                if (bIsMeetMeConferenceAppointment)
                {
                    // These properties describe the conference currently written into the item.
                    // They must be read here, before the helper at the RemoveAllUserProperties
                    // call runs on the same item.
                    conf_invitation = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMINVITATION");
                    conf_SecurityPin = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMSECPIN");
                    conf_location = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "APPOINTMENTLOCATION");
                    string conf_modkey = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMCONFMODKEY");
                    string conf_modkey_encrpt = BWEncryptDecrypt.EncryptString(conf_modkey, "ENCRYPTION_KEY_PLACEHOLDER");
                    old_conf_confid = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMCONFID");
                    old_conf_phone = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMBRIDGEPHONE");
                    old_country_code = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMBRIDGECOUNTRYCODE");
                    old_national_prefix = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMBRIDGENATIONALPREFIX");
                    old_conf_type = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMCONFTYPE");
                    old_conf_bridgeid = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMBRIDGEID");
                    //
                    // Format the phone number as per the rules
                    //
                    old_conf_phone = GetFormattedPhoneNumber(old_conf_phone, old_country_code, old_national_prefix);
                    old_conf_extension = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMBRIDGEEXTN");
                    launch_client = AppointmentItemPropertiesHelper.GetUserPropertyValue(MMAppt.AppointmentItem, "MMLAUNCHMODCLIENT");
                }

                // Only null counts as unset, so the first call fixes initialConfID and
                // initialBridgeID, even to empty strings, and later calls keep those values.
                if(initialConfID == null)
                {
                    initialConfID = old_conf_confid;
                    initialBridgeID = old_conf_bridgeid;
                }
                if (bIsMeetMeConferenceAppointment &&
                    MMAppt.AppointmentItem.Body != null)
                {
                    // This runs only for a conference appointment with a non-null body, after
                    // every MM property the method needs has been copied into locals.
                    oldApptItem = MMAppt;
                    AppointmentItemPropertiesHelper.RemoveAllUserProperties(MMAppt.AppointmentItem);
                }


                // A location the user typed takes precedence over the stored APPOINTMENTLOCATION
                // value. A null Location also passes this test, and the null check in the location
                // logic below handles that case.
                if (MMAppt.AppointmentItem.Location != "")
                {
                    conf_location = MMAppt.AppointmentItem.Location;                         
                }

                /////update properties/////////

                //set the local call me now link so that it can be inserted
                m_CallMeNowLink = callMeNowLink;
                string disable_callmenow_link_flag = "";
                // Only the exact value "true" disables the call-me-now link handling. A missing
                // key or any other value leaves it enabled.
                if (m_Properties.ContainsKey("disable.callmenow.link"))
                {
                disable_callmenow_link_flag = m_Properties["disable.callmenow.link"];
                }

                // Titles are not supposed to be changed from Outlook for Reservationless conferences. 
                // BroadWorks Plugin displays Reservationless in the titles.
                if (MMAppt.m_CommonConferenceDetails.m_Type.CompareTo("Reservationless") != 0)
                {
                    // The item's subject is set from the conference title only for
                    // non-Reservationless types, and m_MeetingSubject then copies whatever subject
                    // the item ends up with.
                    MMAppt.AppointmentItem.Subject = MMAppt.m_CommonConferenceDetails.m_ConferenceTitle;
                }
                MMAppt.m_MeetingSubject = MMAppt.AppointmentItem.Subject;
                GetFormattedInvitation(ref MMAppt);

                MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.PHONE_TAG", "Phone");
                MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.CONFERENCE_ID_TAG", "Conference Id");

               m_LocationTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.LOCATION_TAG", "Phone: %p, Conference Id: %c");

                // The %p, %c and %x placeholders are first turned into angle-bracket tokens and
                // then filled in below. For example, with the default template, phone "555 0100"
                // and id "123456", the result is "Phone: 555 0100, Conference Id: 123456". That
                // template has no %x, so the extension does not appear.
                m_LocationTag = m_LocationTag.Replace("%p", "<CONFERENCE_PHONE_NUMBER>");
                m_LocationTag = m_LocationTag.Replace("%c", "<CONFERENCE_ID>");
                m_LocationTag = m_LocationTag.Replace("%x", "<BRIDGE_EXTENSION>");
                // The default_* values describe the new conference and the old_* values describe
                // the conference read from the item. Every body edit below searches for text built
                // from the old values and replaces it with text built from the new ones.
                string default_phone = GetFormattedPhoneNumber(MMAppt.m_BridgeDetails.m_BridgePhone, MMAppt.m_BridgeDetails.m_CountryCode, MMAppt.m_BridgeDetails.m_NationalPrefix);
                string default_confid = MMAppt.m_CommonConferenceDetails.m_ConferenceId;

                string bridge_extension = MMAppt.m_BridgeDetails.m_BridgeExtension;

                if (m_LocationTag != null)
                {
                    
                    // A missing extension falls back to the bridge extension of the command
                    // handler singleton's current appointment. If that is also null, the extension
                    // token is removed from the location.
                    if (bridge_extension == null)
                    {
                        OCICommandHandler ociCommandHandler = OCICommandHandler.GetInstance();
                        bridge_extension = ociCommandHandler.getMeetMeAppt().m_BridgeDetails.m_BridgeExtension;
                    }

                    m_LocationTag = m_LocationTag.Replace("<CONFERENCE_PHONE_NUMBER>", default_phone);
                    m_LocationTag = m_LocationTag.Replace("<CONFERENCE_ID>", default_confid);
                    if (bridge_extension != null)
                    {
                        m_LocationTag = m_LocationTag.Replace("<BRIDGE_EXTENSION>", bridge_extension);
                    }

                    else
                    {
                        m_LocationTag = m_LocationTag.Replace("<BRIDGE_EXTENSION>", "");    
                    }

                }

                bool bLocation = false;
                bool bDial = false;

                // newCallMeNowLink comes from the conference details, not from the callMeNowLink
                // parameter. The parameter is kept only in m_CallMeNowLink.
                string callMeNowOption = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.CALL_ME_OPTION_TAG",CONFERENCE_CALL_ME_OPTION_TAG);
                string callMeNowLinkTag = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Conference.CALL_ME_NOW_LINK_TAG", CONFERENCE_CALL_ME_NOW_LINK_TAG);
                String newCallMeNowLink = MMAppt.m_ConferenceUserDetails.m_CallMeNowLink;
                ////////////////////////

                //// Added to reconstruct the dial in numbers since the widget addition authentication was changing to "MANDATORY"

                string modified_dial_tag = m_DialTag;
                // This rebuilds the exact dial line the previous conference produced, so it can be
                // found in the body. For example, if m_DialTag were "Dial
                // <CONFERENCE_PHONE_NUMBER> id <CONFERENCE_ID>" with old id 111 and new id 222,
                // this gives "Dial 5550100 id 111", the default version gives "... id 222", and
                // the dial-tag replacement swaps the first for the second.
                modified_dial_tag = modified_dial_tag.Replace("<CONFERENCE_PHONE_NUMBER>", old_conf_phone);
                modified_dial_tag = modified_dial_tag.Replace("<CONFERENCE_ID>", old_conf_confid);
                modified_dial_tag = modified_dial_tag.Replace("<BRIDGE_EXTENSION>", old_conf_extension);
                //////////////////////////////////

                string default_dial_tag = m_DialTag;
                // When bridge_extension is null, String.Replace with a null new value removes the
                // extension token, so the new dial line simply has no extension.
                default_dial_tag = default_dial_tag.Replace("<CONFERENCE_PHONE_NUMBER>", default_phone);
                default_dial_tag = default_dial_tag.Replace("<CONFERENCE_ID>", default_confid);
                default_dial_tag = default_dial_tag.Replace("<BRIDGE_EXTENSION>", bridge_extension);

                string securityPin = MMAppt.m_OtherConferenceDetails.m_SecurityPin;
                
                // Body and location rewriting happens only for items that already carry a
                // conference. Any other item goes straight to the location and invitation logic
                // after this block, with bLocation and bDial both false.
                if (bIsMeetMeConferenceAppointment)
                {
                    // A non-null location is replaced wholesale by the new tag. Setting bLocation
                    // sends the later location logic to the branch that splices the tag into
                    // conf_location.
                    if (MMAppt.AppointmentItem.Location != null)
                    {
                        MMAppt.AppointmentItem.Location = m_LocationTag;
                        bLocation = true;
                    }

                    Boolean oldDialFlag = false;
                    Boolean oldCallMeNowLinkFound = false;
                    Boolean securityPinPreset = false;
                    Boolean replaceJoinOption = false;

                    if (MMAppt.AppointmentItem.Body != null)
                    {
                        // This needs the old dial line exactly as the old values generate it. If
                        // the user edited that text, no dial replacement happens, bDial stays
                        // false and a full invitation is appended further down.
                        oldDialFlag = MMAppt.AppointmentItem.Body.Contains(modified_dial_tag);

                        //To check if the callmenow has the old callme now link
                        oldCallMeNowLinkFound = false;
                        // launch_client is the call-me-now link stored on the item for the
                        // previous conference, and finding it in the body marks the old link as
                        // present. When links are disabled this stays false.
                        if(launch_client != "" && disable_callmenow_link_flag != "true")
                        {

                        oldCallMeNowLinkFound = MMAppt.AppointmentItem.Body.Contains(launch_client);
                        }
                        // The PIN bookkeeping below applies when either the new or the old
                        // conference type is exactly "Reservationless".
                        if (MMAppt.m_CommonConferenceDetails.m_Type.CompareTo("Reservationless") == 0 ||
                            old_conf_type.CompareTo("Reservationless") == 0
                            )
                        {
                            securityPinPreset = true;
                        }
                        #region SecurityPinCheck
                        if (securityPinPreset)
                        {
                            // conf_SecurityPin ends up as the PIN text currently in the body. That
                            // is the new PIN if it already appears there, or otherwise the PIN
                            // remembered from the previous call. For example, a call with PIN 4321
                            // that is not yet in the body stores 4321; a later call with PIN 9876
                            // then finds 4321 in the body, uses it as conf_SecurityPin and stores
                            // 9876.
                            if (!string.IsNullOrEmpty(securityPin) && MMAppt.AppointmentItem.Body.Contains(securityPin))
                            {
                                conf_SecurityPin = securityPin;
                            }
                            else
                            {
                                // The remembered tag is cleared once it has been consumed. The
                                // next statement then stores the current PIN, if any, for the
                                // following call.
                                if (oldSecurityPinTag != "" && MMAppt.AppointmentItem.Body.Contains(oldSecurityPinTag))
                                {
                                    conf_SecurityPin = oldSecurityPinTag;
                                    oldSecurityPinTag = "";
                                }
                                if (securityPin != "")
                                {
                                    oldSecurityPinTag = securityPin;
                                }

                            }
                        }
                        #endregion SecurityPinCheck
                        #region if security pin not required
                        if (MMAppt.AppointmentItem.Body != null)
                        {
                            // When no PIN is required, the PIN line built from the PIN found in
                            // the body is removed. The test looks for the literal text "Security
                            // PIN", so a PIN label without those words skips this removal.
                            if (MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired == false)
                            {
                                string newBody = "";
                                string oldBody = MMAppt.AppointmentItem.Body;

                                String new_security_pin = m_SecurityPinTag;
                                new_security_pin = new_security_pin.Replace("<SECURITY_PIN>", conf_SecurityPin);
                                if (oldBody.Contains("Security PIN"))
                                {
                                    newBody = oldBody.Replace(new_security_pin, string.Empty);
                                    // In Multiline mode ^\s+$ matches a line made only of
                                    // whitespace, and the trailing [\r\n]* eats its line break.
                                    // Every blank line in the body is therefore removed, after
                                    // which line breaks are added back only after the old dial
                                    // line and the invitation tag.
                                    newBody = System.Text.RegularExpressions.Regex.Replace(newBody, @"^\s+$[\r\n]*", string.Empty, System.Text.RegularExpressions.RegexOptions.Multiline);
                                    newBody = newBody.Replace(modified_dial_tag, modified_dial_tag + Environment.NewLine);
                                    newBody = newBody.Replace(m_InvitationTag, m_InvitationTag + Environment.NewLine);
                                    MMAppt.AppointmentItem.Body = newBody;

                                }
                            }

                            // A PIN is required but none was found in the body. If the body has no
                            // "Security PIN" text, a tab-indented PIN line is inserted right after
                            // the old dial line. replaceJoinOption then makes the call-me-now
                            // block go after that PIN line instead of after the dial line.
                            if (MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired == true && conf_SecurityPin == "")
                            {
                                string securityCheck = "\t" + m_SecurityPinTag + Environment.NewLine;
                                securityCheck = securityCheck.Replace("<SECURITY_PIN>", MMAppt.m_OtherConferenceDetails.m_SecurityPin);

                                string newBody = "";
                                string oldBody = MMAppt.AppointmentItem.Body;
                                if (!oldBody.Contains("Security PIN"))
                                {
                                    // A security PIN is now required but the body has none yet,
                                    // so it is added after the dial string
                                    String new_security_pin_line = "\t" + m_SecurityPinTag;
                                    new_security_pin_line = new_security_pin_line.Replace("<SECURITY_PIN>", MMAppt.m_OtherConferenceDetails.m_SecurityPin);
                                    newBody = oldBody.Replace(modified_dial_tag, modified_dial_tag + "\n" + new_security_pin_line);
                                    MMAppt.AppointmentItem.Body = newBody;
                                    replaceJoinOption = true;
                                }
                            }

                            //This is to check whether the security pin is present.
                            if (MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired == true && conf_SecurityPin != "")
                            {
                                // The PIN is required and one was found in the body, so the found
                                // PIN is replaced by the new one. Every occurrence of those digits
                                // anywhere in the body is swapped, for example each 4321 becomes
                                // 9876.
                                string securityCheck = "\t" + m_SecurityPinTag + Environment.NewLine;
                                securityCheck = securityCheck.Replace("<SECURITY_PIN>", MMAppt.m_OtherConferenceDetails.m_SecurityPin);


                                string newBody = "";
                                string oldBody = MMAppt.AppointmentItem.Body;
                                if (oldBody.Contains("Security PIN"))
                                {
                                    newBody = oldBody.Replace(conf_SecurityPin, securityPin);
                                    MMAppt.AppointmentItem.Body = newBody;
                                    replaceJoinOption = true;
                                }
                                // The new PIN is remembered so that the next call can find it in
                                // the body through the SecurityPinCheck logic above.
                                oldSecurityPinTag = securityPin;

                                

                            }
                            if (securityPin != "")
                            {
                                // This removal runs only for Reservationless PIN handling when
                                // nothing was replaced above and the remembered tag equals the
                                // current PIN, which is the case right after the PIN was stored
                                // earlier in this call. It removes the PIN line built from
                                // conf_SecurityPin, using the same blank-line cleanup as above.
                                if (securityPinPreset && replaceJoinOption == false && oldSecurityPinTag == securityPin)
                                {
                                    // To remove the securitypin
                                    string newBody = "";
                                    string oldBody = MMAppt.AppointmentItem.Body;
                                    ///////////
                                    String new_security_pin = "\t" + m_SecurityPinTag + Environment.NewLine;
                                    new_security_pin = new_security_pin.Replace("<SECURITY_PIN>", MMAppt.m_OtherConferenceDetails.m_SecurityPin);

                                    /////////

                                    String new_security_check = m_SecurityPinTag;
                                    new_security_check = new_security_check.Replace("<SECURITY_PIN>", conf_SecurityPin);

                                    ///////////
                                    if (oldBody.Contains("Security PIN"))
                                    {
                                        newBody = oldBody.Replace(new_security_check, string.Empty);
                                        newBody = System.Text.RegularExpressions.Regex.Replace(newBody, @"^\s+$[\r\n]*", string.Empty, System.Text.RegularExpressions.RegexOptions.Multiline);
                                        newBody = newBody.Replace(modified_dial_tag, modified_dial_tag + Environment.NewLine);
                                        newBody = newBody.Replace(m_InvitationTag, m_InvitationTag + Environment.NewLine);
                                        MMAppt.AppointmentItem.Body = newBody;

                                    }

                                }

                            }

                        }
                        #endregion SecurityPinCheck 

                        #region To DialTag Replace

                        // Setting bDial marks the dial line as already updated in place, which
                        // keeps the full invitation from being appended again in the !bDial block
                        // below.
                        if (oldDialFlag)
                        {
                            string newBody = "";
                            string oldBody = MMAppt.AppointmentItem.Body;
                            if (oldDialFlag)
                            {
                                newBody = oldBody.Replace(modified_dial_tag, default_dial_tag);
                                MMAppt.AppointmentItem.Body = newBody;
                            }
                            bDial = true;
                        }
                        #endregion DialTagReplace
                        //Replace Call Me Now Link with new link                      
                        #region CallMeNow
                        //CASE 1: If the old tag exists in the body and  there is a new link then create a new string with the new link and the body for the new link
                        if(oldCallMeNowLinkFound && newCallMeNowLink != null && disable_callmenow_link_flag != "true")
                        {
                            // Replace with new null string
                            string newBody = "";
                            // The old link is swapped only when the body contains the constant
                            // CONFERENCE_CALL_ME_NOW_LINK_TAG text, not the localized label. Every
                            // occurrence of the old link is replaced by the new one.
                            string oldBody = MMAppt.AppointmentItem.Body;
                            if (oldBody.Contains(CONFERENCE_CALL_ME_NOW_LINK_TAG))
                            {
                                newBody = oldBody.Replace(launch_client, newCallMeNowLink);
                                MMAppt.AppointmentItem.Body = newBody;
                                oldCallMeNowLinkFound = true;
                            }

                        }
                       else if (!oldCallMeNowLinkFound && newCallMeNowLink != null && disable_callmenow_link_flag == "true")
                        { 
                            // Links are disabled, so oldCallMeNowLinkFound is always false here.
                            // Both spacings of the label and old link are removed, together with
                            // the option heading.
                            String	oldBodyCheck = callMeNowLinkTag + " " + launch_client;
                            string oldBodyCheckNoSpace = callMeNowLinkTag + launch_client;
                            
                            string newBody = "";
                            string oldBody = MMAppt.AppointmentItem.Body;
                            
                            if (oldBody.Contains(oldBodyCheck))
                            {
                                
                                newBody = oldBody.Replace(oldBodyCheck, "");
				                newBody = newBody.Replace(callMeNowOption, "");
                                MMAppt.AppointmentItem.Body = newBody;


                            }
                               
                             if (oldBody.Contains(oldBodyCheckNoSpace))
                              {
                                  
                                 newBody = oldBody.Replace(oldBodyCheckNoSpace, "");
				                 newBody = newBody.Replace(callMeNowOption, "");
                                 MMAppt.AppointmentItem.Body = newBody;
							  }
                            oldCallMeNowLinkFound = false;

                        }


               //CASE 2: If the old tag does not exists in the body and there is a new link then insert the new string before the dial in no. so tat it s visible

           
                        if (!oldCallMeNowLinkFound && newCallMeNowLink!=null && newCallMeNowLink != "" && disable_callmenow_link_flag != "true" && replaceJoinOption == false)
                            {
                                //Insert the new string before the dial in numbers.
                                string newStringInsert = "\n\t" + callMeNowOption + "\n\t" + callMeNowLinkTag + " " + newCallMeNowLink + "\n";
                                System.Object unused = System.Type.Missing;
                                string newBody = "";
                                string oldBody = MMAppt.AppointmentItem.Body;

                                // The call-me-now block is "\n\t" + option + "\n\t" + label + " "
                                // + link + "\n", and it is inserted right after the new dial line.
                                // It goes in only when the body lacks the constant link tag. If
                                // the new dial line is not in the body, Replace changes nothing.
                                if (!oldBody.Contains(CONFERENCE_CALL_ME_NOW_LINK_TAG))
                                {
                                    newBody = oldBody.Replace(default_dial_tag, default_dial_tag + newStringInsert);
                                    MMAppt.AppointmentItem.Body = newBody;
                                }

                            }

                       else  if (!oldCallMeNowLinkFound && newCallMeNowLink != null && newCallMeNowLink != "" && disable_callmenow_link_flag != "true")
                        {
                            // This is reached when the branch above failed only because
                            // replaceJoinOption is set. The same block is then placed after the
                            // PIN line built from the current PIN, so the link follows the PIN
                            // that was just inserted or updated.
                            if (replaceJoinOption == true)
                                {
                                    //Insert the new string before the dial in numbers.
                                    string newStringInsert = "\n\t" + callMeNowOption + "\n\t" + callMeNowLinkTag + " " + newCallMeNowLink + "\n";
                                    System.Object unused = System.Type.Missing;
                                    string newBody = "";
                                    string oldBody = MMAppt.AppointmentItem.Body;

                                    if (!oldBody.Contains(CONFERENCE_CALL_ME_NOW_LINK_TAG))
                                    {
                                        string securityPinLine = m_SecurityPinTag.Replace("<SECURITY_PIN>", securityPin);
                                        newBody = oldBody.Replace(securityPinLine, securityPinLine + newStringInsert);
                                        MMAppt.AppointmentItem.Body = newBody;
                                    }

                                }

                            }
                            // CAse 3: If old tag is there and the default string is null then delete the old string
                            if (oldCallMeNowLinkFound && newCallMeNowLink == null)
                            {
                                // Delete the  string containing the call me now link before the dial in numbers.
                                String oldBodyCheck = callMeNowLinkTag + " " + launch_client;
                                // Both spacings are tried because the label may have been written
                                // with or without a space before the link, as in the two insert
                                // formats of this method.
                                String oldBodyCheckNoSpace = callMeNowLinkTag + launch_client;
                          

                                string newBody = "";
                                string oldBody = MMAppt.AppointmentItem.Body;

                            
                                if (oldBody.Contains(oldBodyCheck))
                                {
                                    newBody = oldBody.Replace(oldBodyCheck, "");
			                        newBody = newBody.Replace(callMeNowOption, "");
                                    MMAppt.AppointmentItem.Body = newBody;


                                }
                               
                             if (oldBody.Contains(oldBodyCheckNoSpace))
                                {
                                   
                                    newBody = oldBody.Replace(oldBodyCheckNoSpace, "");
			                        newBody = newBody.Replace(callMeNowOption, "");
                                    MMAppt.AppointmentItem.Body = newBody;
							   }
                                oldCallMeNowLinkFound = false;

                            }



                        #endregion CallMeNow
                    }

                    else
                    {
                        bDial = false;
                    }

                    #region Existing_DeleteConfLogic


                    // Server-side deletion and the saved-id updates happen only while the command
                    // handler singleton is logged in. Otherwise the previous conference is left on
                    // the server.
                    OCICommandHandler ociCommandHandler = OCICommandHandler.GetInstance();

                    if (ociCommandHandler.IsLoggedIn())
                    {
                        m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Delete", "Conference : ?" + MMAppt.m_CommonConferenceDetails.m_ConferenceTitle, LogType.log_debug);

                        Outlook.OlRecurrenceState recurrenceState = MMAppt.AppointmentItem.RecurrenceState;
                        m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Recurring appointment", recurrenceState.ToString(), LogType.log_debug);

                        // Editing a single occurrence or an exception never deletes the series
                        // conference here. The occurrence bookkeeping at the end of the method
                        // handles those.
                        if (recurrenceState == Outlook.OlRecurrenceState.olApptOccurrence ||
                            recurrenceState == Outlook.OlRecurrenceState.olApptException)
                        {
                            m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Recurring appointment modified for single occurence - Delete conference will not be called", recurrenceState.ToString(), LogType.log_debug);
                            skipOldConferenceDelete = true;
                        }

                        // For a plain or master appointment, the fields end up holding this call's
                        // old ids read from the item and the new ids from the conference details.
                        // A later call uses them for its boolSaveMeeting test and its deletions.
                        if (recurrenceState == Outlook.OlRecurrenceState.olApptNotRecurring ||
                            recurrenceState == Outlook.OlRecurrenceState.olApptMaster)
                        {
                            newSavedConfId = ""; 
                            newSavedBridgeId = ""; 
                            newSavedConfType = "";
                            if (saveFlag == false)
                            {  
                                oldSavedBridgeId = "";
                                oldSavedConfId = "";
                                oldSavedConfType = "";
                            }
                            oldSavedBridgeId = old_conf_bridgeid;
                            oldSavedConfId = old_conf_confid;
                            oldSavedConfType = old_conf_type;
                            newSavedConfId = MMAppt.m_CommonConferenceDetails.m_ConferenceId;
                            newSavedBridgeId = MMAppt.m_BridgeDetails.m_BridgeId;
                            newSavedConfType = MMAppt.m_CommonConferenceDetails.m_Type;

                        }

                        // This uses the oldSaved* fields as they stand now. For a plain or master
                        // item they were just set to the ids read from the item. Reservationless
                        // conferences, compared case-insensitively, are never deleted. A failure
                        // is logged with the handler's last error and the method carries on.
                        if (boolSaveMeeting == true)
                        {
                            if (oldSavedConfType.ToLower() != "reservationless" && !ociCommandHandler.DeleteConference(oldSavedBridgeId, oldSavedConfId))
                            {
                                m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Unable to deleted conference for Bridge: " + old_conf_bridgeid + "; ConferenceId: " + old_conf_confid, ociCommandHandler.GetLastError(), LogType.log_error);

                                String title = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                                String warningUser = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.ERROR_CONFERENCE_DELETE", "Conference associated with this meeting or appointment could not be deleted.");

                            }
                            else
                            {
                                m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Deleted the confernece associated with the meeting. " + old_conf_bridgeid + "; ConferenceId: " + old_conf_confid, "", LogType.log_debug);
                            }
                        }
                        
                        // The conference whose ids were read from the item is deleted unless it
                        // was skipped for a saved plain or master item, or for an occurrence or
                        // exception. The type test uses oldSavedConfType, so a Reservationless
                        // type stored there prevents the delete.
                        if (skipOldConferenceDelete == false)
                        {
                            // bIsMeetMeConferenceAppointment true indicates that a conference has already been connected with this meeting
                            // Inorder to delete a conference it needs to be connected. So we are doing the oci connection as mentioned above.
                            if (oldSavedConfType.ToLower() != "reservationless" && !ociCommandHandler.DeleteConference(old_conf_bridgeid, old_conf_confid))
                            {

                                m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Unable to deleted conference for Bridge: " + old_conf_bridgeid + "; ConferenceId: " + old_conf_confid, ociCommandHandler.GetLastError(), LogType.log_error);

                                String title = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                                String warningUser = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.ERROR_CONFERENCE_DELETE", "Conference associated with this meeting or appointment could not be deleted.");
                            }

                            else
                            {
                                m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Deleted the confernece associated with the meeting. " + old_conf_bridgeid + "; ConferenceId: " + old_conf_confid, "", LogType.log_debug);

                                oldSavedBridgeId = old_conf_bridgeid;
                                oldSavedConfId = old_conf_confid;
                                oldSavedConfType = old_conf_type;
                                newSavedConfId = MMAppt.m_CommonConferenceDetails.m_ConferenceId;
                                newSavedBridgeId = MMAppt.m_BridgeDetails.m_BridgeId;
                                newSavedConfType = MMAppt.m_CommonConferenceDetails.m_Type;
                                // Only after a successful delete of a master conference are the
                                // old master ids passed to checkIfExceptionExistAndDelete, with a
                                // log entry when it returns true.
                                if (recurrenceState == Outlook.OlRecurrenceState.olApptMaster)
                                {
                                    if (checkIfExceptionExistAndDelete(old_conf_confid, old_conf_bridgeid))
                                    {
                                        m_Logger.LogEvent("UserEventHandler::OnConferenceModified", "Exceptions deleted - InsertConferenceInvitationText.", "", LogType.log_debug);

                                    }
                                }
                            }
                        }


                    }

                    // Every toolbar showing this same Outlook item as a conference gets the new
                    // moderator PIN. An exception from one toolbar is logged and the loop goes on
                    // to the rest.
                    if (m_2003Toolbars != null)
                    {
                        foreach (IBWToolbar toolbar in m_2003Toolbars)
                        {
                            if (toolbar != null)
                            {
                                MeetMeAppointment mmAppt = toolbar.GetMeetMeAppointment();

                                if (AppointmentItemPropertiesHelper.IsMeetMeConferenceAppointment(mmAppt.AppointmentItem) &&
                                    mmAppt.AppointmentItem.Equals(MMAppt.AppointmentItem))
                                {
                                    try
                                    {
                                        toolbar.OnChangeModeratorPin(MMAppt.m_CommonConferenceDetails.m_ModeratorPin);
                                    }
                                    catch (System.Exception)
                                    {
                                        m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Exception while calling OnChangeModeratorPin", "", LogType.log_error);
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
                
                #region LocalizedtextLogic

                
                // bLocation is false when the item was not a conference or its location was null.
                // A null location becomes the new tag, and an existing one gets the tag appended
                // after a space.
                if (!bLocation)
                {
                    if (@MMAppt.AppointmentItem.Location == null)
                    {

                        MMAppt.AppointmentItem.Location = "";
                        MMAppt.AppointmentItem.Location = m_LocationTag;
                    }
                    else
                    {

                        MMAppt.AppointmentItem.Location += " " + m_LocationTag;
                    }

                }
                else if (conf_location != null && conf_location != "")
                {
                    // The old location tag inside conf_location is spliced out and replaced. The
                    // guard compares the location's length with the number of colon-separated
                    // pieces of the new tag, which is 2 for the default template.
                    if (m_LocationTag != null && m_LocationTag != "")
                    {
                        String[] tag = m_LocationTag.Split(':');

                        try
                        {
                            if (old_conf_confid != "")
                            {
                                char[] chars = old_conf_confid.ToCharArray(0, old_conf_confid.Length);
                                string lastChar = chars[chars.Length - 1].ToString();
                                if (conf_location.Length > tag.Length)
                                {
                                    // The old tag runs from the first occurrence of the new tag's
                                    // text before its first colon to the last occurrence of the
                                    // old id's final character. For example, "Room 4 Phone:
                                    // 5550100, Conference Id: 111" gives start 7 ("Phone") and end
                                    // at the last "1", and that span is replaced by the new tag.
                                    // If "Phone" is missing, IndexOf returns -1, Substring throws,
                                    // and the catch appends the tag instead.
                                    int startIndex = conf_location.IndexOf(tag[0]);
                                    int endIndex = conf_location.LastIndexOf(lastChar);
                                    int length = endIndex - startIndex + 1;
                                    string oldLocationTag = conf_location.Substring(startIndex, length);
                                    conf_location = conf_location.Replace(oldLocationTag, m_LocationTag);
                                    MMAppt.AppointmentItem.Location = conf_location;
                                }

                            }

                            else
                            {
                                MMAppt.AppointmentItem.Location = conf_location + " " + m_LocationTag;
                            }
                        }

                        catch (System.Exception)
                        {
                            MMAppt.AppointmentItem.Location = conf_location + " " + m_LocationTag;
                        }

                    }
                    else
                    {
                        MMAppt.AppointmentItem.Location = conf_location + " " + m_LocationTag;
                    }
                }
                else
                {
                    // No location was known at all, so the location is just the new tag.
                    MMAppt.AppointmentItem.Location = "";
                    MMAppt.AppointmentItem.Location = m_LocationTag;
                }
            


                MMAppt.m_MeetingLocation = MMAppt.AppointmentItem.Location;
                if (callFromCalendar == true)
                {
                    // Calling from the calendar replaces the body wholesale with the invitation
                    // text, dropping any user text. When bDial is false, that invitation is the
                    // body the next block inspects.
                    MMAppt.AppointmentItem.Body = MMAppt.m_ConferenceUserDetails.m_Invitation;
                }
                // This block runs when no old dial line was updated in place: the item was not a
                // conference, its body was null, or the old dial text was not found.
                if (!bDial)
                {
                    string conf_invite = MMAppt.m_ConferenceUserDetails.m_Invitation;
                    bool replace_join_choice = false;
                    string Outlook_Body = MMAppt.AppointmentItem.Body;
                    m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "oldbody :", Outlook_Body, LogType.log_debug);
                    // An empty-looking body, null or a single space, simply becomes the whole
                    // invitation text.
                    if (Outlook_Body == null || Outlook_Body == " ")
                    {
                        MMAppt.AppointmentItem.Body = conf_invite;
                    }
                    else
                    {
                        // this case is to check if the the invitation is already present
                        m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Invitation text already has", Outlook_Body, LogType.log_debug);
                        //
                        //This line is for adding the callmenow link 
                        string callMeNowString = "\n" + "\t" + callMeNowOption + "\n" + "\t" + callMeNowLinkTag + newCallMeNowLink + "\n";

                        ////////////
                        if ((Outlook_Body.Contains(m_JoinOptionsTag) && old_conf_phone != "" && old_conf_extension != "" && old_conf_confid != "") || (Outlook_Body.Contains(m_JoinOptionsTag) && old_conf_confid != ""))
                        {
                            // Both clauses of the test above need the join-options tag and a
                            // non-empty old conference id, so those decide this branch. oldDial is
                            // the dial line this method wrote on an earlier call, and it is
                            // swapped for the new one.
                            string newBody = MMAppt.AppointmentItem.Body;
                            if (newBody.Contains(oldDial))
                            {
                                newBody = newBody.Replace(oldDial, default_dial_tag);
                                MMAppt.AppointmentItem.Body = newBody;
                            }
                            // The link block is queued only when the invitation has the link, the
                            // body does not, the link differs from the stored one and links are
                            // enabled. The insertion itself happens in the replace_join_choice
                            // block below.
                            if (MMAppt.m_ConferenceUserDetails.m_CallMeNowLink != null && conf_invite.Contains(MMAppt.m_ConferenceUserDetails.m_CallMeNowLink))
                            {
                                if (!(Outlook_Body.Contains(MMAppt.m_ConferenceUserDetails.m_CallMeNowLink)))
                                {
                                    if (launch_client != newCallMeNowLink && !(MMAppt.AppointmentItem.Body.Contains(newCallMeNowLink)) && (disable_callmenow_link_flag != "true"))
                                    {   
                                        replace_join_choice = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (Outlook_Body == "" && old_conf_phone == "" && old_conf_extension == "" && old_conf_confid == "")
                            {
                                MMAppt.AppointmentItem.Body = String.Empty;
                            }
                            System.Object missing = Type.Missing;
                            // The block is a newline, the invitation tag, a blank line, the
                            // join-options tag and then the tab-indented new dial line.
                            string invite = System.Environment.NewLine + m_InvitationTag + System.Environment.NewLine + System.Environment.NewLine;
                            invite += m_JoinOptionsTag + System.Environment.NewLine;
                            invite += "\t" + default_dial_tag + System.Environment.NewLine;

                            if (Outlook_Body != null || Outlook_Body != " ")
                            {
                                // A body without the invitation tag gets the block appended after
                                // a newline. A body that already has the tag is replaced by the
                                // bare block, dropping its other text.
                                if (!Outlook_Body.Contains(m_InvitationTag))
                                {
                                    MMAppt.AppointmentItem.Body = Outlook_Body + System.Environment.NewLine + invite;
                                }
                                else
                                {
                                    MMAppt.AppointmentItem.Body = invite;
                                }
                            }
                            else
                            {
                                
                                MMAppt.AppointmentItem.Body = invite;
                            }
                            if (MMAppt.m_ConferenceUserDetails.m_CallMeNowLink != null && conf_invite.Contains(MMAppt.m_ConferenceUserDetails.m_CallMeNowLink))
                            {
                                //This is added to incorproted the callmenowlink                          
                                if (!(Outlook_Body.Contains(MMAppt.m_ConferenceUserDetails.m_CallMeNowLink)))
                                {
                                    if (launch_client != newCallMeNowLink && !(MMAppt.AppointmentItem.Body.Contains(newCallMeNowLink)) && (disable_callmenow_link_flag != "true"))
                                    {
                                        replace_join_choice = true;
                                    }
                                }
                            }
                        }
                        if(replace_join_choice == true)
                        {
                            string newBody = MMAppt.AppointmentItem.Body;
                            if (!(newBody.Contains(CONFERENCE_CALL_ME_NOW_LINK_TAG)))
                            {
                                newBody = newBody.Replace(default_dial_tag, default_dial_tag + callMeNowString);
                                MMAppt.AppointmentItem.Body = newBody;
                            }
                            
                        }
                        //this is added for the replacement of join options with share invitation incase security pin is true
                        if (MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired)
                        {
                            // When a PIN is required and the body has no "Security PIN" text, the
                            // tab-indented PIN line is inserted after the new dial line.
                            string securityReq = "\t" + m_SecurityPinTag + Environment.NewLine;
                            securityReq = securityReq.Replace("<SECURITY_PIN>", MMAppt.m_OtherConferenceDetails.m_SecurityPin);
                            string newBody = MMAppt.AppointmentItem.Body;
                            if (!newBody.Contains("Security PIN"))
                            {
                                newBody = newBody.Replace(default_dial_tag , default_dial_tag +"\n"+securityReq);
                                MMAppt.AppointmentItem.Body = newBody;

                            }

                        }

                        
                        // The dial line written now is remembered, so that the next call can find
                        // it and replace it through the oldDial check above.
                        oldDial = default_dial_tag;

                    }
                }
 
                // The connection settings are copied into the user details of every appointment
                // that reaches this point, whatever branch was taken above.
                MMAppt.m_ConferenceUserDetails.m_Port = m_Port;
                MMAppt.m_ConferenceUserDetails.m_ServerAddress = m_Address;
                MMAppt.m_ConferenceUserDetails.m_UserName = m_UserId;
                        m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Invitation text inserted", MMAppt.m_ConferenceUserDetails.m_Invitation, LogType.log_debug);
                        #endregion 


                #region Series Meeting
                        // For a single occurrence, the new conference is recorded in
                        // recurrencelist.xml, which lives in a conf folder under the roaming
                        // application data directory.
                        if (occurrence)
                    {
                        Boolean exceptionExist = false;
                        String exceptionsXMLFile = "";
                        exceptionsXMLFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                        exceptionsXMLFile = System.IO.Path.Combine(exceptionsXMLFile, "DorlaVex\\DalsaDex Conferencing Outlook Plugin");

                        exceptionsXMLFile = System.IO.Path.Combine(exceptionsXMLFile, "conf");
                        exceptionsXMLFile = System.IO.Path.Combine(exceptionsXMLFile, "recurrencelist.xml");
                        // A missing or zero-length file means nothing is recorded for this
                        // occurrence.
                        if (System.IO.File.Exists(exceptionsXMLFile) && (new System.IO.FileInfo(exceptionsXMLFile).Length != 0))
                        {
                            List<SeriesList> seriesLists;
                            seriesLists = Connect.ReadFromXmlFile<List<SeriesList>>(exceptionsXMLFile);

                            for (int i = 0; i < seriesLists.Count; i++)
                            {
                                // The series whose master ids equal the ids read from the item
                                // gets a new exception entry with the new bridge id, conference id
                                // and title. The whole list is rewritten and the search stops at
                                // the first match.
                                if (string.Equals(seriesLists[i].masterConferenceId, old_conf_confid) && string.Equals(old_conf_bridgeid, seriesLists[i].masterBridgeId))
                                {
                                    exceptionExist = true;
                                   
                                    seriesLists[i].ExceptionLists.Add(new ExceptionList { exceptionBridgeId = MMAppt.m_BridgeDetails.m_BridgeId, exceptionConfId = default_confid, exceptionTitle = MMAppt.m_CommonConferenceDetails.m_ConferenceTitle});

                                    WriteToXmlFile(exceptionsXMLFile, seriesLists, append: false);
                                    break;
                                }
                            }

                            if (!exceptionExist)
                            {
                                m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "match not found", "add newly", LogType.log_debug);
                                // The occurrence count is read from the item's recurrence pattern
                                // and stored with any series entry created below.
                                int conferenceOccurrenceCount = MMAppt.AppointmentItem.GetRecurrencePattern().Occurrences;

                                // An empty list is replaced by a new file holding one series,
                                // whose master is the new conference and whose exception list is
                                // null.
                                if (seriesLists.Count == 0)
                                {
                                    seriesLists = null;

                                    List<SeriesList> newSeriesLists = new List<SeriesList>
                                { 
                                    new SeriesList
                                    { 
                                      masterConferenceId = MMAppt.m_CommonConferenceDetails.m_ConferenceId, masterBridgeId = MMAppt.m_BridgeDetails.m_BridgeId, occurrenceCount = conferenceOccurrenceCount, ExceptionLists = null
                                     } 
                                };
                                    WriteToXmlFile(exceptionsXMLFile, newSeriesLists, append: false);
                                }
                                else
                                {
                                    // The old ids may belong to an exception recorded earlier
                                    // rather than to a master. A matching entry is removed and
                                    // replaced by one for the new conference, and the file is
                                    // rewritten. The break leaves only the inner loop, so the
                                    // remaining series are still searched.
                                    for (int k = 0; k < seriesLists.Count; k++)
                                    {
                                        List<ExceptionList> listOfExceptions = seriesLists[k].ExceptionLists;
                                        for (int l = 0; l < listOfExceptions.Count; l++)
                                        {
                                            String recurrenceConfID = listOfExceptions[l].exceptionConfId;
                                            String recurrenceBridgeID = listOfExceptions[l].exceptionBridgeId;

                                            if (string.Equals(old_conf_confid, recurrenceConfID) && string.Equals(old_conf_bridgeid, recurrenceBridgeID))
                                            {
                                                seriesLists[k].ExceptionLists.Remove(listOfExceptions[l]);
                                                seriesLists[k].ExceptionLists.Add(new ExceptionList { exceptionBridgeId = MMAppt.m_BridgeDetails.m_BridgeId, exceptionConfId = default_confid, exceptionTitle = MMAppt.m_CommonConferenceDetails.m_ConferenceTitle });
                                                exceptionExist = true;
                                                WriteToXmlFile(exceptionsXMLFile, seriesLists, append: false);
                                                break;
                                            }
                                        }
                                    }

                                    // When an earlier exception entry was replaced, its conference
                                    // is deleted on the server. Unlike the deletes above, this one
                                    // does not check the conference type.
                                    if (exceptionExist)
                                    {
                                        OCICommandHandler ociCommandHandler = OCICommandHandler.GetInstance();

                                        // bIsMeetMeConferenceAppointment true indicates that a conference has already been connected with this meeting
                                        // Inorder to delete a conference it needs to be connected. So we are doing the oci connection as mentioned above.
                                        if (!ociCommandHandler.DeleteConference(old_conf_bridgeid, old_conf_confid))
                                        {
                                            m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Unable to deleted conference for Bridge: " + old_conf_bridgeid + "; ConferenceId: " + old_conf_confid, ociCommandHandler.GetLastError(), LogType.log_error);

                                            String title = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                                            String warningUser = MeetMeLocalizationHelper.GetLocalizedString(ref m_LanguageProperties, "Application.ERROR_CONFERENCE_DELETE", "Conference associated with this meeting or appointment could not be deleted.");

                                        }
                                        else
                                        {
                                            m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText", "Deleted the confernece associated with the meeting and create new exception " + old_conf_bridgeid + "; ConferenceId: " + old_conf_confid, "", LogType.log_debug);
                                        }
                                    }
                                    else
                                    {
                                        // The old ids matched neither a master nor an exception,
                                        // so a new series is added with the new conference as its
                                        // master, and the file is rewritten.
                                        seriesLists.Add(new SeriesList
                                        {
                                            masterConferenceId = MMAppt.m_CommonConferenceDetails.m_ConferenceId,
                                            masterBridgeId = MMAppt.m_BridgeDetails.m_BridgeId,
                                            occurrenceCount = conferenceOccurrenceCount,
                                            ExceptionLists = null
                                        });
                                        WriteToXmlFile(exceptionsXMLFile, seriesLists, append: false);
                                    }
                                }
                            }
                        }
                    }
                    #endregion
            }

            catch (System.Exception e)
            {
                // The stack trace and message are logged at debug level. Edits already made to the
                // item stay, and the saved-id fields keep whatever values they had reached.
                m_Logger.LogEvent("UserEventHandler::InsertConferenceInvitationText Exception", e.StackTrace, e.Message, LogType.log_debug);
            }
        }
    }
}
