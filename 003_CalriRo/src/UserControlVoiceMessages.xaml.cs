/*
 * Lists voicemail entries taken from the main control in a sortable data grid and drives playback,
 * deletion and call actions for the selected message. ShowVoiceMessages turns each snapshot into a
 * row object with a display name and a culture-specific date. It rebuilds the grid, reapplies the
 * saved sort and selection, and updates the unread count shown on the main control's buttons. Play
 * stores the connection returned by the main control; Pause, Resume, Stop, rewind, fast forward,
 * hold, retrieve and end all act on that connection and on messageId, while UpdateView fills in
 * the playback header and call buttons. Message IDs checked through the row or header check boxes
 * collect in one list, which deletion consumes on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Galdevia.ClientServices.CallControl;
using System.Threading;
using System.Windows.Threading;
using System.Diagnostics;
using System.Globalization;
using OnexPAdapter;
using CalriRo;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlVoiceMessages.xaml
    /// </summary>
    public partial class UserControlVoiceMessages : UserControl
    {
        #region FIELDS

        /// <summary>
        /// Connection of the voicemail playback now running. Play sets it; selecting a row, or
        /// UpdateView finding that no hold or retrieve is permitted, resets it to null. The rewind,
        /// pause, stop and fast-forward handlers do nothing while it is null.
        /// </summary>
        public ConnectionID connectionId;

        /// <summary>
        /// Header text of the column the user last sorted, as read by DataGridMessageLog_Sorting.
        /// </summary>
        private string sortHeader;
        private string prevSortHeader;
        /// <summary>
        /// Sort that the next rebuild restores, together with prevSortHeader. It is the direction
        /// the grid moves to after the click that raised the Sorting event.
        /// </summary>
        private SortDescription prevSortDescription;
        private List<SortDescription> prevSortInfo = new List<SortDescription>();
        private List<DataGridColumn> prevColumnInfo = new List<DataGridColumn>();

        /// <summary>
        /// Message that the playback buttons act on. It is copied from the selected row on
        /// selection change and in UpdateView.
        /// </summary>
        private long messageId;

        private CallDetails selectedVoiceMessage;

        /// <summary>
        /// Playback position in seconds, read from the timer text on pause. Resume restarts the
        /// timer from it; stop and end reset it to zero.
        /// </summary>
        private ulong pausedTime;

        private List<AVMsnapshotData> voiceMessageLog = new List<AVMsnapshotData>();
        private List<CallDetails> callDetails = new List<CallDetails>();

        private CheckBox headerCheckBox;
        /// <summary>
        /// Message IDs (boxed longs) checked for deletion. IDs rather than row objects are kept, so
        /// the set survives ShowVoiceMessages replacing every row object.
        /// </summary>
        private ArrayList arrSelectedMessageList = new ArrayList();
        
        /// <summary>
        /// Set while code unchecks the header box itself, so that chkSelectAll_Unchecked does not
        /// clear the selection of every row.
        /// </summary>
        private bool isOtherOperationInProgress;
        private int unreadMessageCount;

        #endregion FIELDS

        #region PROPERTIES
        public ICollectionView CallDetails
        {
            get;
            private set;
        }

        private Contact _contact;
        /// <summary>
        /// The setter raises no PropertyChanged, so code that replaces the contact also reassigns
        /// DataContext, as UpdateView does.
        /// </summary>
        public Contact Contact
        {
            get { return _contact; }
            set
            {
                _contact = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion PROPERTIES

        #region CONSTANTS

        /// <summary>
        /// Used by DeleteVoiceMessages to re-invoke itself through the Dispatcher when it is called
        /// from a worker thread.
        /// </summary>
        private delegate void DelegateDeleteVoiceMessages();

        #endregion CONSTANTS

        #region CONSTRUCTOR

        public UserControlVoiceMessages()
        {
            InitializeComponent();            
            // Contact is still null here, so the header bindings have no data until UpdateView
            // assigns a contact.
            DataContext = Contact;
        }

        #endregion CONSTRUCTOR

        #region  EVENT HANDLERS

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName"></param>
        public void OnPropertyChanged(string propertyName)
        {
            // When the value of a property is changed
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
      
        #endregion  EVENT HANDLERS

        #region  PUBLIC METHODS

        /// <summary>
        /// Rebuilds the grid from the main control's voicemail snapshots. It saves the sort, column
        /// state and selected row before replacing ItemsSource and restores them afterwards,
        /// because the new list holds new row objects. The same pass counts unread messages for the
        /// main control's tooltips.
        /// </summary>
        public void ShowVoiceMessages()
        {
            if (CollectionViewSource.GetDefaultView(DataGridMessageLog.ItemsSource) != null)
            {
                // If DataGrid is being edited, exit the method.
                if (((IEditableCollectionView)CollectionViewSource.GetDefaultView(DataGridMessageLog.ItemsSource)).IsEditingItem ||
                        ((IEditableCollectionView)CollectionViewSource.GetDefaultView(DataGridMessageLog.ItemsSource)).IsAddingNew)
                {
                    // The rebuild is skipped while a row is being edited or added, so a pending
                    // grid edit is not interrupted by a new ItemsSource.
                    return;
                }
            }

            // Copy voice messages
            voiceMessageLog = UserControlMain.GetInstance().voiceMessageLog;

            // Clear details
            callDetails = new List<CallDetails>();
            unreadMessageCount = 0;

            // Add details to their corresponding lists
            foreach (AVMsnapshotData vmEntry in voiceMessageLog)
            {
                var call = new CallDetails();

                call.Name = vmEntry.senderName;
                call.Number = vmEntry.senderDevice.Value;

                // The display text depends on which parts are non-blank after trimming. A name
                // "Sales" with number "201" gives "Sales (201)", only one of them gives just that
                // part, and neither gives an empty string. The label hover handlers test for that
                // empty string.
                if (vmEntry.senderName != null && vmEntry.senderName.Trim() != String.Empty &&
                     vmEntry.senderDevice.Value != null && vmEntry.senderDevice.Value.Trim() != String.Empty)
                    call.NameAndNumber = vmEntry.senderName.Trim() + " (" + vmEntry.senderDevice.Value.Trim() + ")";
                else if (vmEntry.senderName != null && vmEntry.senderName.Trim() != String.Empty &&
                     (vmEntry.senderDevice.Value == null || vmEntry.senderDevice.Value.Trim() == String.Empty))
                    call.NameAndNumber = vmEntry.senderName.Trim();
                else if ((vmEntry.senderName == null || vmEntry.senderName.Trim() == String.Empty) &&
                            vmEntry.senderDevice.Value != null && vmEntry.senderDevice.Value.Trim() != String.Empty)
                    call.NameAndNumber = vmEntry.senderDevice.Value.Trim();
                else
                    call.NameAndNumber = "";

                call.VoiceMailState = vmEntry.newState;
                // Only messages still unread add to the count that drives the unread button and
                // tooltips below.
                if (call.VoiceMailState == voicemailStates.unread)
                    unreadMessageCount++;

                call.FullDateTime = this.ConvertBinaryTimeToDateTime(vmEntry.dateTime);

                // Format date and time
                string formatDate = String.Empty;
                string _day = String.Empty;
                string _month = String.Empty;
                if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "zh-CN")
                {
                    // For zh-CN the month-day text is cut by digit counts. The month part is the
                    // month digits plus the next character, and the day part is the following day
                    // digits plus one character. For month 11 and day 5, the month takes
                    // characters 0 to 2 and the day takes characters 3 and 4.
                    _day = call.FullDateTime.ToString("M", CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentCulture.Name)).Substring(call.FullDateTime.Month.ToString().Length + 1, call.FullDateTime.Day.ToString().Length + 1);
                    _month = call.FullDateTime.ToString("M", CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentCulture.Name)).Substring(0, call.FullDateTime.Month.ToString().Length + 1);
                    formatDate = _month + " " + _day;
                }
                else
                {
                    // For other cultures the day comes first. de-DE adds a trailing period to the
                    // day.
                    _day = Utility.AddLeadingChar(call.FullDateTime.Day.ToString(), "0", 2);
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "de-DE")
                    {
                        _day = _day + ".";
                    }

                    // The month name is the culture's month-day text with digits, " de " and every
                    // space removed.
                    _month = Utility.RemoveDigits(call.FullDateTime.ToString("M", CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentCulture.Name))).Replace(" de ", "").Replace(" ", "");

                    // For sv-SE the first three characters of the remaining text are dropped
                    // before the name is shortened.
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "sv-SE")
                        _month = _month.Substring(3, _month.Length - 3);

                    // Names longer than three characters are cut to three. For de-DE, a leading
                    // period is skipped, so ".Xyzabc" becomes "Xyz". A name of three characters or
                    // fewer is kept whole.
                    if (_month.Length > 3)
                    {
                        if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "de-DE" && _month.StartsWith("."))
                        {
                            _month = _month.Substring(1, 3);
                        }
                        else
                        {
                            _month = _month.Substring(0, 3);
                        }
                    }
                    formatDate = _day + " " + _month;
                }
                // The short time pattern of the current culture is appended after the date part.
                call.Time = formatDate + " " + call.FullDateTime.ToString("t", CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentCulture.Name));

                call.Duration = Convert.ToInt32(vmEntry.length);
                call.MessageID = vmEntry.messageId;
                call.IsSelected = false;

                callDetails.Add(call);
            }

            // Refresh item source to reflect voice messages
            if (DataGridMessageLog.Items.Count != 0)
            {
                // The sort and column state are captured only when the grid already has rows. On
                // the first fill prevSortInfo stays empty, so the default sort below is applied.
                prevSortInfo = Utility.GetSortInfo(DataGridMessageLog);
                prevColumnInfo = Utility.GetColumnInfo(DataGridMessageLog);
            }            

            // Save selected item
            selectedVoiceMessage = (CallDetails)DataGridMessageLog.SelectedItem; 
            // Checked state is carried over by message ID, so a message that has been deleted no
            // longer shows as checked.
            if (arrSelectedMessageList.Count > 0)
            {
                foreach (var item in callDetails)
                {
                    if (arrSelectedMessageList.Contains(item.MessageID))
                        item.IsSelected = true;
                }
            }

            DataGridMessageLog.ItemsSource = callDetails;
            if (prevSortInfo.Count != 0)
            {
                Utility.SetColumnInfo(DataGridMessageLog, prevColumnInfo, prevSortHeader, prevSortDescription);
                Utility.SetSortInfo(DataGridMessageLog, prevSortInfo);
            }
            else
            {
                // Default sort: the time column, descending. prevSortHeader takes the localized
                // column label, because DataGridMessageLog_Sorting also stores header text.
                prevSortInfo = new List<SortDescription>() { new SortDescription(columnTime.SortMemberPath, ListSortDirection.Descending) };                
                columnTime.SortDirection = ListSortDirection.Descending;
                prevSortHeader = UserControlMain.GetInstance().ResourceStrings["String_LabelTime"].ToString();
                prevSortDescription = new SortDescription(columnTime.SortMemberPath, ListSortDirection.Descending);

                Utility.SetColumnInfo(DataGridMessageLog, prevColumnInfo, prevSortHeader, prevSortDescription);
                Utility.SetSortInfo(DataGridMessageLog, prevSortInfo);                
            }
                        
            // Runs after the new rows are in place, because the time column width depends on the
            // row count.
            AdjustColumnWidth();            
            
            // Restore selected item
            if (selectedVoiceMessage != null)
            {
                // Walks the sorted Items view and reselects the row whose MessageID matches the
                // saved selection. If that message no longer exists, nothing is selected.
                foreach (CallDetails callDetail in DataGridMessageLog.Items) 
                {
                    if (callDetail.MessageID == selectedVoiceMessage.MessageID)
                    {
                        DataGridMessageLog.SelectedItem = callDetail; 
                        break;
                    }
                }
            }

            // Enable or disable buttons if no voice message
            AudioPanel.IsEnabled = (DataGridMessageLog.SelectedItem != null);

            DataGridMessageLog.IsEnabled = callDetails.Count > 0;

            ButtonDeleteVM.IsEnabled = callDetails.Count > 0;

            // With unread messages the tooltip reads the show-messages label, ": ", the count and
            // the unread label, and the unread button is shown. With none, the plain label is used
            // and the button is hidden.
            if (unreadMessageCount > 0)
            {
                UserControlMain.GetInstance().ButtonMessages.ToolTip = UserControlMain.GetInstance().ResourceStrings["String_ButtonShowMessages"].ToString() + ": " + unreadMessageCount.ToString() + " " + UserControlMain.GetInstance().ResourceStrings["String_LabelUnread"].ToString();
                UserControlMain.GetInstance().ButtonUnreadVM.ToolTip = UserControlMain.GetInstance().ResourceStrings["String_ButtonShowMessages"].ToString() + ": " + unreadMessageCount.ToString() + " " + UserControlMain.GetInstance().ResourceStrings["String_LabelUnread"].ToString();
                UserControlMain.GetInstance().ButtonUnreadVM.Visibility = Visibility.Visible;                
            }
            else
            {
                UserControlMain.GetInstance().ButtonMessages.ToolTip = UserControlMain.GetInstance().ResourceStrings["String_ButtonShowMessages"].ToString();
                UserControlMain.GetInstance().ButtonUnreadVM.Visibility = Visibility.Hidden; 
            }
        }

        /// <summary>
        /// Applies a connection update. When the update is for the connection this control started
        /// and no call panel is showing, it starts the timer and fills in the header from the
        /// selected message. It then sets the call buttons from the permitted services, and resets
        /// playback state when neither hold nor retrieve is permitted. Exceptions are logged and
        /// not rethrown.
        /// </summary>
        public void UpdateView(ConnectionID id, CallControlServices servicesPermitted)
        {
            try
            {
                // The playback header is filled in only when a playback connection, a selected
                // message and the timer all exist. Otherwise just the button visibility is
                // updated.
                if (connectionId != null && id != null && selectedVoiceMessage != null && CallTimer != null && servicesPermitted != null)
                {
                    // Connections are matched by the string form of their first item.
                    if (id.Items[0].ToString() == connectionId.Items[0].ToString() && CallPanel.Visibility == Visibility.Collapsed)
                    {
                        CallTimer.Start();

                        string fileImage = selectedVoiceMessage.VoiceMailState == voicemailStates.unread ? String.Format("pack://application:,,,/CalriRo;component/Images/vm_new.png") :
                                                String.Format("pack://application:,,,/CalriRo;component/Images/vm_read.png");

                        imageMailState.Source = new BitmapImage(new Uri(fileImage));

                        lblName.Content = selectedVoiceMessage.Name;
                        lblNumber.Content = selectedVoiceMessage.Number;

                        // Looks the sender's number up in the directory. When there is no match, a
                        // placeholder contact is used for the avatar; when a match has no avatar,
                        // a generic image is assigned.
                        _contact = Utility.GetContactByNumber(selectedVoiceMessage.Number, UserControlMain.GetInstance().DirectoryService.ContactDirectory);
                        if (_contact == null)
                            _contact = Utility.GetDummyContactForAvatar();
                        else
                        {
                            if (_contact.AvatarURI == null)
                            {
                                _contact.AvatarURI = new Uri("pack://application:,,,/CalriRo;component/Images/avatar_generic.png");
                            }
                        }
                        DataContext = Contact;
                        
                        // prevent user to press play button after calling dropped
                        btnPlay.IsEnabled = false;
                    }

                    // Each call button appears only if its service is permitted. The call panel
                    // shows when hold or retrieve is allowed; end alone does not show it.
                    ButtonRetrieve.Visibility = servicesPermitted.retrieveCall ? Visibility.Visible : Visibility.Collapsed;
                    ButtonHold.Visibility = servicesPermitted.holdCall ? Visibility.Visible : Visibility.Collapsed;
                    ButtonEnd.Visibility = servicesPermitted.clearConnection ? Visibility.Visible : Visibility.Collapsed;
                    CallPanel.Visibility = (ButtonHold.Visibility == Visibility.Visible || ButtonRetrieve.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;

                    // With no call panel, the play button returns to its PLAY state and the
                    // selected row becomes the playback target again. connectionId is cleared, so
                    // the transport buttons do nothing until Play is pressed.
                    if (CallPanel.Visibility == Visibility.Collapsed)
                    {
                        btnPlay.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelPlay");
                        btnPlay.Tag = "PLAY";
                        btnPlay.IsEnabled = true;

                        selectedVoiceMessage = (CallDetails)DataGridMessageLog.SelectedItem;
                        if (selectedVoiceMessage != null)
                            this.messageId = selectedVoiceMessage.MessageID;

                        connectionId = null;

                        AudioPanel.IsEnabled = true;
                    }
                }
                else
                {
                    ButtonRetrieve.Visibility = servicesPermitted.retrieveCall ? Visibility.Visible : Visibility.Collapsed;
                    ButtonHold.Visibility = servicesPermitted.holdCall ? Visibility.Visible : Visibility.Collapsed;
                    ButtonEnd.Visibility = servicesPermitted.clearConnection ? Visibility.Visible : Visibility.Collapsed;
                    CallPanel.Visibility = (ButtonHold.Visibility == Visibility.Visible || ButtonRetrieve.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;

                    if (CallPanel.Visibility == Visibility.Collapsed)
                    {
                        btnPlay.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelPlay");
                        btnPlay.Tag = "PLAY";
                        btnPlay.IsEnabled = true;

                        selectedVoiceMessage = (CallDetails)DataGridMessageLog.SelectedItem;
                        if (selectedVoiceMessage != null)
                            this.messageId = selectedVoiceMessage.MessageID;

                        connectionId = null;

                        AudioPanel.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UpdateView", "Exception Details : ", 
                                                                                    "EXCEPTION : " + ex.ToString());
            }
        }

        /// <summary>
        /// Called when a message changes state. If the selected message leaves the unread state,
        /// its header image switches to the read icon at once. The whole list is then rebuilt to
        /// refresh rows and counts.
        /// </summary>
        public void UpdateMessageStateChanged(AVMsnapshotData vmEntry)
        {
            if (selectedVoiceMessage != null && selectedVoiceMessage.MessageID == vmEntry.messageId &&
                selectedVoiceMessage.VoiceMailState == voicemailStates.unread &&
                vmEntry.newState != voicemailStates.unread)
            {
                imageMailState.Source = new BitmapImage(new Uri("pack://application:,,,/CalriRo;component/Images/vm_read.png"));                
            }

            ShowVoiceMessages();
        }

        /// <summary>
        /// Heights of 130 or less are ignored. For example, 400 gives a control height of 399 and a
        /// grid height of 290, before the time column is resized.
        /// </summary>
        public void AdjustHeight(double height)
        {
            try
            {
                if (height > 130)
                {                    
                    this.RenderSize = new Size(this.RenderSize.Width, height - 1);
                    DataGridMessageLog.Height = this.RenderSize.Height - 109;
                    AdjustColumnWidth();                    
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlVoiceMessages_AdjustHeight",
                                                                                    "Exception occured while adjusting height of controls",
                                                                                    "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Assumes 20 pixels per row. A grid 290 high holds 14 rows, so 14 messages or fewer set
        /// the time column to 76 and 15 or more set it to 59. The MinWidth checks skip the change
        /// when the column already has that width.
        /// </summary>
        private void AdjustColumnWidth()
        {
            int maxRows = (int)(DataGridMessageLog.Height / 20);
            if (DataGridMessageLog.Items.Count <= maxRows && columnTime.MinWidth < 76)
            {
                columnTime.Width = 76;
                columnTime.MinWidth = 76; 
            }
            else if (DataGridMessageLog.Items.Count > maxRows && columnTime.MinWidth > 59)
            {
                columnTime.Width = 59;
                columnTime.MinWidth = 59; 
            }
        }

        /// <summary>
        /// Unpacks one byte per field. Bits 32 to 39 hold the year offset from 2000, then come
        /// month, day, hour and minute down to the lowest byte; seconds are always 0. A month byte
        /// of 0 or an hour byte of 24 or more makes the DateTime constructor throw.
        /// </summary>
        private DateTime ConvertBinaryTimeToDateTime(long packedTime)
        {
            int year = (int)((packedTime & 0xff00000000) >> 32) + 2000;
            int month = (int)((packedTime & 0xff000000) >> 24);
            int day = (int)((packedTime & 0xff0000) >> 16);
            int hours = (int)((packedTime & 0xff00) >> 8);
            int minutes = (int)(packedTime & 0xff);
            int second = 0;

            return new DateTime(year, month, day, hours, minutes, second);

        }

        /// <summary>
        /// Method that will be invoked from separate program thread to make a new call
        /// with the specified number
        /// </summary>
        /// <param name="number">number</param>
        private void MakeCall(object number)
        {
            // Null or empty numbers are ignored, so clicking a row without a number starts no
            // call.
            if (number != null && number.ToString() != String.Empty)
                UserControlMain.GetInstance().MakeCall(number.ToString(), "", "");
        }

        /// <summary>
        /// Delete voice messages
        /// </summary>
        private void DeleteVoiceMessages()
        {
            // Check if cross-thread operation is being done on the call logs collections
            if (!CheckAccess())
            {
                // When started from the delete button's worker thread, the method runs itself
                // again synchronously on the UI thread and then returns. The deletions and the
                // list reset therefore always happen on the UI thread.
                Dispatcher.Invoke(DispatcherPriority.Normal, new DelegateDeleteVoiceMessages(this.DeleteVoiceMessages));
                return;
            }

            // Each checked ID is passed to the main control for deletion. The list is then
            // replaced with an empty one, so IDs are never deleted twice.
            foreach (long messageID in arrSelectedMessageList)
            {
                UserControlMain.GetInstance().DeleteVoiceMail(messageID);
            }
            arrSelectedMessageList = new ArrayList();
            if (headerCheckBox != null)
            {
                // The header box is unchecked with the guard flag set, so its Unchecked handler
                // does not run a select-all reset.
                if ((bool)headerCheckBox.IsChecked)
                {
                    isOtherOperationInProgress = true;
                    headerCheckBox.IsChecked = false;
                    isOtherOperationInProgress = false;
                }
            }
        }

        /// <summary>
        /// Check indicator selected or unselected
        /// </summary>
        /// <param name="sender"></param>
        private void HeaderCheckChanged(object sender)
        {
            // Records the header check box, since the code keeps no reference to it until it is
            // first clicked. The selection list is then rebuilt to hold every message when
            // checked, or none when unchecked.
            CheckBox cb = sender as CheckBox;
            if (cb != null)
            {
                bool isChecked = (bool)cb.IsChecked;
                headerCheckBox = cb;
                arrSelectedMessageList = new ArrayList();
                foreach (CallDetails _cd in callDetails)
                {
                    _cd.IsSelected = isChecked;
                    if (isChecked)
                        arrSelectedMessageList.Add(_cd.MessageID);
                }
                // Refreshes the items so that the row check boxes pick up the changed IsSelected
                // values.
                DataGridMessageLog.Items.Refresh();
            }
        }

        #endregion  PUBLIC METHODS

        #region  EVENTS

        /// <summary>
        /// Records the column and direction of a user sort for the next rebuild. A column sorted
        /// descending records ascending, a column sorted ascending records descending, and an
        /// unsorted column records ascending.
        /// </summary>
        private void DataGridMessageLog_Sorting(object sender, DataGridSortingEventArgs e)
        {            
            sortHeader = ((TextBlock)e.Column.Header).Text;
            if (e.Column.SortDirection != null)
            {
                if (e.Column.SortDirection == ListSortDirection.Descending)
                    prevSortDescription = new SortDescription(sortHeader, ListSortDirection.Ascending);
                else                
                    prevSortDescription = new SortDescription(sortHeader, ListSortDirection.Descending);                
            }
            else
            {
                prevSortDescription = new SortDescription(sortHeader, ListSortDirection.Ascending);               
            }
            prevSortHeader = sortHeader;
        }

        private void DataGridMessageLog_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new selection is ignored while a call panel is showing, so the playback target
            // cannot change during a held or active call.
            if (e.AddedItems.Count > 0 && CallPanel.Visibility == Visibility.Collapsed)
            {
                selectedVoiceMessage = (CallDetails)e.AddedItems[0];
                messageId = selectedVoiceMessage.MessageID;

                connectionId = null;

                AudioPanel.IsEnabled = true;
            }
        }

        private void DataGridNameColumn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The call is started on a new thread, so the click handler returns without waiting
            // for MakeCall.
            Thread newThread = new Thread(new ParameterizedThreadStart(this.MakeCall));
            newThread.Start(((CallDetails)((Label)sender).DataContext).Number);
        }

        private void Label_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Only labels with display text are highlighted on hover. Rows with an empty
            // NameAndNumber stay unstyled.
            if (((CallDetails)((Label)sender).DataContext).NameAndNumber != String.Empty)
            {
                ((Label)sender).Foreground = new SolidColorBrush(Colors.Blue);
                ((Label)sender).FontWeight = System.Windows.FontWeights.Medium;
            }
        }

        private void Label_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {            
            if (((CallDetails)((Label)sender).DataContext).NameAndNumber != String.Empty)
            {
                ((Label)sender).Foreground = new SolidColorBrush(Colors.Black);
                ((Label)sender).FontWeight = System.Windows.FontWeights.Normal;
            }
        }

        private void btnAddToPersonalList_Click(object sender, RoutedEventArgs e)
        {
            // Finds the row by matching the button's Tag against NameAndNumber. When several rows
            // share the same text, the first match is used.
            CallDetails _callDetail = callDetails.Find(cd => cd.NameAndNumber == ((ImageButton)sender).Tag.ToString());
            // Prefills a business contact with the sender name as full and first name and the
            // number as work phone, then opens the contact window modally in add mode.
            Contact _addedContact = new Contact(new directoryContact(), true, false);
            _addedContact.FullName = _callDetail.Name;                            
            _addedContact.DirectoryContact.contactType = ContactType.BUSINESS;
            _addedContact.DirectoryContact.firstName = _callDetail.Name;
            _addedContact.DirectoryContact.workPhone = _callDetail.Number;
            WindowContactDetails cont = new WindowContactDetails(_addedContact, ActionType.Add);
            cont.ShowDialog();
        }

        private void chkSelect_Checked(object sender, RoutedEventArgs e)
        {
            // The checked row is taken from the grid's CurrentItem. The Contains check keeps an ID
            // from being added twice.
            if (DataGridMessageLog.CurrentItem != null &&
                !arrSelectedMessageList.Contains(((CallDetails)DataGridMessageLog.CurrentItem).MessageID))
            {                
                arrSelectedMessageList.Add(((CallDetails)DataGridMessageLog.CurrentItem).MessageID);                
            }            
        }

        private void chkSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            // Removes this row's ID; an ID that is not in the list is ignored. If the header box
            // was checked, it is unchecked under the guard flag, so the other rows stay checked.
            arrSelectedMessageList.Remove(((CallDetails)DataGridMessageLog.CurrentItem).MessageID);
            if (headerCheckBox != null)
            {
                if ((bool)headerCheckBox.IsChecked)
                {
                    isOtherOperationInProgress = true;
                    headerCheckBox.IsChecked = false;
                    isOtherOperationInProgress = false;
                }
            }
        }

        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            this.HeaderCheckChanged(sender);            
        }

        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // Skipped while code is unchecking the header itself; only a user uncheck clears every
            // row.
            if (!isOtherOperationInProgress)
            {
                this.HeaderCheckChanged(sender);
            }
        }

        private void ButtonDeleteVM_Click(object sender, RoutedEventArgs e)
        {
            // With nothing checked an information box is shown. Otherwise deletion starts on a
            // worker thread only after the user answers Yes.
            if (arrSelectedMessageList.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_LabelSelectMessageToDelete"].ToString(),
                      UserControlMain.GetInstance().ResourceStrings["String_ProgramName"].ToString(), System.Windows.Forms.MessageBoxButtons.OK,
                                                        System.Windows.Forms.MessageBoxIcon.Information);
            }
            else
            {
                if (System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_LabelConfirmMessageDeleteSelected"].ToString(), UserControlMain.GetInstance().ResourceStrings["String_ProgramName"].ToString(), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    ThreadStart ts = new ThreadStart(this.DeleteVoiceMessages);
                    Thread t = new Thread(ts);
                    t.Start();
                }
            }
        }

        private void btnRewind_Click(object sender, RoutedEventArgs e)
        {
            // Moves playback back; 1 is passed for fast forward. Nothing happens without a
            // playback connection.
            using (new WaitCursor())
            {
                if (connectionId != null)
                    UserControlMain.GetInstance().RepositionVoiceMail(connectionId, messageId, -1);
            }
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            using (new WaitCursor())
            {
                // The Tag holds the button state. PLAY starts playback and stores the returned
                // connection for the other transport buttons. RESUME continues the paused message,
                // restarts the timer from pausedTime and returns the button to a disabled PLAY
                // state.
                if (((ImageButton)sender).Tag.ToString() == "PLAY")
                    connectionId = UserControlMain.GetInstance().PlayVoiceMail(messageId);
                else if (((ImageButton)sender).Tag.ToString() == "RESUME")
                {
                    UserControlMain.GetInstance().ResumeVoiceMail(connectionId, messageId);
                    CallTimer.Start(pausedTime);
                    btnPlay.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelPlay");
                    btnPlay.Tag = "PLAY";
                    btnPlay.IsEnabled = false;
                }
            }
        }

        private void btnPause_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stops the timer on mouse down, so the elapsed time is frozen before btnPause_Click
            // reads the timer text.
            CallTimer.Stop();
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            using (new WaitCursor())
            {
                if (connectionId != null)
                {                    
                    // Reads the timer text ("m:ss", "mm:ss" or "h:mm:ss") as seconds after the
                    // pause: "2:05" gives 125, "12:05" gives 725. It must run before the timer text
                    // changes again, which is why the timer is stopped on mouse down.
                    pausedTime = 0;
                    foreach (string part in CallTimer.TextBlockTime.Text.Trim().Split(':'))
                        pausedTime = pausedTime * 60 + Convert.ToUInt64(part);
                    // After pausing, the play button becomes an enabled RESUME button.
                    UserControlMain.GetInstance().PauseVoiceMail(connectionId, messageId);
                    btnPlay.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelResume");
                    btnPlay.Tag = "RESUME";
                    btnPlay.IsEnabled = true;
                }
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            using (new WaitCursor())
            {
                if (connectionId != null)
                {
                    // Stopping resets pausedTime, so a later Resume would restart the timer from
                    // zero.
                    CallTimer.Stop();
                    pausedTime = new ulong();
                    UserControlMain.GetInstance().StopVoiceMail(connectionId, messageId);
                }
            }
        }

        private void btnFastForward_Click(object sender, RoutedEventArgs e)
        {
            using (new WaitCursor())
            {
                if (connectionId != null)
                    UserControlMain.GetInstance().RepositionVoiceMail(connectionId, messageId, 1);
            }
        }

        private void ButtonRetrieve_Click(object sender, RoutedEventArgs e)
        {
            // Retrieve, hold and end all act on the stored playback connection.
            UserControlMain.GetInstance().UnholdCall(connectionId);
        }

        private void ButtonHold_Click(object sender, RoutedEventArgs e)
        {
            UserControlMain.GetInstance().HoldCall(connectionId);
        }

        private void ButtonEnd_Click(object sender, RoutedEventArgs e)
        {
            // Ending the call also stops the timer and clears the paused position before the
            // connection is dropped.
            CallTimer.Stop();
            pausedTime = new ulong();

            UserControlMain.GetInstance().DropCall(connectionId);
        }
        #endregion  EVENTS
    }
}
