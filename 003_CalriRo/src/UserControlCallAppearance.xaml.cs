/*
 * Code-behind for one call's entry in the main control's call list. It holds the call's session
 * data and a directory contact for the avatar, and drives the call buttons, call timer and type
 * indicator. When this call is the one the main control's active-call panel shows, it also drives
 * that panel. The data constructor builds a CallAppViewModel that fills the text and buttons, then
 * looks up the contact and sets the call-type icon. State changes come through Establish, Hold,
 * Unhold, Mute, Unmute, End and Ignore, and UpdateCallButtons works out again which buttons show
 * from the permitted services.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DesktopIntegration.Adapter;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Timers;


namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlCallAppearance.xaml
    /// </summary>
    public partial class UserControlCallAppearance
    {
        /// <summary>
        /// Starts as an empty session, so the designer constructor has data to read. The data
        /// constructor and SetCallData replace it with the caller's object.
        /// </summary>
        private CallSessionData callData = new CallSessionData();

        /// <summary>
        /// Set from outside this class. UpdateCallButtons and the mute helpers read it for
        /// lock-button visibility and for the tooltips that act on all parties, and only when
        /// IsConference holds.
        /// </summary>
        public DesktopIntegration.Adapter.Conferencce AssociatedConference { get; set; }
        /// <summary>
        /// Interval in milliseconds, as System.Timers.Timer takes it, so videoStartTimer is created
        /// with a 3 second interval.
        /// </summary>
        const int VIDEO_START_TIMEOUT = 3000;

        // For drag and drop
        private Point startPosition;
        /// <summary>
        /// The drag type and the drag data are cleared by UserControl_Drop.
        /// BuildDragDropContextMenu builds a menu only while one of them is set.
        /// </summary>
        private string dragDataType;
        private object dragData;
        private bool startPositionSet;
        /// <summary>
        /// A System.Timers.Timer raises its Elapsed event on a thread-pool thread, not on the UI
        /// thread.
        /// </summary>
        System.Timers.Timer videoStartTimer = new System.Timers.Timer(VIDEO_START_TIMEOUT);
        /// <summary>
        /// Guards UpdateCallButtons so two threads cannot work out the button state at the same
        /// time.
        /// </summary>
        private object locker = new object();

        #region View Model

        /// <summary>
        /// Either the directory entry matched to the call's address or a placeholder contact. It
        /// becomes the DataContext for binding.
        /// </summary>
        private Contact _contact;
        public Contact Contact
        {
            get { return this._contact; }
            set { this._contact = value; }
        }

        /// <summary>
        /// Public, and created only by the data constructor. The designer constructor leaves it
        /// null.
        /// </summary>
        public CallAppViewModel viewModel;
        #endregion

        /// <summary>
        /// Constructor (for Designer)
        /// </summary>
        public UserControlCallAppearance()
        {
            // Leaves callData as the empty session and viewModel null.
            InitializeComponent();
            SetupEventSubscriptions();
        }

        /// <summary>
        /// Constructor (from data)
        /// </summary>
        /// <param name="data"></param>
        public UserControlCallAppearance(CallSessionData data)
        {
            // InitializeComponent must run first, because the view model writes to named elements
            // such as TextBlockName while it is being constructed.
            InitializeComponent();
            this.viewModel = new CallAppViewModel(data, this);
            // This DataContext is replaced a few lines below by the contact, so the bindings end
            // up on the contact, not on the view model.
            this.DataContext = viewModel;

            // The view model's first Update has already called SetCallData with this object, so
            // this assignment and the lookup below repeat that work.
            this.callData = data;

            // Look up caller in directory
            _contact = Utility.GetContactByNumber(callData.address, UserControlMain.GetInstance().DirectoryService.ContactDirectory);


            // A missing directory entry gets a placeholder contact. A found entry with no avatar
            // gets the generic avatar URI written onto the returned contact object.
            if (_contact == null)
            {
                _contact = Utility.GetDummyContactForAvatar();
            }
            else
            {
                if (_contact.AvatarURI == null)
                {
                      _contact.AvatarURI = new Uri("pack://application:,,,/CalriRo;component/Images/avatar_generic.png");
                }

            }

            this.DataContext = this.Contact;

            // Start call timer
            CallTimer.Start();
            SetupEventSubscriptions();


            string callTypeImgSource = string.Empty;




            // The conference test comes before direction, so a call with a non-empty conference id
            // gets the conference icon whatever its direction. A direction that is neither
            // INCOMING nor OUTGOING leaves the icon unset.
            if (IsConference())
            {

                callTypeImgSource = "pack://application:,,,/CalriRo;component/Images/calltype_conference.png";
                ButtonCallType.Source = new BitmapImage(new Uri(callTypeImgSource));
                // SetResourceReference ties the tooltip to the resource key, so the tooltip
                // follows later changes to the string resources.
                ButtonCallType.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelConference");
            }
            else if (callData.direction == CallDirection.INCOMING)
            {
                callTypeImgSource = "pack://application:,,,/CalriRo;component/Images/calltype_incoming.png";
                ButtonCallType.Source = new BitmapImage(new Uri(callTypeImgSource));
                ButtonCallType.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelIncoming");
            }
            else if (callData.direction == CallDirection.OUTGOING)
            {
                callTypeImgSource = "pack://application:,,,/CalriRo;component/Images/calltype_outgoing.png";
                ButtonCallType.Source = new BitmapImage(new Uri(callTypeImgSource));
                ButtonCallType.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelOutgoing");
            }


            // Removing the handler before adding it keeps a single subscription even if this code
            // runs twice. Answering hides this entry from the list.
            CallButtons.AnswerCallButtonPressedEvent -= CallButtons_AnswerCallButtonPressedEvent;
            CallButtons.AnswerCallButtonPressedEvent += CallButtons_AnswerCallButtonPressedEvent;

        }

        private void CallButtons_AnswerCallButtonPressedEvent()
        {
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs on the finalizer thread when the control is collected, not when it is removed from
        /// the list.
        /// </summary>
        ~UserControlCallAppearance()
        {
            ReleaseEventSubscriptions();
        }

        public ConnectionID GetConnectionId()
        {
            // With the designer constructor, this returns the empty session's connection id.
            return this.callData.connectionId;
        }


        private void SetupEventSubscriptions()
        {

        }

        private void ReleaseEventSubscriptions()
        {

        }

        /// <summary>
        /// "End Call" will be shown when a call is first established until call is ended, held or transferred
        /// </summary>
        private void ShowEndCallButton()
        {
            // CheckAccess is false off the UI thread. The method then runs itself again,
            // synchronously, through Dispatcher.Invoke. The other Show, Hold, Mute and default
            // helpers below use the same pattern.
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateShowEndCallButton(ShowEndCallButton));
            }
            else
            {
                // Only the tooltip changes here. Whether the end button is visible is decided in
                // UpdateCallButtons.
                CallButtons.ButtonEnd.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonEnd");
            }
        }


        /// <summary>
        /// "Answer" will only appear for an incoming call
        /// </summary>
        private void ShowAnswerButton()
        {
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateShowAnswerButton(ShowAnswerButton));
            }
            else
            {
                // The hold button doubles as the answer button: its four state images and its
                // tooltip are swapped.
                CallButtons.ButtonHold.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/callctrl_answer_BT.png";
                CallButtons.ButtonHold.ImageOver = @"pack://application:,,,/CalriRo;component/Images/callctrl_answer_RL.png";
                CallButtons.ButtonHold.ImageDown = @"pack://application:,,,/CalriRo;component/Images/callctrl_answer_AT.png";
                CallButtons.ButtonHold.ImageDisabled = @"pack://application:,,,/CalriRo;component/Images/callctrl_answer_BT.png";
                CallButtons.ButtonHold.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonAccept");
                CallButtons.ButtonHold.Visibility = Visibility.Visible;
            }
        }

        private void ShowUnHoldButton()
        {
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateShowUnHoldButton(ShowUnHoldButton));
            }
            else
            {
                // Uses the same images as ShowAnswerButton; only the unhold tooltip differs.
                CallButtons.ButtonHold.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/callctrl_answer_BT.png";
                CallButtons.ButtonHold.ImageOver = @"pack://application:,,,/CalriRo;component/Images/callctrl_answer_RL.png";
                CallButtons.ButtonHold.ImageDown = @"pack://application:,,,/CalriRo;component/Images/callctrl_answer_AT.png";
                CallButtons.ButtonHold.ImageDisabled = @"pack://application:,,,/CalriRo;component/Images/callctrl_answer_BT.png";
                CallButtons.ButtonHold.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonUnhold");
                CallButtons.ButtonHold.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Acts on the active-call panel's consult button, not on this entry, and gives all four
        /// states the same complete-transfer image. UpdateCallButtons resets the consult images
        /// just before calling this, so this call must come after that reset.
        /// </summary>
        private void ShowCompleteTransferButton()
        {
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateShowCompleteTransferButton(ShowCompleteTransferButton));
            }
            else
            {
                UserControlMain.GetInstance().activeCallControl.btnConsult.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/callctrl_complete_transfer.png";
                UserControlMain.GetInstance().activeCallControl.btnConsult.ImageOver = @"pack://application:,,,/CalriRo;component/Images/callctrl_complete_transfer.png";
                UserControlMain.GetInstance().activeCallControl.btnConsult.ImageDown = @"pack://application:,,,/CalriRo;component/Images/callctrl_complete_transfer.png";
                UserControlMain.GetInstance().activeCallControl.btnConsult.ImageDisabled = @"pack://application:,,,/CalriRo;component/Images/callctrl_complete_transfer.png";
                UserControlMain.GetInstance().activeCallControl.btnConsult.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonCompleteTransfer");
            }
        }




        /// <summary>
        /// Sets the baseline that UpdateCallButtons then overrides: the end button gets the ignore
        /// tooltip, hold is visible and transfer is collapsed. The panel's lock button shows only
        /// when the panel has call data and a conference that can be locked.
        /// </summary>
        private void SetDefaultControls()
        {
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateSetDefaultControls(SetDefaultControls));
            }
            else
            {

                CallButtons.ButtonEnd.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonIgnore");
                CallButtons.ButtonHold.Visibility = Visibility.Visible;
                CallButtons.ButtonTransfer.Visibility = Visibility.Collapsed;
                if (UserControlMain.GetInstance().activeCallControl.CallData != null && UserControlMain.GetInstance().activeCallControl.AssociatedConference != null && 
                    UserControlMain.GetInstance().activeCallControl.AssociatedConference.CanLockConference == true )
                    UserControlMain.GetInstance().activeCallControl.ImageButtonLockMeetMeConference.Visibility = Visibility.Visible;
                else
                    UserControlMain.GetInstance().activeCallControl.ImageButtonLockMeetMeConference.Visibility = Visibility.Collapsed;
        

            
            }



        }

        /// <summary>
        /// "Mute" will only appear once a call is established. When clicked it will change to "Unmute"
        /// </summary>
        private void ShowUnmuteButton()
        {
            // For a conference, the unmute-all tooltip is set only when the originator's extension
            // equals the client's configured extension. Otherwise the earlier tooltip is left as
            // it is.
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateShowUnmuteButton(ShowUnmuteButton));
            }
            else
            {
                UserControlMain.GetInstance().activeCallControl.btnMute.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/callctrl_unmute_BT.png";
                UserControlMain.GetInstance().activeCallControl.btnMute.ImageOver = @"pack://application:,,,/CalriRo;component/Images/callctrl_unmute_RL.png";
                UserControlMain.GetInstance().activeCallControl.btnMute.ImageDown = @"pack://application:,,,/CalriRo;component/Images/callctrl_unmute_AT.png";
                UserControlMain.GetInstance().activeCallControl.btnMute.ImageDisabled = @"pack://application:,,,/CalriRo;component/Images/callctrl_unmute_BT.png";

                // Check if conference is owned by current user
                if (IsConference())
                {
                    if (AssociatedConference != null && AssociatedConference.Originator != null &&
                        AssociatedConference.Originator.Extn == UserControlMain.GetInstance().client.Config.extn)
                        UserControlMain.GetInstance().activeCallControl.btnMute.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonUnmuteAll");
                }
                else
                {
                    UserControlMain.GetInstance().activeCallControl.btnMute.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonUnmute");
                }
            }
        }

        /// <summary>
        /// When "Mute" is clicked it will change to "Unmute"
        /// </summary>
        private void ShowMuteButton()
        {
            // Mirrors ShowUnmuteButton with the mute images and the mute or mute-all tooltip,
            // under the same originator rule.
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateShowMuteButton(ShowMuteButton));
            }
            else
            {
                UserControlMain.GetInstance().activeCallControl.btnMute.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/callctrl_mute_BT.png";
                UserControlMain.GetInstance().activeCallControl.btnMute.ImageOver = @"pack://application:,,,/CalriRo;component/Images/callctrl_mute_RL.png";
                UserControlMain.GetInstance().activeCallControl.btnMute.ImageDown = @"pack://application:,,,/CalriRo;component/Images/callctrl_mute_AT.png";
                UserControlMain.GetInstance().activeCallControl.btnMute.ImageDisabled = @"pack://application:,,,/CalriRo;component/Images/callctrl_mute_BT.png";

                // Check if conference is owned by current user
                if (IsConference())
                {
                    if (AssociatedConference != null && AssociatedConference.Originator != null &&
                        AssociatedConference.Originator.Extn == UserControlMain.GetInstance().client.Config.extn)
                        UserControlMain.GetInstance().activeCallControl.btnMute.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonMuteAll");
                }
                else
                {
                    UserControlMain.GetInstance().activeCallControl.btnMute.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonMute");
                }
            }
        }


        /// <summary>
        /// Method to show/hide buttons related to call lifecycle. 
        /// </summary>
        /// <param name="servicesPermitted"></param>
        public void UpdateCallButtons(CallControlServices servicesPermitted)
        {
            // The lockTaken flag lets the finally block release the lock only if Monitor.Enter
            // actually acquired it.
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(locker, ref lockTaken);
                // First set default states for buttons
                // Setup initial state for call appearance buttons
                if (servicesPermitted != null)
                {
                 
                    // The baseline is applied first and the branches below override it. For a
                    // conference the end button is then always shown; for any other call it shows
                    // only when clearConnection is permitted. With null services, only the
                    // conference-button count at the end runs.
                    SetDefaultControls();
                    if (callData != null)
                    {
                        // Hold button needs to be initially hidden for incoming calls
                        CallButtons.ButtonHold.Visibility = (callData.direction == CallDirection.INCOMING || callData.isConsultationCall == true) ?
                            Visibility.Visible : Visibility.Collapsed;

                        // A held callback is offered answer rather than unhold, a held ordinary
                        // call gets unhold, and an unheld incoming call gets answer.
                        if (callData.held)
                        {
                            if (callData.isCallBack)
                            {
                                ShowAnswerButton();
                            }
                            else
                            {
                                ShowUnHoldButton();
                            }
                        }
                        else if (callData.direction == CallDirection.INCOMING)
                        {
                            ShowAnswerButton();
                        }

                        // For an answered call, the end tooltip changes from the baseline ignore
                        // to end call.
                        if (callData.isAnswered)
                        {
                            ShowEndCallButton();
                        }
                    }



                
                    // Run through servicesPermitted and show/hide relevant buttons
                    if (IsConference())
                        CallButtons.ButtonEnd.Visibility = Visibility.Visible;
                    else
                        CallButtons.ButtonEnd.Visibility = (servicesPermitted.clearConnection == false) ?
                            Visibility.Collapsed : Visibility.Visible;

                    CallButtons.ButtonTransfer.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonTransfer");



                    // The panel rules run only when this entry's call is the panel's call. The two
                    // calls are matched by the string form of the first connection-id item, so
                    // both ids need at least one item.
                    if (UserControlMain.GetInstance().activeCallControl.CallData != null && callData != null && callData.connectionId.Items[0].ToString() == UserControlMain.GetInstance().activeCallControl.CallData.connectionId.Items[0].ToString())
                    {
                        if (IsConference())
                        {
                            if (AssociatedConference != null)
                            {
                                UserControlMain.GetInstance().activeCallControl.btnEndCall.Visibility = Visibility.Visible;
                                UserControlMain.GetInstance().activeCallControl.IsConferenceLocked = AssociatedConference.IsLocked;
                                UserControlMain.GetInstance().activeCallControl.ImageButtonLockMeetMeConference.Visibility = 
                                    (AssociatedConference.CanLockConference == true) ? Visibility.Visible : Visibility.Collapsed;
                                UserControlMain.GetInstance().activeCallControl.btnTransferCall.Visibility = Visibility.Visible;
                                UserControlMain.GetInstance().activeCallControl.btnConsult.Visibility = Visibility.Visible;
                                // The originator check gives the drop-all tooltip to the
                                // conference owner only. Other participants keep the earlier
                                // tooltip.
                                if (AssociatedConference.Originator != null && AssociatedConference.Originator.Extn == UserControlMain.GetInstance().client.Config.extn)
                                {
                                    UserControlMain.GetInstance().activeCallControl.btnEndCall.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonDropAll");
                                }
                            }
                        }
                        else
                        {
                            UserControlMain.GetInstance().activeCallControl.btnEndCall.Visibility = (servicesPermitted.clearConnection == false) ? Visibility.Collapsed : Visibility.Visible;
                            UserControlMain.GetInstance().activeCallControl.btnEndCall.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonEnd");

                            // Transfer and consult are hidden when the service is not permitted,
                            // when the panel call's name starts with "#", or while the call waits
                            // for a line. The conditional operator binds after the ORs, so any one
                            // of these is enough.
                            UserControlMain.GetInstance().activeCallControl.btnTransferCall.Visibility = (servicesPermitted.singleStepTransfer == false) || UserControlMain.GetInstance().activeCallControl.CallData.name.StartsWith("#") || UserControlMain.GetInstance().activeCallControl.CallData.isWaitingForLine == true ? Visibility.Collapsed : Visibility.Visible;
                            UserControlMain.GetInstance().activeCallControl.btnConsult.Visibility = (servicesPermitted.consultationCall == false) || UserControlMain.GetInstance().activeCallControl.CallData.name.StartsWith("#") || UserControlMain.GetInstance().activeCallControl.CallData.isWaitingForLine == true ? Visibility.Collapsed : Visibility.Visible;
                        }

                        UserControlMain.GetInstance().activeCallControl.btnTransferCall.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonTransfer");
                        UserControlMain.GetInstance().activeCallControl.btnConsult.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonConsult");
                        UserControlMain.GetInstance().activeCallControl.btnRecordCall.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonStartRecording");


                        // The mute state comes from this entry's data, and the helpers set the
                        // panel's mute button from it.
                        if (callData.isMuted)
                        {
                            ShowUnmuteButton();
                        }
                        else
                        {
                            ShowMuteButton();
                        }

                        UserControlMain.GetInstance().activeCallControl.IsCurrentCallBeingRecorded = callData.isCallBeingRecorded;

                        // The consult images are reset on every pass, before the consultation
                        // branch below may replace them with the complete-transfer image.
                        UserControlMain.GetInstance().activeCallControl.btnConsult.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/callctrl_consult_BT.png";
                        UserControlMain.GetInstance().activeCallControl.btnConsult.ImageOver = @"pack://application:,,,/CalriRo;component/Images/callctrl_consult_RL.png";
                        UserControlMain.GetInstance().activeCallControl.btnConsult.ImageDown = @"pack://application:,,,/CalriRo;component/Images/callctrl_consult_BT.png";
                        UserControlMain.GetInstance().activeCallControl.btnConsult.ImageDisabled = @"pack://application:,,,/CalriRo;component/Images/callctrl_consult_BT.png";
                        UserControlMain.GetInstance().activeCallControl.btnConsult.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonConsult");


                        if (callData.isConsultationCall)
                        {
                            ShowCompleteTransferButton();
                        }



                        // Visibility of "Hold" and "Mute" buttons
                        UserControlMain.GetInstance().activeCallControl.btnHoldCall.Visibility = (UserControlMain.GetInstance().activeCallControl.CallData.isAnswered == false && !UserControlMain.GetInstance().activeCallControl.CallData.name.StartsWith("#") && UserControlMain.GetInstance().activeCallControl.CallData.isWaitingForLine == false && IsConference(UserControlMain.GetInstance().activeCallControl.CallData) == false) ? Visibility.Collapsed : Visibility.Visible;
                        // Mute is collapsed only for a call that is unanswered, not a "#" call and
                        // not a conference. Hold, set just above, also needs the call not to be
                        // waiting for a line. Example: an unanswered call named "#12" keeps both
                        // buttons visible.
                        UserControlMain.GetInstance().activeCallControl.btnMute.Visibility = (UserControlMain.GetInstance().activeCallControl.CallData.isAnswered == false && !UserControlMain.GetInstance().activeCallControl.CallData.name.StartsWith("#") && IsConference(UserControlMain.GetInstance().activeCallControl.CallData) == false) ? Visibility.Collapsed : Visibility.Visible;
                        // Record shows only when this call can record, the panel call's name does
                        // not start with "#", and the panel call is answered or is a conference.
                        UserControlMain.GetInstance().activeCallControl.btnRecordCall.Visibility = (callData.canRecordCall && !UserControlMain.GetInstance().activeCallControl.CallData.name.StartsWith("#") && (UserControlMain.GetInstance().activeCallControl.CallData.isAnswered == true || IsConference(UserControlMain.GetInstance().activeCallControl.CallData) == true)) ? Visibility.Visible : Visibility.Collapsed;
                    }
                }

                // Counts the answered list entries that are neither "#" calls nor waiting for a
                // line. The foreach casts every child to this control type, so the list must hold
                // only call appearances.
                int numberAllowedForConference = 0;
                foreach (UserControlCallAppearance ca in UserControlMain.GetInstance().CallList.Children)
                {
                    if (ca.callData.isAnswered == true && !ca.callData.name.StartsWith("#") && ca.callData.isWaitingForLine == false)
                    {
                        numberAllowedForConference++;

                    }
                }


                // Example: two answered ordinary calls give a count of 2, so the conference button
                // shows if the panel's call is answered and is not itself a conference. With one
                // such call it stays collapsed.
                UserControlMain.GetInstance().activeCallControl.Conference.Visibility = numberAllowedForConference >= 2 && UserControlMain.GetInstance().activeCallControl.CallData != null &&
                            UserControlMain.GetInstance().activeCallControl.CallData.isAnswered == true && UserControlMain.GetInstance().activeCallControl.IsConference() == false ? Visibility.Visible : Visibility.Collapsed;
                UserControlMain.GetInstance().activeCallControl.Conference.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonConference");

            }
            finally
            {
                if (lockTaken) System.Threading.Monitor.Exit(locker);
            }

        }


        private void StartCallVideoStartupTimer()
        {


        }


        private void CancelCallVideoStartupTimer()
        {

        }


        /// <summary>
        /// Sets video into view after call observer is shown
        /// </summary>
        private void window_WindowShownEvent()
        {
            // Video is accepted only when the button view is ESTABLISHED or HELD and the session
            // data is not marked held.
            if (callData.video && IsActive() && !callData.held)
            {
                callData.videoAccepted = true;
                CallButtons.EnableVideoInitiateButton(false);


            }
        }

        #region DragDrop

        /// <summary>
        /// Build drag/drop menu for dropping calls onto this call appearance
        /// </summary>
        /// <returns></returns>
        public ContextMenu BuildDragDropContextMenu()
        {
            // Returns null unless drag data or its type is set. Transfer is fixed on and
            // conference fixed off, so the menu holds only the transfer item, with its click
            // handler attached.
            if (dragData != null || dragDataType != null)
            {
                bool isConsultation = false;

                bool transfer = true;

                bool conference = false;


                ContextMenu cMenu = new ContextMenu();
                MenuItem menuItemTransferNumber = null;
                if (transfer)
                {
                    menuItemTransferNumber = new MenuItem();
                    // TryFindResource returns null for a missing key, so the English word is the
                    // fallback header.
                    object label = TryFindResource("String_ButtonTransfer");
                    if (label == null)
                        label = "Transfer";
                    menuItemTransferNumber.Header = label.ToString();
                    if (!isConsultation)
                        menuItemTransferNumber.Click += menuItemTransfer_Click;
                    cMenu.Items.Add(menuItemTransferNumber);
                }

                MenuItem menuItemNumberConference = null;
                if (conference)
                {
                    menuItemNumberConference = new MenuItem();
                    object label = TryFindResource("String_ButtonConference");
                    if (label == null)
                        label = "Conference";
                    menuItemNumberConference.Header = label.ToString();
                    if (!isConsultation)
                        menuItemNumberConference.Click += menuItemConference_Click;
                    cMenu.Items.Add(menuItemNumberConference);
                }

                // Closing the menu clears this control's ContextMenu, so the menu is not kept
                // after it closes.
                cMenu.Closed += cMenu_Closed;

                return cMenu;



            }

            return null;
        }

        void cMenu_Closed(object sender, RoutedEventArgs e)
        {
            this.ContextMenu = null;
        }

        /// <summary>
        /// Extract the number from the dragged label
        /// </summary>
        /// <param name="label"></param>
        /// <returns></returns>
        private string GetNumberFromLabel(string label)
        {
            // Removes everything up to and including the first colon followed by two spaces.
            // Example: "Mobile:  555" gives "555". When the marker is absent, IndexOf returns -1
            // and only the first two characters are removed.
            if (label == null)
                return null;
            int pos = label.IndexOf(":  ");
            return label.Remove(0, pos + 3);
        }

        private void menuItemNumberConf_Click(object sender, RoutedEventArgs e)
        {
        }

        private void menuItemNumberTrans_Click(object sender, RoutedEventArgs e)
        {
        }

        private void menuItemConference_Click(object sender, RoutedEventArgs e)
        {


        }

        private void menuItemTransfer_Click(object sender, RoutedEventArgs e)
        {


        }

        #endregion

        public CallSessionData GetCallData()
        {
            return callData;
        }

        /// <summary>
        /// Replaces the stored session, repeats the directory lookup for the new address and
        /// rebinds to the contact. CallAppViewModel.Update calls this on every update, so the
        /// lookup runs each time.
        /// </summary>
        public void SetCallData(CallSessionData data)
        {
            callData = data;

            // Look up caller in directory
            _contact = Utility.GetContactByNumber(callData.address, UserControlMain.GetInstance().DirectoryService.ContactDirectory);
            if (_contact == null)
            {
                _contact = Utility.GetDummyContactForAvatar();
            }
            else
            {
                if (_contact.AvatarURI == null)
                {
                    _contact.AvatarURI = new Uri("pack://application:,,,/CalriRo;component/Images/avatar_generic.png");
                }

            }

            this.DataContext = this.Contact;

            CallButtons.SetCallData(data);
        }


        /// <summary>
        /// Flag to show if a video call needs to starup at call startup with no user inistigation (ie. outgoing).
        /// </summary>
        /// <returns></returns>
        public bool IsAutoStartVideo()
        {
            // Always false, so no call starts video without the user acting.
            return false;
        }

        /// <summary>
        /// Decided by the button view alone, not by callData. Only ESTABLISHED counts.
        /// </summary>
        public bool IsEstablished()
        {
            UserControlCallButtons.ButtonView buttons = CallButtons.GetButtonView();
            bool ret = false;
            switch (buttons)
            {
                case UserControlCallButtons.ButtonView.ESTABLISHED:
                    ret = true;
                    break;
                case UserControlCallButtons.ButtonView.HELD:
                    break;
                case UserControlCallButtons.ButtonView.INCOMING:
                    break;
                case UserControlCallButtons.ButtonView.INCOMING_IGNORE:
                    break;
                case UserControlCallButtons.ButtonView.OUTGOING:
                    break;
                case UserControlCallButtons.ButtonView.REMOTE:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Also counts HELD, so a held call is active but not established.
        /// </summary>
        public bool IsActive()
        {
            UserControlCallButtons.ButtonView buttons = CallButtons.GetButtonView();
            bool ret = false;
            switch (buttons)
            {
                case UserControlCallButtons.ButtonView.ESTABLISHED:
                    ret = true;
                    break;
                case UserControlCallButtons.ButtonView.HELD:
                    ret = true;
                    break;
                case UserControlCallButtons.ButtonView.INCOMING:
                    break;
                case UserControlCallButtons.ButtonView.INCOMING_IGNORE:
                    break;
                case UserControlCallButtons.ButtonView.OUTGOING:
                    break;
                case UserControlCallButtons.ButtonView.REMOTE:
                    break;
            }
            return ret;
        }

        public void Establish()
        {
            // A remote session gets the remote view with the timer stopped and hidden, and is
            // unheld if needed. It then returns without showing the active panel or collapsing
            // this entry.
            if (this.callData.remoteSession)
            {
                CallButtons.SetButtonView(UserControlCallButtons.ButtonView.REMOTE);
                CallTimer.Stop();
                CallTimer.Visibility = System.Windows.Visibility.Hidden;
                // If call was held, unhold
                if (callData.held)
                {
                    Unhold();
                }
                // Done
                return;
            }

            StartCallVideoStartupTimer();

            // A held call is restored through Unhold, which already shows the active panel and
            // collapses this entry. The last two steps below then run again for the same call.
            if (callData.held)
            {
                Unhold();
            }
            else
            {
                // The establish steps run only on a change into ESTABLISHED, so repeated calls do
                // not restart the timer or the flash.
                if (CallButtons.GetButtonView() != UserControlCallButtons.ButtonView.ESTABLISHED)
                {
                    CallTypeIndicator.FlashImage(false);
                    // Start call timer
                    CallTimer.Start();
                    CallTimer.Visibility = System.Windows.Visibility.Visible;
                    // Set call buttons
                    CallButtons.SetButtonView(UserControlCallButtons.ButtonView.ESTABLISHED);
                }
            }




            UserControlMain.GetInstance().ShowActiveCall(this.callData);

            // The entry is collapsed because the active-call panel now shows this call.
            this.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void Hold()
        {
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateHold(Hold));
            }
            else
            {
                // Remote sessions skip the local hold display and only refresh the indicator. A
                // held entry becomes visible in the list again with the held background, and the
                // panel is hidden if it was showing this call.
                if (!callData.remoteSession)
                {
                    CallTimer.Hold();
                    this.Visibility = Visibility.Visible;
                    CallButtons.SetButtonView(UserControlCallButtons.ButtonView.HELD);
                    CallButtons.SetHoldState(true);
                    RectangleBackground.SetResourceReference(Shape.FillProperty, "CallAppearanceHeldBackgroundBrush");
                    // Matches the panel's call by the first connection-id item as a string, the
                    // same way UpdateCallButtons does.
                    if (UserControlMain.GetInstance().activeCallControl.CallData != null && callData.connectionId != null &&
                        UserControlMain.GetInstance().activeCallControl.CallData.connectionId.Items[0].ToString() == callData.connectionId.Items[0].ToString())
                    {
                        UserControlMain.GetInstance().SetActiveCallControlVisibility(Visibility.Collapsed);
                    }

                }
                UpdateCallType();
            }
        }


        public void Unhold()
        {
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateUnhold(Unhold));
            }
            else
            {
                if (!callData.remoteSession)
                {
                    CallTimer.Unhold();
                    CallButtons.SetButtonView(UserControlCallButtons.ButtonView.ESTABLISHED);
                    CallButtons.SetHoldState(false);
                    RectangleBackground.SetResourceReference(Shape.FillProperty, "CallAppearanceBackgroundBrush");
                }
                // Unlike Hold, the panel is shown and this entry collapsed here even for remote
                // sessions.
                UpdateCallType();
                UserControlMain.GetInstance().ShowActiveCall(this.callData);
                this.Visibility = Visibility.Collapsed;
            }
        }

        public void Mute()
        {
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateMute(Mute));
            }
            else
            {
                // Changes only the button's mute state; callData.isMuted is not written here.
                CallButtons.SetMuteState(true);
            }

        }

        public void Unmute()
        {
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateUnmute(Unmute));
            }
            else
            {
                CallButtons.SetMuteState(false);
            }
        }

        public void End()
        {
            // Only the timer is stopped; the entry itself stays in the list.
            CallTimer.Stop();
        }

        public void Ignore()
        {
            CallTypeIndicator.FlashImage(false);
            // Stops the incoming flash and switches to the ignore view. Both IsActive and
            // IsEstablished return false for that view.
            CallButtons.SetButtonView(UserControlCallButtons.ButtonView.INCOMING_IGNORE);
        }

        public bool IsConference()
        {
            // A conference is a non-null id whose first item is a non-empty string. The is-test is
            // false for a null item. Items[0] is read directly, so a non-null id must have at
            // least one item.
            if (callData.conferenceId != null && callData.conferenceId.Items[0] is string && !string.IsNullOrEmpty((string)callData.conferenceId.Items[0]))
            {
                return true;
            }
            else
            {
                return false;
            }
        }



        public bool IsConference(CallSessionData callData)
        {
            // Applies the same test to the given data instead of this entry's; the parameter hides
            // the field.
            if (callData.conferenceId != null && callData.conferenceId.Items[0] is string && !string.IsNullOrEmpty((string)callData.conferenceId.Items[0]))
            {
                return true;
            }
            else
            {
                return false;
            }
        }



        private void UpdateCallType()
        {
            CallTypeIndicator.UpdateType(callData);
        }


        private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void UserControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {

        }


        private void UserControl_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {

        }

        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            object dragDropData = e.Data;
            dragDataType = null;
            // Drag state is cleared first, so BuildDragDropContextMenu returns null until new drag
            // data is set.
            dragData = null;
            if (IsEstablished() == false && this.callData != null && this.callData.held == false)
            {
            }
        }

        private void UserControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the left button marks the drag start position as unset.
            this.startPositionSet = false;
        }

        internal void SetConnectionId(ConnectionID connectionID)
        {
            // Writes into the stored session object rather than replacing it.
            callData.connectionId = connectionID;
        }

        internal void ShowConferenceDetails(DesktopIntegration.Adapter.Conferencce conference)
        {
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Entries narrow from 196 to 181 when more than one is visible. Example: with two
            // visible entries, every child, hidden ones included, gets a width of 181.
            int visibleCount = 0;
            foreach (UserControlCallAppearance ca in UserControlMain.GetInstance().CallList.Children)
            {
                if (ca != null && ca.IsVisible == true)
                {
                    visibleCount++;

                }
            }
            foreach (UserControlCallAppearance c in UserControlMain.GetInstance().CallList.Children)
            {
                if(c != null)
                {
                    c.spContact.Width = visibleCount > 1 ? 181 : 196;

                }
            }
        }

        /// <summary>
        /// Parameterless delegate types that pass the matching methods to Dispatcher.Invoke.
        /// </summary>
        private delegate void DelegateHold();
        private delegate void DelegateMute();
        private delegate void DelegateSetDefaultControls();
        private delegate void DelegateShowAnswerButton();
        private delegate void DelegateShowCompleteTransferButton();
        private delegate void DelegateShowEndCallButton();
        private delegate void DelegateShowMuteButton();
        private delegate void DelegateShowUnHoldButton();
        private delegate void DelegateShowUnmuteButton();
        private delegate void DelegateUnhold();
        private delegate void DelegateUnmute();

    }

}
