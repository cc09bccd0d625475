/*
 * Creates, tags, reads and classifies Outlook appointments that carry an IP Office conference
 * invite. Creation picks a path by Outlook version string and opens a new appointment. It then
 * writes the invite into the appointment's Word body through ComposeInviteText, stores the
 * conference values as named text user properties and may fill the Location. Reading works the
 * other way: GetGaldeviaInviteInfo takes the values from those properties when the invite tag
 * holds the expected marker, and otherwise parses the plain body text for a participant code and
 * web URL. IsGaldeviaAppointment, IsAppointmentHostable and IsAppointmentJoinable each rerun that
 * lookup and leave the result in the shared inviteInfo field.
 */
using System;
using Office = Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Xsl;

namespace CalriRo
{
    public partial class IPOConferenceIntegration
    {
        /// <summary>
        /// These are the names of the text user properties stored on an appointment. The invite
        /// tag's value must equal GaldeviaInviteBookmark for GetGaldeviaInviteInfo to read the
        /// other properties.
        /// </summary>
        public const string GaldeviaInviteTag = "GaldeviaIPOInviteTag";
        public const string GaldeviaInviteBookmark = "GaldeviaIPOInvite";
        public const string GaldeviaHostTag = "GaldeviaIPOHostID";
        public const string GaldeviaAudioConfTag = "GaldeviaIPOMeetingID";
        public const string GaldeviaDIDTag = "GaldeviaIPODID";
        public const string GaldeviaHostCodeTag = "GaldeviaHostCodeTag";
        public const string GaldeviaInviteHostCodeBookmark = "GaldeviaInviteHostCodeBookmark";
        public const string GaldeviaParticipantCodeTag = "GaldeviaParticipantCodeTag";
        public const string GaldeviaInviteParticipantCodeBookmark = "GaldeviaInviteParticipantCodeBookmark";
        public const string GaldeviaHostWebCollabTag = "GaldeviaHostWebCollabTag";
        public const string GaldeviaParticipantWebCollabTag = "GaldeviaParticipantWebCollabTag";
        public const string GaldeviaInviteWebCollabBookmark = "GaldeviaIPOInviteWebCollab";
        public const string BookmarkEndofdoc = @"\endofdoc";
        public const string BookmarkStartofdoc = @"\startofdoc";
        private const string TAB = "	";
        /// <summary>
        /// Holds the last info read by IsGaldeviaAppointment, IsAppointmentHostable or
        /// IsAppointmentJoinable; each call overwrites it, so it reflects only the most recent
        /// appointment checked.
        /// </summary>
        private GaldeviaInviteInfo inviteInfo;
       
        public IPOConferenceIntegration()
        {
            
        }

        public Outlook.AppointmentItem CreateIPOConference()
        {
            // Dispatches on the Outlook version string prefix: 14 and 15 use CreateItem, 12 opens
            // a new item through a command bar control, and any other version gets null with no
            // item created.
            if (ThisAddIn.m_Application.Version.StartsWith("14") || ThisAddIn.m_Application.Version.StartsWith("15"))
            {
                return CreateAppointmentItem2010();
            }
             else if (ThisAddIn.m_Application.Version.StartsWith("12"))
            {
                return CreateAppointmentItem2007();
            }
            return null;
        }

        /// <summary>
        /// Outlook 2010 specific way of creaging new Appoint Item
        /// </summary>
        private AppointmentItem CreateAppointmentItem2010()
        {
            AppointmentItem iPOAppointmentItem = null;
            try
            {
                
                iPOAppointmentItem = ThisAddIn.m_Application.CreateItem(Outlook.OlItemType.olAppointmentItem) as AppointmentItem;

                // The as cast gives null when CreateItem returns something other than an
                // appointment, so nothing further is attempted.
                if (iPOAppointmentItem == null)
                    return null;

                Outlook.Explorer objExplorer = ThisAddIn.m_Application.ActiveExplorer();
                Outlook.View view = objExplorer.CurrentView as Outlook.View;
                
                // The Word editor is reached through the item's inspector. ConferenceDetails() is
                // built from the current settings and conference data before the body is written.
                Word.Document wordDocumentOfAppItem = GetBody(iPOAppointmentItem);
                ConferenceDetails conferenceDetails = new ConferenceDetails();
                try
                {
                    // Tags and location are set only when composing the body succeeds, and a
                    // location the user already typed is kept. Failures in this block are logged
                    // and the item is still returned, so a caller may get an untagged appointment.
                    if (ComposeInviteText(wordDocumentOfAppItem, conferenceDetails) == true)
                    {
                        TagGaldeviaAppointment(iPOAppointmentItem, conferenceDetails);
                        if (string.IsNullOrWhiteSpace(iPOAppointmentItem.Location))
                        {
                            SetConferenceLocation(iPOAppointmentItem, conferenceDetails);
                        }
                    }
                }
                catch (System.Exception exp)
                {
                    UserControlMain.GetInstance().CalriRoLogger.LogError("CreateAppointmentItem2010", "Exception occured while creating IPO Conference Invite.", "INNEREXCEPTION : " + exp.InnerException, "STACKTRACE : " + exp.StackTrace);
                }
            }
            catch (System.Runtime.InteropServices.COMException exp)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("CreateAppointmentItem2010", "Exception occured while creating IPO Conference Invite.", "INNEREXCEPTION : " + exp.InnerException, "STACKTRACE : " + exp.StackTrace);
            }
            return iPOAppointmentItem;
        }

        /// <summary>
        /// Outlook 2007 specific way of creaging new Appoint Item
        /// </summary>
        private AppointmentItem CreateAppointmentItem2007()
        {
            AppointmentItem iPOAppointmentItem = null;
            try
            {
                // Runs a built-in command found by control ID, then reads the new item from the
                // active inspector, so it depends on that command leaving the new window as the
                // active inspector.
                Microsoft.Office.Core.CommandBarControl bc = ((Microsoft.Office.Core._CommandBars)ThisAddIn.m_Application.ActiveExplorer().CommandBars).FindControl(Type.Missing, 1106, Type.Missing, Type.Missing);
                bc.Execute();

                iPOAppointmentItem = ThisAddIn.m_Application.ActiveInspector().CurrentItem as AppointmentItem;
                if (iPOAppointmentItem != null)
                {
                    // Makes the opened appointment a meeting request before the invite text is
                    // composed.
                    iPOAppointmentItem.MeetingStatus = OlMeetingStatus.olMeeting;
                    Word.Document wordDocumentOfAppItem = GetBody(iPOAppointmentItem);
                    ConferenceDetails conferenceDetails = new ConferenceDetails();
                    try
                    {
                        if (ComposeInviteText(wordDocumentOfAppItem, conferenceDetails) == true)
                        {
                            TagGaldeviaAppointment(iPOAppointmentItem, conferenceDetails);
                            if (string.IsNullOrWhiteSpace(iPOAppointmentItem.Location))
                            {
                                SetConferenceLocation(iPOAppointmentItem, conferenceDetails);
                            }
                        }
                    }
                    catch (System.Exception exp)
                    {
                        UserControlMain.GetInstance().CalriRoLogger.LogError("CreateAppointmentItem2007", "Exception occured while creating IPO Conference Invite.", "INNEREXCEPTION : " + exp.InnerException, "STACKTRACE : " + exp.StackTrace);
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException exp)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("CreateAppointmentItem2007", "Exception occured while creating IPO Conference Invite.", "INNEREXCEPTION : " + exp.InnerException, "STACKTRACE : " + exp.StackTrace);
            }

            // Invalidate the ribbon button
            if (ThisAddIn.m_Application.Version.StartsWith("12") || ThisAddIn.m_Application.Version.StartsWith("14") || ThisAddIn.m_Application.Version.StartsWith("15"))
            {
                ThisAddIn.m_Ribbon.InvalidateControl("JoinConferenceRibbonButton");
                ThisAddIn.m_Ribbon.InvalidateControl("UpdateConferenceDetailsRibbonButton");
                ThisAddIn.m_Ribbon.InvalidateControl("AddConferenceDetailsRibbonButton");
                ThisAddIn.m_Ribbon.InvalidateControl("RemoveConferenceDetailsRibbonButton");
            }
            return iPOAppointmentItem;
        }

        /// <summary>
        /// Sets the conference location text with audio bridge number and web conferene url.
        /// </summary>
        /// <param name="appointmentItem">Appointment Item.</param>
        /// <param name="conferenceDetails">Conference Details.</param>
        /// <returns></returns>
        public AppointmentItem SetConferenceLocation(AppointmentItem appointmentItem,ConferenceDetails conferenceDetails)
        {
            try
            {
                // Builds the Location text. For example, bridge "5000", participant URL
                // "conf/login" and code "42" give "Galdevia IP Office Conference: <audio label> -
                // 5000; <web label> - conf?participantCode=42". With neither a number nor a URL,
                // only the fixed prefix is written.
                StringBuilder locationText = new StringBuilder();
                locationText.Append("Galdevia IP Office Conference");
                string audioNo = string.Empty;
                if (conferenceDetails.AudioAccessNumbers.SortedAudioAccessNumbers != null)
                {
                    // A Bridge number is preferred. The loop does not stop at a match, so the last
                    // non-empty Bridge in name order wins. A DID is used only when no Bridge
                    // number is found.
                    foreach (AudioAccessNumber num in conferenceDetails.AudioAccessNumbers.SortedAudioAccessNumbers)
                    {
                        if (num.Type == NumberType.Bridge && num.AudioNumber != string.Empty)
                            audioNo = num.AudioNumber;
                    }
                    if (string.IsNullOrEmpty(audioNo))
                    {
                        foreach (AudioAccessNumber num in conferenceDetails.AudioAccessNumbers.SortedAudioAccessNumbers)
                        {
                            if (num.Type == NumberType.DID && num.AudioNumber != string.Empty)
                                audioNo = num.AudioNumber;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(audioNo) || !string.IsNullOrEmpty(conferenceDetails.ParticipantWebConferenceUrl))
                {
                    locationText.Append(": ");
                    if (!string.IsNullOrEmpty(audioNo))
                    {
                        locationText.Append(UserControlMain.GetInstance().ResourceStrings["String_audio"].ToString() + " - " + audioNo + "; ");
                    }

                    if (!string.IsNullOrEmpty(conferenceDetails.ParticipantWebConferenceUrl))
                    {
                        // Every "/login" is removed from the URL before the participant code is
                        // appended as a query parameter; an empty code still leaves
                        // "?participantCode=" in place.
                        locationText.Append(UserControlMain.GetInstance().ResourceStrings["String_weburl"].ToString() + " - " + conferenceDetails.ParticipantWebConferenceUrl.Replace("/login", "") + "?participantCode=" + conferenceDetails.ParticipantCode);
                    }
                }

                // If an exception is raised before this assignment, the error is logged and the
                // item keeps its previous Location.
                appointmentItem.Location = locationText.ToString();
            }
            catch (System.Exception exp)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("SetConferenceLocation", "Exception occured while setting IPO Conference location.", "INNEREXCEPTION : " + exp.InnerException, "STACKTRACE : " + exp.StackTrace);
            }
            return appointmentItem;
        }

        /// <summary>
        /// Updates the existing appointment item with tags.
        /// </summary>
        /// <param name="appointmentItem">Appointment Item.</param>
        /// <param name="conferenceDetails">Conference Details.</param>
        public void UpdateGaldeviaAppointment(AppointmentItem appointmentItem, ConferenceDetails conferenceDetails)
        {
            // Existing tags are cleared first, because TagGaldeviaAppointment only adds properties
            // that are missing and would otherwise keep stale values.
            RemoveGaldeviaAppointment(appointmentItem);
            Word.Document wordDocumentOfAppItem = GetBody(appointmentItem);
            try
            {
                // Only the body and the user properties are refreshed here; unlike the create
                // paths, Location is not rebuilt.
                if (ComposeInviteText(wordDocumentOfAppItem, conferenceDetails) == true)
                {
                    TagGaldeviaAppointment(appointmentItem, conferenceDetails);
                }
            }
            catch (System.Exception exp)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UpdateGaldeviaAppointment", "Exception occured while updating IPO Conference.", "INNEREXCEPTION : " + exp.InnerException, "STACKTRACE : " + exp.StackTrace);
            }
        }

        /// <summary>
        /// Tags the appointment by adding user properties.
        /// </summary>
        /// <param name="appointmentItem">Appointment Item.</param>
        /// <param name="conferenceDetails">Conference Details.</param>
        public void TagGaldeviaAppointment(AppointmentItem appointmentItem, ConferenceDetails conferenceDetails)
        {

            // Each property is written only when it is missing, so calling this on an already
            // tagged item keeps the old values. The invite tag gets the marker string that
            // GetGaldeviaInviteInfo later compares against.
            UserProperty invite = appointmentItem.UserProperties[GaldeviaInviteTag];
            if (invite == null)
            {
                appointmentItem.UserProperties.Add(GaldeviaInviteTag, OlUserPropertyType.olText, false);
                appointmentItem.UserProperties[GaldeviaInviteTag].Value = GaldeviaInviteBookmark;
            }

            UserProperty host = appointmentItem.UserProperties[GaldeviaHostTag];
            if (host == null)
            {
                appointmentItem.UserProperties.Add(GaldeviaHostTag, OlUserPropertyType.olText, false);
                // The host ID is the signed-in user's JID; IsAppointmentHostable compares the
                // current user against it.
                appointmentItem.UserProperties[GaldeviaHostTag].Value = UserControlMain.GetInstance().Me.DirectoryContact.sysJID;
            }

            UserProperty audioConf = appointmentItem.UserProperties[GaldeviaAudioConfTag];
            if (audioConf == null)
            {
                appointmentItem.UserProperties.Add(GaldeviaAudioConfTag, OlUserPropertyType.olText, false);
                // When numbers exist, the property gets the last Bridge in name order, and no
                // value is assigned after Add if none of them is a Bridge. An empty list stores an
                // empty string.
                if (conferenceDetails.AudioAccessNumbers.SortedAudioAccessNumbers != null && conferenceDetails.AudioAccessNumbers.SortedAudioAccessNumbers.Count > 0)
                {
                    foreach (AudioAccessNumber num in conferenceDetails.AudioAccessNumbers.SortedAudioAccessNumbers)
                    {
                        if (num.Type == NumberType.Bridge)
                            appointmentItem.UserProperties[GaldeviaAudioConfTag].Value = num.AudioNumber;
                    }
                }
                else
                {
                    appointmentItem.UserProperties[GaldeviaAudioConfTag].Value = string.Empty;
                }
            }

            UserProperty audioConfDID = appointmentItem.UserProperties[GaldeviaDIDTag];
            if (audioConfDID == null)
            {
                appointmentItem.UserProperties.Add(GaldeviaDIDTag, OlUserPropertyType.olText, false);
                // Follows the same rule as the bridge tag, applied to DID entries.
                if (conferenceDetails.AudioAccessNumbers.SortedAudioAccessNumbers != null && conferenceDetails.AudioAccessNumbers.SortedAudioAccessNumbers.Count > 0)
                {
                    foreach (AudioAccessNumber num in conferenceDetails.AudioAccessNumbers.SortedAudioAccessNumbers)
                    {
                        if (num.Type == NumberType.DID)
                            appointmentItem.UserProperties[GaldeviaDIDTag].Value = num.AudioNumber;
                    }
                }
                else
                {
                    appointmentItem.UserProperties[GaldeviaDIDTag].Value = string.Empty;
                }
            }

            UserProperty participantWebCollab = appointmentItem.UserProperties[GaldeviaParticipantWebCollabTag];
            if (participantWebCollab == null)
            {
                appointmentItem.UserProperties.Add(GaldeviaParticipantWebCollabTag, OlUserPropertyType.olText, false);
                // The participant URL and code are stored as given in the conference details.
                appointmentItem.UserProperties[GaldeviaParticipantWebCollabTag].Value = conferenceDetails.ParticipantWebConferenceUrl;
            }

            UserProperty participantCode = appointmentItem.UserProperties[GaldeviaParticipantCodeTag];
            if (participantCode == null)
            {
                appointmentItem.UserProperties.Add(GaldeviaParticipantCodeTag, OlUserPropertyType.olText, false);
                appointmentItem.UserProperties[GaldeviaParticipantCodeTag].Value = conferenceDetails.ParticipantCode;
            }
        }

        /// <summary>
        /// Remove the tags from appointment item.
        /// </summary>
        /// <param name="appointmentItem">Appointment Item.</param>
        private void UnTagGaldeviaAppointment(AppointmentItem appointmentItem)
        {
            // Deletes each of the eight tags that is present. This includes the host code and host
            // web tags, which TagGaldeviaAppointment does not write, so items carrying those tags
            // are cleared as well.
            UserProperty invite = appointmentItem.UserProperties[GaldeviaInviteTag];
            if (invite != null)
                invite.Delete();
            UserProperty host = appointmentItem.UserProperties[GaldeviaHostTag];
            if (host != null)
                host.Delete();

            UserProperty audioConf = appointmentItem.UserProperties[GaldeviaAudioConfTag];
            if (audioConf != null)
                audioConf.Delete();

            UserProperty audioConfDID = appointmentItem.UserProperties[GaldeviaDIDTag];
            if (audioConfDID != null)
                audioConfDID.Delete();

            UserProperty hostCode = appointmentItem.UserProperties[GaldeviaHostCodeTag];
            if (hostCode != null)
                hostCode.Delete();

            UserProperty participantCode = appointmentItem.UserProperties[GaldeviaParticipantCodeTag];
            if (participantCode != null)
                participantCode.Delete();

            UserProperty hostWebCollab = appointmentItem.UserProperties[GaldeviaHostWebCollabTag];
            if (hostWebCollab != null)
                hostWebCollab.Delete();

            UserProperty participantWebCollab = appointmentItem.UserProperties[GaldeviaParticipantWebCollabTag];
            if (participantWebCollab != null)
                participantWebCollab.Delete();
        }

        /// <summary>
        /// Checks if the appointment is Galdevia appointment
        /// </summary>
        /// <param name="appointmentItem">AppointmentItem</param>
        /// <returns>TRUE if appointment is Galdevia appointment else FALSE</returns>
        public bool IsGaldeviaAppointment(AppointmentItem appointmentItem)
        {
            // A null item gives false without touching inviteInfo; otherwise the result is
            // GaldeviaInviteInfo.IsValid on freshly read info.
            if (appointmentItem == null)
                return false;

            inviteInfo = null;
            inviteInfo = GetGaldeviaInviteInfo(appointmentItem); 
            return inviteInfo.IsValid();
        }

        /// <summary>
        /// Get the Galdevia Invite Class by User Properties or Appointment Body replecement fields
        /// </summary>
        /// <param name="appointmentItem">AppointmentItem</param>
        /// <returns>GaldeviaInviteInfo</returns>
        public GaldeviaInviteInfo GetGaldeviaInviteInfo(AppointmentItem appointmentItem)
        {
            GaldeviaInviteInfo info = new GaldeviaInviteInfo();
            string inviteTagValue = GetUserPropertyValue(appointmentItem, GaldeviaInviteTag);
            // The marker in the invite tag decides the source of the data. A match means the item
            // was tagged by TagGaldeviaAppointment, and all fields come from properties. Anything
            // else, including a missing tag read as empty, falls back to parsing the body.
            if (string.Compare(inviteTagValue, GaldeviaInviteBookmark) == 0)
            {
                try
                {
                    info.HostID = GetUserPropertyValue(appointmentItem, GaldeviaHostTag);
                    info.AudioBridge = GetUserPropertyValue(appointmentItem, GaldeviaAudioConfTag);
                    info.ParticipantCode = GetUserPropertyValue(appointmentItem, GaldeviaParticipantCodeTag);
                    info.DID = GetUserPropertyValue(appointmentItem, GaldeviaDIDTag);
                    info.HostWebCollabUrl = GetUserPropertyValue(appointmentItem, GaldeviaHostWebCollabTag);
                    info.ParticipantWebCollabUrl = GetUserPropertyValue(appointmentItem, GaldeviaParticipantWebCollabTag);
                }
                catch (System.Exception exp)
                {
                    UserControlMain.GetInstance().CalriRoLogger.LogError("GetGaldeviaInviteInfo", "Exception occured while getting IPO Conference information.", "INNEREXCEPTION : " + exp.InnerException, "STACKTRACE : " + exp.StackTrace);
                }
            }
            else   // Receiver implementation, for none-galdevia Sender.
            {
                {
                    string bodyText = string.Empty;
                    try
                    {
                        // Only the participant code and web URL can come from the body, so HostID,
                        // AudioBridge and DID are not set on this path.
                        bodyText = appointmentItem.Body;
                        Tuple<string, string> result = ParseGaldeviaInvite(bodyText);
                        info.ParticipantCode = result.Item1;
                        info.ParticipantWebCollabUrl = result.Item2;
                    }
                    catch (System.Exception exp)
                    {
                        UserControlMain.GetInstance().CalriRoLogger.LogError("GetGaldeviaInviteInfo", "Exception occured while getting IPO Conference information.", "INNEREXCEPTION : " + exp.InnerException, "STACKTRACE : " + exp.StackTrace);
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Parses the galdevia collaboration invitation text and tries to find the participant code and the webcollab url.
        /// 
        /// 1. Search for the invitation header line.
        /// 2. Search for the participant code label followed by the collaboration agent label.
        /// </summary>
        /// <param name="inviteText">InviteText</param>
        /// <returns>Participant code and web collaboration url.</returns>
        private Tuple<string,string> ParseGaldeviaInvite(string inviteText)
        {
            // Splits on line breaks, tabs and the RTF control words \par and \tab, dropping empty
            // pieces. Whitespace-only pieces survive the split, which is why the loops below skip
            // them.
            string[] splitterString = { "\n", "\r", "\t", @"\par", @"\tab" };
            String[] lines = FindInviteText(inviteText).Split(splitterString, StringSplitOptions.RemoveEmptyEntries);
            string participantCode = "";
            string webCollabUrl = "";
            bool found = false;
            if (lines.Length > 0)
            {
                // The first piece must match the header with its colon; FindInviteText has already
                // cut the text to start at the header.
                if(IsValidInviteLine(@"You have been invited to a Conference Call:",lines[0]))
                {
                    for (int i = 1; i < lines.Length; i++)
                    {
                        // Finds the "Participant Code:" piece and takes the next non-blank piece
                        // as the code. It then scans onward from the code for "Collaboration
                        // Agent:" and takes the next non-blank piece as the URL. For example,
                        // pieces [header, "Participant Code:", " ", "1234", "Collaboration
                        // Agent:", "X"] give ("1234", "X"). A code on the label's own line after a
                        // space stays in that piece, so the next piece is taken as the code
                        // instead.
                        if (IsValidInviteLine(@"Participant Code:", lines[i]))
                        {
                            i++;
                            if (i < lines.Length)
                            {
                                while (i < lines.Length && string.IsNullOrWhiteSpace(lines[i]))
                                    i++;
                                if (i >= lines.Length)
                                    break;
                                participantCode = lines[i];
                                // If no agent label follows, this loop runs to the end, and the
                                // code found so far is returned with an empty URL.
                                while (i < lines.Length)
                                {
                                    if (IsValidInviteLine(@"Collaboration Agent:", lines[i]))
                                    {
                                        i++;
                                        if (i < lines.Length)
                                        {
                                            while (i < lines.Length && string.IsNullOrWhiteSpace(lines[i]))
                                                i++;
                                            if (i >= lines.Length)
                                                break;
                                            webCollabUrl = lines[i];
                                            found = true;
                                            break;
                                        }
                                    }
                                    i++;
                                }
                            }
                        }
                        // After a full match the outer loop stops. Otherwise it continues after
                        // wherever the inner scan left i.
                        if (found)
                            break;
                    }
                }
            }
            return new Tuple<string, string>(participantCode, webCollabUrl);
        }

        private bool IsValidInviteLine(string regExp, string line)
        {
            // The label is used as a regular expression and matched anywhere in the piece, so
            // extra text before or after the label still counts.
            return new Regex(regExp).IsMatch(line);
        }

        private string FindInviteText(string inviteText)
        {
            if (string.IsNullOrWhiteSpace(inviteText))
                return string.Empty;
            // Text before the first header is dropped. A null, blank or header-less body yields an
            // empty string, which splits into no pieces and makes ParseGaldeviaInvite return two
            // empty strings.
            int tokenIndex = inviteText.IndexOf("You have been invited to a Conference Call");
            if (tokenIndex == -1)
                return string.Empty;
            return inviteText.Substring(tokenIndex);
        }

        /// <summary>
        /// Get the appointment item's user properties value
        /// </summary>
        /// <param name="appointmentItem">AppointmentItem</param>
        /// <param name="propertyName">User Property Name</param>
        /// <returns>User Property value if exists else empty string</returns>
        private string GetUserPropertyValue(AppointmentItem appointmentItem, string propertyName)
        {
            // A missing property, a null value or a non-string value all give an empty string, so
            // callers never receive null from here.
            UserProperty property = appointmentItem.UserProperties[propertyName];
            if (property != null && property.Value != null)
            { 
                string value = property.Value as string;
                if (value != null)
                    return value;
            }
            
            return string.Empty;
        }
        
        /// <summary>
        /// This function get the current body of the OutlookItem Item
        /// </summary>
        /// <param name="appointmentItem">Current AppointmentItem</param>
        /// <returns>returns the word document in the appoint item</returns>
        private Word.Document  GetBody(AppointmentItem appointmentItem)
        {
            Inspector inspector = appointmentItem.GetInspector;
            // The result is null when the inspector's editor is not a Word document.
            return inspector.WordEditor as Word.Document;
        }

        /// <summary>
        /// Function that validate the context of the window. Outlook 2010.
        /// </summary>
        /// <param name="context">Inspector or Explorer as an object</param>
        /// <returns>AppointmentItem</returns>
        public AppointmentItem GetAppointmentItem(object context)
        {
            // Accepts an appointment, an inspector, an explorer or a selection. An inspector
            // showing another item type falls through to the explorer and selection checks,
            // matches neither, and yields null.
            if (context == null)
            {
                return null;
            }

            if (context is AppointmentItem)
            {
                return context as AppointmentItem;
            }
            else if (context is Outlook.Inspector && (context as Outlook.Inspector).CurrentItem is AppointmentItem)
            {
                return (context as Outlook.Inspector).CurrentItem as AppointmentItem;
            }
            else
            {
                Outlook.Explorer explorer = context as Outlook.Explorer;
                if (explorer != null)
                {
                    return GetAppointmentFromSelection(explorer.Selection);
                }
                else
                {
                    Outlook.Selection selection = context as Outlook.Selection;
                    if (selection != null)
                    {
                        return GetAppointmentFromSelection(selection);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get appointment item fromSelection.
        /// </summary>
        /// <param name="selection">Currently selected item.</param>
        /// <returns>Returns appointment item.</returns>
        private AppointmentItem GetAppointmentFromSelection(Outlook.Selection selection)
        {
            // Only a selection of exactly one appointment counts; Outlook collections are 1-based,
            // hence index 1.
            if (selection != null && selection.Count == 1 && selection[1] is AppointmentItem)
            {
                return selection[1] as AppointmentItem;
            }
            return null;
        }

        /// <summary>
        /// Checks if the appointment is an active appointment ie if started is the ContactJID is the host of the conference
        /// </summary>
        /// <param name="appointmentItem">AppointmentItem</param>
        /// <returns>True if active</returns>
        public bool IsAppointmentHostable(AppointmentItem appointmentItem)
        {
            if (appointmentItem == null)
                return false;
            inviteInfo = GetGaldeviaInviteInfo(appointmentItem);
            // Hostable requires a logged-in adapter, a known JID for the current user and a match
            // with the stored host ID; the body-parsing path sets no host ID.
            return UserControlMain.GetInstance().Adapter.IsUserLoggedIn && UserControlMain.GetInstance().Me.DirectoryContact.sysJID != null && string.Compare(UserControlMain.GetInstance().Me.DirectoryContact.sysJID, inviteInfo.HostID) == 0;
        }

        /// <summary>
        /// Checks if appointment is Joinable.
        /// </summary>
        /// <param name="appointmentItem">AppointmentItem</param>
        /// <returns>Returns true if appointment is joinable else false.</returns>
        public bool IsAppointmentJoinable(AppointmentItem appointmentItem)
        {
            if (appointmentItem == null)
                return false;
            inviteInfo = GetGaldeviaInviteInfo(appointmentItem);
            // Joinable requires a logged-in adapter and either an audio bridge or a participant
            // web URL, so a DID alone is not enough. Body-parsed invites can qualify through the
            // URL.
            return UserControlMain.GetInstance().Adapter.IsUserLoggedIn && (!string.IsNullOrEmpty(inviteInfo.AudioBridge) || !string.IsNullOrEmpty(inviteInfo.ParticipantWebCollabUrl));
        }
    }
}
