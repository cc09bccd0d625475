/*
 * Provides a contact search box with dialing: typed text is debounced by a one-shot timer, matched
 * against UserControlMain's contact directory, and listed as "phone name" entries in an editable
 * combo box. A hashtable maps each listed entry back to its raw phone number, so Return or the
 * Dial button dials that number, or else the typed text with spaces removed. Picking an entry
 * resolves it to a Contact and passes it to UserControlMain. The control also keeps a subject and
 * account code for the next call, syncs them with UserControlMain through a modal call-details
 * window, and clears them after each call. A resource prompt string fills the box while it is
 * empty and unfocused, and the handlers treat that text as no input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlSearch.xaml
    /// </summary>	
    public partial class UserControlSearch : UserControl
    {
        #region private data members

        /// <summary>
        /// Set by the constructor, so GetInstance returns the most recently constructed control.
        /// </summary>
        private static UserControlSearch instance;

        /// <summary>
        /// One-shot debounce timer: TextBoxSearch_TextChanged restarts it and its Elapsed handler
        /// runs the search.
        /// </summary>
        private System.Timers.Timer m_searchTimer = new System.Timers.Timer();
        /// <summary>
        /// Debounce delay in milliseconds, so a search runs 500 ms after the last keystroke.
        /// </summary>
        private static double m_SearchTimeInterval = 500;
        /// <summary>
        /// Maps each display string added to the drop-down ("phone name") to the raw phone number
        /// it came from, and ValidateInputAndMakeCall uses it to turn a chosen entry back into a
        /// number. It is cleared whenever the box is reset to the prompt.
        /// </summary>
        private Hashtable htSearchContacts = new Hashtable();
        /// <summary>
        /// Holds the directory list from the last Search so SelectContactFromDirectory can find the
        /// chosen entry's Contact; before any search it is empty and selection resolves to null.
        /// </summary>
        private List<Contact> searchContacts = new List<Contact>();
        #endregion

        //Delegate for the call details updated event
        public delegate void ButtonPressedEvent(string subjectOfCall, string accountCode);

        /// <summary>
        /// Raised only by userControlCallDetails_CallDetailsUpdatedEvent, which forwards the call
        /// details to this control's subscribers.
        /// </summary>
        public event ButtonPressedEvent CallDetailsUpdatedEvent;

        /// <summary>
        /// Local copies of the pending call's subject and account code; they are synced with
        /// UserControlMain before use and reset to empty after each dial.
        /// </summary>
        string subjectOfCall = "";
        string accountCode = "";

        public UserControlSearch()
        {
            this.InitializeComponent();            
            // AutoReset is false, so each Start produces a single Elapsed; typing at 0, 200 and
            // 400 ms gives one search at about 900 ms.
            m_searchTimer.Interval = m_SearchTimeInterval;
            m_searchTimer.Elapsed += new System.Timers.ElapsedEventHandler(m_searchTimer_Elapsed);
            m_searchTimer.AutoReset = false;
            instance = this;	        
        }

        /// <summary>
        /// Runs on a timer thread first, so it re-queues itself on the UI thread before touching
        /// the combo box.
        /// </summary>
        void m_searchTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // CheckAccess is false off the dispatcher thread; BeginInvoke passes the same sender
            // and event args back into this handler, which then takes the normal path.
            if (!this.CheckAccess())//If someone else calls,do invoke ::easy.
            {
                // Initialize the delegate :
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Timers.ElapsedEventHandler(m_searchTimer_Elapsed), sender,new object[]{e});
                return;
            }
            // Once typing pauses, the box's text is searched as the Search button does; the prompt
            // and blank text are not searched.
            if (TextBoxSearch.Text.Trim() != "" && TextBoxSearch.Text != UserControlMain.GetInstance().ResourceStrings["String_TextBoxSearchPrompt"].ToString())
            {
                // Resetting the box to the prompt also fires TextChanged and restarts the timer,
                // so the prompt check above keeps the prompt text from being searched.
                Search(TextBoxSearch.Text);
            }
        }

        /// <summary>
        /// Returns the static instance; it is null until a control has been constructed.
        /// </summary>
        public static UserControlSearch GetInstance()
        {
            return instance;
        }

        public void UpdateDialpadButton(bool dialpadShown)
        {
            
        }


        public void UpdateConferenceButton(bool bridgeConferenceShown)
        {
           
        }

        /// <summary>
        /// Searches the directory on search button click.
        /// Resets the text prompt if the Text field is empty
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonSearch_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only text does not search; it resets the box to the prompt and
            // empties the entry map instead.
            if (TextBoxSearch.Text != "" && TextBoxSearch.Text.Trim() != "")
            {
                Search(TextBoxSearch.Text);
            }
            else
            {
                TextBoxSearch.Items.Clear();
                TextBoxSearch.Text = UserControlMain.GetInstance().ResourceStrings["String_TextBoxSearchPrompt"].ToString();
                htSearchContacts.Clear();
            }
        }

        /// <summary>
        /// Does the contact search in the local directory
        /// Updates the drop down list 
        /// If one contact is found select the contact
        /// If more contacts are found open the dropdown
        /// </summary>
        /// <param name="searchText"></param>
        private void Search(string searchText)
        {
            // Any exception during matching is caught and logged, leaving the list as far as it
            // was built.
            try
            {
                // If the directory is empty, nothing below runs, so the previous entries and map
                // stay as they were.
                searchContacts = UserControlMain.GetInstance().DirectoryService.ContactDirectory;

                if (searchContacts.Count > 0)
                {
                    TextBoxSearch.Items.Clear();
                    htSearchContacts.Clear();
                    foreach (Contact contact in searchContacts)
                    {
                        // Each of the three phone fields is tested separately, so one contact can
                        // add up to three entries, one per non-empty number.
                        if (contact.DirectoryContact.mobilePhone != string.Empty)
                        {
                            // Three tests: the phone contains the text as typed (case and spaces
                            // kept), or the first name contains it with spaces removed and case
                            // ignored, or phone and name joined together do. Example: phone
                            // "0712345", name "Ana Lee", search "345 ana": "0712345ANALEE"
                            // contains "345ANA", so it matches.
                            if (contact.DirectoryContact.mobilePhone.Contains(searchText) || contact.DirectoryContact.firstName.Replace(" ", "").ToUpper().Contains(searchText.Replace(" ", "").ToUpper()) || (contact.DirectoryContact.mobilePhone + contact.DirectoryContact.firstName).Replace(" ", "").ToUpper().Contains(searchText.Replace(" ", "").ToUpper()))
                            {
                                string addString = contact.DirectoryContact.mobilePhone;
                                // The phone is non-empty here, so this appends " " + firstName
                                // when a name exists and nothing otherwise: "0712345" and "Ana
                                // Lee" give "0712345 Ana Lee", while no name gives "0712345".
                                addString += (addString != string.Empty && contact.DirectoryContact.firstName != string.Empty) ? " " + contact.DirectoryContact.firstName : (addString == string.Empty && contact.DirectoryContact.firstName != string.Empty) ? contact.DirectoryContact.firstName : "";
                                // Checking Items first keeps duplicates out of the list and stops
                                // Hashtable.Add from getting an existing key, which would throw.
                                if (!TextBoxSearch.Items.Contains(addString))
                                {
                                    TextBoxSearch.Items.Add(addString);
                                    htSearchContacts.Add(addString, contact.DirectoryContact.mobilePhone);
                                }

                            }
                        }
                        // Same match and entry building as the mobile number, using the work
                        // number.
                        if (contact.DirectoryContact.workPhone != string.Empty)
                        {
                            if (contact.DirectoryContact.workPhone.Contains(searchText) || contact.DirectoryContact.firstName.Replace(" ", "").ToUpper().Contains(searchText.Replace(" ", "").ToUpper()) || (contact.DirectoryContact.workPhone + contact.DirectoryContact.firstName).Replace(" ", "").ToUpper().Contains(searchText.Replace(" ", "").ToUpper()))
                            {
                                string addString = contact.DirectoryContact.workPhone;
                                addString += (addString != string.Empty && contact.DirectoryContact.firstName != string.Empty) ? " " + contact.DirectoryContact.firstName : (addString == string.Empty && contact.DirectoryContact.firstName != string.Empty) ? contact.DirectoryContact.firstName : "";
                                if (!TextBoxSearch.Items.Contains(addString))
                                {
                                    TextBoxSearch.Items.Add(addString);
                                    htSearchContacts.Add(addString, contact.DirectoryContact.workPhone);
                                }

                            }
                        }
                        // Same match and entry building again, using the other number.
                        if (contact.DirectoryContact.otherPhone != string.Empty)
                        {
                            if (contact.DirectoryContact.otherPhone.Contains(searchText) || contact.DirectoryContact.firstName.Replace(" ", "").ToUpper().Contains(searchText.Replace(" ", "").ToUpper()) || (contact.DirectoryContact.otherPhone + contact.DirectoryContact.firstName).Replace(" ", "").ToUpper().Contains(searchText.Replace(" ", "").ToUpper()))
                            {
                                string addString = contact.DirectoryContact.otherPhone;
                                addString += (addString != string.Empty && contact.DirectoryContact.firstName != string.Empty) ? " " + contact.DirectoryContact.firstName : (addString == string.Empty && contact.DirectoryContact.firstName != string.Empty) ? contact.DirectoryContact.firstName : "";
                                if (!TextBoxSearch.Items.Contains(addString))
                                {
                                    TextBoxSearch.Items.Add(addString);
                                    htSearchContacts.Add(addString, contact.DirectoryContact.otherPhone);
                                }

                            }
                        }
                        // Contacts with no number at all are matched on the name alone. Their
                        // entries are not put into htSearchContacts, so dialing one treats its
                        // text as a typed number.
                        if (contact.DirectoryContact.mobilePhone == string.Empty && contact.DirectoryContact.workPhone == string.Empty && contact.DirectoryContact.otherPhone == string.Empty)
                        {
                            if (contact.DirectoryContact.firstName != string.Empty && contact.DirectoryContact.firstName.Replace(" ", "").ToUpper().Contains(searchText.Replace(" ", "").ToUpper()))
                            {
                                string addString = contact.DirectoryContact.firstName;
                                if (!TextBoxSearch.Items.Contains(addString))
                                    TextBoxSearch.Items.Add(addString);
                            }
                        }

                    }
                    // A single result is selected right away. TextBoxSearch_SelectionChanged only
                    // resolves when there are several items, so the contact is resolved here
                    // directly.
                    if (TextBoxSearch.Items.Count == 1)
                    {
                        TextBoxSearch.SelectedIndex = 0;
                        SelectContactFromDirectory();
                    }
                    else if (TextBoxSearch.Items.Count > 1)
                    {
                        // With several results the list is opened for the user to choose; with
                        // none, nothing changes.
                        TextBoxSearch.IsDropDownOpen = true;
                    }
                }

            }
            catch (Exception searchException)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlSearch_Search", "Exception occured in search operation", "INNEREXCEPTION : " + searchException.InnerException, "STACKTRACE : " + searchException.StackTrace);
            }
        }

        /// <summary>
        /// Updates the Selected contact with the inforamtion in the current Selectedcontact property field
        /// </summary>
        private void SelectContactFromDirectory()
        {
            // Resolves the selected entry back to a Contact by splitting it at its first space:
            // the text before must equal one of the contact's three phone fields, and the text
            // after must equal the first name.
            try
            {
                Contact selContact=null;
                foreach (Contact contact in searchContacts)
                {
                    // With no selection, or an entry without a space (a name-only entry), nothing
                    // matches and selContact stays null.
                    if (TextBoxSearch.SelectedItem != null)
                    {
                        if (TextBoxSearch.SelectedItem.ToString().Contains(" "))
                        {
                            if (contact.DirectoryContact.mobilePhone == TextBoxSearch.SelectedItem.ToString().Substring(0, TextBoxSearch.SelectedItem.ToString().IndexOf(" ")) || contact.DirectoryContact.workPhone == TextBoxSearch.SelectedItem.ToString().Substring(0, TextBoxSearch.SelectedItem.ToString().IndexOf(" ")) || contact.DirectoryContact.otherPhone == TextBoxSearch.SelectedItem.ToString().Substring(0, TextBoxSearch.SelectedItem.ToString().IndexOf(" ")))
                            {
                                // Example: "0712345 Ana Lee" splits into "0712345" and "Ana Lee";
                                // the first contact in searchContacts holding that number in any
                                // field and that first name wins.
                                if (contact.DirectoryContact.firstName == TextBoxSearch.SelectedItem.ToString().Substring(TextBoxSearch.SelectedItem.ToString().IndexOf(" ") + 1, TextBoxSearch.SelectedItem.ToString().Length - ((TextBoxSearch.SelectedItem.ToString().IndexOf(" ") + 1))))
                                {
                                    selContact = contact;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Called even when no contact matched, so UserControlMain receives null in that
                // case.
                UserControlMain.GetInstance().SelectDirectoryContact(selContact);                
            }
            catch (Exception spaceException)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlSearch_SelectContactFromDirectory", "Exception occured during contact string manipulation", "INNEREXCEPTION : " + spaceException.InnerException, "STACKTRACE : " + spaceException.StackTrace);
            }
        }

        /// <summary>
        /// Dials the number on button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonDial_Click(object sender, RoutedEventArgs e)
        {            
            ValidateInputAndMakeCall();
        }

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonDialpad_Click(object sender, RoutedEventArgs e)
        {
            // GetInstance returns null before the main control exists, so the dial pad is opened
            // only when it does.
            if (UserControlMain.GetInstance() != null)
            {
                UserControlMain.GetInstance().ShowDialPad();
            }
        }

        private void ButtonRedial_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opens up the call details dialog on the more information button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonMore_Click(object sender, RoutedEventArgs e)
        {
            // Pulls in a clear made in UserControlMain: if its subject is empty and differs from
            // the local one, the local one is emptied too. Local "Budget" with main "" gives "";
            // local "Budget" with main "Other" keeps "Budget".
            subjectOfCall = (UserControlMain.GetInstance().subjectOfCall != subjectOfCall && UserControlMain.GetInstance().subjectOfCall == string.Empty) ? string.Empty : subjectOfCall;
            accountCode = (UserControlMain.GetInstance().accountCode != accountCode && UserControlMain.GetInstance().accountCode == string.Empty) ? string.Empty : accountCode;

            WindowCallDetails callDetailsWindow = new WindowCallDetails(subjectOfCall, accountCode);
            try
            {
                // Positions the dialog only when UserControlMain has a recorded start position;
                // otherwise, or if the screen lookup throws, a fixed location is used.
                if (UserControlMain.GetInstance().initialXPos > 0)
                {
                    // When the More button's screen X is less than 270 pixels right of
                    // initialXPos, the window's right edge is lined up with the button's right
                    // edge and its top just below the button.
                    if (ImageButtonMore.PointToScreen(new Point(0, 0)).X < UserControlMain.GetInstance().initialXPos + 270)
                    {
                        callDetailsWindow.Location = new System.Drawing.Point(Convert.ToInt32(ImageButtonMore.PointToScreen(new Point(0, 0)).X - callDetailsWindow.Width + ImageButtonMore.Width), Convert.ToInt32(ImageButtonMore.PointToScreen(new Point(0, 0)).Y + ImageButtonMore.Height));
                    }
                    else
                    {
                        // Otherwise the window is placed at a fixed offset (+50, +78) from
                        // UserControlMain's recorded start position.
                        if (UserControlMain.GetInstance().initialXPos > 0)
                            callDetailsWindow.Location = new System.Drawing.Point(Convert.ToInt32(UserControlMain.GetInstance().initialXPos + 50), Convert.ToInt32(UserControlMain.GetInstance().initialYPos + 78));
                        else
                            callDetailsWindow.Location = new System.Drawing.Point(1028, 201);
                    }
                }
                else
                {
                    callDetailsWindow.Location = new System.Drawing.Point(1028, 201);
                }
            }
            catch
            {
                callDetailsWindow.Location = new System.Drawing.Point(1028, 201);
            }

            // Subscribed before ShowDialog, which blocks until the window closes, so details
            // confirmed inside the dialog reach calldet_CallDetailsUpdatedEvent.
            callDetailsWindow.CallDetailsUpdatedEvent += new WindowCallDetails.ButtonPressedEvent(calldet_CallDetailsUpdatedEvent);
            callDetailsWindow.ShowDialog();
        }

        /// <summary>
        /// Stores the details from the dialog and pushes them to UserControlMain right away, so the
        /// two copies agree until the next dial.
        /// </summary>
        void calldet_CallDetailsUpdatedEvent(string subject, string acctCode)
        {
            subjectOfCall = subject;
            accountCode = acctCode;
            UpdateCallDetails();
            
        }
        

        /// <summary>
        /// Copies the local subject and account code onto UserControlMain; Dial calls it after
        /// clearing them, so the main control is cleared as well.
        /// </summary>
        void UpdateCallDetails()
        {
            UserControlMain.GetInstance().subjectOfCall = subjectOfCall;
            UserControlMain.GetInstance().accountCode = accountCode;
        }

        void userControlCallDetails_CallDetailsUpdatedEvent(string subjectOfCall, string accountCode)
        {
            CallDetailsUpdatedEvent(subjectOfCall, accountCode);
        }

        /// <summary>
        /// Event handler for KeyDown event for the Text Box
        /// Handles the Return key pressed case
        /// </summary>        
        private void TextBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Return dials and is marked handled so the combo box does not process the key
                // further.
                if (e.Key == Key.Return)
                {
                    ValidateInputAndMakeCall();
                    e.Handled = true;
                }
                else if (TextBoxSearch.Text.Contains(UserControlMain.GetInstance().ResourceStrings["String_TextBoxSearchPrompt"].ToString()))
                {
                    TextBoxSearch.Text = TextBoxSearch.Text.Replace(UserControlMain.GetInstance().ResourceStrings["String_TextBoxSearchPrompt"].ToString(), "");
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlSearch_TextBoxSearch_KeyDown", "Exception occured in TextBoxSearch_KeyDown", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Validates the input text in the search box and make call is performed
        /// </summary>
        private void ValidateInputAndMakeCall()
        {
            try
            {
                // An exact match to a listed entry dials the stored raw number; any other text is
                // dialed as typed. Spaces are removed either way, so "0712 345" becomes "0712345".
                string dialStr = (htSearchContacts.ContainsKey(TextBoxSearch.Text)) ? htSearchContacts[TextBoxSearch.Text].ToString().Replace(" ", "") : TextBoxSearch.Text.Replace(" ", "");
                // Stops a pending debounced search so it cannot repopulate the list after the dial
                // resets the box.
                m_searchTimer.Stop();                
                // Empty, blank or prompt text does not dial; the box is reset to the prompt
                // instead.
                if (TextBoxSearch.Text != string.Empty && TextBoxSearch.Text.Trim() != string.Empty && TextBoxSearch.Text != UserControlMain.GetInstance().ResourceStrings["String_TextBoxSearchPrompt"].ToString())
                {
                    Dial(dialStr);
                }
                else
                {
                    TextBoxSearch.Items.Clear();
                    TextBoxSearch.Text = UserControlMain.GetInstance().ResourceStrings["String_TextBoxSearchPrompt"].ToString();
                    htSearchContacts.Clear();
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlSearch_ValidateInputAndMakeCall", "Exception occured in ValidateInputAndMakeCall", "MESSAGE : " + ex.Message, "STACKTRACE : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Dials the number entered in the contact box by using the new api call
        /// If other parameters are available send them as well through the new api
        /// </summary>
        /// <param name="number"></param>
        private void Dial(string number)
        {
            // The box and map are reset before dialing, so the next entry starts from the prompt.
            TextBoxSearch.Items.Clear();
            TextBoxSearch.Text = UserControlMain.GetInstance().ResourceStrings["String_TextBoxSearchPrompt"].ToString();            
            htSearchContacts.Clear();
            number=number.Trim();
            // Moves keyboard focus to the Dial button and off the search box;
            // TextBoxSearch_LostFocus then stops the timer started by the reset above.
            if (!ImageButtonDial.IsKeyboardFocused)
            {
                ImageButtonDial.Focus();
            }
                // Same sync as in ButtonMore_Click, so a clear made in UserControlMain is honored
                // before the call is placed.
                subjectOfCall = (UserControlMain.GetInstance().subjectOfCall != subjectOfCall && UserControlMain.GetInstance().subjectOfCall == string.Empty) ? string.Empty : subjectOfCall;
                accountCode = (UserControlMain.GetInstance().accountCode != accountCode && UserControlMain.GetInstance().accountCode == string.Empty) ? string.Empty : accountCode;
                UserControlMain.GetInstance().MakeCall(number, subjectOfCall, accountCode);
                // The details apply to this call only: they are cleared locally and pushed as
                // empty to UserControlMain, so the next call starts without them.
                subjectOfCall = "";
                accountCode = "";
                UpdateCallDetails();
        }

        private void ImageButtonConference_Click(object sender, RoutedEventArgs e)
        {
        }
        
        private void TextBoxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Restarting on every change gives the debounce; an empty box only stops the timer, so
            // clearing the text never searches.
            m_searchTimer.Stop();
            if (!TextBoxSearch.Text.Equals(""))
                m_searchTimer.Start();
        }

        private void TextBoxSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes the prompt on focus so the user types into an empty box; any other text
                // is left as it is.
                if (TextBoxSearch.Text == UserControlMain.GetInstance().ResourceStrings["String_TextBoxSearchPrompt"].ToString())
                {
                    TextBoxSearch.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlSearch_TextBoxSearch_GotFocus", "Exception occured in TextBoxSearch_GotFocus", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Routine to reset the text prompt when the user clicks on some other area apart from the textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            // Stops any pending search so leaving the box does not refresh the list afterward.
            m_searchTimer.Stop();
            
            try
            {
                // Only an empty box gets the prompt back; other text, including the prompt itself,
                // is kept.
                if (TextBoxSearch.Text == string.Empty)
                {
                    TextBoxSearch.Items.Clear();
                    TextBoxSearch.Text = UserControlMain.GetInstance().ResourceStrings["String_TextBoxSearchPrompt"].ToString();
                    htSearchContacts.Clear();
                }
                
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlSearch_TextBoxSearch_LostFocus", "Exception occured in TextBoxSearch_LostFocus", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles the case when the DropDown is opened and there are no search results
        /// so the DropDown closes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxSearch_DropDownOpened(object sender, EventArgs e)
        {

            // Keeps an empty drop-down from staying open when there are no results.
            if (TextBoxSearch.Items.Count <= 0)
            {
                TextBoxSearch.IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Handles the case when user selects a contact from the dropdown
        /// Resets the text prompt if the selected value is empty
        /// If the number of search entries is greater than one then the selected contact
        /// is read from the new selected item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Choosing an empty value resets the box to the prompt and clears the entry map.
                if (TextBoxSearch.SelectedValue != null && TextBoxSearch.SelectedValue.ToString() == string.Empty)
                {
                    TextBoxSearch.Items.Clear();
                    TextBoxSearch.Text = UserControlMain.GetInstance().ResourceStrings["String_TextBoxSearchPrompt"].ToString();
                    htSearchContacts.Clear();
                }

                // Only resolves when several items are listed; the single-item case is resolved in
                // Search, which sets SelectedIndex itself.
                if (TextBoxSearch.Items.Count > 1)
                {
                    SelectContactFromDirectory();
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlSearch_TextBoxSearch_SelectionChanged", "Exception occured in TextBoxSearch_SelectionChanged", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }

        }
    }

}
