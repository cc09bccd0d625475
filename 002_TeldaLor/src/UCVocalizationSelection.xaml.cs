/*
 * Turns a panel of checkboxes into spoken feedback and writes their states back through data
 * binding. Each of the 33 boxes is wired to two handlers. Gaining focus queues speech of the box's
 * label text plus its checked or unchecked word. Toggling queues just the new state word, but only
 * while the box holds keyboard focus. Speech is handed to ACAUtility.PromptLow on the thread pool,
 * so the UI thread does not wait on it, and Update is the separate commit path that pushes every
 * box's IsChecked binding to its source and then saves the application settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;

namespace TeldaLor
{
    /// <summary>
    /// Interaction logic for UCVocalizationSelection.xaml
    /// </summary>
    public partial class UCVocalizationSelection : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Construction has to finish both steps before the control is usable. The handlers are
        /// attached once here, and nothing in this class detaches them.
        /// </summary>
        public UCVocalizationSelection()
        {
            // Must run first because it creates the named checkbox fields from the XAML.
            // AddEventHandlers would hit null fields if it ran before this.
            this.InitializeComponent();
            // Wires speech feedback for every box. A control built without this call would still
            // bind and save through Update but would never speak.
            AddEventHandlers();
        }

        #region Private Functions

        /// <summary>
        /// Gives each checkbox the same three subscriptions. Checked and Unchecked both go to
        /// cbChecked, so a toggle in either direction is announced, and GotFocus goes to cbOnFocus.
        /// This list names the same 33 boxes as Update, and a box added to the XAML must be added
        /// to both. Calling this method a second time would double every announcement.
        /// </summary>
        private void AddEventHandlers()
        {
            this.cbAbsentMessageDisplayed.Checked += new RoutedEventHandler(cbChecked);
            this.cbAbsentMessageDisplayed.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbAbsentMessageDisplayed.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbAbsentMessageID.Checked += new RoutedEventHandler(cbChecked);
            this.cbAbsentMessageID.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbAbsentMessageID.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbAbsentText.Checked += new RoutedEventHandler(cbChecked);
            this.cbAbsentText.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbAbsentText.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbAnswered.Checked += new RoutedEventHandler(cbChecked);
            this.cbAnswered.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbAnswered.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbCallFrom.Checked += new RoutedEventHandler(cbChecked);
            this.cbCallFrom.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbCallFrom.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbCallTransferred.Checked += new RoutedEventHandler(cbChecked);
            this.cbCallTransferred.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbCallTransferred.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbCheckbox.Checked += new RoutedEventHandler(cbChecked);
            this.cbCheckbox.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbCheckbox.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbConference.Checked += new RoutedEventHandler(cbChecked);
            this.cbConference.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbConference.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbDoNotDisturb.Checked += new RoutedEventHandler(cbChecked);
            this.cbDoNotDisturb.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbDoNotDisturb.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbDoNotDisturbOverrides.Checked += new RoutedEventHandler(cbChecked);
            this.cbDoNotDisturbOverrides.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbDoNotDisturbOverrides.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbExternalCallsProhibited.Checked += new RoutedEventHandler(cbChecked);
            this.cbExternalCallsProhibited.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbExternalCallsProhibited.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbForwardAll.Checked += new RoutedEventHandler(cbChecked);
            this.cbForwardAll.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbForwardAll.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbForwardHuntGroupCalls.Checked += new RoutedEventHandler(cbChecked);
            this.cbForwardHuntGroupCalls.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbForwardHuntGroupCalls.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbForwardNumber.Checked += new RoutedEventHandler(cbChecked);
            this.cbForwardNumber.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbForwardNumber.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbForwardOnBusy.Checked += new RoutedEventHandler(cbChecked);
            this.cbForwardOnBusy.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbForwardOnBusy.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbForwardOnNoAnswer.Checked += new RoutedEventHandler(cbChecked);
            this.cbForwardOnNoAnswer.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbForwardOnNoAnswer.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbHangup.Checked += new RoutedEventHandler(cbChecked);
            this.cbHangup.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbHangup.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbIdle.Checked += new RoutedEventHandler(cbChecked);
            this.cbIdle.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbIdle.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbIncomingCall.Checked += new RoutedEventHandler(cbChecked);
            this.cbIncomingCall.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbIncomingCall.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbLogInCodeConfigured.Checked += new RoutedEventHandler(cbChecked);
            this.cbLogInCodeConfigured.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbLogInCodeConfigured.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbOffHold.Checked += new RoutedEventHandler(cbChecked);
            this.cbOffHold.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbOffHold.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbOnHold.Checked += new RoutedEventHandler(cbChecked);
            this.cbOnHold.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbOnHold.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbOutgoing.Checked += new RoutedEventHandler(cbChecked);
            this.cbOutgoing.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbOutgoing.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbPhoneExtension.Checked += new RoutedEventHandler(cbChecked);
            this.cbPhoneExtension.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbPhoneExtension.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbRedirectedNumber.Checked += new RoutedEventHandler(cbChecked);
            this.cbRedirectedNumber.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbRedirectedNumber.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbRingTimeBeforNoAnswer.Checked += new RoutedEventHandler(cbChecked);
            this.cbRingTimeBeforNoAnswer.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbRingTimeBeforNoAnswer.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbScreenExit.Checked += new RoutedEventHandler(cbChecked);
            this.cbScreenExit.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbScreenExit.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbSystemErross.Checked += new RoutedEventHandler(cbChecked);
            this.cbSystemErross.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbSystemErross.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbSystemNotifications.Checked += new RoutedEventHandler(cbChecked);
            this.cbSystemNotifications.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbSystemNotifications.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbUnreadMessages.Checked += new RoutedEventHandler(cbChecked);
            this.cbUnreadMessages.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbUnreadMessages.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbVoicemailEnabled.Checked += new RoutedEventHandler(cbChecked);
            this.cbVoicemailEnabled.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbVoicemailEnabled.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbVoicemailRingBackEnabled.Checked += new RoutedEventHandler(cbChecked);
            this.cbVoicemailRingBackEnabled.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbVoicemailRingBackEnabled.GotFocus += new RoutedEventHandler(cbOnFocus);
            this.cbCallStatus.Checked += new RoutedEventHandler(cbChecked);
            this.cbCallStatus.Unchecked += new RoutedEventHandler(cbChecked);
            this.cbCallStatus.GotFocus += new RoutedEventHandler(cbOnFocus);

        }

        /// <summary>
        /// Commits the current box states. Each IsChecked binding is pushed to its source
        /// explicitly, whatever its update trigger, and the settings are saved last so any values
        /// the bindings wrote are included. Every listed box needs a binding on IsChecked:
        /// GetBindingExpression returns null otherwise, and the following UpdateSource call would
        /// throw, leaving the later boxes unpushed and nothing saved.
        /// </summary>
        public void Update()
        {
            // The one expression variable is reassigned for each box in turn, and every pair below
            // follows the same get-then-push pattern.
            System.Windows.Data.BindingExpression be = cbSystemErross.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbSystemNotifications.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbIncomingCall.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbCallFrom.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbOnHold.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbOffHold.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbAnswered.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbHangup.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbOutgoing.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbIdle.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbCallTransferred.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbConference.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbScreenExit.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbCheckbox.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbPhoneExtension.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbForwardOnBusy.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbForwardOnNoAnswer.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbForwardHuntGroupCalls.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbForwardAll.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbForwardNumber.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbRedirectedNumber.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbDoNotDisturb.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbDoNotDisturbOverrides.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbVoicemailEnabled.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbVoicemailRingBackEnabled.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbUnreadMessages.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbExternalCallsProhibited.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbAbsentMessageID.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbAbsentMessageDisplayed.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbAbsentText.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbRingTimeBeforNoAnswer.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbLogInCodeConfigured.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbCallStatus.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            // Reached only after all 33 pushes complete. An exception from any of them skips the
            // save entirely.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Announces a box when it gains focus, so a user moving through the list hears which box
        /// they are on and its state. Example: tabbing onto a checked box whose TextBlock reads
        /// Idle queues the text Idle, a space, then the String_Checked resource string. An
        /// unchecked box gets String_UnChecked instead.
        /// </summary>
        private void cbOnFocus(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // This is an exact type comparison, so an instance of a class derived from CheckBox
            // would not match and would be skipped without speech.
            if (sender.GetType() == typeof(CheckBox))
            {
                string s = string.Empty;
                // IsChecked is a nullable bool, so reading Value assumes the box is never in the
                // indeterminate null state. A three-state box set to null would throw here.
                if (((CheckBox)sender).IsChecked.Value)
                {
                    // Both state words come from the ResourceStrings lookup by key, so changing
                    // the spoken wording means changing those resources, not this code.
                    s = ACAUtility.ResourceStrings["String_Checked"].ToString();
                }
                else
                {
                    s = ACAUtility.ResourceStrings["String_UnChecked"].ToString();
                }
                // The box's Content must be a TextBlock for the cast to succeed, and its Text
                // supplies the spoken label. QueueUserWorkItem returns at once, and the thread
                // pool does not guarantee the order in which several quickly queued items run.
                ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(((TextBlock)(((CheckBox)sender).Content)).Text + " " + s, "Checkbox"));
            }
        }

        /// <summary>
        /// Announces a toggle with only the new state word, because the label was already spoken
        /// when focus arrived through cbOnFocus.
        /// </summary>
        private void cbChecked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Uses the same exact-type check as cbOnFocus, so both handlers accept the same
            // senders.
            if (sender.GetType() == typeof(CheckBox))
            {
                // Checked and Unchecked also fire when the value changes without user input, for
                // example when a binding sets it, and requiring focus keeps those changes silent.
                // Example: pressing Space on a focused checked box raises Unchecked and queues
                // just String_UnChecked. A focused box whose value is changed by code is still
                // announced.
                if(((CheckBox)sender).IsFocused)
                {
                    string s = string.Empty;
                    // Has the same non-null precondition on IsChecked as in cbOnFocus.
                    if (((CheckBox)sender).IsChecked.Value)
                    {
                        s = ACAUtility.ResourceStrings["String_Checked"].ToString();
                    }
                    else
                    {
                        s = ACAUtility.ResourceStrings["String_UnChecked"].ToString();
                    }
                    // Uses the same PromptLow path and Checkbox tag as cbOnFocus but sends the
                    // state word alone, without the label.
                    ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(s, "Checkbox"));
                    
                }
            }
        }
        #endregion
    }

    
}
