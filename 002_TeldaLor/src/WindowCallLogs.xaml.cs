using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Threading;
using Galdevia.ACA.Model;
using Galdevia.ACA.Control;
using Galdevia.OnexPAdapter;
using DrasaVex;
using DesktopIntegration.Adapter;
using InterfaceClassLibrary;

namespace TeldaLor
{
    /// <summary>
    /// Interaction logic for WindowCallLogs.xaml
    /// </summary>    
    public partial class WindowCallLogs : Window
    {
        #region Constructor
        public WindowCallLogs()
        {
            //Load the Window's XAML
            InitializeComponent();

            //Play out that opened call logs window successfully
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ACAUtility.PromptLow), new MessageTTS(ACAUtility.ResourceStrings["String_CallLog_Opened"].ToString(), "ScreenExit"));

            //Update the call logs
            UpdateCallLogDetails();

        }
        #endregion

        //----------------- End of Constructor ----------------

        #region Private variables

        private List<callLogEntry> allCallLogEntries = new List<callLogEntry>();
        private List<CallDetails> callDetails = new List<CallDetails>();
        private List<CallDetails> callDetailsIncoming = new List<CallDetails>();
        private List<CallDetails> callDetailsOutgoing = new List<CallDetails>();
        private List<CallDetails> callDetailsMissed = new List<CallDetails>();

        int _lastTabIndex = -1;

        #endregion

        #region Core Implementation

        /// <summary>
        /// It updates the entire call log calling all the methods in the correct sequence
        /// </summary>
        internal void UpdateCallLogDetails()
        {
            // The order matters. The lists are emptied, then refilled from the adapter snapshot,
            // then rebound. Rebinding before the fill would show stale or empty rows.
            ClearCallLogs();
            GetCallLogDetails();
            BindCallLogsToListView();
        }

        private void ClearCallLogs()
        {
            allCallLogEntries.Clear();
            callDetails.Clear();
            callDetailsIncoming.Clear();
            callDetailsOutgoing.Clear();
            callDetailsMissed.Clear();
        }

        private void BindCallLogsToListView()
        {
            CallLogAll.DataSource = callDetails;
            CallLogIncoming.DataSource = callDetailsIncoming;
            CallLogOutgoing.DataSource = callDetailsOutgoing;
            CallLogMissed.DataSource = callDetailsMissed;
        }
        #endregion

        #region Dynamically via CallLogEvents

        /// <summary>
        /// This method is called via MainWindow.UpdateCallLogs.
        /// This fires when there is a call log change event
        /// </summary>
        internal void UpdateCallLogDetail(CallLogEvent eventEntry)
        {
            // The lists are shared with the UI thread, so the update runs there.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => UpdateCallLogDetail(eventEntry)));
                return;
            }

            if (eventEntry != null)
            {
                try
                {
                    callLogEntry existingEntry;

                    //Remove the Entry that we are going to add
                    try
                    {
                        // Entries are matched on dialback number plus exact call type. Because of
                        // this, a MissedImplicit entry does not replace a MissedExplicit one here,
                        // even though the view lists treat the two as a single missed group.
                        existingEntry = allCallLogEntries.Where(x =>
                            x.dialback_number == eventEntry.entry.dialback_number
                            &&
                            x.call_type == eventEntry.entry.call_type).FirstOrDefault();

                        if (existingEntry != null)
                            allCallLogEntries.Remove(existingEntry);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                    }


                }
                finally
                {
                    //Add the new entry in any case
                    allCallLogEntries.Add(eventEntry.entry);
                }

                // The view lists are matched on Number, which is the trimmed dialback number or
                // null. An entry whose raw number has surrounding spaces may therefore not be
                // found, leaving the old row alongside the new one.
                try
                {
                    //In any case, remove the exisitng entry from the relative list
                    if (eventEntry.entry.call_type == callType.Incoming)
                    {
                        //Remove this from call
                        CallDetails existingCallDetailsIncoming = callDetailsIncoming.Where(x =>
                            x.Number == eventEntry.entry.dialback_number && x.CallType == callType.Incoming).FirstOrDefault();

                        if (existingCallDetailsIncoming != null)
                        {
                            callDetailsIncoming.Remove(existingCallDetailsIncoming);
                            // Each CallDetails object is held both in its type list and in
                            // callDetails, so removing by reference from both keeps the All tab in
                            // step with the typed tabs.
                            callDetails.Remove(existingCallDetailsIncoming);
                        }
                    }
                    else if (eventEntry.entry.call_type == callType.Outgoing)
                    {
                        //Remove this from call
                        CallDetails existingCallDetailsOutgoing = callDetailsOutgoing.Where(x =>
                            x.Number == eventEntry.entry.dialback_number && x.CallType == callType.Outgoing).FirstOrDefault();

                        if (existingCallDetailsOutgoing != null)
                        {
                            callDetailsOutgoing.Remove(existingCallDetailsOutgoing);
                            callDetails.Remove(existingCallDetailsOutgoing);
                        }
                    }
                    else if (eventEntry.entry.call_type == callType.MissedImplicit || eventEntry.entry.call_type == callType.MissedExplicit)
                    {
                    // Remove this from call
                        CallDetails existingCallDetailsMissed = callDetailsMissed.Where(x =>
                            x.Number == eventEntry.entry.dialback_number && (x.CallType == callType.MissedImplicit || x.CallType == callType.MissedExplicit)).FirstOrDefault();

                        if (existingCallDetailsMissed != null)
                        {
                            callDetailsMissed.Remove(existingCallDetailsMissed);
                            callDetails.Remove(existingCallDetailsMissed);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }

                // A new row is built for every event. Unlike the snapshot load, there is no
                // name-or-number check here.
                AddCallLogEntry(eventEntry.entry);

                //Refresh the List to reflect the changes
                //As we have updated a List<Clas> we need to implicitly refresh it
                // The DataSource is reassigned to the same List instances. A plain List raises
                // no change notifications, so the controls only see the new contents when they
                // are rebound.
                BindCallLogsToListView();
            }
        }

        #endregion

        #region Supporting Methods

        /// <summary>
        /// Method used to move the window in the screen
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

        private void CustomBackground_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// This method will get all the data from the onexpadapter
        /// </summary>
        private void GetCallLogDetails()
        {
            //Get all the call logs and put it into a list
            allCallLogEntries = MainWindow.Instance.Adapter.GetCallLogSnapshot();

            //Loop though each list and updating it to the ListView
            foreach (callLogEntry entry in allCallLogEntries)
            {
                //Our valid entry is determined by it having a name or a number
                if (!string.IsNullOrEmpty(entry.calling_party_name) || !string.IsNullOrEmpty(entry.dialback_number))
                {
                    AddCallLogEntry(entry);
                }
            }
        }

        /// <summary>
        /// It gives an update to the existing call log
        /// </summary>
        private void AddCallLogEntry(callLogEntry callEntry)
        {
            CallDetails details = new CallDetails();

            //set the call type in the details object
            details.CallType = callEntry.call_type;



            //assign the name and dialback number of this entry to the details object

            details.Name = callEntry.calling_party_name;
            details.Number = callEntry.dialback_number;



            //if the both the variables are not empty then assign name and number format to the details object
            if (callEntry.calling_party_name != null && callEntry.calling_party_name.Trim() != String.Empty
                && callEntry.dialback_number != null && callEntry.dialback_number.Trim() != String.Empty)
            {
                details.NameAndNumber = callEntry.calling_party_name.Trim() + " (" + callEntry.dialback_number.Trim() + ")";
            }

            //if only name is available then NameAndNumber string will contain only Name
            else if (callEntry.calling_party_name != null && callEntry.calling_party_name.Trim() != String.Empty
                && (callEntry.dialback_number == null || callEntry.dialback_number.Trim() == String.Empty))
            {
                details.NameAndNumber = callEntry.calling_party_name.Trim();
            }

            //if only dialback number is available then NameAndNumber string will contain only Number
            else if ((callEntry.calling_party_name == null || callEntry.calling_party_name.Trim() == String.Empty)
                && callEntry.dialback_number != null && callEntry.dialback_number.Trim() != String.Empty)
            {
                details.NameAndNumber = callEntry.dialback_number.Trim();
                //if only dialback number is available then Name will contain Number
                details.Name = callEntry.dialback_number.Trim();
            }

            //If both the variables are empty then assign NameAndNumber as empty string.
            else
            {
                details.NameAndNumber = "";
            }

            details.CallType = callEntry.call_type;
            details.FullDateTime = callEntry.call_timestamp;



            #region Process time/date in string format
            string dayAndMonth = string.Empty;
            string date = string.Empty;
            string month = string.Empty;

            // The month and day are cut out of the culture's "M" pattern by position, so this
            // assumes the pattern puts the month number plus one marker character first, then the
            // day number plus one marker. For March 7, month takes the first 2 characters and date
            // the next 2.
            if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "zh-CN")
            {
                date = details.FullDateTime.ToString("M", System.Globalization.CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentCulture.Name)).
                        Substring(details.FullDateTime.Month.ToString().Length + 1, details.FullDateTime.Day.ToString().Length + 1);
                {
                    month = details.FullDateTime.ToString("M", System.Globalization.CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentCulture.Name)).
                        Substring(0, details.FullDateTime.Month.ToString().Length + 1);

                    dayAndMonth = month + " " + date;
                }
            }
            else if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "ko-KR" || System.Threading.Thread.CurrentThread.CurrentCulture.Name == "ja-JP")
            {
                dayAndMonth = details.FullDateTime.ToString("M", System.Globalization.CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentCulture.Name));

            }
            else 
            {
                date = ACAUtility.AddLeadingChar(details.FullDateTime.Day.ToString(), "0", 2);
                if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "de-DE")
                {
                    date += ".";
                }
                // Digits are stripped so only the month name is left. Then " de " and spaces are
                // removed, so a pattern like "7 de marzo" leaves only the month name.
                month = ACAUtility.RemoveDigits(details.FullDateTime.ToString("M", System.Globalization.CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentCulture.Name)))
                    .Replace(" de ", "")
                    .Replace(" ", "");
                if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "sv-SE")
                {
                    // For sv-SE the first three characters are dropped from what is left. This
                    // throws if fewer than three characters remain.
                    month = month.Substring(3,month.Length-3);

                }
                // Month names are cut to three letters. In de-DE, when the day's dot is still at
                // the front, it is skipped, so ".März" becomes "Mär".
                if(month.Length>3)
                {
                    if(System.Threading.Thread.CurrentThread.CurrentCulture.Name =="de-DE" && month.StartsWith("."))
                        month = month.Substring(1, 3);
                    else
                    month = month.Substring(0, 3);
                }
                    
                dayAndMonth = date + " " + month;
            }
            
            // The shown time is the day/month text followed by the culture's long time pattern. In
            // en-US, for example, this gives something like "07 Mar 3:05:09 PM".
            details.Time = dayAndMonth + " " + details.FullDateTime.ToString("T", System.Globalization.CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentCulture.Name));
            #endregion
            details.Duration = callEntry.duration;
            details.NumberOfCalls = callEntry.number_of_calls;

            // Every row goes into callDetails. A call type outside the three groups appears only
            // on the All tab.
            callDetails.Add(details);

            //Add this entry to the list
            if (details.CallType == callType.Incoming)
            {
                callDetailsIncoming.Add(details);
            }
            else if (details.CallType == callType.Outgoing)
            {
                callDetailsOutgoing.Add(details);
            }
            else if (details.CallType == callType.MissedImplicit || details.CallType == callType.MissedExplicit)
            {
                callDetailsMissed.Add(details);
            }
        }

        #endregion

        #region Click Events

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Maximized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ButtonClearLogs_Click(object sender, RoutedEventArgs e)
        {
            List<callLogEntry> entries = new List<callLogEntry>();

            //Based on the logs presented on the list view, get that list of entries
            switch (tabControlCallLog.SelectedIndex)
            {
                // Tab indexes follow the TabItem order in the XAML: 0 All, 1 Incoming, 2 Outgoing,
                // 3 Missed. Reordering the tabs changes what gets deleted. With no tab selected
                // (-1), an empty list is sent.
                case 0:
                    //All
                    entries = allCallLogEntries;
                    break;

                case 1:
                    //Incoming
                    entries = allCallLogEntries.Where(x => x.call_type == callType.Incoming).ToList();
                    break;

                case 2:
                    //Outgoing
                    entries = allCallLogEntries.Where(x => x.call_type == callType.Outgoing).ToList();
                    break;

                case 3:
                    //Missed
                    entries = allCallLogEntries.Where(x => x.call_type == callType.MissedExplicit || x.call_type == callType.MissedImplicit).ToList();
                    break;

            }

            //Call out the DeleteCallLogs() method
            MainWindow.Instance.Adapter.DeleteCallLogs(entries);

            // Give the adapter time to process the deletion before the log list is fetched again
            System.Threading.Thread.Sleep(3000);

            UpdateCallLogDetails();
        }
        #endregion

        #region Control events

        private void tabControlCallLog_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The message is announced only when the index actually changes. SelectionChanged also
            // bubbles up from selection changes inside child controls, which would otherwise
            // repeat the announcement.
            if (_lastTabIndex != tabControlCallLog.SelectedIndex)
            {
                string message = "";
                switch (tabControlCallLog.SelectedIndex)
                {
                    case 0:
                        message += " " + ACAUtility.ResourceStrings["String_All"].ToString(); ;
                        break;

                    case 1:
                        message += " " + ACAUtility.ResourceStrings["String_Incoming"].ToString(); ;
                        break;

                    case 2:
                        message += " " + ACAUtility.ResourceStrings["String_Aoutgoing"].ToString(); ;
                        break;

                    case 3:
                        message += " " + ACAUtility.ResourceStrings["String_Missed"].ToString();
                        break;
                }

                //Clear all the selected entries to avoid conflicts
                ClearSelectedEntriesOnTabChange();

                message += " " + ACAUtility.ResourceStrings["String_CallLogs"].ToString();
                _lastTabIndex = tabControlCallLog.SelectedIndex;

                // Speech runs on a pool thread so the prompt does not block the UI thread.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ACAUtility.PromptLow), new MessageTTS(message, "ScreenExit"));
            }

        }

        private void ClearSelectedEntriesOnTabChange()
        {
            CallLogAll.ClearSelectedEntry();
            CallLogIncoming.ClearSelectedEntry();
            CallLogOutgoing.ClearSelectedEntry();
            CallLogMissed.ClearSelectedEntry();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ACAUtility.PromptLow), new MessageTTS(ACAUtility.ResourceStrings["String_CallLog_Closed"].ToString(), "ScreenExit"));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focusing the first tab on load selects it, which raises SelectionChanged and
            // announces the All tab. _lastTabIndex starts at -1 so that this first selection
            // counts as a change.
            tabItemAll.Focus();
        }

        private void ButtonOK_GotFocus(object sender, RoutedEventArgs e)
        {
            //Play out the Tooltip
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ACAUtility.PromptLow), new MessageTTS(ACAUtility.ResourceStrings["String_Ok"].ToString(), "ScreenExit"));
        }

        private void ButtonClearLogs_GotFocus(object sender, RoutedEventArgs e)
        {
            string message = ACAUtility.ResourceStrings["String_Clear"].ToString();

            //Based on the logs presented on the list view, get that list of entries
            switch (tabControlCallLog.SelectedIndex)
            {
                case 0:
                    message = message + " " + ACAUtility.ResourceStrings["String_All"].ToString(); ;
                    break;

                case 1:
                    message = message + " " + ACAUtility.ResourceStrings["String_Incoming"].ToString(); ;
                    break;

                case 2:
                    message = message + " " + ACAUtility.ResourceStrings["String_Aoutgoing"].ToString(); ;
                    break;

                case 3:
                    message = message + " " + ACAUtility.ResourceStrings["String_Missed"].ToString();
                    break;
            }

            message = message + " " + ACAUtility.ResourceStrings["String_CallLogs"].ToString();

            //Play out the Tooltip
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ACAUtility.PromptLow), new MessageTTS(message, "ScreenExit"));
        }

        private void MinimizeButton_GotFocus(object sender, RoutedEventArgs e)
        {
            //Play out the Tooltip
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ACAUtility.PromptLow), new MessageTTS(ACAUtility.ResourceStrings["String_Minimize_CallLog"].ToString(), "ScreenExit"));
        }

        private void CloseButton_GotFocus(object sender, RoutedEventArgs e)
        {
            //Play out the Tooltip
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ACAUtility.PromptLow), new MessageTTS(ACAUtility.ResourceStrings["String_Close_CallLog"].ToString(), "ScreenExit"));
        }
        #endregion
    }
}
