/*
 * Shows one active call and its controls: name, number, avatar, call-type icon, timer, and buttons
 * for end, hold, transfer, consult, mute, record, conference and lock. UpdateActiveCall stores the
 * CallSessionData it receives and rebuilds the display from it. Every button handler then reads
 * that stored data and forwards the action to the UserControlMain singleton or its Adapter.
 * RestoreSize and AdjustHeight resize the control from base heights of 204 and 220, plus room for
 * the transfer panel (50 or 110) and the participant list (20 per participant). Conference actions
 * first move to the UI thread with Dispatcher.Invoke, then queue the adapter call on the thread
 * pool.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DesktopIntegration.Adapter;
using System.Threading;
using System.Windows.Threading;


namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlActiveCallControl.xaml
    /// </summary>
    public partial class UserControlActiveCallControl : UserControl
    {
        /// <summary>
        /// Set only by UpdateActiveCall. IsConference and most handlers read its members without a
        /// null check, so UpdateActiveCall must run before any button is used.
        /// </summary>
        private CallSessionData callData;
        /// <summary>
        /// Either the directory contact whose number matches the call address, or a placeholder
        /// contact. It becomes the DataContext, so the XAML bindings read from it.
        /// </summary>
        private Contact _contact;
        /// <summary>
        /// Backing value used only to pick the lock button images. The IsConferenceLocked getter
        /// ignores it and reads the conference itself.
        /// </summary>
        private bool isConferenceLocked = false;
        /// <summary>
        /// Written by the IsConferenceMuted setter to pick the mute button images. The getter reads
        /// AssociatedConference.IsMuted instead.
        /// </summary>
        private bool isConferenceMuted = false;

        /// <summary>
        /// Read-only from outside. The stored call changes only through UpdateActiveCall.
        /// </summary>
        public CallSessionData CallData
        {
            get { return callData; }
        }

        /// <summary>
        /// The setter only replaces the field. DataContext is not updated until UpdateActiveCall
        /// assigns it again.
        /// </summary>
        public Contact Contact
        {
            get { return _contact; }
            set { _contact = value; }
        }

        /// <summary>
        /// Drives only the record button images. btnRecordCall_Click decides between start and stop
        /// using callData.isCallBeingRecorded instead.
        /// </summary>
        private bool isCurrentCallBeingRecorded = false;
        public UserControlActiveCallControl()
        {
            InitializeComponent();
            // Removing the handler before adding it leaves exactly one subscription, even if this
            // runs more than once on the same instance.
            this.transferActionInput.MoreDetailsPressedEvent -= transferActionInput_MoreDetailsPressedEvent;
            this.transferActionInput.MoreDetailsPressedEvent += transferActionInput_MoreDetailsPressedEvent;

            CallTimer.TextForeground = new SolidColorBrush(System.Windows.Media.Colors.White);
            CallTimer.TextFontSize = 17;
            // Contact is still null here, so the bindings start empty until UpdateActiveCall sets
            // the DataContext again.
            this.DataContext = this.Contact;
        } 


        // callControlGridHeight is the height of the call_control_border and callctrl_background.
        // Since both the controls are having the same height, value is also same.
        //
        // Normally, the height of the call_control_border and callctrl_background Grid
        // is 204 pixels. When Consult/Transfer button is clicked, a new StackPanel is
        // shown with the name/extn to transfer the call to, which can be expanded to show
        // more call details. To adjust the control according to the auxillary panel, the
        // height of the call_control_border and callctrl_background is adjusted.
        //
        //
        // The height of the control (callControlHeight) is also adjusted accordingly to
        // accomodate the additional StackPanel (of height, transferActionPanelHeight).
        // This will adjust the overall control height.
        //
        // These are the calculations of the additional heights of the Grids/StackPanels.
        //              
        // callControlGridHeight   204
        // callControlHeight       220
        //
        // transferActionPanelHeight           50
        // transferActionPanelHeightDetailed   110 
        //
        // Height of call_control_border,       254 (callControlGridHeight + transferActionPanelHeight)
        // callctrl_background                  254 (callControlGridHeight + transferActionPanelHeight)
        // RenderSize(control)                  270 (callControlHeight + transferActionPanelHeight)

        private int callControlGridHeight = 204;
        /// <summary>
        /// Each resize adds the same increment to both this value and callControlGridHeight, so the
        /// 16 pixel gap between the control and its inner grids is always kept.
        /// </summary>
        private int callControlHeight = 220;


        /// <summary>
        /// The order matters. callData is stored first because IsConference and
        /// AssociatedConference read it. RestoreSize then resets the layout before the conference
        /// block reopens and sizes the participant panels.
        /// </summary>
        public void UpdateActiveCall(CallSessionData data)
        {
            // Keep the data being sent.
            callData = data;

            // The timer restarts on every update. It is stopped by End, Hold and completing a
            // consult transfer.
            CallTimer.Start();

            // If the call has failed, show the name in red text.
            if (callData.name == UserControlMain.GetInstance().ResourceStrings[
                "String_MessageCallFailed"].ToString())
            {
                // A failed call is recognised by comparing the call name with the current
                // localized "call failed" text. The red colour therefore depends on the active
                // resource strings.
                lblName.Foreground = new SolidColorBrush(
                    (Color)ColorConverter.ConvertFromString("#CD3333"));
            }
            else
            {
                lblName.Foreground = new SolidColorBrush(
                    (Color)ColorConverter.ConvertFromString("#FFFFFF"));
            }

            // Set the name

            UpdateName(callData.name);
            // The contact is looked up by the call address in the directory held by
            // UserControlMain.
            _contact = Utility.GetContactByNumber(callData.address, UserControlMain.GetInstance().DirectoryService.ContactDirectory);
            
            if (_contact == null)
            {
                // With no match, a placeholder contact is used. A conference placeholder gets the
                // conference image as its avatar.
                _contact = Utility.GetDummyContactForAvatar();
                if(this.IsConference())
                {
                    _contact.AvatarURI = new Uri("pack://application:,,,/CalriRo;component/Images/action_conf_AT.png");
                }
            }
            else if(_contact.AvatarURI == null)
            {
                // A contact found in the directory but without an avatar gets the generic avatar
                // image.
                _contact.AvatarURI = new Uri("pack://application:,,,/CalriRo;component/Images/avatar_generic.png");
            }
            // Reassigned so the bindings see the contact chosen above rather than the earlier one.
            this.DataContext = this.Contact;
            // Set the number

            lblNo.Text = callData.address;

            // If the callappearance has been returned, update the buttons from the call appearance.
            UserControlCallAppearance ca = UserControlMain.GetInstance().GetCallAppearance(
                callData.connectionId);

            // The call appearance may not exist for this connection yet. When it does, its view
            // model is refreshed with the same data.
            if (ca != null)
            {
                ca.viewModel.Update(this.callData, false);
            }

            // Collapses the transfer and conference panels and returns to the base size. The
            // conference block below reopens the panels only for conferences, so other calls end
            // at 204/220.
            RestoreSize();

            // Logic to show the call-type icons (Incoming/Outgoing/Conference).
            string callTypeIconPath = "";

            // Conference is checked before direction, so a conference call always shows the
            // conference icon. A call that is neither conference, INCOMING nor OUTGOING keeps
            // whatever icon it had before.
            if (IsConference())
            {
                callTypeIconPath = "pack://application:,,,/CalriRo;"
                    + "component/Images/calltype_conference.png";
                ImageCallType.Source = new System.Windows.Media.Imaging.
                    BitmapImage(new Uri(callTypeIconPath));

                // SetResourceReference makes the tooltip follow the resource dictionary, so it
                // changes if the string resources are replaced.
                ImageCallType.SetResourceReference(ToolTipProperty, "String_LabelConference");
            }
            else if (callData.direction == CallDirection.INCOMING)
            {
                callTypeIconPath = "pack://application:,,,/CalriRo;"
                    + "component/Images/calltype_incoming.png";
                ImageCallType.Source = new System.Windows.Media.Imaging.
                    BitmapImage(new Uri(callTypeIconPath));

                ImageCallType.SetResourceReference(ToolTipProperty, "String_LabelIncoming");
            }
            else if (callData.direction == CallDirection.OUTGOING)
            {
                callTypeIconPath = "pack://application:,,,/CalriRo;"
                    + "component/Images/calltype_outgoing.png";
                ImageCallType.Source = new System.Windows.Media.Imaging.
                    BitmapImage(new Uri(callTypeIconPath));

                ImageCallType.SetResourceReference(ToolTipProperty, "String_LabelOutgoing");
            }

            // AssociatedConference is null when no call appearance, or no conference, is linked to
            // this connection. In that case the participant panels stay collapsed.
            if (this.IsConference() && this.AssociatedConference != null)
            {
                conferenceActionPanel.Visibility = Visibility.Visible;
                scrollViewerParticipantList.Visibility = Visibility.Visible;

                // Each participant takes 20 pixels, so 3 participants give a 60 pixel panel.
                conferenceActionPanel.Height = this.AssociatedConference.Participants.Count() * 20;
                // The list height is the smaller of 20 per participant and the scroll viewer
                // MaxHeight. For example, 3 participants with a MaxHeight of 80 give 60, while 6
                // participants give 80 and the rest scroll.
                int participantListHeight = (Convert.ToInt32((this.AssociatedConference.Participants.Count() * 20) > scrollViewerParticipantList.MaxHeight ?
                                    scrollViewerParticipantList.MaxHeight : this.AssociatedConference.Participants.Count() * 20));
                // Grows the grids by the list height. With 60 this makes 264 for the grids and 280
                // for the control.
                this.AdjustHeight(participantListHeight);

                // The lock button is shown only when the conference reports it can be locked.
                if (this.AssociatedConference.CanLockConference)
                {
                    this.ImageButtonLockMeetMeConference.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.ImageButtonLockMeetMeConference.Visibility = System.Windows.Visibility.Collapsed;
                }
            }


            // Hides any recording failure message left by btnRecordCall_Click.
            lblMessage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Also callable from outside to change only the displayed name, without a full update.
        /// </summary>
        public void UpdateName(string name)
        {
            lblName.Text = name;
        }

        /// <summary>
        /// A call counts as a conference only when its conferenceId is non-null.
        /// </summary>
        public bool IsConference()
        {
            if (callData.conferenceId != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collapses the transfer panel and sets its height to 0 before resizing. Callers that want
        /// the panel visible must set its height and visibility after this call, as the transfer
        /// and consult handlers do. An increment of 50 gives 254 for the grids and 270 for the
        /// control.
        /// </summary>
        public void AdjustHeight(int increment)
        {
            // Initially, collapse the transfer panel and set its HEIGHT to 0 pixels.
            // This will help the control restore to the original height which was set when the control
            // was first initialized.
            transferActionPanel.Visibility = Visibility.Collapsed;
            if (!IsConference())
            {
                conferenceActionPanel.Height = 0;
            }
            else if (this.AssociatedConference != null && this.AssociatedConference.Participants != null)
            {
                // The panel height is recomputed at 20 pixels per participant, so the conference
                // panel survives a resize.
                conferenceActionPanel.Height = this.AssociatedConference.Participants.Count() * 20;
            }


            transferActionPanel.Height = 0;

            call_control_border.Height = callControlGridHeight + increment;
            callctrl_background.Height = callControlGridHeight + increment;
            // The width stays fixed at 231; only the height follows the increment.
            this.RenderSize = new Size(231, callControlHeight + increment);
        }

        /// <summary>
        /// Puts the control back to 204/220 and hides all three auxiliary panels. The conference
        /// panel keeps its computed height so it can be reopened without recalculating.
        /// </summary>
        private void RestoreSize()
        {
            call_control_border.Height = callControlGridHeight;
            callctrl_background.Height = callControlGridHeight;
            this.RenderSize = new Size(231, callControlHeight);
            transferActionPanel.Visibility = Visibility.Collapsed;
            conferenceActionPanel.Visibility = Visibility.Collapsed;
            scrollViewerParticipantList.Visibility = Visibility.Collapsed;
            if (!IsConference())
            {
                conferenceActionPanel.Height = 0;
            }
            else if (this.AssociatedConference != null && this.AssociatedConference.Participants != null)
            {
                conferenceActionPanel.Height = this.AssociatedConference.Participants.Count() * 20;
            }

            transferActionPanel.Height = 0;

        }

        #region BUTTON CLICK

        /// <summary>
        /// Only the conference originator drops the whole conference, matched by comparing the
        /// originator's extension with this client's configured extension. Anyone else, or any
        /// conference with no originator, drops only this connection. A plain call is always just
        /// dropped.
        /// </summary>
        private void btnEndCall_Click(object sender, RoutedEventArgs e)
        {
            // The timer stops before the request is sent, whatever its outcome.
            CallTimer.Stop();
            // Check if it is a conference call, if yes, check if the user if the originator of the conference.
            // If yes, perform DropConference api and break, if not just perform the DropCall api and break.
            if (this.IsConference() && this.AssociatedConference != null)
            {
                if (this.AssociatedConference.Originator != null)
                {
                    if (this.AssociatedConference.Originator.Extn != UserControlMain.GetInstance().client.Config.extn)
                    {
                        UserControlMain.GetInstance().DropCall(callData.connectionId);
                    }
                    else
                    {
                        this.DropConference(this.AssociatedConference);
                    }
                }
                else
                {
                    UserControlMain.GetInstance().DropCall(callData.connectionId);
                }
            }
            else
            {
                UserControlMain.GetInstance().DropCall(callData.connectionId);
            }
        }

        private void btnHoldCall_Click(object sender, RoutedEventArgs e)
        {
            // The timer stops here, and UpdateActiveCall restarts it when the call is updated
            // again.
            CallTimer.Stop();
            UserControlMain.GetInstance().HoldCall(callData.connectionId);
        }

        private void btnTransferCall_Click(object sender, RoutedEventArgs e)
        {
            // Adds 50 for the transfer panel on top of the current list height, so the participant
            // list keeps its room. A list of 60 gives an increment of 110, which makes 314 and
            // 330. A collapsed list has an ActualHeight of 0, so a plain call adds only 50.
            AdjustHeight(50 + Convert.ToInt32(scrollViewerParticipantList.ActualHeight));
            transferActionInput.CallData = callData;
            // False selects a direct transfer in the shared input control. The consult handler
            // sets it to true.
            transferActionInput.IsConsultMode = false;

            transferActionPanel.Height = 50;
            transferActionPanel.Visibility = Visibility.Visible;
        }

        private void btnConsult_Click(object sender, RoutedEventArgs e)
        {
            // The same button does two things. On a normal call it opens the panel in consult
            // mode. On a call that is already a consultation, it completes the transfer between
            // this call and OriginalCallInConsult.
            if (!callData.isConsultationCall)
            {
                AdjustHeight(50 + Convert.ToInt32(scrollViewerParticipantList.ActualHeight));
                transferActionInput.CallData = callData;
                transferActionInput.IsConsultMode = true;

                transferActionPanel.Height = 50;
                transferActionPanel.Visibility = Visibility.Visible;
            }
            else
            {
                CallTimer.Stop();
                UserControlMain.GetInstance().CompleteTransfer(callData.connectionId, callData.OriginalCallInConsult);
            }
        }

        /// <summary>
        /// There are three conference paths. The originator toggles mute for the whole conference.
        /// A non-originator, or any user when the conference has no originator, mutes only their
        /// own participant through that participant's control. A plain call toggles using
        /// callData.isMuted.
        /// </summary>
        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsConference())
            {
                if (this.AssociatedConference != null && this.AssociatedConference.Originator != null)
                {
                    if (this.AssociatedConference.Originator.Extn != UserControlMain.GetInstance().client.Config.extn)
                    {
                        // Takes the first participant whose extension equals this client's
                        // extension. It stays null if none matches.
                        Participant participant = null;
                        foreach (Participant p in this.AssociatedConference.Participants)
                        {
                            if (p.Extn == UserControlMain.GetInstance().client.Config.extn)
                            {
                                participant = p;
                                break;
                            }
                        }
                        UserControlConferenceParticipant ucc = UserControlMain.GetInstance().FindParticipantControl(participant);
                        // The participant control may not be found, in which case nothing is
                        // muted.
                        if (ucc != null)
                        {
                            ucc.MuteParticipantInConference(participant, this.AssociatedConference);
                        }
                    }
                    else
                    {
                        // The toggle follows the conference's own IsMuted value, not the local
                        // isConferenceMuted field.
                        if (!this.AssociatedConference.IsMuted)
                        {
                            this.MuteConference(this.AssociatedConference);
                        }
                        else
                        {
                            this.UnMuteConference(this.AssociatedConference);
                        }
                    }
                }
                else if (this.AssociatedConference != null)
                {
                    Participant participant = null;
                    foreach (Participant p in this.AssociatedConference.Participants)
                    {
                        if (p.Extn == UserControlMain.GetInstance().client.Config.extn)
                        {
                            participant = p;
                            break;
                        }
                    }
                    UserControlConferenceParticipant ucc = UserControlMain.GetInstance().FindParticipantControl(participant);
                    if (ucc != null)
                    {
                        ucc.MuteParticipantInConference(participant, this.AssociatedConference);
                    }
                }
            }

            
            else
            {
                // Chooses unmute or mute from the call's current mute state.
                if(callData.isMuted)
                {
                    UserControlMain.GetInstance().UnMuteCall(callData.connectionId);
                }
                else
                {
                    UserControlMain.GetInstance().MuteCall(callData.connectionId);
                }
            }
        }


        #endregion

        private void call_control_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// * Check for a call that is on hold
        /// * Get the connectionId of the call that is to be placed in the conference
        /// * Delegate this task to the UCMain Control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Conference_Click(object sender, RoutedEventArgs e)
        {
            // Every child of CallList is cast to UserControlCallAppearance, so any other child
            // type throws. If several calls are held, the last held one in child order is used.
            ConnectionID HeldCall=null;
            foreach(UserControlCallAppearance ucca in UserControlMain.GetInstance().CallList.Children){
                if(ucca.CallButtons.GetButtonView()==UserControlCallButtons.ButtonView.HELD){
                    HeldCall=ucca.GetCallData().connectionId;
                }
            }


            // Nothing happens when no held call exists.
            if (HeldCall!=null)
            {
                // The held call and this active call are passed to ConferenceCall, which marshals
                // to the UI thread if needed.
                ConferenceCall(HeldCall, this.callData.connectionId);
            }

        }

        /// <summary>
        /// Raised by the transfer input. It switches the transfer panel between its expanded height
        /// of 110 and its normal 50, while keeping the participant list height in the increment.
        /// </summary>
        void transferActionInput_MoreDetailsPressedEvent(bool showCallDetails)
        {
            if (showCallDetails)
            {
                AdjustHeight(110 + Convert.ToInt32(scrollViewerParticipantList.ActualHeight));
                transferActionPanel.Height = 110;
                transferActionPanel.Visibility = Visibility.Visible;
            }
            else
            {
                AdjustHeight(50 + Convert.ToInt32(scrollViewerParticipantList.ActualHeight));
                transferActionPanel.Height = 50;
                transferActionPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Looked up through UserControlMain by connection on every read rather than cached, so it
        /// always reflects the current call appearance. It returns null for plain calls or when no
        /// appearance or conference is linked.
        /// </summary>
        public Conferencce AssociatedConference
        {
            get
            {
                if(this.IsConference())
                {
                    UserControlCallAppearance callAppearance = UserControlMain.GetInstance().GetCallAppearance(this.callData.connectionId);
                    if(callAppearance != null && callAppearance.AssociatedConference!=null)
                    {
                        return callAppearance.AssociatedConference;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The getter reads the conference directly. The setter stores the value and refreshes the
        /// lock button on the UI thread.
        /// </summary>
        public bool IsConferenceLocked
        {
            get
            {
                return this.AssociatedConference.IsLocked;
            }
            set
            {
                isConferenceLocked = value;
                // CheckAccess is false off the UI thread. Dispatcher.Invoke then runs the update
                // synchronously on the UI thread.
                if (!this.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                            {
                                SetConferenceLockButtonState();
                            }));
                }
                else
                {
                    SetConferenceLockButtonState();
                }
            }
        }
        /// <summary>
        /// Uses Hidden rather than Collapsed, so the button keeps its layout space. While locked it
        /// shows the unlock images and tooltip, so the button shows the action a click would take.
        /// </summary>
        private void SetConferenceLockButtonState()
        {
            if (this.AssociatedConference != null)
            {
                ImageButtonLockMeetMeConference.Visibility = this.AssociatedConference.CanLockConference ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
            if (isConferenceLocked)
            {
                ImageButtonLockMeetMeConference.ImageDisabled = "pack://application:,,,/CalriRo;component/Images/callctrl_unlock_RL.png";
                ImageButtonLockMeetMeConference.ImageDown = "pack://application:,,,/CalriRo;component/Images/callctrl_unlock_RL.png";
                ImageButtonLockMeetMeConference.ImageNormal = "pack://application:,,,/CalriRo;component/Images/callctrl_unlock_BT.png";
                ImageButtonLockMeetMeConference.ImageOver = "pack://application:,,,/CalriRo;component/Images/callctrl_unlock_RL.png";
                ImageButtonLockMeetMeConference.SetResourceReference(ToolTipProperty, "String_ImageButtonUnLockMeetMeConference");
            }
            else
            {
                ImageButtonLockMeetMeConference.ImageDisabled = "pack://application:,,,/CalriRo;component/Images/callctrl_lock_RL.png";
                ImageButtonLockMeetMeConference.ImageDown = "pack://application:,,,/CalriRo;component/Images/callctrl_lock_RL.png";
                ImageButtonLockMeetMeConference.ImageNormal = "pack://application:,,,/CalriRo;component/Images/callctrl_lock_BT.png";
                ImageButtonLockMeetMeConference.ImageOver = "pack://application:,,,/CalriRo;component/Images/callctrl_lock_RL.png";
                ImageButtonLockMeetMeConference.SetResourceReference(ToolTipProperty, "String_ImageButtonLockMeetMeConference");
            }
        }

        /// <summary>
        /// Unlike the lock and recording setters, this one touches btnMute directly without a
        /// dispatcher check, so it has to be called on the UI thread.
        /// </summary>
        public bool IsConferenceMuted
        {
            get
            {
                return this.AssociatedConference.IsMuted;
            }
            set
            {
                isConferenceMuted = value;
                // The mute button is made visible whenever the conference mute state is set.
                btnMute.Visibility = System.Windows.Visibility.Visible;
                if (isConferenceMuted)
                {
                    btnMute.ImageDisabled = "pack://application:,,,/CalriRo;component/Images/callctrl_unmute_RL.png";
                    btnMute.ImageDown = "pack://application:,,,/CalriRo;component/Images/callctrl_unmute_BT.png";
                    btnMute.ImageNormal = "pack://application:,,,/CalriRo;component/Images/callctrl_unmute_BT.png";
                    btnMute.ImageOver = "pack://application:,,,/CalriRo;component/Images/callctrl_unmute_BT.png";
                    if (this.AssociatedConference != null)
                    {
                        // The "all" wording is used when the conference allows muting
                        // participants.
                        if (this.AssociatedConference.CanMuteParticipants)
                            btnMute.SetResourceReference(ToolTipProperty, "String_ButtonUnmuteAll");
                        else
                            btnMute.SetResourceReference(ToolTipProperty, "String_ButtonUnmute");
                    }
                }
                else
                {
                    btnMute.ImageDisabled = "pack://application:,,,/CalriRo;component/Images/callctrl_mute_RL.png";
                    btnMute.ImageDown = "pack://application:,,,/CalriRo;component/Images/callctrl_mute_BT.png";
                    btnMute.ImageNormal = "pack://application:,,,/CalriRo;component/Images/callctrl_mute_BT.png";
                    btnMute.ImageOver = "pack://application:,,,/CalriRo;component/Images/callctrl_mute_BT.png";
                    if (this.AssociatedConference != null)
                    {
                        if (this.AssociatedConference.CanMuteParticipants)
                            btnMute.SetResourceReference(ToolTipProperty, "String_ButtonMuteAll");
                        else
                            btnMute.SetResourceReference(ToolTipProperty, "String_ButtonMute");
                    }
                }

            }
        }

        /// <summary>
        /// The setter stores the flag and refreshes the record button, moving to the UI thread
        /// first when needed.
        /// </summary>
        public bool IsCurrentCallBeingRecorded
        {
            get
            {
                return this.isCurrentCallBeingRecorded;
            }
            set
            {
                isCurrentCallBeingRecorded = value;
                if (!this.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        SetCallRecordingButtonState();
                    }));
                }
                else
                {
                    SetCallRecordingButtonState();
                } 
            }
        }

        /// <summary>
        /// While recording, every image shows the stop icon and the tooltip offers to stop.
        /// Otherwise, the start-recording images and tooltip are used.
        /// </summary>
        private void SetCallRecordingButtonState()
        {
            if (isCurrentCallBeingRecorded)
            {
                btnRecordCall.ImageDown = "pack://application:,,,/CalriRo;component/Images/StopRec.png";
                btnRecordCall.ImageNormal = "pack://application:,,,/CalriRo;component/Images/StopRec.png";
                btnRecordCall.ImageOver = "pack://application:,,,/CalriRo;component/Images/StopRec.png";
                btnRecordCall.SetResourceReference(ToolTipProperty, "String_ButtonStopRecording");

            }
            else
            {
                btnRecordCall.ImageDown = "pack://application:,,,/CalriRo;component/Images/Offline.png";
                btnRecordCall.ImageNormal = "pack://application:,,,/CalriRo;component/Images/Offline.png";
                btnRecordCall.ImageOver = "pack://application:,,,/CalriRo;component/Images/Offline.png";
                btnRecordCall.SetResourceReference(ToolTipProperty, "String_ButtonStartRecording");
            }
        }

        /// <summary>
        /// Lets ConferenceCall pass itself to Dispatcher.Invoke with its two arguments.
        /// </summary>
        private delegate void DelegateConferenceCall(ConnectionID heldCall, ConnectionID activeCall);

        /// <summary>
        /// Re-invokes itself on the UI thread if needed. The adapter call then runs on the UI
        /// thread itself, unlike the conference operations below, which use the thread pool.
        /// </summary>
        public void ConferenceCall(ConnectionID heldCall, ConnectionID activeCall)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateConferenceCall(this.ConferenceCall), heldCall, activeCall);
            }
            else
            {
                UserControlMain.GetInstance().Adapter.ConferenceCall(heldCall, activeCall);
            }
        }

        #region Conference stuff

        private delegate void DelegateDropconference(Conferencce conference);

        /// <summary>
        /// Moves to the UI thread first, then queues the adapter call on the thread pool so it runs
        /// off the UI thread. A null conference queues nothing.
        /// </summary>
        internal void DropConference(Conferencce conference)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new DelegateDropconference(this.DropConference), conference);
            }
            else
            {
                if (conference != null)
                {
                    ThreadPool.QueueUserWorkItem(DropConferenceCallBack,conference);
                }
            }
        }
        /// <summary>
        /// The thread pool hands over a plain object. Anything that is not a Conferencce is
        /// ignored.
        /// </summary>
        private void DropConferenceCallBack(object conference)
        {
            if (conference is Conferencce)
            {
                    UserControlMain.GetInstance().Adapter.ClearConference((Conferencce)conference);
            }
        }

        private delegate void DelegateMuteconference(Conferencce conference);

        /// <summary>
        /// Follows the same pattern as DropConference: UI thread first, then the thread pool, and
        /// nothing for null.
        /// </summary>
        internal void MuteConference(Conferencce conference)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new DelegateMuteconference(this.MuteConference), conference);
            }
            else
            {
                if (conference != null)
                {
                    ThreadPool.QueueUserWorkItem(MuteConferenceCallBack, conference);
                }
            }
        }
        private void MuteConferenceCallBack(object conference)
        {
            if (conference is Conferencce)
            {
                UserControlMain.GetInstance().Adapter.MuteConference((Conferencce)conference);
            }
        }

        private delegate void DelegateUnMuteconference(Conferencce conference);

        /// <summary>
        /// Same pattern. The adapter unmutes the whole conference.
        /// </summary>
        internal void UnMuteConference(Conferencce conference)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new DelegateUnMuteconference(this.UnMuteConference), conference);
            }
            else
            {
                if (conference != null)
                {
                    ThreadPool.QueueUserWorkItem(UnMuteConferenceCallBack, conference);
                }
            }
        }
        private void UnMuteConferenceCallBack(object conference)
        {
            if (conference is Conferencce)
            {
                UserControlMain.GetInstance().Adapter.UnMuteConference((Conferencce)conference);
            }
        }

        private delegate void DelegateLockconference(Conferencce conference);
        /// <summary>
        /// Same pattern. The callback passes true to the adapter's LockConference.
        /// </summary>
        internal void LockConference(Conferencce conference)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new DelegateLockconference(this.LockConference), conference);
            }
            else
            {
                if (conference != null)
                {
                    ThreadPool.QueueUserWorkItem(LockConferenceCallBack, conference);
                }
            }
        }
        private void LockConferenceCallBack(object conference)
        {
            if (conference is Conferencce)
            {
                // true requests a lock; UnLockConferenceCallBack passes false to the same adapter
                // method.
                UserControlMain.GetInstance().Adapter.LockConference((Conferencce)conference,true);
            }
        }

        private delegate void DelegateUnLockconference(Conferencce conference);

        /// <summary>
        /// The work item is queued even for a null conference. The callback's type test is false
        /// for null, so nothing reaches the adapter.
        /// </summary>
        internal void UnLockConference(Conferencce conference)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new DelegateUnLockconference(this.UnLockConference), conference);
            }
            else
            {
                {
                    ThreadPool.QueueUserWorkItem(UnLockConferenceCallBack, conference);
                }
            }
        }

        private void UnLockConferenceCallBack(object conference)
        {
            if (conference is Conferencce)
            {
                UserControlMain.GetInstance().Adapter.LockConference((Conferencce)conference, false);
            }
        }

        /// <summary>
        /// Toggles using the conference's own IsLocked value. Nothing happens when no conference is
        /// linked.
        /// </summary>
        private void ImageButtonLockMeetMeConference_Click(object sender, RoutedEventArgs e)
        {
            if (this.AssociatedConference != null)
            {
                if (this.AssociatedConference.IsLocked)
                {
                    this.UnLockConference(this.AssociatedConference);
                }
                else
                {
                    this.LockConference(this.AssociatedConference);
                }
            }
        }

        /// <summary>
        /// The first item of the connection ID, converted to a string, identifies the call to the
        /// adapter. Whether to start or stop follows callData.isCallBeingRecorded.
        /// </summary>
        private void btnRecordCall_Click(object sender, RoutedEventArgs e)
        {
            if (callData.isCallBeingRecorded)
            {
                UserControlMain.GetInstance().Adapter.StopRecordCall(callData.connectionId.Items[0].ToString());
            }
            else
            {
                bool recordingStarted = UserControlMain.GetInstance().Adapter.RecordCall(callData.connectionId.Items[0].ToString());
                // The failure message appears only when starting the recording returns false.
                // UpdateActiveCall hides it again.
                this.lblMessage.Visibility = recordingStarted ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        }
        #endregion Conference stuff
    }
}
