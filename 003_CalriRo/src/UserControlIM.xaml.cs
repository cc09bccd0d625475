/*
 * Runs the instant-messaging panel: a list of open conversations (FullIMUser entries), the
 * selected conversation's history, and an input box. Outgoing text goes from the rich text box
 * through SendIM into the active history and on to UserControlMain.SendIM. Incoming text enters
 * through ShowReceivedMessage, which finds or creates the sender's entry, appends to its history,
 * and either shows it or makes its row blink with a preview. FullIMUserList, ActivefullIMUser and
 * contactNotes are the shared state: handlers change the list or the active entry, then call
 * RefreshIMContactListView to rebind the rows and setIMHistoryinStackPanel to swap in the active
 * history. The mybuddy and everyone group conversations are built locally and found by sysJID
 * prefix, and one shared typeface sets the font of the input, the histories and the saved
 * settings.
 */
using CalriRo.CrossCutting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace CalriRo
{
    public partial class UserControlIM : UserControl
    {
        /// <summary>
        /// Maps each emoticon text, such as ":)", to a 22-by-22 template Image. It is static, so
        /// each new UserControlIM refills it in its constructor, and the static
        /// getImagefromEmoticon reads whichever set was built last.
        /// </summary>
        private static Dictionary<string, Image> smileys;

        private string LoggedInUserName;
        /// <summary>
        /// Status line per contact, keyed by full name: the last-communication, offline or DND text
        /// that lblCommunication shows when that contact's row is selected.
        /// </summary>
        private Hashtable contactNotes = new Hashtable();
        /// <summary>
        /// One entry per open conversation, in display order. The list view is rebuilt from it, so
        /// each add or remove is followed by RefreshIMContactListView.
        /// </summary>
        private List<FullIMUser> FullIMUserList;
        private List<UserControlIMContact> usercontrolIMcontactList;//not being used...may be we can get rid of this
        /// <summary>
        /// Conversation whose history is shown in spUserIMHistory and which receives sent text;
        /// null once every conversation is closed or cleared.
        /// </summary>
        private FullIMUser ActivefullIMUser;
        /// <summary>
        /// Conversation last flagged as blinking by an incoming message. Only one is tracked, and
        /// selecting its row clears the flag.
        /// </summary>
        private FullIMUser blinkingFullIMUser;
        /// <summary>
        /// Cached group entries for the mybuddy and everyone conversations. They are nulled when
        /// their row is removed or the tab is cleared, and looked up again by sysJID prefix on a
        /// button click.
        /// </summary>
        private FullIMUser MyBuddy;
        private FullIMUser Everyone;
        /// <summary>
        /// Font shared by the input box, every history entry added here, and the saved settings.
        /// </summary>
        private CustomizedTypeFace typeface;
        private Socket socket;
        private bool smileyOn;
        /// <summary>
        /// Height last passed to AdjustHeight, replayed whenever a different history control is
        /// swapped in.
        /// </summary>
        private double lastHeight;
        /// <summary>
        /// Guards UpdateToolTips so the tooltips are built once per instance.
        /// </summary>
        private bool toolTipsUpdated = false;

        public UserControlIM()
        {
            try
            {
                InitializeComponent();

                usercontrolIMcontactList = new List<UserControlIMContact>();
                FullIMUserList = new List<FullIMUser>(); //this List contains the history of the IM, the userControlIMContact of the full IM User /list also
                // The list is empty at this point, so this hides lblConversations.
                RefreshIMContactListView();

                smileys = new Dictionary<string, System.Windows.Controls.Image>();
                fillSmileysDictionary();

                this.DataContext = this;
                // Settings keep the style as text. The Contains checks let "BoldItalic", as
                // written by OnSaveFontButton_click, turn on both bold weight and italic.
                typeface = new CustomizedTypeFace(TalriVia.Properties.Settings.Default.IMFontSize,
                    TalriVia.Properties.Settings.Default.IMFontStyle.Contains("Bold") ? FontWeights.Bold : FontWeights.Normal,
                    TalriVia.Properties.Settings.Default.IMFontStyle.Contains("Italic") ? FontStyles.Italic : FontStyles.Normal,
                    TalriVia.Properties.Settings.Default.IMFontFamily);
                // Only the input document gets the font here; a history gets it from applyTypeFace
                // or from the typeface passed to addIMHistory.
                rtbIMCurrent.Document.FontFamily = typeface.FontFamily;
                rtbIMCurrent.Document.FontSize = typeface.FontSize;
                rtbIMCurrent.Document.FontStyle = typeface.FontStyle;
                rtbIMCurrent.Document.FontWeight = typeface.FontWeight;

                Thread listenThread = new Thread(new ThreadStart(this.ListenStart));
                listenThread.SetApartmentState(ApartmentState.STA);
            }
            catch (Exception ex)
            {
                // Failures are logged with the inner exception and stack trace and not rethrown,
                // so the control can exist with only the steps before the failure done.
                UserControlMain.GetInstance().CalriRoLogger.LogError(
                   "UserControlIM",
                   "Exception occured in constructor",
                   new[] { "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace });
            }
        }

        //command for ctrl+enter, makes sure that when control has its field active the item is sent
        void myCommandcanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enables the Ctrl+Enter command only while this control is on screen; when it is
            // hidden, CanExecute stays unset and the event stays unhandled.
            if (this.IsVisible)
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }
        void myCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {

        }

        /// <summary>
        /// Registers eleven emoticon texts. The keys are the exact strings matched in messages, and
        /// Dictionary.Add throws if a key repeats.
        /// </summary>
        private void fillSmileysDictionary()
        {
            //normal faces
            smileys.Add(":)", makeImage("pack://application:,,,/CalriRo;component/Images/Smile.png"));//makes a little control and adds it to the datastructure..
            smileys.Add(":(", makeImage("pack://application:,,,/CalriRo;component/Images/Sad.png"));
            smileys.Add(":@", makeImage("pack://application:,,,/CalriRo;component/Images/Angry.png"));
            smileys.Add(":P", makeImage("pack://application:,,,/CalriRo;component/Images/Tongue.png"));
            smileys.Add(":D", makeImage("pack://application:,,,/CalriRo;component/Images/Grin.png"));
            smileys.Add(":'(", makeImage("pack://application:,,,/CalriRo;component/Images/Crying.png"));
            smileys.Add(":S", makeImage("pack://application:,,,/CalriRo;component/Images/Confused.png"));
            smileys.Add(":$", makeImage("pack://application:,,,/CalriRo;component/Images/Embarrassed.png"));
            smileys.Add(";)", makeImage("pack://application:,,,/CalriRo;component/Images/Wink.png"));
            smileys.Add("(6)", makeImage("pack://application:,,,/CalriRo;component/Images/Devil.png"));
            smileys.Add(":-o", makeImage("pack://application:,,,/CalriRo;component/Images/Surprised.png"));
        }


        /// <summary>
        /// Returns a fresh 15-by-15 Image for a known emoticon text, or null for unknown text or
        /// any failure. A WPF element can have only one parent, so each use gets its own Image that
        /// shares the template's bitmap, and Tag keeps the text so a click can map the image back
        /// to it.
        /// </summary>
        private Image GetEmoticonImage(string pattern)
        {
            try
            {
                if (!smileys.ContainsKey(pattern))
                {
                    return null;
                }
                Image img = smileys[pattern];
                Image copy = new Image();
                copy.Source = img.Source;
                copy.Tag = pattern;
                copy.Width = copy.Height = 15;
                return copy;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        private Image makeImage(String uristring)
        {
            // Pack URIs load the images from the CalriRo assembly's resources. 22 by 22 is the
            // template size, which the copies override.
            BitmapImage bmi = new BitmapImage(new Uri(uristring));
            Image imageControl = new Image();
            imageControl.Width = 22;
            imageControl.Height = 22;
            imageControl.Source = bmi;
            return imageControl;
        }

        //person level stuff
        private FullIMUser GetActiveFullIMUser(Contact IMcontact, out bool isPresent)
        {
            isPresent = FullIMUserList.Exists(x => x.isSameContact(IMcontact));

            if (isPresent)
            {
                return FullIMUserList.Find(x => x.isSameContact(IMcontact));
            }


            return null;
        }
        /// <summary>
        /// Looks up a conversation by sysJID. Ordinary JIDs need an exact match. JIDs starting with
        /// mybuddy or everyone match any entry with that prefix; if none exists, a new FullIMUser
        /// is returned without being added to FullIMUserList and isPresent stays false, so
        /// ShowReceivedMessage takes its new-sender path.
        /// </summary>
        private FullIMUser GetActiveFullIMUser(String sysJID, out bool isPresent)
        {
            isPresent = FullIMUserList.Exists(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID == sysJID);

            //this is a hack because we dont store group contacts. Proper way to do this woudl be to create a separate
            //storage mechanism
            if (sysJID.StartsWith("mybuddy"))
            {
                if (FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID.StartsWith("mybuddy")) != null)
                {
                    isPresent = true;
                    return FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID.StartsWith("mybuddy"));
                }
                else
                {
                    return new FullIMUser(getBuddyContact());
                }
            }

            if (sysJID.StartsWith("everyone"))
            {
                if (FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID.StartsWith("everyone")) != null)
                {
                    isPresent = true;
                    return FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID.StartsWith("everyone"));
                }
                else
                {
                    return new FullIMUser(getEveryoneContact());
                }
            }
            // For an unknown ordinary JID this yields null, with isPresent false.
            return FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID == sysJID);
        }

        /// <summary>
        /// Rebinds the list view to the current FullIMUserList, then sets row widths and margins
        /// according to whether the rows fit the available height.
        /// </summary>
        private void RefreshIMContactListView()
        {
            IMContactListView.ItemsSource = null;
            IMContactListView.ItemsSource = getIMContactListfromfullIMUserList();//binding!

            // OS version 6.2 gets its own set of widths and margins; both branches use the same
            // fit test.
            if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 2)
            {
                // Rows are taken as 24 units tall. With 5 rows needing 120, an ActualHeight of 100
                // picks the narrower layout (name width 135 here). An ActualHeight of 0, as before
                // the first layout pass, picks the wider one.
                if (Convert.ToInt32(IMContactListView.ActualHeight) < (IMContactListView.Items.Count * 24) && Convert.ToInt32(IMContactListView.ActualHeight) > 0)
                {
                    foreach (UserControlIMContact item in IMContactListView.ItemsSource)
                    {
                        item.UserNameLabel.Width = 135;
                        item.MessageControl.Margin = new Thickness(165, -22, 0, 0);
                        item.spRemoveIM.Margin = new Thickness(0, 0, 36, 0);
                    }
                }
                else
                {
                    foreach (UserControlIMContact item in IMContactListView.ItemsSource)
                    {
                        item.UserNameLabel.Width = 152;
                        item.MessageControl.Margin = new Thickness(183, -22, 0, 0);
                        item.spRemoveIM.Margin = new Thickness(0, 0, 17, 0);
                    }
                }
            }
            else
            {
                // Same fit test for other OS versions, choosing a name width of 144 or 165.
                if (Convert.ToInt32(IMContactListView.ActualHeight) < (IMContactListView.Items.Count * 24) && Convert.ToInt32(IMContactListView.ActualHeight) > 0)
                {
                    foreach (UserControlIMContact item in IMContactListView.ItemsSource)
                    {
                        item.UserNameLabel.Width = 144;
                        item.MessageControl.Margin = new Thickness(180, -22, 0, 0);
                        item.spRemoveIM.Margin = new Thickness(0, 0, 28, 0);
                    }
                }
                else
                {
                    foreach (UserControlIMContact item in IMContactListView.ItemsSource)
                    {
                        item.UserNameLabel.Width = 165;
                        item.MessageControl.Margin = new Thickness(201, -22, 0, 0);
                        item.spRemoveIM.Margin = new Thickness(0, 0, 9, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Collects each conversation's row control in list order, and shows the Conversations
        /// label only when at least one exists. Used both for rebinding and for walking the rows.
        /// </summary>
        private List<UserControlIMContact> getIMContactListfromfullIMUserList()
        {
            List<UserControlIMContact> contacts = new List<UserControlIMContact>();
            foreach (FullIMUser item in FullIMUserList)
            {
                contacts.Add(item.getUserControlIMContact());
            }
            if (contacts.Count > 0)
                lblConversations.Visibility = Visibility.Visible;
            else
                lblConversations.Visibility = Visibility.Hidden;
            return contacts;
        }

        /// <summary>
        /// Opens or reuses the conversation for a contact, makes it active, selects its row and
        /// shows its history.
        /// </summary>
        public void AddIMUser(Contact contact)
        {
            mainIMGrid.Visibility = Visibility.Visible;
            bool isPresent;
            FullIMUser fullIMUser = GetActiveFullIMUser(contact, out isPresent);
            if (isPresent)
            {
                ActivefullIMUser = fullIMUser;
            }
            else
            {
                FullIMUser newFullIMUser = new FullIMUser(contact);
                FullIMUserList.Add(newFullIMUser);
                ActivefullIMUser = newFullIMUser;
            }
            RefreshIMContactListView();
            IMContactListView.SelectedItem = ActivefullIMUser.getUserControlIMContact();
            // Scrolls to the last row. The list cannot be empty here, because the contact was just
            // found or added.
            IMContactListView.ScrollIntoView(IMContactListView.Items[IMContactListView.Items.Count - 1]);
            setIMHistoryinStackPanel();//should happen in the IMUserSelectionChanged event
            // Sets the status note for the newly selected contact from its current presence.
            PresenceChanged((UserControlIMContact)IMContactListView.SelectedItem);
        }

        //should be called only when ActiveFullIMUser is not null
        private void setIMHistoryinStackPanel()
        {
            // The stack panel holds only the active history control, so it is emptied before the
            // new one is added.
            spUserIMHistory.Children.RemoveRange(0, spUserIMHistory.Children.Count);
            spUserIMHistory.Children.Add(ActivefullIMUser.getUserControlIMHistory());
            contactName.Text = ActivefullIMUser.getUserControlIMContact().getContact().FullName;
            // Reapplies the stored height so the newly inserted history control gets the same size
            // as the one it replaces.
            AdjustHeight(lastHeight);
            rtbIMCurrent.Focus();
        }



        /// <summary>
        /// Caches the user's full name from UserControlMain on first use; clearIMTabControl resets
        /// it so the next call reads it again.
        /// </summary>
        public string getLoggedinUser()
        {
            if (LoggedInUserName == null)
            {
                LoggedInUserName = UserControlMain.GetInstance().Me.FullName;
            }
            return LoggedInUserName;
        }

        public void UpdateToolTips()
        {
            if (!toolTipsUpdated)
            {
                // Tooltip text is the group JID on the configured server, followed by the
                // localized colon and available strings.
                ToolTipService.SetToolTip(MyBuddyButton, "mybuddy@" + UserControlMain.GetInstance().client.Config.server + UserControlMain.GetInstance().ResourceStrings["String_Colon"].ToString() + UserControlMain.GetInstance().ResourceStrings["String_XMPPAvailable"].ToString());
                ToolTipService.SetToolTip(EveryoneButton, "everyone@" + UserControlMain.GetInstance().client.Config.server + UserControlMain.GetInstance().ResourceStrings["String_Colon"].ToString() + UserControlMain.GetInstance().ResourceStrings["String_XMPPAvailable"].ToString());
                toolTipsUpdated = true;
            }
        }

        /// <summary>
        /// Sends the input box text to the active conversation.
        /// </summary>
        private void SendIM()
        {
            TextRange textRange = new TextRange(rtbIMCurrent.Document.ContentStart, rtbIMCurrent.Document.ContentEnd);
            // TextRange text ends with a line break; one trailing NewLine is stripped, so "hello"
            // followed by NewLine becomes "hello".
            String trimIM = Regex.Replace(textRange.Text, Environment.NewLine + "$", "");

            // Empty input sends nothing, but the box is still cleared. Non-empty input needs an
            // active conversation, whose sysJID addresses the message.
            if (!string.IsNullOrEmpty(trimIM))
            {
                ActivefullIMUser.getUserControlIMHistory().addIMHistory(trimIM, getLoggedinUser(), typeface);
                UserControlMain.GetInstance().SendIM(ActivefullIMUser.getUserControlIMContact().getContact().DirectoryContact.sysJID, getLoggedinUser(), trimIM);
            }

            rtbIMCurrent.Document.Blocks.Clear();
            rtbIMCurrent.Focus();
        }

        //event handlers
        private void RichTextBoxIMKeyUp(object sender, KeyEventArgs e)
        {
            // Shift plus Return inserts a line break into the last paragraph instead of sending.
            // Only the left Shift key is checked, and this runs on key release.
            if ((e.Key == Key.Return) && Keyboard.IsKeyDown(Key.LeftShift))
            {
                if (rtbIMCurrent.Document.Blocks.LastBlock != null)
                {
                    ((Paragraph)rtbIMCurrent.Document.Blocks.LastBlock).Inlines.Add(Environment.NewLine);
                    rtbIMCurrent.CaretPosition = rtbIMCurrent.CaretPosition.DocumentEnd;
                }
            }
            else if (e.Key == Key.Return)
            {
                SendIM();
            }
        }

        private void OnCallButton_click(object sender, RoutedEventArgs e)
        {
            // Dials the active contact's primary phone through UserControlMain; needs an active
            // conversation.
            UserControlMain.GetInstance().MakeCall(ActivefullIMUser.getUserControlIMContact().getContact().DirectoryContact.primaryPhone, "", "");
        }

        /// <summary>
        /// Only a style exactly equal to Italic maps to italic. Bold|Italic falls through to
        /// Normal, which OnFontButton_click corrects afterwards.
        /// </summary>
        private System.Windows.FontStyle getfontstyle(System.Drawing.FontStyle fontstyle)
        {
            switch (fontstyle)
            {
                case System.Drawing.FontStyle.Italic:
                    return System.Windows.FontStyles.Italic;
                default:
                    return System.Windows.FontStyles.Normal;
            }
        }
        /// <summary>
        /// Combines WPF weight and style into one System.Drawing style: bold plus italic gives
        /// Bold|Italic, and a font that is neither bold nor italic gives Regular.
        /// </summary>
        private System.Drawing.FontStyle GetDrawingFontstyle(System.Windows.FontStyle fontstyle, System.Windows.FontWeight fontweight)
        {
            if (fontweight == System.Windows.FontWeights.Bold && fontstyle == System.Windows.FontStyles.Italic)
                return System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic;
            else if (fontweight == System.Windows.FontWeights.Bold)
                return System.Drawing.FontStyle.Bold;
            else if (fontstyle == System.Windows.FontStyles.Italic)
                return System.Drawing.FontStyle.Italic;
            else
                return System.Drawing.FontStyle.Regular;
        }
        private void OnClearButton_click(object sender, RoutedEventArgs e)
        {
            // Clearing with no active conversation does nothing.
            if (ActivefullIMUser != null)
            {
                ActivefullIMUser.getUserControlIMHistory().clearIMHistory();
            }
        }

        private void OnIMSend_click(object sender, RoutedEventArgs e)
        {
            SendIM();
        }

        /// <summary>
        /// Saves the active conversation's history to a user-chosen file as plain text or RTF.
        /// </summary>
        private void OnSaveButton_click(object sender, RoutedEventArgs e)
        {
            UserControlIMHistory item = ActivefullIMUser.getUserControlIMHistory();
            System.Windows.Forms.RichTextBox rtbHistoryPlain = new System.Windows.Forms.RichTextBox();
            // Copies the history document's font into a WinForms rich text box, with the same bold
            // and italic mapping as GetDrawingFontstyle.
            rtbHistoryPlain.Font = new System.Drawing.Font(
                item.fdIMHistory.FontFamily.Source,
                (float)item.fdIMHistory.FontSize,
                (item.fdIMHistory.FontStyle == FontStyles.Italic && item.fdIMHistory.FontWeight == FontWeights.Bold) ? System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic
                : (item.fdIMHistory.FontStyle == FontStyles.Italic) ? System.Drawing.FontStyle.Italic
                : (item.fdIMHistory.FontWeight == FontWeights.Bold) ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);
            rtbHistoryPlain.Text = item.getHistory();
            using (System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog())
            {
                try
                {
                    sfd.DefaultExt = "txt";
                    sfd.Filter = "Text Files (*.txt)|*.txt|RTF Files (*.rtf)|*.rtf";
                    sfd.Title = UserControlMain.GetInstance().ResourceStrings["String_IMSaveToolTip"].ToString();
                    // A cancelled dialog or an empty file name skips the write.
                    if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK && sfd.FileName.Length > 0)
                    {
                        UTF8Encoding encoding = new UTF8Encoding();
                        // Overwrites any existing file (append is false) and writes UTF-8 text.
                        StreamWriter writer = new StreamWriter(sfd.FileName, false, encoding);
                        TextRange textRange = new TextRange(item.rtbIMHistory.Document.ContentStart, item.rtbIMHistory.Document.ContentEnd);
                        string data;
                        using (MemoryStream memStream = new MemoryStream())
                        {
                            // FilterIndex is 1-based: 2 is the RTF entry of the filter, and any
                            // other value saves plain text.
                            textRange.Save(memStream, sfd.FilterIndex == 2 ? DataFormats.Rtf : DataFormats.Text);
                            // The bytes are decoded as UTF-8, the encoding the range is saved
                            // in, and then re-written as UTF-8.
                            data = System.Text.Encoding.UTF8.GetString(memStream.ToArray());
                        }
                        writer.Write(data);
                        writer.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the dialog or the write is logged at debug level and
                    // otherwise ignored.
                    UserControlMain.GetInstance().CalriRoLogger.LogDebug(
                        "OnSaveButton_click",
                        "Error in saving the IM conversation history to file " + ex.ToString()
                        );
                }
            }
            rtbHistoryPlain.Dispose();
        }

        /// <summary>
        /// Writes a last-communication line with today's short date and the given time into
        /// lblCommunication, and stores it under the name currently in contactName. An empty time,
        /// which callers pass when no history entry was added, changes nothing.
        /// </summary>
        private void UpdateCommunication(string time)
        {
            if (time != string.Empty)
            {
                lblCommunication.Text = string.Format(UserControlMain.GetInstance().ResourceStrings["String_LastCommunication"].ToString(), DateTime.Now.ToShortDateString(), time);
                // Hashtable upsert: replace the note if the name is already a key, otherwise add
                // it, since Add throws on a duplicate key.
                if (contactNotes.ContainsKey(contactName.Text))
                {
                    contactNotes[contactName.Text] = lblCommunication.Text;
                }
                else
                {
                    contactNotes.Add(contactName.Text, lblCommunication.Text);
                }
            }
        }

        /// <summary>
        /// Routes an incoming message by sender JID. A known sender that is active gets the text
        /// appended to the shown history; a known sender in the background gets a blinking row with
        /// a preview. An unknown sender gets a new entry from the directory or the group fallback,
        /// becoming active if nothing is active and blinking otherwise. A JID that resolves to no
        /// contact drops the message.
        /// </summary>
        public void ShowReceivedMessage(string message, string fromUser)
        {
            bool isPresent;
            FullIMUser senderFullIMUser = GetActiveFullIMUser(fromUser, out isPresent);
            string lastCommunicatedTime = string.Empty;
            if (isPresent)
            {
                // Reference comparison: the active conversation is the same FullIMUser object
                // returned from the list.
                if (ActivefullIMUser != senderFullIMUser)
                {
                    blinkingFullIMUser = senderFullIMUser;
                    blinkingFullIMUser.getUserControlIMContact().IsBlinking = true;
                    DispatcherTimer dt = new DispatcherTimer();

                    // Preview length depends on whether the photo is shown. With it, messages over
                    // 4 characters keep 3 plus "...", so "Hello" becomes "Hel..."; without it,
                    // messages over 7 keep 6, so "Good morning" becomes "Good m...".
                    if (blinkingFullIMUser.getUserControlIMContact().contactPhoto.Visibility == Visibility.Visible)
                    {
                        blinkingFullIMUser.getUserControlIMContact().MessageControl.Width = 56;
                        blinkingFullIMUser.getUserControlIMContact().MessageControl.Content = message.Length > 4 ? message.Substring(0, 3) + "..." : message;
                    }
                    else
                    {
                        blinkingFullIMUser.getUserControlIMContact().MessageControl.Width = 82;
                        blinkingFullIMUser.getUserControlIMContact().MessageControl.Content = message.Length > 7 ? message.Substring(0, 6) + "..." : message;
                    }
                    // The timer's only handler disables it after its first 5-second tick.
                    dt.Interval = new TimeSpan(0, 0, 5);
                    dt.IsEnabled = true;
                    dt.Tick += new EventHandler(delegate(object o, EventArgs e)
                    {
                        dt.IsEnabled = false;
                    });
                    // addIMHistory returns the message time, which feeds the last-communication
                    // line.
                    lastCommunicatedTime = blinkingFullIMUser.getUserControlIMHistory().addIMHistory(message, senderFullIMUser.getUserControlIMContact().getContact().FullName, typeface);
                    UpdateCommunication(lastCommunicatedTime);
                }
                else
                {
                    lastCommunicatedTime = ActivefullIMUser.getUserControlIMHistory().addIMHistory(message, senderFullIMUser.getUserControlIMContact().getContact().FullName, typeface);
                    contactName.Text = ActivefullIMUser.getUserControlIMContact().getContact().FullName;
                    UpdateCommunication(lastCommunicatedTime);
                }
            }
            else
            {
                //this person is not a part of this conversation yet but sent a message!
                Contact senderContact = getContactfromJID(fromUser);
                // getContactfromJID returns null for a JID that is neither in the directory nor a
                // group JID; the message is then dropped, with no history entry and no sound.
                if (senderContact == null)
                {
                    return;
                }
                FullIMUser senderFullIMUserFromContactList = new FullIMUser(senderContact);
                FullIMUserList.Add(senderFullIMUserFromContactList); //for all practical purposes added receiver
                if (ActivefullIMUser == null)//meaning one to one or group communcation has not been initiated by this system yet.We will go with this person...
                {
                    ActivefullIMUser = senderFullIMUserFromContactList;
                    if (senderFullIMUserFromContactList.getUserControlIMContact().getContact() != null)
                    {
                        lastCommunicatedTime = ActivefullIMUser.getUserControlIMHistory().addIMHistory(message, senderFullIMUserFromContactList.getUserControlIMContact().getContact().FullName, typeface);
                    }
                    setIMHistoryinStackPanel();//make sure this goes before selecteditem changed event
                    IMContactListView.SelectedItem = ActivefullIMUser.getUserControlIMContact();
                    UpdateCommunication(lastCommunicatedTime);
                }
                else
                {
                    // Same blink and preview handling as for a known sender in the background.
                    blinkingFullIMUser = senderFullIMUserFromContactList;
                    blinkingFullIMUser.getUserControlIMContact().IsBlinking = true;


                    if (blinkingFullIMUser.getUserControlIMContact().contactPhoto.Visibility == Visibility.Visible)
                    {

                        blinkingFullIMUser.getUserControlIMContact().MessageControl.Width = 56;
                        blinkingFullIMUser.getUserControlIMContact().MessageControl.Content = message.Length > 4 ? message.Substring(0, 3) + "..." : message;
                    }
                    else
                    {
                        blinkingFullIMUser.getUserControlIMContact().MessageControl.Width = 82;
                        blinkingFullIMUser.getUserControlIMContact().MessageControl.Content = message.Length > 7 ? message.Substring(0, 6) + "..." : message;
                    }

                    DispatcherTimer dt = new DispatcherTimer();
                    dt.Interval = new TimeSpan(0, 0, 5);
                    dt.IsEnabled = true;
                    dt.Tick += new EventHandler(delegate(object o, EventArgs e)
                    {
                        dt.IsEnabled = false;
                    });

                    if (senderFullIMUserFromContactList.getUserControlIMContact().getContact() != null)
                    {
                        lastCommunicatedTime = blinkingFullIMUser.getUserControlIMHistory().addIMHistory(message, senderFullIMUserFromContactList.getUserControlIMContact().getContact().FullName, typeface);
                    }
                    // The note uses today's short date and the returned time as the two format
                    // arguments of the last-communication string. It is stored under the sender's
                    // own name without touching lblCommunication.
                    string[] arg = new string[2];
                    arg[0] = DateTime.Now.ToShortDateString();
                    arg[1] = lastCommunicatedTime;
                    if (blinkingFullIMUser.getUserControlIMContact().getContact() != null)
                    {
                        if (contactNotes.ContainsKey(blinkingFullIMUser.getUserControlIMContact().getContact().FullName))
                        {
                            contactNotes[blinkingFullIMUser.getUserControlIMContact().getContact().FullName] = String.Format(UserControlMain.GetInstance().ResourceStrings["String_LastCommunication"].ToString(), arg);
                        }
                        else
                        {
                            contactNotes.Add(blinkingFullIMUser.getUserControlIMContact().getContact().FullName, String.Format(UserControlMain.GetInstance().ResourceStrings["String_LastCommunication"].ToString(), arg));
                        }
                    }
                }
                // The notification sound plays only for a sender who had no conversation yet.
                UserControlMain.GetInstance().PlaySoundNotification();
            }
            // Every path that reaches here rebinds the list, scrolls to the last row, updates the
            // unread button and focuses the input.
            RefreshIMContactListView();
            IMContactListView.ScrollIntoView(IMContactListView.Items[IMContactListView.Items.Count - 1]);
            setVisibilityButtonUnreadIM();
            rtbIMCurrent.Focus();
        }

        /// <summary>
        /// Shows the main window's unread-IM button when the IM tab is not selected; otherwise
        /// hides it and makes sure the conversation grid is visible.
        /// </summary>
        private void setVisibilityButtonUnreadIM()
        {
            UserControlMain mainController = UserControlMain.GetInstance();
            if (!mainController.IMTab.IsSelected)
            {
                mainController.ButtonUnreadIM.Visibility = Visibility.Visible;
            }
            else
            {
                mainController.ButtonUnreadIM.Visibility = Visibility.Collapsed;
                mainIMGrid.Visibility = Visibility.Visible;
            }
            mainController = null;
        }

        /// <summary>
        /// Makes the selected row's conversation active and restores its history and note.
        /// </summary>
        private void lvIMUserSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (IMContactListView.SelectedItem != null)
            {
                UserControlIMContact usercontrolIMContact = IMContactListView.SelectedItem as UserControlIMContact;
                FullIMUser fullIMUser = getfullIMUserfromIMCOntact(usercontrolIMContact);
                // Selecting the blinking row stops the blink and forgets that conversation.
                if (fullIMUser == blinkingFullIMUser)
                {
                    blinkingFullIMUser.getUserControlIMContact().IsBlinking = false;
                    blinkingFullIMUser = null;
                }
                ActivefullIMUser = fullIMUser;

                // Resets every row to a transparent background and black name before the active
                // row gets a fixed highlight colour and a white name, so only one row looks
                // selected.
                foreach (UserControlIMContact usercctrl in getIMContactListfromfullIMUserList())
                {
                    usercctrl.Background = new SolidColorBrush(Colors.Transparent);
                    usercctrl.UserNameLabel.Foreground = Brushes.Black;
                }

                ActivefullIMUser.getUserControlIMContact().Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#999999"));
                ActivefullIMUser.getUserControlIMContact().UserNameLabel.Foreground = Brushes.White;

                // Clears the unread preview and restores the preview width used when a photo is
                // shown.
                ActivefullIMUser.getUserControlIMContact().MessageControl.Width = 56;
                ActivefullIMUser.getUserControlIMContact().MessageControl.Content = "";

                setIMHistoryinStackPanel();
                // Shows the stored note for the selected contact, or a single space when there is
                // none.
                if (contactNotes.ContainsKey(contactName.Text))
                {
                    lblCommunication.Text = contactNotes[contactName.Text].ToString();
                }
                else
                {
                    lblCommunication.Text = " ";
                }
            }
        }

        /// <summary>
        /// True when no conversation is active, such as before any is opened or after
        /// clearIMTabControl.
        /// </summary>
        public bool IsActiveIMUserAbsent()
        {
            if (ActivefullIMUser == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resolves a JID to a Contact. It first looks in the directory for an exact sysJID match.
        /// Failing that, the mybuddy and everyone prefixes reuse the open group's contact or build
        /// a new one, and any other JID gives null.
        /// </summary>
        private Contact getContactfromJID(string sysJID)
        {
            Contact contact = UserControlMain.GetInstance().DirectoryService.ContactDirectory.Where(c => c.DirectoryContact.sysJID == sysJID).FirstOrDefault();
            if (contact == null)
            {
                if (sysJID.StartsWith("mybuddy"))
                {
                    if (FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID.StartsWith("mybuddy")) != null)
                    {
                        return FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID.StartsWith("mybuddy")).getUserControlIMContact().getContact();
                    }
                    else
                    {
                        return getBuddyContact();
                    }
                }

                if (sysJID.StartsWith("everyone"))
                {
                    if (FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID.StartsWith("everyone")) != null)
                    {
                        return FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID.StartsWith("everyone")).getUserControlIMContact().getContact();
                    }
                    else
                    {
                        return getEveryoneContact();
                    }
                }
            }
            return contact;
        }

        /// <summary>
        /// Closes a conversation row. It expects an active conversation, since the active entry's
        /// row is read first.
        /// </summary>
        public void RemoveIMUser(UserControlIMContact userControlIMContact)
        {
            if (ActivefullIMUser.getUserControlIMContact() == userControlIMContact)
            {
                // Removing the active conversation while others are open switches to the first
                // list entry before the removal.
                if (FullIMUserList.Count() >= 2)//Active IM user will be one of the FullIMUsers on the list
                {
                    ActivefullIMUser = FullIMUserList[0];
                    setIMHistoryinStackPanel();
                    IMContactListView.SelectedItem = ActivefullIMUser.getUserControlIMContact();
                }
                // Removing the only conversation clears its history, nulls the active entry,
                // empties the input and hides the grid.
                if (FullIMUserList.Count() == 1) //as Active IM user is FullIMUser is on the list..this means after removing the list becomes empty.
                {
                    ActivefullIMUser.getUserControlIMHistory().clearIMHistory();
                    ActivefullIMUser = null;
                    rtbIMCurrent.Document.Blocks.Clear();
                    mainIMGrid.Visibility = Visibility.Collapsed;
                }
            }

            FullIMUser fullIMUser = getfullIMUserfromIMCOntact(userControlIMContact);
            FullIMUserList.Remove(fullIMUser);
            // The cached group entries are matched by full name and nulled, so the group buttons
            // look them up or create them again.
            if (MyBuddy != null && fullIMUser.getUserControlIMContact().getContact().FullName == MyBuddy.getUserControlIMContact().getContact().FullName)
            {
                MyBuddy = null;
            }
            if (Everyone != null && fullIMUser.getUserControlIMContact().getContact().FullName == Everyone.getUserControlIMContact().getContact().FullName)
            {
                Everyone = null;
            }
            // Drops the contact's note; Hashtable.Remove ignores a key that is not present.
            contactNotes.Remove(fullIMUser.getUserControlIMContact().getContact().FullName);
            RefreshIMContactListView();

            // Items.Count is checked first, so after removing the last conversation the null
            // active entry is not dereferenced. If the active entry is still the removed contact,
            // the first row is selected.
            if (IMContactListView.Items.Count > 0 && ActivefullIMUser.isSameContact(userControlIMContact.getContact()))
            {
                IMContactListView.SelectedItem = IMContactListView.Items[0];
            }
        }

        /// <summary>
        /// Matches by reference to the row control; returns null when the row belongs to no open
        /// conversation.
        /// </summary>
        private FullIMUser getfullIMUserfromIMCOntact(UserControlIMContact usercontrolIMContact)
        {
            return FullIMUserList.Find(x => x.getUserControlIMContact() == usercontrolIMContact);
        }

        //Emoticons
        private void ButtonSmiley_Click(object sender, RoutedEventArgs e)
        {
            // Opens the emoticon picker as a modeless window placed relative to the contacts
            // button.
            WindowIMSmileys wSmileys = new WindowIMSmileys(this);
            wSmileys.WindowStartupLocation = WindowStartupLocation.Manual;

            System.Windows.Point devicePoint = this.ButtonContacts.PointToScreen(new System.Windows.Point(0, 0));
            PresentationSource source = PresentationSource.FromVisual(this);
            // PointToScreen gives device pixels; TransformFromDevice converts them to WPF units so
            // Left and Top line up when the display is scaled.
            System.Windows.Point wpfPoint = source.CompositionTarget.TransformFromDevice.Transform(devicePoint);

            // Places the picker 222 units left of and 60 units above that point.
            wSmileys.Left = wpfPoint.X - 222;
            wSmileys.Top = wpfPoint.Y - 60;


            wSmileys.Show();
        }

        /// <summary>
        /// Click handler for a picker image: the image's Tag holds the emoticon text, which is
        /// inserted as text into the input.
        /// </summary>
        private void AddSmiley(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                Image img = sender as Image;
                if (img != null)
                {
                    addEmoticontoCurrentIM(img.Tag.ToString());
                }
                smileyOn = false;
            }
        }
        /// <summary>
        /// Inserts the emoticon as plain text and moves the caret to the end so typing continues
        /// after it.
        /// </summary>
        public void addEmoticontoCurrentIM(string emoticon)
        {
            // Appends to the last paragraph, or adds a new one when the document has none.
            Paragraph paragraph = rtbIMCurrent.Document.Blocks.LastBlock as Paragraph;
            if (paragraph == null)
            {
                paragraph = new Paragraph();
                rtbIMCurrent.Document.Blocks.Add(paragraph);
            }
            paragraph.Inlines.Add(emoticon);
            rtbIMCurrent.Focus();
            rtbIMCurrent.CaretPosition = rtbIMCurrent.Document.ContentEnd;
        }
        /// <summary>
        /// Lists every known emoticon text found anywhere in the message, in dictionary key order.
        /// For "hi :) ;)" it returns ":)" and ";)" with isPresent true; with no match it returns an
        /// empty list and false.
        /// </summary>
        private List<string> getContainedEmoticons(string message, out bool isPresent)
        {
            List<string> knownEmoticons = new List<string>(smileys.Keys);
            List<string> containedEmoticons = new List<string>(2);
            isPresent = false;
            foreach (string s in knownEmoticons)
            {
                if (message.Contains(s))
                {
                    containedEmoticons.Add(s);
                    isPresent = true;
                }
            }
            return containedEmoticons;
        }
        /// <summary>
        /// Builds an 18-by-18 Image for a known emoticon; an unknown key makes the dictionary
        /// indexer throw KeyNotFoundException.
        /// </summary>
        public static Image getImagefromEmoticon(string emoticon)
        {
            Image img = new Image();
            img.Source = smileys[emoticon].Source;
            img.Width = img.Height = 18;
            return img;
        }
        //END Emoticons

        private void sendMail()
        {
            // Opens a rich-text Outlook mail, shown modally, whose subject names the active
            // contact and whose body is the conversation history; needs an active conversation.
            Microsoft.Office.Interop.Outlook.Application oApplication = ThisAddIn.m_Application;
            Microsoft.Office.Interop.Outlook.MailItem mailItem = (Microsoft.Office.Interop.Outlook.MailItem)oApplication.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
            mailItem.Subject = string.Format(UserControlMain.GetInstance().ResourceStrings["String_IMConversationWith"].ToString(), ActivefullIMUser.getUserControlIMContact().getContact().FullName);
            mailItem.BodyFormat = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatRichText;
            mailItem.Body = ActivefullIMUser.getUserControlIMHistory().getHistory();

            String smtpAddress = GetSMTPAddress();

            // The user's own SMTP address is added as a recipient only when both the body and the
            // address are non-empty.
            if (!string.IsNullOrEmpty(mailItem.Body) && !string.IsNullOrEmpty(smtpAddress))
            {
                mailItem.Recipients.Add(smtpAddress);
            }

            mailItem.Display(true);
        }

        /// <summary>
        /// Reads the current Outlook user's primary SMTP address through MAPI and Exchange. Returns
        /// an empty string when the user is not an Exchange user or the lookup throws.
        /// </summary>
        private string GetSMTPAddress()
        {
            string address = "";

            try
            {
                Microsoft.Office.Interop.Outlook.Application oApplication = ThisAddIn.m_Application;
                Microsoft.Office.Interop.Outlook.NameSpace ns = oApplication.GetNamespace("MAPI");
                if (ns.CurrentUser.AddressEntry.GetExchangeUser() != null)
                {
                    address = ns.CurrentUser.AddressEntry.GetExchangeUser().PrimarySmtpAddress;
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogDebug(
                    "GetSMTPAddress",
                    "Fetching current Outlook user's SMTP Address from Exchange - " + ex.ToString()
                    );
            }
            return address;
        }

        /// <summary>
        /// Finds the user's work e-mail by matching their work phone, first in personal contacts
        /// and then in system contacts when the first lookup gives nothing.
        /// </summary>
        private string getOwnEmailID()
        {
            UserControlMain mainController = UserControlMain.GetInstance();
            string emailID = string.Empty;

            var contact =
                from c in mainController.DirectoryService.PersonalContacts
                where (c.DirectoryContact.workPhone == mainController.Me.DirectoryContact.workPhone)
                select c;

            if (contact.FirstOrDefault() != null)
            {
                emailID = contact.FirstOrDefault().DirectoryContact.workEmail;
            }
            if (string.IsNullOrEmpty(emailID))
            {
                emailID = mainController.DirectoryService.SystemContacts.Where(
                            c => (c.DirectoryContact.workPhone == mainController.Me.DirectoryContact.workPhone)).FirstOrDefault().DirectoryContact.workEmail;
            }
            mainController = null;
            return emailID;
        }

        /// <summary>
        /// Builds a predicate that is true only for contacts whose sysJID is non-null and equal to
        /// the given one.
        /// </summary>
        private Predicate<Contact> bysysJID(string sysJID)
        {
            return delegate(Contact Contact)
            {
                if (Contact.DirectoryContact.sysJID != null && Contact.DirectoryContact.sysJID == sysJID)
                    return true;
                return false;
            };
        }

        private void OnSendMailButton_click(object sender, RoutedEventArgs e)
        {
            sendMail();
        }

        /// <summary>
        /// Resets the panel to its starting state: conversations, active and blinking entries,
        /// input, cached user name and group entries.
        /// </summary>
        public void clearIMTabControl()
        {
            FullIMUserList.RemoveRange(0, FullIMUserList.Count);
            if (ActivefullIMUser != null)
            {
                // The history is cleared while the active reference still exists, before it is
                // nulled.
                ActivefullIMUser.getUserControlIMHistory().clearIMHistory();
            }
            ActivefullIMUser = null;
            blinkingFullIMUser = null;
            rtbIMCurrent.Document.Blocks.Clear();
            RefreshIMContactListView();
            LoggedInUserName = null;
            MyBuddy = null;
            Everyone = null;
        }

        /// <summary>
        /// Opens the mybuddy group conversation. It reuses an open entry found by prefix or creates
        /// and lists a new one, fills in a missing avatar, then makes it active and selects its
        /// row.
        /// </summary>
        private void OnMyBuddyButton_click(object sender, RoutedEventArgs e)
        {
            mainIMGrid.Visibility = Visibility.Visible;
            if (FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID.StartsWith("mybuddy")) != null)
            {
                MyBuddy = FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID.StartsWith("mybuddy"));
            }
            
            if (MyBuddy == null)
            {
                MyBuddy = new FullIMUser(getBuddyContact());
                FullIMUserList.Add(MyBuddy);
                RefreshIMContactListView();
                
            }
            else if (MyBuddy.getUserControlIMContact().getContact().AvatarURI == null) 
            {
                //this is for the case where the old mybuddy contact existed on partner version of client (where there
                //was no mybuddy picture)..and the client just got updated.(Even after updating the picture still
                //did not show up, ergo this hack)
                MyBuddy.getUserControlIMContact().getContact().AvatarURI = new Uri("pack://application:,,,/CalriRo;component/Images/mybuddy.PNG"); 
            }
            ActivefullIMUser = MyBuddy;
            setIMHistoryinStackPanel();
            IMContactListView.SelectedItem = ActivefullIMUser.getUserControlIMContact();
        }

        /// <summary>
        /// Builds the mybuddy group contact on the configured server, shown as available for both
        /// chat and telephony. Its sysJID prefix is what the lookups match on.
        /// </summary>
        private Contact getBuddyContact()
        {
            Contact buddy = new Contact(new directoryContact() { firstName = "mybuddy", sysJID = "mybuddy@" + UserControlMain.GetInstance().client.Config.server }, true, false);
                buddy.XMPPPresence = XMPPPresenceState.AVAILABLE;//xmpp presence
                buddy.TelephonyPresence = TelehonyPresenceState.AVAILABLE;//telephony presence
            buddy.AvatarURI = new Uri("pack://application:,,,/CalriRo;component/Images/mybuddy.PNG"); 
            return buddy;
        }

        /// <summary>
        /// Same flow as the mybuddy button, for the everyone group.
        /// </summary>
        private void OnEveryoneButton_click(object sender, RoutedEventArgs e)
        {
            mainIMGrid.Visibility = Visibility.Visible;
            if (FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID.StartsWith("everyone")) != null)
            {
                Everyone = FullIMUserList.Find(x => x.getUserControlIMContact().getContact().DirectoryContact.sysJID.StartsWith("everyone"));
            }
            
            if (Everyone == null)
            {
                Everyone = new FullIMUser(getEveryoneContact());
                FullIMUserList.Add(Everyone);
                RefreshIMContactListView();
                
            }
            else if (Everyone.getUserControlIMContact().getContact().AvatarURI == null)
            {
                Everyone.getUserControlIMContact().getContact().AvatarURI = new Uri("pack://application:,,,/CalriRo;component/Images/everyone.png"); 
            }
            ActivefullIMUser = Everyone;
            setIMHistoryinStackPanel();
            IMContactListView.SelectedItem = ActivefullIMUser.getUserControlIMContact();
        }

        /// <summary>
        /// Same as getBuddyContact, with the everyone JID and avatar.
        /// </summary>
        private Contact getEveryoneContact()
        {
            Contact everyone = new Contact(new directoryContact() { firstName = "everyone", sysJID = "everyone@" + UserControlMain.GetInstance().client.Config.server }, true, false);
                everyone.XMPPPresence = XMPPPresenceState.AVAILABLE;//xmpp presence
                everyone.TelephonyPresence = TelehonyPresenceState.AVAILABLE;//telephony presence
            everyone.AvatarURI = new Uri("pack://application:,,,/CalriRo;component/Images/everyone.png"); 
            return everyone;
        }

        /// <summary>
        /// Lets the user pick the chat font, converting between WPF sizes and the dialog's sizes.
        /// </summary>
        private void OnFontButton_click(object sender, RoutedEventArgs e)
        {           
            try
            {
                System.Windows.Forms.FontDialog fdialog = new System.Windows.Forms.FontDialog();
                fdialog.ScriptsOnly = false;
                fdialog.AllowScriptChange = false;
                // The dialog allows sizes up to 16.
                fdialog.MaxSize = 16;
                fdialog.ShowEffects = false;
                fdialog.AllowVerticalFonts = false;
                try
                {
                    // Converts the WPF size to a dialog size. With FontSize 16, 16 - 16/2.9 + 1 is
                    // about 11.48, which the next check lifts to 12.
                    float fontsizeval = (float)(Convert.ToInt32(typeface.FontSize) - (Convert.ToInt32(typeface.FontSize) / 2.9)) + 1;
                    if((fontsizeval > 11f) && (fontsizeval < 12f))
                    {
                        fontsizeval = 12f;
                    }
                    fdialog.Font = new System.Drawing.Font(typeface.FontFamily.Source,
                        fontsizeval, 
                        GetDrawingFontstyle(typeface.FontStyle, typeface.FontWeight));
                }
                catch(Exception ex)
                {
                    // A failure while presetting the font is logged, and the dialog then opens
                    // without the preset font.
                    UserControlMain.GetInstance().CalriRoLogger.LogError(
                        "UserControlIM_OnFontButton_click", "Exception occured while setting default font",
                        new[] { "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace });
                }
                if (fdialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    typeface.FontFamily = new System.Windows.Media.FontFamily(fdialog.Font.FontFamily.Name);
                    // Converts the dialog size back to a WPF size. Convert.ToInt32 rounds the
                    // float first, so 12 gives 12 + 12/2.9, about 16.14, close to the original 16.
                    typeface.FontSize = Convert.ToInt32(fdialog.Font.Size) + (Convert.ToInt32(fdialog.Font.Size) / 2.9);
                    typeface.FontStyle = getfontstyle(fdialog.Font.Style);
                    if (fdialog.Font.Style == System.Drawing.FontStyle.Bold)
                    {
                        typeface.FontWeight = FontWeights.Bold;
                    }
                    else
                    {
                        typeface.FontWeight = FontWeights.Normal;
                    }
                    // getfontstyle maps Bold|Italic to Normal, and the equality check above leaves
                    // the weight Normal, so this case sets both explicitly.
                    if (fdialog.Font.Style == (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))
                    {
                        typeface.FontWeight = FontWeights.Bold;
                        typeface.FontStyle = FontStyles.Italic;
                    }
                    // Applies the new font to the active history and the input; without an active
                    // conversation the outer catch logs the failure.
                    applyTypeFace();
                }
            }
            catch(Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError(
                        "UserControlIM_OnFontButton_click", "Exception occured on font selection",
                        new[] { "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace });
            }
        }

        private void OnSaveFontButton_click(object sender, RoutedEventArgs e)
        {
            // Persists the current font; the style string is one that the constructor's Contains
            // checks read back, for example "BoldItalic".
            TalriVia.Properties.Settings.Default.IMFontFamily = typeface.FontFamily.Source;
            TalriVia.Properties.Settings.Default.IMFontSize = typeface.FontSize;
            TalriVia.Properties.Settings.Default.IMFontStyle = 
                typeface.FontStyle == FontStyles.Italic && typeface.FontWeight == FontWeights.Bold ? "BoldItalic"
                : typeface.FontStyle == FontStyles.Italic ? "Italic"
                : typeface.FontWeight == FontWeights.Bold ? "Bold" : "Normal";
            TalriVia.Properties.Settings.Default.Save();
        }
        private void applyTypeFace()
        {
            // Sets the same font on the active conversation's history document and on the input
            // document.
            FlowDocument histF = ActivefullIMUser.getUserControlIMHistory().rtbIMHistory.Document;
            FlowDocument currF = rtbIMCurrent.Document;
            histF.FontFamily = currF.FontFamily = typeface.FontFamily;
            histF.FontSize = currF.FontSize = typeface.FontSize;
            histF.FontStyle = currF.FontStyle = typeface.FontStyle;
            histF.FontWeight = currF.FontWeight = typeface.FontWeight;            
        }

        private void OnFileTransferButton_click(object sender, RoutedEventArgs e)
        {

            // Resolves localhost and builds an endpoint for port 5656 from the first address
            // returned.
            IPAddress[] addresses = Dns.GetHostAddresses("localhost");
            IPEndPoint ipend = new IPEndPoint(addresses[0], 5656);
        }

        private void ListenStart()
        {
            // Binds a TCP socket to port 5656 on every IPv4 interface, allows 4 queued
            // connections, and blocks in Accept until one arrives.
            IPEndPoint ipend = new IPEndPoint(IPAddress.Any, 5656);
            TcpListener listener = new TcpListener(ipend);
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Bind(ipend);
            socket.Listen(4);
            socket.Accept();
        }

        private void onReceived(IAsyncResult result)
        {
            // Finishes an asynchronous accept on the shared socket and starts a one-byte receive
            // on the client, passing the client as state to onReceive2.
            byte[] buffer = new byte[1];
            Socket client = socket.EndAccept(result);
            client.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(onReceive2), client);

        }

        private void onReceive2(IAsyncResult result)
        {
            byte[] buffer = new byte[1];
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            string filename = string.Empty;
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                filename = sfd.FileName;
            }
            System.IO.File.WriteAllBytes(filename, buffer);
        }

        public void AdjustHeight(double height)
        {
            try
            {
                // Sizes the control to height minus 1 and the history control to height minus 222
                // (600 gives 378), and remembers the height for later history swaps.
                RenderSize = new Size(RenderSize.Width, height - 1);
                lastHeight = height;
                // Before any conversation is opened, the stack panel is empty and only the stored
                // height changes.
                if (spUserIMHistory.Children.Count > 0)
                {
                    ((UserControlIMHistory)spUserIMHistory.Children[0]).Height = height - 222;
                    rtbIMCurrent.Focus();
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError(
                    "UserControlIM_AdjustHeight", "Exception occured while adjusting height of controls",
                    new[] { "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace });
            }
        }

        public void PresenceChanged(UserControlIMContact userControlIMContact)
        {
            // Updates the status note for the row whose JID matches the given contact, stopping at
            // the first match.
            foreach (UserControlIMContact item in IMContactListView.Items)
            {
                if (item.getJID() == userControlIMContact.getJID())
                {
                    Contact contact = userControlIMContact.getContact();
                    bool unavailableNoteSet = false;

                    // Offline or logged-off telephony, or offline or unavailable chat, sets the
                    // offline note; lblCommunication changes only when that row is selected.
                    if (contact.TelephonyPresence == TelehonyPresenceState.OFFLINE || contact.TelephonyPresence == TelehonyPresenceState.LOGGEDOFF
                        || contact.XMPPPresence == XMPPPresenceState.OFFLINE || contact.XMPPPresence == XMPPPresenceState.NOTAVAILABLE)
                    {
                        if (IMContactListView.SelectedItem != null && ((UserControlIMContact)IMContactListView.SelectedItem).getJID() == item.getJID())
                        {
                            lblCommunication.Text = String.Format(UserControlMain.GetInstance().ResourceStrings["String_OfflineParticipant"].ToString(), contact.FullName);
                        }
                        if (contactNotes.ContainsKey(contact.FullName))
                        {
                            contactNotes[contact.FullName] = String.Format(UserControlMain.GetInstance().ResourceStrings["String_OfflineParticipant"].ToString(), contact.FullName);
                        }
                        else
                        {
                            contactNotes.Add(contact.FullName, String.Format(UserControlMain.GetInstance().ResourceStrings["String_OfflineParticipant"].ToString(), contact.FullName));
                        }
                        unavailableNoteSet = true;                        
                    }
                    // DND is checked second, so a contact that is both DND and offline ends up
                    // with the DND note.
                    if (contact.XMPPPresence == XMPPPresenceState.DND)
                    {
                        if (IMContactListView.SelectedItem != null && ((UserControlIMContact)IMContactListView.SelectedItem).getJID() == item.getJID())
                        {
                            lblCommunication.Text = String.Format(UserControlMain.GetInstance().ResourceStrings["String_DNDParticipant"].ToString(), contact.FullName);
                        }
                        if (contactNotes.ContainsKey(contact.FullName))
                        {
                            contactNotes[contact.FullName] = String.Format(UserControlMain.GetInstance().ResourceStrings["String_DNDParticipant"].ToString(), contact.FullName);
                        }
                        else
                        {
                            contactNotes.Add(contact.FullName, String.Format(UserControlMain.GetInstance().ResourceStrings["String_DNDParticipant"].ToString(), contact.FullName));
                        }
                        unavailableNoteSet = true;
                    }
                    // Same as: no note was set above, and chat is available or away or telephony
                    // is available. The note is then emptied, and the label is cleared only if it
                    // still shows the offline or DND text, so a last-communication line stays.
                    if (!(unavailableNoteSet || (contact.XMPPPresence != XMPPPresenceState.AVAILABLE && contact.XMPPPresence != XMPPPresenceState.AWAY
                        && contact.TelephonyPresence != TelehonyPresenceState.AVAILABLE)))
                    {
                        if (IMContactListView.SelectedItem != null && ((UserControlIMContact)IMContactListView.SelectedItem).getJID() == item.getJID())
                        {
                            if (lblCommunication.Text == String.Format(UserControlMain.GetInstance().ResourceStrings["String_OfflineParticipant"].ToString(), contact.FullName)
                                || lblCommunication.Text == String.Format(UserControlMain.GetInstance().ResourceStrings["String_DNDParticipant"].ToString(), contact.FullName))
                            {
                                lblCommunication.Text = string.Empty;
                            }
                        }
                        if (contactNotes.ContainsKey(contact.FullName))
                        {
                            contactNotes[contact.FullName] = string.Empty;
                        }
                        else
                        {
                            contactNotes.Add(contact.FullName, string.Empty);
                        }
                    }
                    break;
                }
            }
        }
    }
}
