/*
 * Shows one call as a toast entry with caller name, address, direction icon, status and
 * answer/ignore/hold/conference buttons, and forwards button actions to the OnexPAdapter. The
 * constructor stores the given CallSessionData and applies it through UpdateSession. Later updates
 * merge into that stored copy only when their first callId item matches. UpdateSession may be
 * called from any thread and marshals to the UI thread. Button clicks and the public
 * AnswerCall/HoldCall/DropCall/TransferCall methods read the stored data to pick adapter calls.
 * GotFocus handlers on the buttons queue spoken prompts, except when focus came from a mouse
 * press.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TeldaLor.Controls;
using TeldaLor;
using System.Threading;
using System.Windows.Threading;
using System.Timers;
using DesktopIntegration.Adapter;


namespace TeldaLor
{
    //// <summary>
    //// Interaction logic for UserControlCallToast.xaml
    //// </summary>
    public partial class UserControlCallToast : UserControl
    {
        /// <summary>
        /// This is the toast's own copy of the call state. UpdateSessionHelper merges non-empty
        /// fields into it, and the held flag here decides between answering and retrieving.
        /// </summary>
        public TeldaLor.Session.CallSessionData sessionData;
        /// <summary>
        /// The adapter is taken from MainWindow.Instance once at construction, so MainWindow must
        /// exist before any toast is created.
        /// </summary>
        DesktopIntegration.Adapter.OnexPAdapter adapter;
        /// <summary>
        /// Button_PreviewMouseDown sets this flag so that the GotFocus caused by a click skips its
        /// spoken prompt. The next GotFocus then clears it.
        /// </summary>
        bool buttonPressed = false;

        /// <summary>
        /// UpdateSessionHelper copies this text into the status line, so it must be set before an
        /// update to show on screen.
        /// </summary>
        public string CallStatus { get; set; }

        /// <summary>
        /// The null check comes after InitializeComponent, so a null argument throws only after the
        /// visual tree is built. The first UpdateSession compares the call with itself and
        /// therefore always applies.
        /// </summary>
        public UserControlCallToast(TeldaLor.Session.CallSessionData sessionData)
        {
            adapter = MainWindow.Instance.Adapter;

            this.InitializeComponent();
            this.Focusable = true;
            this.TextBlockName.Text = "";
            this.TextBlockAddress.Text = "";
            this.GotFocus +=
            new RoutedEventHandler(UserControlCallToast_GotFocus);
            if (sessionData == null)
                throw new ArgumentNullException("sessionData");
            this.sessionData = sessionData;
            IsCallOnHold = false;
            UpdateSession(this.sessionData);
        }


        /// <summary>
        /// This is derived from the button's current visibility, which ConferenceButtonVisibility
        /// sets.
        /// </summary>
        public bool ConferenceOptionAvailable
        {
            get
            {
                return ButtonConference.Visibility == System.Windows.Visibility.Visible;
            }

        }

        private void UserControlCallToast_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// This returns null only when sessionData is null, which the constructor does not allow.
        /// </summary>
        public ConnectionID CallId
        {
            get
            {
                if (sessionData != null)
                    return sessionData.callId;
                else
                    return null;
            }
        }

        public bool IsCallOnHold
        {
            get;
            set;
        }

        /// <summary>
        /// From a non-UI thread, the update is only queued and this method returns before it is
        /// applied.
        /// </summary>
        public void UpdateSession(TeldaLor.Session.CallSessionData sessionData)
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    { UpdateSessionHelper(sessionData); }));
                return;
            }
            else
                UpdateSessionHelper(sessionData);

        }
        private void UpdateSessionHelper(TeldaLor.Session.CallSessionData sessionData)
        {
            // Updates for a different call are dropped before any of them is applied: only the
            // first item of each callId is compared, as strings.
            if (this.sessionData.callId.Items[0].ToString() !=
                sessionData.callId.Items[0].ToString())
                return;
            // The held flag is kept at once, as the answer click retrieves a held call.
            this.sessionData.held = sessionData.held;
            try
            {
                // Empty strings mean "unchanged", so a later update without a name keeps the name
                // already shown.
                if (sessionData.name != "")
                {
                    this.sessionData.name = sessionData.name;
                    TextBlockName.Text = sessionData.name;
                }
                if (sessionData.address != "")
                {
                    this.sessionData.address = sessionData.address;
                    TextBlockAddress.Text = sessionData.address;
                    // A contact lookup runs only when neither the update nor the stored data has a
                    // name. If the lookup finds nothing, the address doubles as the name. For
                    // example, an address "1234" with no contact gives the name "1234".
                    if (sessionData.name == "" &&
                        string.IsNullOrEmpty(this.sessionData.name))
                    {
                        string name =
                        MainWindow.Instance.Client.GetContactNameByNumber(
                        sessionData.address);
                        if (!string.IsNullOrEmpty(name))
                        {
                            this.sessionData.name = name;
                            TextBlockName.Text = name;
                        }
                        else
                        {
                            this.sessionData.name = sessionData.address;
                            TextBlockName.Text = sessionData.address;
                        }
                    }
                }

                // When the name equals the address, as in the fallback above, the address line is
                // Hidden. Hidden keeps its layout space, unlike Collapsed.
                TextBlockAddress.Visibility = (TextBlockAddress.Text == TextBlockName.Text) ? System.Windows.Visibility.Hidden :
                System.Windows.Visibility.Visible;
                   
                // Only the label shows the resource text, while sessionData.name stays empty so a
                // later lookup can still run.
                if (TextBlockName.Text == "")
                    TextBlockName.Text = this.FindResource("String_LabelUnknown").ToString();
                // A width of 20 shows one direction image and 0 hides the others. Any direction
                // other than INCOMING or OUTGOING shows the conference image.
                if (sessionData.direction == TeldaLor.Session.CallDirection.INCOMING)
                {
                    imgIncomingCall.Width = 20;
                    imgOutgoingCall.Width = 0;
                    imgConferenceCall.Width = 0;
                }
                else if (sessionData.direction == TeldaLor.Session.CallDirection.OUTGOING)
                {
                    imgIncomingCall.Width = 0;
                    imgOutgoingCall.Width = 20;
                    imgConferenceCall.Width = 0;
                }
                else
                {
                    imgIncomingCall.Width = 0;
                    imgOutgoingCall.Width = 0;
                    imgConferenceCall.Width = 20;
                }
                ButtonAnswer.Visibility = sessionData.answerbuttonvisibility;
                ButtonIgnore.Visibility = sessionData.ignorebuttonvisibility;
                ButtonHold.Visibility = sessionData.holdbuttonvisibility;
                if (ButtonHold.Visibility == System.Windows.Visibility.Visible)
                    ButtonHold.Width = 35;
                else
                    ButtonHold.Width = 0;

                // The tooltip tells whether the answer button will retrieve a held call or accept
                // a new one.
                if (sessionData.held == true)
                {
                    ButtonAnswer.SetResourceReference(UserControlCallToast.ToolTipProperty, "String_RetrieveCall");
                }
                if (sessionData.held == false)
                {
                    ButtonAnswer.SetResourceReference(UserControlCallToast.ToolTipProperty, "String_ButtonAccept");

                }


                // ignorebuttontooltip is matched against the literal strings "drop" and "ignore".
                // Any other value leaves the previous tooltip in place.
                if (sessionData.ignorebuttontooltip == "drop")
                {
                    ButtonIgnore.SetResourceReference(UserControlCallToast.ToolTipProperty, "String_ButtonDrop");
                }
                else if (sessionData.ignorebuttontooltip == "ignore")
                {
                    ButtonIgnore.SetResourceReference(UserControlCallToast.ToolTipProperty, "String_ButtonIgnore");
                }
                TextBlockStatus.Text = CallStatus;
            }
            catch (Exception ex)
            {
                // Errors are only written to the console, and the finally block still runs.
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                // Runs even after an exception, so button visibility and widths always reflect the
                // update passed in.
                ButtonAnswer.Visibility = sessionData.answerbuttonvisibility;
                ButtonIgnore.Visibility = sessionData.ignorebuttonvisibility;

                ButtonHold.Visibility = sessionData.holdbuttonvisibility;
                if (ButtonHold.Visibility == System.Windows.Visibility.Visible)
                    ButtonHold.Width = 35;
                else
                    ButtonHold.Width = 0;
                // The answer button's width is set only here, from the visibility just assigned.
                if (ButtonAnswer.Visibility == System.Windows.Visibility.Visible)
                    ButtonAnswer.Width = 35;
                else
                    ButtonAnswer.Width = 0;

                // The conference width follows whatever visibility ConferenceButtonVisibility last
                // set.
                if (ButtonConference.Visibility == System.Windows.Visibility.Visible)
                    ButtonConference.Width = 35;
                else
                    ButtonConference.Width = 0;

                // Any exception from the window update is swallowed, so the toast still takes
                // focus.
                try
                {
                    WindowCallToast.Instance.UpdateConferenceButtonVisibility();
                }
                catch { }

                this.Focus();
            }
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the caller waits until the UI thread has applied
        /// the change.
        /// </summary>
        public void ConferenceButtonVisibility(bool conferenceAvailable)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                ButtonConference.Visibility = conferenceAvailable ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                ButtonConference.Width = conferenceAvailable ? 35 : 0;
            }));
        }


        /// <summary>
        /// For a held call, the handler retrieves it when it is itself the active toast or when no
        /// toast is active. Otherwise it alternates from the active call to this one. A call that
        /// is not held is answered.
        /// </summary>
        private void buttonAnswer_Click(object sender, RoutedEventArgs args)
        {
            if (sessionData.held)
            {
                WindowCallToast windowCallToast = WindowCallToast.Instance;
                UserControlCallToast activeToast = windowCallToast.GetActiveCallToast();
                if (activeToast != null)
                {
                    if (activeToast.CallId == sessionData.callId)
                        adapter.RetrieveCall(sessionData.callId);
                    else
                        adapter.AlternateCall(activeToast.CallId, sessionData.callId);
                }
                else
                    adapter.RetrieveCall(sessionData.callId);
            }
            else
            {
                adapter.AnswerCall(sessionData.callId);

                // A browser screen-pop opens after answering only when both settings are on. It
                // builds a URL from the decrypted stored username and password.
                if (TeldaLor.Properties.Settings.Default.ScreenPopBrowserEnabled
                    && TeldaLor.Properties.Settings.Default.PoponCLI)
                {
                    string url = ACAUtility.GetOneXPUrl(ACAUtility.DecryptText(Properties.Settings.Default.Username),
                        ACAUtility.DecryptText(Properties.Settings.Default.Password));
                    ACAUtility.PopWebBrowser(url);
                }
            }
        }

        /// <summary>
        /// A conference call with a known conference connection is cleared through ClearConference,
        /// using the first item of conferenceConnId. Every other call is cleared by its callId.
        /// </summary>
        private void buttonEnd_Click(object sender, RoutedEventArgs args)
        {
            if (sessionData.direction == TeldaLor.Session.CallDirection.CONFERENCE
                && sessionData.conferenceConnId != null)
            {
                adapter.ClearConference(new Conferencce(string.Empty,
                     sessionData.conferenceConnId.Items[0].ToString(),
                    false, sessionData.name));
            }
            else
                adapter.ClearCall(sessionData.callId);
        }

      /// <summary>
      /// Unlike HoldCall, this handler does not flip sessionData.held. The flag changes only when a
      /// later UpdateSession brings it.
      /// </summary>
      private void buttonHold_Click(object sender, RoutedEventArgs e)
        {
            adapter.HoldCall(sessionData.callId);
        }
        public void AnswerCall()
        {
            adapter.AnswerCall(sessionData.callId);
        }
        /// <summary>
        /// This acts as a toggle. It uses the same retrieve/alternate choice as the answer click,
        /// then updates the local held flag at once without waiting for an update.
        /// </summary>
        public void HoldCall()
        {
            if (sessionData.held)
            {

                WindowCallToast windowCallToast = WindowCallToast.Instance;
                UserControlCallToast activeToast = windowCallToast.GetActiveCallToast();
                if (activeToast != null)
                {
                    if (activeToast.CallId == sessionData.callId)
                        adapter.RetrieveCall(sessionData.callId);
                    else
                        adapter.AlternateCall(activeToast.CallId, sessionData.callId);
                }
                else
                    adapter.RetrieveCall(sessionData.callId);

                sessionData.held = false;
            }
            else
            {
                adapter.HoldCall(sessionData.callId);
                sessionData.held = true;
            }
        }
        /// <summary>
        /// This takes the same path as the end button click.
        /// </summary>
        public void DropCall()
        {
            if (sessionData.direction == TeldaLor.Session.CallDirection.CONFERENCE
                && sessionData.conferenceConnId != null)
            {
                adapter.ClearConference(new Conferencce(string.Empty,
                     sessionData.conferenceConnId.Items[0].ToString(),
                    false, sessionData.name));
            }
            else
                adapter.ClearCall(sessionData.callId);
        }
        /// <summary>
        /// Only the target is passed, and the two remaining adapter arguments are empty strings.
        /// </summary>
        public void TransferCall(string transferTo)
        {
            adapter.TransferCall(sessionData.callId, transferTo, String.Empty, String.Empty);
        }

        /// <summary>
        /// Starting a conference is delegated to the WindowCallToast singleton, not handled per
        /// call.
        /// </summary>
        private void buttonConference_Click(object sender, RoutedEventArgs e)
        {
            WindowCallToast.Instance.InitiateAdHocConferenceCall();
        }


        /// <summary>
        /// The spoken prompt runs on a thread-pool thread so the UI thread is not held up. The held
        /// flag picks the "retrieve" or "answer" wording.
        /// </summary>
        private void Answer_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!buttonPressed)
            {
                if (sessionData.held)
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptLow),
                        (new MessageTTS(ACAUtility.ResourceStrings["String_Retrieve"].ToString(), "ScreenExit")));
                else
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptLow),
                        new MessageTTS(ACAUtility.ResourceStrings["String_Answer"].ToString(), "ScreenExit"));
            }
            else
            {
                buttonPressed = false;
            }
        }

        private void Hold_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!buttonPressed)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptLow),
                   (new MessageTTS(ACAUtility.ResourceStrings["String_HoldCall"].ToString(), "ScreenExit")));
            }
            else
            {
                buttonPressed = false;
            }
        }

        private void Conference_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!buttonPressed)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptLow),
                    new MessageTTS(ACAUtility.ResourceStrings["String_ConferenceCall"].ToString(), "ScreenExit"));
            }
            else
            {
                buttonPressed = false;
            }
        }

        private void End_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!buttonPressed)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptLow),
                    new MessageTTS(ACAUtility.ResourceStrings["String_DropCall"].ToString(), "ScreenExit"));
            }
            else
            {
                buttonPressed = false;
            }
        }

        /// <summary>
        /// Preview events fire before the button takes focus, so the flag is already set when
        /// GotFocus runs.
        /// </summary>
        private void Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            buttonPressed = true;
        }

        /// <summary>
        /// The sender is cast to TextBox, and any failure of that cast or of SelectAll is ignored.
        /// </summary>
        private void TextBlock_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                ((TextBox)sender).SelectAll();
            }
            catch { }

        }

    }
}
