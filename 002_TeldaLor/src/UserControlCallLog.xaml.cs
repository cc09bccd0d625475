/*
 * Shows the call history in a sortable list view and speaks user actions aloud through
 * text-to-speech queued on the thread pool. Clicking a column header sorts the default collection
 * view by the header's Tag, flips the direction on a repeat click and moves an arrow template to
 * the sorted header. Selecting a row builds a spoken summary of the call type, name, number, date,
 * time, duration and call count. The row's call button or the Enter key dials the number after
 * dialing rules are applied. A value converter maps call types to icon key strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Threading;

namespace TeldaLor
{
    /// <summary>
    /// Interaction logic for UserControlCallLog.xaml
    /// </summary>
    public partial class UserControlCallLog : System.Windows.Controls.UserControl
    {
        #region Private Variables

        /// <summary>
        /// Direction of the last sort, read on the next click of the same header so it can be
        /// flipped.
        /// </summary>
        private ListSortDirection _lastDirection;

        /// <summary>
        /// Header sorted last; each new click is compared with it to choose between a fresh
        /// ascending sort and a toggle, and its arrow is cleared when another header is sorted.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked;

        #endregion


        #region Constructor

        public UserControlCallLog()
        {
            InitializeComponent();
        }

        #endregion


        #region Public Properties

        /// <summary>
        /// The getter returns null when the items source is not a List&lt;CallDetails&gt;.
        /// </summary>
        public List<CallDetails> DataSource
        {
            get
            {
                return ListViewCallLogs.ItemsSource as List<CallDetails>;
            }
            set
            {
                // ItemsSource is detached first because WPF refuses to change Items while an items
                // source is in use, so Clear would fail otherwise.
                ListViewCallLogs.ItemsSource = null;

                // Adding by removing the items from listview
                ListViewCallLogs.Items.Clear();
                ListViewCallLogs.ItemsSource = value;
                
                ICollectionView view = CollectionViewSource.GetDefaultView(ListViewCallLogs.ItemsSource);
                // Makes the default collection view of the newly assigned list rebuild itself.
                view.Refresh();
            }
        }


        #endregion

        #region Control Event Handlers

        private void ListViewCallLogs_Click(object sender, RoutedEventArgs e)
        {
            // A click whose original source is not a column header gives null and leads to no sort
            // and no speech.
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

            ListSortDirection direction;

            string ttsText = ACAUtility.ResourceStrings["String_Sort"].ToString();

            // Content and Tag are both required; Tag holds the property name used for sorting and
            // is also spoken.
            if (headerClicked != null && headerClicked.Content != null && headerClicked.Tag != null)
            {
                ttsText += " " + headerClicked.Tag.ToString() + " " + ACAUtility.ResourceStrings["String_By"].ToString();

                // The padding header fills the space after the last column and has no data to
                // sort, so it is skipped.
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    // A different header always starts ascending, and clicking the same header
                    // flips the last direction; for example, three clicks on one header give
                    // ascending, descending, ascending.
                    if (headerClicked != _lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;

                        ttsText += " " + ACAUtility.ResourceStrings["String_Ascending"].ToString();
                    }
                    else
                    {
                        if (_lastDirection == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;

                            ttsText += " " + ACAUtility.ResourceStrings["String_Descending"].ToString();
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;

                            ttsText += " " + ACAUtility.ResourceStrings["String_Ascending"].ToString();
                        }
                    }

                    ttsText += " " + ACAUtility.ResourceStrings["String_Order"].ToString();

                    Sort(headerClicked.Tag as string, direction);

                    if (direction == ListSortDirection.Ascending)
                    {
                        // Arrow templates come from this control's resources; a missing key yields
                        // null and the header shows no template.
                        headerClicked.Column.HeaderTemplate = this.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                    }
                    else
                    {
                        headerClicked.Column.HeaderTemplate = this.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                    }

                    // Remove arrow from previously sorted header
                    if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
                    {
                        _lastHeaderClicked.Column.HeaderTemplate = null;
                    }

                    _lastHeaderClicked = headerClicked;

                    _lastDirection = direction;

                    // Promt the selected contact name
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptLow), new MessageTTS(ttsText, "ScreenExit"));
                }
            }
        }


        private void Sort(string sortBy, ListSortDirection direction)
        {
            // Falls back to Items when no items source is set, so sorting also works for items
            // added directly.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(ListViewCallLogs.ItemsSource != null ? ListViewCallLogs.ItemsSource : ListViewCallLogs.Items);

            // Existing descriptions are cleared so that only one column sorts at a time.
            dataView.SortDescriptions.Clear();
            
            SortDescription sd = new SortDescription(sortBy, direction);

            dataView.SortDescriptions.Add(sd);

            dataView.Refresh();
        }


        private void CallButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = e.OriginalSource as Button;

                if (button != null)
                {
                    //set the selected item to the parent of the button
                    ListViewItem entry = null;
                    DependencyObject d = button;
                    //travel up the chain
                    for (int i = 0; i < 1000; i++)
                    {
                        if (d is ListViewItem)
                        {
                            break;
                        }
                        d = System.Windows.Media.VisualTreeHelper.GetParent(d);
                    }

                    entry = d as ListViewItem;

                    if (entry != null)
                    {
                        // The selection handler is detached while the row is selected so the call
                        // summary is not spoken, then it is reattached.
                        this.ListViewCallLogs.SelectionChanged -= ListViewCallLogs_SelectionChanged;
                        entry.IsSelected = true;
                        this.ListViewCallLogs.SelectionChanged += ListViewCallLogs_SelectionChanged;
                    }
                }
            }
            catch
            {
            }
            // Dials the number stored in the sender's Tag after ApplyDialingRules, whether or not
            // the row was found.
            MainWindow.Instance.Adapter.MakeCall(DialingRules.ApplyDialingRules(((System.Windows.Controls.Button)(sender)).Tag.ToString()), "", "");
        }


        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // Header clicks share the sort logic with ListViewCallLogs_Click.
            ListViewCallLogs_Click(sender, e);
        }


        private void ListViewCallLogs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CallDetails selectedContact = ListViewCallLogs.SelectedItem as CallDetails;

            if (selectedContact != null)
            {
                string ttsText = string.Empty;
                string calltype = string.Empty;

                // Both missed and missedNew are spoken as missed; unknown types add no call-type
                // words.
                if (selectedContact.CallType == InterfaceClassLibrary.callType.incoming)
                {
                    calltype = ACAUtility.ResourceStrings["String_Incoming"].ToString();
                }
                else if (selectedContact.CallType == InterfaceClassLibrary.callType.outgoing)
                {
                    calltype = ACAUtility.ResourceStrings["String_Aoutgoing"].ToString();
                }
                else if ((selectedContact.CallType == InterfaceClassLibrary.callType.missedNew) || (selectedContact.CallType == InterfaceClassLibrary.callType.missed))
                {
                    calltype = ACAUtility.ResourceStrings["String_Missed"].ToString();
                }

                if (!string.IsNullOrEmpty(calltype))
                {
                    ttsText += calltype + " " + ACAUtility.ResourceStrings["String_Call"].ToString();
                }

                calltype = string.Empty;

                try
                {
                    // Double.Parse serves only as a numeric test: a name that parses, such as
                    // 5551234, is spoken digit by digit with spaces, while any other name throws
                    // and is spoken as-is in the catch.
                    Double.Parse(selectedContact.Name);

                    foreach (char d in selectedContact.Name)
                    {
                        calltype = calltype + " " + ACAUtility.GetTranslatedNumber(d.ToString());
                    }
                }
                catch
                {
                    calltype += selectedContact.Name;
                }

                if (!string.IsNullOrEmpty(calltype))
                {
                    ttsText += " " + calltype;
                }


                calltype = string.Empty;

                try
                {
                    // A number that doesn't parse is not spoken at all, so the String_Number part
                    // is left out.
                    Double.Parse(selectedContact.Number);

                    foreach (char d in selectedContact.Number)
                    {
                        calltype = calltype + " " + ACAUtility.GetTranslatedNumber(d.ToString());
                    }
                }
                catch
                {
                    calltype += string.Empty;
                }

                if (!string.IsNullOrEmpty(calltype))
                {
                    ttsText += " " + ACAUtility.ResourceStrings["String_Number"].ToString() + " " + calltype;
                }

                // Only the day goes through GetTranslatedNumber; the month name comes from the
                // current culture's MMMM format.
                string convertedDate = ACAUtility.GetTranslatedNumber(selectedContact.FullDateTime.Day.ToString());
                string month = selectedContact.FullDateTime.ToString("MMMM");

                ttsText += " " + ACAUtility.ResourceStrings["String_OnDate"].ToString() + " " + convertedDate + " " + month;

                string hours = selectedContact.FullDateTime.Hour.ToString();
                string minutes = selectedContact.FullDateTime.Minute.ToString();


                // The 12-hour conversion applies only when the culture's default DateTime text
                // contains AM or PM; for example, 15:05 becomes hours 3 and minutes "5 P M", and
                // hour 0 becomes 12, with minutes never zero-padded.
                if (selectedContact.FullDateTime.ToString().Contains("AM") || selectedContact.FullDateTime.ToString().Contains("PM"))
                {
                    if (selectedContact.FullDateTime.Hour > 12)
                    {
                        hours = (selectedContact.FullDateTime.Hour - 12).ToString();
                    }
                    else if (selectedContact.FullDateTime.Hour == 0)
                    {
                        hours = "12";
                    }

                    if (selectedContact.FullDateTime.ToString().Contains("AM"))
                    {
                        minutes += " A M";
                    }

                    if (selectedContact.FullDateTime.ToString().Contains("PM"))
                    {
                        minutes += " P M";
                    }
                }

                ttsText += " " + ACAUtility.ResourceStrings["String_At"].ToString() + " " + hours + " " + minutes;

                // The resource string is a format that takes the duration as {0} and the call
                // count as {1}.
                ttsText +=  " ," + string.Format(ACAUtility.ResourceStrings["String_TotalDurationAndCalls"].ToString(), selectedContact.Duration.ToString(), selectedContact.NumberOfCalls.ToString());

                // Promt the selected contact name
                ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptLow), new MessageTTS(ttsText, "ScreenExit"));
            }
        }

        /// <summary>
        /// KeyUp event handler for  ListBox of Contacts
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewCallLogs_KeyUp(object sender, KeyEventArgs e)
        {
            if (ListViewCallLogs.SelectedItem != null)
            {
                CallDetails selectedContact = ListViewCallLogs.SelectedItem as CallDetails;

                // Add key handler to dial present contact
                if (selectedContact != null && (e.Key == Key.Enter))
                {
                    MainWindow.Instance.Adapter.MakeCall(DialingRules.ApplyDialingRules(selectedContact.Number), "", "");
                }
            }
            else if (this.ListViewCallLogs.Items.Count > 0)
            {
                // With nothing selected, Up or Down selects the first row so keyboard navigation
                // has a starting point; that selection also triggers the spoken summary.
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    this.ListViewCallLogs.SelectedItem = this.ListViewCallLogs.Items[0];
                }
            }
        }


        /// <summary>
        /// GotFocus event handler for ListBox of Contacts
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewCallLogs_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.ListViewCallLogs.Items.Count > 0)
            {
                // Get the selected item
                CallDetails selectedContact = ListViewCallLogs.SelectedItem as CallDetails;
            }
        }

        private void CallButton_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                string ttsText = string.Empty;

                // Only a Tag that parses as a number is spoken, digit by digit; anything else
                // leaves the text empty and nothing is queued, and any exception, including a
                // sender that is not a Button, is swallowed.
                if (((System.Windows.Controls.Button)(sender)).Tag != null)
                {
                    string number = ((System.Windows.Controls.Button)(sender)).Tag.ToString();

                    try
                    {
                        Double.Parse(number);

                        foreach (char d in number)
                        {
                            ttsText = ttsText + " " + ACAUtility.GetTranslatedNumber(d.ToString());
                        }
                    }
                    catch
                    {
                        ttsText += string.Empty;
                    }

                    if (!string.IsNullOrEmpty(ttsText))
                    {
                        // The prefix resource is followed by the literal English word "to" before
                        // the digits.
                        ttsText = ACAUtility.ResourceStrings["String_Make_Call"].ToString() + " to " + ttsText;

                        // Promt the selected contact name
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptLow), new MessageTTS(ttsText, "ScreenExit"));
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        internal void ClearSelectedEntry()
        {
            // Clearing the selection raises SelectionChanged, which finds no CallDetails and
            // speaks nothing.
            this.ListViewCallLogs.SelectedItem = null;
        }

    }


    /// <summary>
    /// 
    /// </summary>
    public class LogTypeIconConverter : System.Windows.Data.IValueConverter
    {
        static LogTypeIconConverter()
        {
        }


        /// <summary>
        /// Returns a key string for each call type, mapping both missed kinds to MissedCall and
        /// unknown or unlisted values to None; values that are not a callType pass through
        /// unchanged.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is InterfaceClassLibrary.callType)
            {
                InterfaceClassLibrary.callType entryType = (InterfaceClassLibrary.callType)value;

                switch (entryType)
                {
                    case InterfaceClassLibrary.callType.incoming:
                        return "IncomingCall";

                    case InterfaceClassLibrary.callType.outgoing:
                        return "OutgoingCall";

                    case InterfaceClassLibrary.callType.missedNew:
                    case InterfaceClassLibrary.callType.missed:
                        return "MissedCall";

                    case InterfaceClassLibrary.callType.unknown:
                        return "None";

                    default:
                        return "None";
                }
            }

            return value;
        }


        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way conversion is supported; any attempt to convert back throws.
            throw new System.NotSupportedException();
        }
    }
}
