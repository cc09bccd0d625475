/*
 * Three WPF user controls for a calling client: a contact card, a call-duration clock and a row of
 * call-control buttons. The contact card points its child elements' DataContext at a Contact, from
 * its constructor or again when loaded, and shows action and status elements only while the mouse
 * is over it. The clock ticks on a background timer, marshals each tick to the UI thread and shows
 * the time since the call started, or since the hold began while held. The buttons turn Hold and
 * End clicks into answer, hold, alternate, unhold or drop requests on the UserControlMain
 * singleton. Which request is sent depends on the current view, the hold flag and the
 * CallSessionData, which must be supplied first through Initialize or SetCallData.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace CalriRo
{
    #region UserControlContact
    
    public partial class UserControlContact : UserControl
    {
        /// <summary>
        /// Registered with type directoryContact, while the Contact CLR property below reads and
        /// writes the _contact field rather than this registered value.
        /// </summary>
        new public static readonly DependencyProperty ContactProperty = DependencyProperty.Register("Contact", typeof(directoryContact), typeof(UserControlContact));
        /// <summary>
        /// Defaults: GhostWhite background, 22-unit height, and status collapsed until the mouse
        /// enters.
        /// </summary>
        public static readonly DependencyProperty GridBackgroundProperty = DependencyProperty.Register("GridBackground", typeof(Brush), typeof(UserControlContact), new FrameworkPropertyMetadata(Brushes.GhostWhite));
        public static readonly DependencyProperty GridHeightProperty = DependencyProperty.Register("GridHeight", typeof(double), typeof(UserControlContact), new FrameworkPropertyMetadata(22d));
        public static readonly DependencyProperty StatusVisibilityProperty = DependencyProperty.Register("StatusVisibility", typeof(Visibility), typeof(UserControlContact), new FrameworkPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Both fields are filled either by the contact constructor or by UserControl_Loaded, from
        /// the same Contact instance.
        /// </summary>
        private directoryContact _dirContact = null;
        private Contact _contact = null;

        public Contact Contact
        {
            get { return _contact; }
            set { _contact = value; }
        }

        public UserControlContact()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any failure is logged rather than thrown. With a null contact, DataContext and _contact
        /// are still set before contact.DirectoryContact throws, so the child DataContexts stay
        /// unassigned.
        /// </summary>
        public UserControlContact(Contact contact)
        {

            try{
                InitializeComponent();

                this.DataContext = contact;
                _contact = contact;

                _dirContact = contact.DirectoryContact;

                // StatusPop and ContactBorder bind against this control rather than the contact,
                // so their bindings resolve on this control's own properties such as
                // StatusVisibility and GridBackground.
                StatusPop.DataContext = this;
                GridContact.DataContext = contact;
                ContactHeader.DataContext = contact;
                PresencePop.DataContext = contact;
                PresencePop.gridDetails.DataContext = contact;

                ContactBorder.DataContext = this;
            }catch(Exception ex){
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlContact", "Error while constructing UserControlContact", new Object[] { "EXCEPTION:" + ex.ToString() });
            }
        }



        public directoryContact DirContact
        {
            get { return _dirContact; }
            set { _dirContact = value; }
        }

        public Brush GridBackground
        {
            get { return (Brush)GetValue(GridBackgroundProperty); }
            set { SetValue(GridBackgroundProperty, value); }
        }

        public Double GridHeight
        {
            get { return (Double)GetValue(GridHeightProperty); }
            set { SetValue(GridHeightProperty, value); }
        }

        public Visibility StatusVisibility
        {
            get { return (Visibility)GetValue(StatusVisibilityProperty); }
            set { SetValue(StatusVisibilityProperty, value); }
        }

        /// <summary>
        /// Each hover also refreshes the popup's communication history, so it is rebuilt every time
        /// the pointer enters, not once per control.
        /// </summary>
        private void control_MouseEnter(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            ContactHeader.ActionsVisibility = System.Windows.Visibility.Visible;
            StatusVisibility = System.Windows.Visibility.Visible;

            PresencePop.UpdateCommunicationHistory();
        }

        private void control_MouseLeave(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hidden keeps the actions' layout space reserved, while Collapsed removes the status
            // element from layout entirely.
            ContactHeader.ActionsVisibility = System.Windows.Visibility.Hidden;
            StatusVisibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Re-derives everything from the DataContext as it stands at load time, which covers the
        /// parameterless constructor where a parent supplies the Contact. Loaded can fire more than
        /// once, and each time the same assignments are repeated.
        /// </summary>
        private void UserControl_Loaded(System.Object sender, System.Windows.RoutedEventArgs e)
        {

            try
            {
                // A DataContext that is not a Contact throws InvalidCastException here. A null one
                // passes the cast but fails on the next line; both are caught and logged.
                Contact contact = (Contact)DataContext;

                _contact = contact;
                _dirContact = contact.DirectoryContact;

                StatusPop.DataContext = this;
                GridContact.DataContext = contact;
                ContactHeader.DataContext = contact;
                PresencePop.DataContext = contact;
                PresencePop.gridDetails.DataContext = contact;

                ContactBorder.DataContext = this;

            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControl_Loaded", "Error while loading UserControlContact", new Object[] { "EXCEPTION:" + ex.ToString() });
            }
        }
    }

    #endregion UserControlContact


    #region UserControlCallTimer

    public partial class UserControlCallTimer : UserControl
    {
        #region Data

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
        /// callTimer_Elapsed has to hop to the dispatcher before touching TextBlockTime.
        /// </summary>
        private System.Timers.Timer callTimer = new System.Timers.Timer();
        private DateTime startTime;
        private DateTime holdStartTime;
        /// <summary>
        /// While true, the display counts from holdStartTime instead of startTime.
        /// </summary>
        private Boolean held;

        #endregion Data

        #region Properties

        public System.Windows.Media.Brush TextForeground
        {
            get { return this.TextBlockTime.Foreground; }
            set { this.TextBlockTime.Foreground = value; }
        }

        public Double TextFontSize
        {
            get { return this.TextBlockTime.FontSize; }
            set { this.TextBlockTime.FontSize = value; }
        }

        #endregion Properties

        #region Public

        public UserControlCallTimer()
        {
            InitializeComponent();

            // Two ticks per second keep the shown seconds within about half a second of the real
            // elapsed time.
            callTimer.Interval = 500;
            callTimer.Elapsed += callTimer_Elapsed;
        }

        public void Start()
        {
            startTime = DateTime.Now;
            callTimer.Start();
        }

        public void Start(UInt64 secs)
        {
            // Backdates the start so the clock resumes an existing call. For secs = 65, startTime
            // becomes now minus 66 s, and the first tick 0.5 s later shows 1:06.
            startTime = DateTime.Now.Subtract(new TimeSpan(0, 0, (int)secs + 1));
            callTimer.Start();
        }
        
        /// <summary>
        /// Only stops ticking; the last text shown stays on screen.
        /// </summary>
        public void Stop()
        {
            callTimer.Stop();
        }

        public Boolean IsActive()
        {
            return callTimer.Enabled;
        }

        public void SetInterval(Double interval)
        {
            callTimer.Interval = interval;
        }

        /// <summary>
        /// startTime is left alone, so after Unhold the display goes back to total call time, held
        /// time included.
        /// </summary>
        public void Hold()
        {
            holdStartTime = DateTime.Now;
            held = true;
        }

        public void Unhold()
        {
            held = false;
        }

        #endregion Public

        #region Private

        /// <summary>
        /// When called off the UI thread, it queues itself asynchronously on the dispatcher with
        /// the same arguments and returns, so the formatting below only ever runs on the UI thread.
        /// </summary>
        void callTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Timers.ElapsedEventHandler(callTimer_Elapsed), sender, e);
                return;
            }

            try
            {
                DateTime dt = DateTime.Now;
                TimeSpan ts;

                if (held)
                    ts = dt.Subtract(holdStartTime);
                else
                    ts = dt.Subtract(startTime);

                // A negative span, from a start time in the future or a clock change, shows 0:00
                // instead.
                if (ts.Ticks >= 0)
                {
                    // ts.Hours is the hours component only, so whole days are not shown. Examples:
                    // 7 min 5 s gives 7:05, 12 min 5 s gives 12:05, and 1 h 2 min 3 s gives
                    // 1:02:03.
                    if (ts.Hours == 0)
                    {
                        if (ts.Minutes < 10)
                        {
                            TextBlockTime.Text = string.Format("{0}:{1:00}", ts.Minutes, ts.Seconds);
                        }
                        else
                        {
                            TextBlockTime.Text = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
                        }
                    }
                    else
                        TextBlockTime.Text = string.Format("{0}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                }
                else
                {
                    TextBlockTime.Text = "0:00";
                }           
            }
            catch
            {
            }
        }

        #endregion Private Functions
    }
    
    #endregion UserControlCallTimer


    #region UserControlCallButtons

    public partial class UserControlCallButtons : UserControl
    {
        #region Data

        #region Enumerations

        /// <summary>
        /// Parameterless handler shape shared by all four button events below.
        /// </summary>
        public delegate void ButtonPressedEvent();

        public enum ButtonView
        {
            INCOMING, INCOMING_IGNORE, OUTGOING, ESTABLISHED, HELD, REMOTE
        };

        public enum etButtonTypes
        {
            eMUTE_VIDEO, eSTOP_VIDEO
        };

        #endregion Enumerations

        public event ButtonPressedEvent AcceptVideoButtonPressedEvent;
        public event ButtonPressedEvent MuteVideoButtonPressedEvent;
        public event ButtonPressedEvent StopVideoButtonPressedEvent;
        public event ButtonPressedEvent AnswerCallButtonPressedEvent;

        /// <summary>
        /// Starts as INCOMING, the enum's first value, until SetButtonView changes it.
        /// </summary>
        private ButtonView buttonView;

        private bool hold;
        private bool mute;

        private DateTime timeStamp = DateTime.Now;

        /// <summary>
        /// Shared call state set by Initialize or SetCallData. SetHoldState, IsConference and both
        /// click handlers read it, so it must be set before they run.
        /// </summary>
        CallSessionData callData;

        #endregion Data

        #region Public

        public UserControlCallButtons()
        {
            InitializeComponent();

            // Hold, End and Transfer start collapsed.
            ButtonHold.Visibility = System.Windows.Visibility.Collapsed;
            ButtonEnd.Visibility = System.Windows.Visibility.Collapsed;
            ButtonTransfer.Visibility = System.Windows.Visibility.Collapsed;

            HideVideoButtons();
        }

        /// <summary>
        /// Only reads the argument, so the ref has no effect on the caller's variable.
        /// </summary>
        public void Initialize(ref CallSessionData data)
        {
            callData = data;

            HideVideoButtons();
        }


        public ButtonView GetButtonView()
        {
            return buttonView;
        }

        public void SetButtonView(ButtonView view)
        {
            // Once the view is REMOTE on a remote session, it is locked. callData is only
            // dereferenced when the current view is already REMOTE, because of the short-circuit.
            if (buttonView == ButtonView.REMOTE && callData.remoteSession)
                return;
            buttonView = view;
        }

        public void HideVideoButtons()
        {
        }

        public void FlashButton(etButtonTypes eType, bool bBlink)
        {
            switch (eType)
            {
                case etButtonTypes.eMUTE_VIDEO:
                    break;
                case etButtonTypes.eSTOP_VIDEO:
                    break;
            }
        }

        /// <summary>
        /// Only records the flag; nothing visual changes here.
        /// </summary>
        public void SetMuteState(bool muted)
        {
            if (muted != mute)
            {
                mute = muted;
            }
        }


        public void SetHoldState(bool held)
        {
            // Remote sessions keep their buttons as they are, so hold changes are ignored for
            // them.
            if (callData.remoteSession)
                return;

            if (held != hold)
            {
                hold = held;

                // When held, the Hold button takes the answer images and the Unhold tooltip, so
                // the same button resumes the call. SetResourceReference makes the tooltip follow
                // the resource dictionary if its strings are replaced at run time.
                if (hold)
                {
                    ButtonHold.ImageNormal = "pack://application:,,,/CalriRo;component/Images/callctrl_answer_BT.png";
                    ButtonHold.ImageOver = "pack://application:,,,/CalriRo;component/Images/callctrl_answer_RL.png";
                    ButtonHold.ImageDown = "pack://application:,,,/CalriRo;component/Images/callctrl_answer_AT.png";

                    ButtonHold.SetResourceReference(ImageButton.ToolTipProperty, "String_ButtonUnhold");

                }
                else
                {
                    ButtonHold.ImageNormal = "pack://application:,,,/CalriRo;component/Images/callctrl_hold_BT.png";
                    ButtonHold.ImageOver = "pack://application:,,,/CalriRo;component/Images/callctrl_hold_RL.png";
                    ButtonHold.ImageDown = "pack://application:,,,/CalriRo;component/Images/callctrl_hold_AT.png";
                    
                    ButtonHold.SetResourceReference(ImageButton.ToolTipProperty, "String_ButtonHold");
                }
            }
        }

        public void EnableVideoInitiateButton(bool bEnable)
        {
            if (bEnable && !callData.videoAccepted)
                return;
        }

        #endregion Public

        #region Private

        private delegate void DelegateConvertHoldToAnswer();
        private void ConvertHoldToAnswer()
        {
            if (!this.CheckAccess())
            {
                // Dispatcher.Invoke is synchronous, so a background caller blocks until the button
                // is updated. The timer, by contrast, uses BeginInvoke.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                         (DelegateConvertHoldToAnswer)ConvertHoldToAnswer);

                return;
            }

            ButtonHold.ImageNormal = "pack://application:,,,/CalriRo;component/Images/callctrl_answer_BT.png";
            ButtonHold.ImageOver = "pack://application:,,,/CalriRo;component/Images/callctrl_answer_RL.png";
            ButtonHold.ImageDown = "pack://application:,,,/CalriRo;component/Images/callctrl_answer_AT.png";

            // REMOTE views label the answer action Join; every other view labels it Accept.
            if (buttonView == ButtonView.REMOTE)
            {
                ButtonHold.SetResourceReference(ImageButton.ToolTipProperty, "String_ButtonJoin");
            }
            else
            {
                ButtonHold.SetResourceReference(ImageButton.ToolTipProperty, "String_ButtonAccept");
            }
        }

        private delegate void DelegateConvertAnswerToHold();
        private void ConvertAnswerToHold()
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                         (DelegateConvertAnswerToHold)ConvertAnswerToHold);

                return;
            }

            ButtonHold.ImageNormal = "pack://application:,,,/CalriRo;component/Images/callctrl_hold_BT.png";
            ButtonHold.ImageOver = "pack://application:,,,/CalriRo;component/Images/callctrl_hold_RL.png";
            ButtonHold.ImageDown = "pack://application:,,,/CalriRo;component/Images/callctrl_hold_AT.png";

            // Unlike SetHoldState, this leaves the hold field unchanged, so only the visuals
            // switch back.
            ButtonHold.SetResourceReference(ImageButton.ToolTipProperty, "String_ButtonHold");
        }

        private delegate void DelegateConvertEndToIgnore();
        private void ConvertEndToIgnore()
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                         (DelegateConvertEndToIgnore)ConvertEndToIgnore);

                return;
            }

            // Only the tooltip changes; the End button keeps its images.
            ButtonEnd.SetResourceReference(ImageButton.ToolTipProperty, "String_ButtonIgnore");
        }

        private delegate void DelegateConvertIgnoreToEnd();
        private void ConvertIgnoreToEnd()
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                         (DelegateConvertIgnoreToEnd)ConvertIgnoreToEnd);

                return;
            }

            ButtonEnd.SetResourceReference(ImageButton.ToolTipProperty, "String_ButtonHangUp");
        }

        private delegate void DelegateButtonHold_Click(object sender, System.Windows.RoutedEventArgs e);

        private void ButtonHold_Click(object sender, RoutedEventArgs e)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                         (DelegateButtonHold_Click)ButtonHold_Click,
                                         sender, e);

                return;
            }

            // Checks are made in order: a pending callback is answered first, then an incoming
            // call is answered, then a call that is not held is put on hold, and finally a held
            // call is resumed. The click itself never sets the hold field; that happens only
            // through SetHoldState.
            if (callData != null)
            {

                if ( callData.isCallBack )
                {
                    UserControlMain.GetInstance().AnswerCall(callData.connectionId);
                    AnswerCallButtonPressedEvent();

                    // Clearing the flag makes the next click go through the normal view and hold
                    // logic instead of answering again.
                    callData.isCallBack = false;
                    return;
                }

                // An INCOMING view with a null connectionId falls through to the hold branches.
                if (buttonView == ButtonView.INCOMING && callData.connectionId != null)
                {
                    UserControlMain.GetInstance().AnswerCall(callData.connectionId);
                    AnswerCallButtonPressedEvent();
                }
                else if (!hold)
                {
                    UserControlMain.GetInstance().HoldCall(callData.connectionId);
                }
                else
                {
                    // if already hold and active call is not by parties that are not attended
                    if (UserControlMain.GetInstance().activeCallControl.IsVisible
                        && (UserControlMain.GetInstance().activeCallControl.CallData.isAnswered
                            || UserControlMain.GetInstance().activeCallControl.IsConference()
                            || UserControlMain.GetInstance().activeCallControl.CallData.name.StartsWith("#")
                            || UserControlMain.GetInstance().activeCallControl.CallData.isWaitingForLine)
                       )
                    {
                        // Swaps between the active call and this held one in a single request,
                        // instead of resuming this call on top of an active call. That applies
                        // when the active call is answered, a conference, waiting for a line, or
                        // has a name starting with "#".
                        UserControlMain.GetInstance().AlternateCall(UserControlMain.GetInstance().activeCallControl.CallData.connectionId, callData.connectionId);
                        AnswerCallButtonPressedEvent();
                    }
                    else
                    {
                        // No qualifying active call is visible, so this call is simply resumed.
                        UserControlMain.GetInstance().UnholdCall(callData.connectionId);
                        AnswerCallButtonPressedEvent();
                    }
                }
            }
        }


        private delegate void DelegateButtonEnd_Click(object sender, System.Windows.RoutedEventArgs e);
        private void ButtonEnd_Click(object sender, RoutedEventArgs e)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                         (DelegateButtonEnd_Click)ButtonEnd_Click,
                                         sender, e);

                return;
            }

            // Both branches drop the call for callData.connectionId. callData must already be set
            // here, since it is read directly.
            if (buttonView == ButtonView.INCOMING && callData.connectionId != null)
            {
                UserControlMain.GetInstance().DropCall(callData.connectionId);
            }
            else
            {
                UserControlMain.GetInstance().DropCall(callData.connectionId);
            }
        }

        private void ButtonTransfer_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ButtonAcceptVideo_Click(object sender, RoutedEventArgs e)
        {
            // Each video event is raised only when something has subscribed to it.
            if (AcceptVideoButtonPressedEvent != null)
                AcceptVideoButtonPressedEvent();
        }

        private void ButtonMuteVideo_Click(object sender, RoutedEventArgs e)
        {
            if (MuteVideoButtonPressedEvent != null)
                MuteVideoButtonPressedEvent();
        }

        private void ButtonStopVideo_Click(object sender, RoutedEventArgs e)
        {
            if (StopVideoButtonPressedEvent != null)
                StopVideoButtonPressedEvent();
        }

        #endregion Private


        /// <summary>
        /// Any non-null conferenceId counts as a conference, including an empty string.
        /// </summary>
        public Boolean IsConference()
        {
            if (callData.conferenceId != null)
                return true;

            return false;
        }

        /// <summary>
        /// Unlike Initialize, this replaces the call data without calling HideVideoButtons.
        /// </summary>
        public void SetCallData(CallSessionData data)
        {
            callData = data;
        }
    }

    #endregion UserControlCallButtons
}
