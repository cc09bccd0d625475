/*
 * Supplies Outlook's custom ribbon and context menus for conference invites and click-to-call.
 * Office loads the XML from GetCustomUI, then calls the public methods back by name for labels,
 * images, enabled states, dynamic menu contents and clicks. Appointment callbacks resolve the
 * control's context through one shared IPOConferenceIntegration instance to join, add, update or
 * remove conference details. Contact and meeting callbacks read phone numbers and build menu XML
 * whose buttons carry the number in their tag, which OnMyButtonClick passes to UserControlMain to
 * place the call. OnAction uses the ribbon reference that Ribbon_Load stores in
 * ThisAddIn.m_Ribbon, and the contact, meeting and new-conference menus are enabled only for a
 * logged-in user.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using stdole;
using System.Diagnostics;
using System.Drawing;
using Microsoft.Office.Core;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Text;

namespace CalriRo
{
    /// <summary>
    /// COM visibility lets Office reach GetCustomUI and the callbacks named in the ribbon XML,
    /// which it invokes by name with the IRibbonControl that fired.
    /// </summary>
    [ComVisible(true)]
    public class CustomContextMenu : Office.IRibbonExtensibility
    {
        private Outlook.Application olApplication = null;
        /// <summary>
        /// Shared by every callback; each call passes it the control's context, so no appointment
        /// is cached between callbacks.
        /// </summary>
        private IPOConferenceIntegration confIntegration = new IPOConferenceIntegration();

        public CustomContextMenu(Outlook.Application outlookApplication)
        {
            olApplication = outlookApplication;
        }

        #region IRibbonExtensibility Members

        public string GetCustomUI(string ribbonID)
        {
            // Ribbon XML is returned only for the explorer and IM-layer ribbon IDs, and only when
            // the Outlook version string starts with 14 or 15; an empty string means no
            // customization for that ribbon.
            switch (ribbonID)
            {
                case "Microsoft.Outlook.Explorer":
                case "Microsoft.Mso.IMLayerUI":
                    if (ThisAddIn.m_Application.Version.StartsWith("14") || ThisAddIn.m_Application.Version.StartsWith("15"))
                    {
                        // GetResourceText returns null if no embedded resource matches this name,
                        // and that null is passed straight back to Office.
                        return GetResourceText("TalriVia.CustomContextMenu.xml");
                    }
                    else
                    {
                        return string.Empty;
                    }
                default:
                    return string.Empty;
            }
        }

        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            // Kept in a static on ThisAddIn so OnAction can later invalidate controls and make
            // Office call the label and enabled callbacks again.
            ThisAddIn.m_Ribbon = ribbonUI;
        }

        public string GetLabel(IRibbonControl control)
        {
            // Tags are compared with ordinal, case-sensitive string equality; several ribbon and
            // context-menu tags share one label, and any unlisted tag, such as
            // newConferenceButton, gets the new-conference label.
            if (control.Tag == "IPOConfMenu")
            {
                return UserControlMain.GetInstance().ResourceStrings["GALDEVIA_CONF"].ToString();
            }
            else if (control.Tag == "joinIPOConferenceButton" || control.Tag == "JoinConferenceRibbonButton")
            {
                return UserControlMain.GetInstance().ResourceStrings["String_Join_Conference"].ToString();
            }
            else if (control.Tag == "UpdateConferenceDetailsRibbonButton" || control.Tag == "updateIPOConferenceButton")
            {
                return UserControlMain.GetInstance().ResourceStrings["String_Update_Invite"].ToString();
            }
            else if (control.Tag == "AddConferenceDetailsRibbonButton")
            {
                return UserControlMain.GetInstance().ResourceStrings["ADD_GALDEVIA_CONF_DETAILS"].ToString();
            }
            else if (control.Tag == "RemoveIPOConferenceButton" || control.Tag == "RemoveConferenceDetailsRibbonButton")
            {
                return UserControlMain.GetInstance().ResourceStrings["REMOVE_GALDEVIA_CONF_DETAILS"].ToString();
            }
            return UserControlMain.GetInstance().ResourceStrings["NEW_GALDEVIA_CONF"].ToString();
        }

        public stdole.IPictureDisp GetImage(Office.IRibbonControl sender)
        {
            // Mirrors GetLabel's tag groups; the add button and any unlisted tag both get the
            // add-conference image, converted to the IPictureDisp type Office expects.
            if (sender.Tag == "joinIPOConferenceButton" || sender.Tag == "JoinConferenceRibbonButton")
            {
                return ConvertImage.Convert(TalriVia.Properties.Resources.JoinIPOConference);
            }
            else if (sender.Tag == "AddConferenceDetailsRibbonButton")
            {
                return ConvertImage.Convert(TalriVia.Properties.Resources.AddIPOConference);
            }
            else if (sender.Tag == "updateIPOConferenceButton" || sender.Tag == "UpdateConferenceDetailsRibbonButton")
            {
                return ConvertImage.Convert(TalriVia.Properties.Resources.UpdateIPOConference);
            }
            else if (sender.Tag == "RemoveIPOConferenceButton" || sender.Tag == "RemoveConferenceDetailsRibbonButton")
            {
                return ConvertImage.Convert(TalriVia.Properties.Resources.RemoveIPOConference);
            }
            return ConvertImage.Convert(TalriVia.Properties.Resources.AddIPOConference);
        }


        public System.Drawing.Bitmap LoadImage(string imageName)
        {
            // The resource name is "TalriVia.Images." plus imageName, so the image must be
            // embedded under that exact name or no stream is found and the Bitmap constructor
            // throws.
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            Stream myStream = myAssembly.GetManifestResourceStream("TalriVia.Images." + imageName);
            return new Bitmap(myStream);
        }

        public void OnAction(Office.IRibbonControl sender)
        {
            Outlook.AppointmentItem item = null;

            // Joining runs two independent steps, each in its own try block, so a failure dialling
            // the audio bridge does not stop the web conference from opening, and neither failure
            // reaches Office.
            if (sender.Tag == "joinIPOConferenceButton" || sender.Tag == "JoinConferenceRibbonButton")
            {
                item = confIntegration.GetAppointmentItem(sender.Context);
                if (item != null)
                {
                    try
                    {
                        // The audio bridge is dialled only when the DialAudioConference setting is
                        // on; hostability of the appointment is passed along with the bridge
                        // number.
                        if (TalriVia.Properties.Settings.Default.DialAudioConference)
                        {
                            string bridge = confIntegration.GetGaldeviaInviteInfo(item).AudioBridge;
                            UserControlMain.GetInstance().Adapter.ProxyMakeCallMeetMe(bridge, "", "", confIntegration.IsAppointmentHostable(item));
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        if (TalriVia.Properties.Settings.Default.LaunchWebConference)
                        {
                            GaldeviaInviteInfo inviteDetail = confIntegration.GetGaldeviaInviteInfo(item);
                            string url = UserControlMain.GetInstance().IPOConferenceDetails.GetAppropriateWebConferenceURL(inviteDetail.ParticipantWebCollabUrl, inviteDetail.ParticipantCode, confIntegration.IsAppointmentHostable(item));
                            // Only absolute http or https URLs are handed to Process.Start; a
                            // relative string or any other scheme is skipped silently.
                            if (IsWebUrl(url))
                            {
                                Process.Start(url);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else if (sender.Tag == "RemoveConferenceDetailsRibbonButton" || sender.Tag == "RemoveIPOConferenceButton")
            {
                item = confIntegration.GetAppointmentItem(sender.Context);
                // Removal is done only when the context resolves to an appointment recognised as
                // carrying conference details; otherwise nothing is changed or saved.
                if (IsGaldeviaMeeting(sender))
                {
                    confIntegration.RemoveGaldeviaAppointment(item);
                    // The location is cleared after the invite is removed. Both remove buttons save:
                    // the ribbon's acts on the selected appointment, which is not open.
                    item.Location = "";
                    item.Save();
                }
            }
            else if (sender.Tag == "UpdateConferenceDetailsRibbonButton"
                    || sender.Tag == "updateIPOConferenceButton")
            {
                // An update is remove-then-add: the old invite and location are cleared first, so
                // SetConferenceLocation writes the new location into an empty field rather than
                // having it wiped afterwards.
                item = confIntegration.GetAppointmentItem(sender.Context);
                if (item != null)
                {
                    confIntegration.RemoveGaldeviaAppointment(item);
                    item.Location = "";
                    // A fresh ConferenceDetails object supplies the values that both
                    // SetConferenceLocation and UpdateGaldeviaAppointment write into the item.
                    ConferenceDetails details = new ConferenceDetails();
                    confIntegration.SetConferenceLocation(item, details);
                    confIntegration.UpdateGaldeviaAppointment(item, details);
                    item.Save();
                }
            }
            else if (sender.Tag == "AddConferenceDetailsRibbonButton")
            {
                // Adding skips the removal step, so it writes details onto the appointment as it
                // stands and saves it at once.
                item = confIntegration.GetAppointmentItem(sender.Context);
                if (item != null)
                {
                    ConferenceDetails details = new ConferenceDetails();
                    confIntegration.SetConferenceLocation(item, details);
                    confIntegration.UpdateGaldeviaAppointment(item, details);
                    item.Save();
                }
            }
            else if (sender.Tag == "newConferenceButton")
            {
                item = confIntegration.CreateIPOConference();
                if (item != null)
                {
                    // Setting the meeting status makes the new item a meeting request with
                    // attendees; it is shown to the user rather than saved here.
                    item.MeetingStatus = Outlook.OlMeetingStatus.olMeeting;
                    item.Display();
                }
            }

            // After any action that changes conference details, the four ribbon buttons are
            // invalidated so Office re-queries their labels, images and enabled states; this
            // applies only when the version string starts with 12, 14 or 15.
            if (ThisAddIn.m_Application.Version.StartsWith("12")
                || ThisAddIn.m_Application.Version.StartsWith("14")
                || ThisAddIn.m_Application.Version.StartsWith("15"))
            {
                if (sender.Tag == "newConferenceButton"
                    || sender.Tag == "AddConferenceDetailsRibbonButton"
                    || sender.Tag == "UpdateConferenceDetailsRibbonButton"
                    || sender.Tag == "updateIPOConferenceButton"
                    || sender.Tag == "RemoveConferenceDetailsRibbonButton"
                    || sender.Tag == "RemoveIPOConferenceButton")
                {
                    ThisAddIn.m_Ribbon.InvalidateControl("JoinConferenceRibbonButton");
                    ThisAddIn.m_Ribbon.InvalidateControl("UpdateConferenceDetailsRibbonButton");
                    ThisAddIn.m_Ribbon.InvalidateControl("AddConferenceDetailsRibbonButton");
                    ThisAddIn.m_Ribbon.InvalidateControl("RemoveConferenceDetailsRibbonButton");
                }
            }
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Writes the given details into the appointment without saving it, so the caller decides
        /// when to save; a null appointment is ignored.
        /// </summary>
        public void UpdateConference(ConferenceDetails details, Outlook.AppointmentItem appointmentItem)
        {
            if (appointmentItem != null)
            {
                confIntegration.SetConferenceLocation(appointmentItem, details);
                confIntegration.UpdateGaldeviaAppointment(appointmentItem, details);
            }
        }

        /// <summary>
        /// The ribbon's enabled checks: the appointment of the control's context, judged by
        /// IPOConferenceIntegration.
        /// </summary>
        public bool IsHostable(IRibbonControl control)
        {
            return confIntegration.IsAppointmentHostable(confIntegration.GetAppointmentItem(control.Context));
        }

        /// <summary>
        /// Like IsHostable, these checks resolve the context to an appointment on every call, so
        /// their answers follow whatever item is currently selected or open.
        /// </summary>
        public bool IsJoinable(IRibbonControl control)
        {
            return confIntegration.IsAppointmentJoinable(confIntegration.GetAppointmentItem(control.Context));
        }

        public bool IsGaldeviaMeeting(IRibbonControl control)
        {
            return confIntegration.IsGaldeviaAppointment(confIntegration.GetAppointmentItem(control.Context));
        }

        public bool IsNormalMeeting(IRibbonControl control)
        {
            // Exact inverse of IsGaldeviaMeeting, letting the ribbon XML enable one set of buttons
            // for plain meetings and another for conference meetings.
            return !IsGaldeviaMeeting(control);
        }

        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            // A linear, case-insensitive search of the embedded resource names; the first match is
            // read to the end as text, and null is returned when none matches.
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }

        public string GetNumbers(IRibbonControl control)
        {
            // Builds dynamic-menu XML for a contact card; the root element is always closed, so a
            // card without numbers yields an empty but valid menu.
            StringBuilder xmlbuilder = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");

            // Only Outlook-type cards for Exchange users produce numbers, through
            // GetContactDetails; any other card leaves details null.
            IMsoContactCard card = (IMsoContactCard)control.Context;
            if (card != null)
            {
                ContactNumbers details = GetContactDetails(card);

                if (details != null)
                {
                    if (!string.IsNullOrEmpty(details.WorkPhone))
                    {
                        // Each button's label is the localized phone-type text with the number in
                        // parentheses, while the tag holds the bare number, which OnMyButtonClick
                        // dials.
                        xmlbuilder.Append(string.Format("<button id=\"buttonCallWork\"  image=\"OutlookContact_Office.png\" label=\"{0} ({1})\"  tag=\"{1}\" onAction=\"OnMyButtonClick\"/>", UserControlMain.GetInstance().ResourceStrings["String_lblContactWorkPhone"].ToString(), details.WorkPhone));
                    }
                    if (!string.IsNullOrEmpty(details.MobilePhone))
                    {
                        xmlbuilder.Append(string.Format("<button id=\"buttonCallMobile\"  image=\"OutlookContact_Mobile.png\" label=\"{0} ({1})\" tag=\"{1}\" onAction=\"OnMyButtonClick\"/>", UserControlMain.GetInstance().ResourceStrings["String_lblContactMobilePhone"].ToString(), details.MobilePhone));
                    }
                    if (!string.IsNullOrEmpty(details.HomePhone))
                    {
                        xmlbuilder.Append(string.Format("<button id=\"buttonCallHome\"  image=\"home_phone.png\" label=\"{0} ({1})\" tag=\"{1}\" onAction=\"OnMyButtonClick\"/>", UserControlMain.GetInstance().ResourceStrings["String_lblContactHomePhone"].ToString(), details.HomePhone));
                    }
                }
            }

            xmlbuilder.Append("</menu>");
            return xmlbuilder.ToString();
        }

        public bool IsContactCardMenuEnabled(IRibbonControl control)
        {
            try
            {
                IMsoContactCard card = (IMsoContactCard)control.Context;
                // The else-if chain enables the menu when at least one of the work, mobile or home
                // numbers is non-empty, the same numbers GetNumbers turns into buttons.
                bool enabled = false;

                if (card != null)
                {
                    ContactNumbers details = GetContactDetails(card);

                    if (details != null)
                    {
                        if (!string.IsNullOrEmpty(details.WorkPhone))
                        {
                            enabled = true;
                        }
                        else if (!string.IsNullOrEmpty(details.MobilePhone))
                        {
                            enabled = true;
                        }
                        else if (!string.IsNullOrEmpty(details.HomePhone))
                        {
                            enabled = true;
                        }
                    }
                }

                // Even with numbers present the menu stays disabled until the adapter reports a
                // logged-in user; any exception while reading the card also yields false.
                if (UserControlMain.GetInstance().Adapter.IsUserLoggedIn)
                {
                    return enabled;
                }
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return false;
            }
        }

        public bool IsMeetingMenuEnabled(IRibbonControl control)
        {
            try
            {
                bool enabled = false;
                if (control.Context is Outlook.Selection)
                {
                    Outlook.Selection selection = control.Context as Outlook.Selection;
                    // Exactly one item must be selected; a selected meeting request is read
                    // through its associated appointment, without adding it to the calendar, and
                    // any other item type leaves the location empty.
                    if (selection.Count == 1 && selection[1] != null)
                    {
                        string conferenceLocation = "";
                        Outlook.MeetingItem meetingItem = selection[1] as Outlook.MeetingItem;
                        if (meetingItem == null)
                        {
                            Outlook.AppointmentItem item = selection[1] as Outlook.AppointmentItem;
                            if (item != null)
                            {
                                conferenceLocation = item.Location;
                            }
                        }
                        else
                        {
                            conferenceLocation = meetingItem.GetAssociatedAppointment(false).Location;
                        }

                        if (!string.IsNullOrEmpty(conferenceLocation))
                        {
                            // Enabled exactly when ExtractPhoneNumbers finds at least one number
                            // in the location, matching the buttons GetConferenceNumber would
                            // build for the same selection.
                            List<string> numbers = ExtractPhoneNumbers(conferenceLocation);
                            if (numbers != null && numbers.Count > 0)
                            {
                                enabled = true;
                            }
                        }
                    }
                }

                if (UserControlMain.GetInstance().Adapter.IsUserLoggedIn)
                {
                    return enabled;
                }
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return false;
            }
        }

        public bool IsNewConferenceMenuEnabled(IRibbonControl control)
        {
            // Offering a new conference requires all three conditions: a logged-in user, an
            // AnyTime licence, and the AddConferenceDetails setting.
            if (UserControlMain.GetInstance().Adapter.IsUserLoggedIn &&
                UserControlMain.GetInstance().Adapter.GetUserLicenseType() == DesktopIntegration.Adapter.OnexPAdapter.UserLicenseType.AnyTime &&
                TalriVia.Properties.Settings.Default.AddConferenceDetails)
            {
                return true;
            }
            return false;
        }

        public bool IsContactItemMenuEnabled(IRibbonControl control)
        {
            try
            {
                bool enabled = false;
                // Uses the same single-selection and non-empty-number tests as GetContactNumbers,
                // so the menu is enabled only when that menu would have at least one button.
                if (control.Context is Outlook.Selection)
                {
                    Outlook.Selection selection = (Outlook.Selection)control.Context;
                    if (selection.Count == 1)
                    {
                        Outlook.ContactItem contact = selection[1] as Outlook.ContactItem;
                        if (contact != null)
                        {
                            ContactNumbers details = new ContactNumbers(contact);
                            if (details != null)
                            {
                                if (!String.IsNullOrEmpty(details.WorkPhone))
                                {
                                    enabled = true;
                                }
                                else if (!String.IsNullOrEmpty(details.MobilePhone))
                                {
                                    enabled = true;
                                }
                                else if (!String.IsNullOrEmpty(details.HomePhone))
                                {
                                    enabled = true;
                                }
                            }
                        }
                    }
                }

                if (UserControlMain.GetInstance().Adapter.IsUserLoggedIn)
                {
                    return enabled;
                }
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return false;
            }
        }

        private ContactNumbers GetContactDetails(IMsoContactCard card)
        {
            // Card.Address is used as an address-entry ID, and only Exchange user and remote-user
            // entries give numbers; every other case returns null, which callers treat as having
            // no numbers.
            if (card.AddressType == MsoContactCardAddressType.msoContactCardAddressTypeOutlook)
            {
                Outlook.Application application = Globals.ThisAddIn.Application;
                Outlook.AddressEntry addressEntry = application.Session.GetAddressEntryFromID(card.Address);
                if (addressEntry.AddressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry
                    || addressEntry.AddressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                {
                    Outlook.ExchangeUser user = addressEntry.GetExchangeUser();
                    return new ContactNumbers(user);
                }
                return null;
            }
            return null;
        }

        public string GetContactNumbers(IRibbonControl control)
        {
            // Same button layout as GetNumbers, but the numbers come from a single selected
            // Outlook contact item instead of a contact card.
            StringBuilder xmlbuilder = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");

            if (control.Context is Outlook.Selection)
            {
                Outlook.Selection selection = (Outlook.Selection)control.Context;

                if (selection.Count == 1)
                {
                    Outlook.ContactItem contact = selection[1] as Outlook.ContactItem;
                    if (contact != null)
                    {
                        ContactNumbers details = new ContactNumbers(contact);
                        if (details != null)
                        {
                            if (!String.IsNullOrEmpty(details.WorkPhone))
                            {
                                xmlbuilder.Append(string.Format("<button id=\"buttonCallWork\"  image=\"OutlookContact_Office.png\" label=\"{0} ({1})\" tag=\"{1}\" onAction=\"OnMyButtonClick\"/>", UserControlMain.GetInstance().ResourceStrings["String_lblContactWorkPhone"].ToString(), details.WorkPhone));
                            }
                            if (!String.IsNullOrEmpty(details.MobilePhone))
                            {
                                xmlbuilder.Append(string.Format("<button id=\"buttonCallMobile\"  image=\"OutlookContact_Mobile.png\" label=\"{0} ({1})\" tag=\"{1}\" onAction=\"OnMyButtonClick\"/>", UserControlMain.GetInstance().ResourceStrings["String_lblContactMobilePhone"].ToString(), details.MobilePhone));
                            }
                            if (!String.IsNullOrEmpty(details.HomePhone))
                            {
                                xmlbuilder.Append(string.Format("<button id=\"buttonCallHome\"  image=\"home_phone.png\" label=\"{0} ({1})\" tag=\"{1}\" onAction=\"OnMyButtonClick\"/>", UserControlMain.GetInstance().ResourceStrings["String_lblContactHomePhone"].ToString(), details.HomePhone));
                            }
                        }
                    }
                }
            }

            xmlbuilder.Append("</menu>");
            return xmlbuilder.ToString();
        }

        public string GetConferenceNumber(IRibbonControl control)
        {
            // The try block covers only the buttons; the closing tag is appended afterwards, so
            // even if reading the selection throws partway, Office still gets well-formed menu XML
            // with the buttons built so far.
            StringBuilder xmlbuilder = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");

            try
            {
                if (control.Context is Outlook.Selection)
                {
                    Outlook.Selection selection = control.Context as Outlook.Selection;
                    if (selection.Count == 1 && selection[1] != null)
                    {
                        string conferenceLocation = "";
                        Outlook.MeetingItem meetingItem = selection[1] as Outlook.MeetingItem;
                        if (meetingItem == null)
                        {
                            Outlook.AppointmentItem item = selection[1] as Outlook.AppointmentItem;
                            if (item != null)
                            {
                                conferenceLocation = item.Location;
                            }
                        }
                        else
                        {
                            conferenceLocation = meetingItem.GetAssociatedAppointment(false).Location;
                        }

                        if (!string.IsNullOrEmpty(conferenceLocation))
                        {
                            List<string> numbers = ExtractPhoneNumbers(conferenceLocation);
                            int index = 0;
                            // Each button ID gets the running index to stay unique within the
                            // menu: three numbers give buttonConference0, buttonConference1 and
                            // buttonConference2, and each label and tag is the matched number
                            // itself.
                            foreach (string number in numbers)
                            {
                                xmlbuilder.Append(string.Format("<button id=\"buttonConference{1}\"  image=\"calltype_bridge_in.png\" label=\"{0}\"  tag=\"{0}\" onAction=\"OnMyButtonClick\"/>", number, index));
                                index++;
                            }
                        }
                    }
                }
            }
            catch { }

            xmlbuilder.Append("</menu>");
            return xmlbuilder.ToString();
        }

        public static List<string> ExtractPhoneNumbers(string str)
        {
            // The result is never null: an input without matches gives an empty list, which the
            // callers read as "no numbers".
            List<string> results = new List<string>();

            // Alternatives are tried in order at each position, so a match by an earlier
            // alternative wins; the second one needs only three digits, so "Room 101" yields
            // "101".
            string massivePattern =
            @"(\+\d{1,3} ?\.?-?(?:\(\d{1,5}\)|\d{1,5}) ?\.?-?\d{1,6} ?\.?-?\d{0,7} ?\.?-?\d{0,5} ?\.?-?\d{0,5})" + //International
            @"|(\d{1,3} ?\.?-?(?:\(\d{1,5}\)|\d{1,5}) ?\.?-?\d{1,6} ?\.?-?\d{0,7} ?\.?-?\d{0,5} ?\.?-?\d{0,5})" + //International, no prefix
            @"|(\b(?:\+? ?[01] ?-?\.?)?\(?\d{3}\)?\·?-?\.? ?\d{3}-?\.?\·? ?\d{4}\b)" + //USA
            @"|(\b\(?[0]\d{1,4}\)?\·?-?\.? ?\d{1,4}-?\.?\·? ?\d{4}\b)"; //United Kingdom

            // Matches do not overlap and are scanned left to right; optional separators can be
            // consumed with no digits after them, so "Dial 123 456 now" yields "123 456 " with a
            // trailing space.
            MatchCollection mcMassive = Regex.Matches(str, massivePattern, RegexOptions.IgnoreCase);

            foreach (Match m in mcMassive)
            {
                // Duplicates are dropped by exact text, keeping first-seen order, so a number
                // written twice in a location gives one menu button.
                if (!results.Contains(m.ToString()))
                {
                    results.Add(m.ToString());
                }
            }

            return results;
        }

        public void OnMyButtonClick(IRibbonControl control)
        {
            try
            {
                // The tag holds the number put there by the menu builders; trailing spaces left by
                // the regex match are trimmed before the number is passed to MakeCall, and any
                // failure is only written to the console.
                if (control != null && !string.IsNullOrWhiteSpace(control.Tag))
                {
                    UserControlMain.GetInstance().MakeCall(control.Tag.TrimEnd(' '),"","");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        #endregion
    }
}
