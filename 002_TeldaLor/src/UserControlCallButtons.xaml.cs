/*
 * Drives the call-control button bar by switching button visibility, images and resource-bound
 * tooltips to match the call phase. SetButtonView picks a layout for each ButtonView value.
 * Through the private Convert helpers it reuses one button as either Hold or Answer/Join, and
 * another as End or Ignore. The session data handed over by Initialize is read by the
 * remote-session guards, the video-button logic and IsConference, so Initialize has to run before
 * those calls. Mute and hold values are cached so that a repeated update with the same value does
 * nothing.
 */
using System;
using System.Windows;
using InterfaceClassLibrary;
using TeldaLor.Controls;
using TeldaLor.Session;
using System.Windows.Threading;

namespace TeldaLor
{
    /// <summary>
    /// Interaction logic for UserControlCallButtons.xaml
    /// </summary>
    public partial class UserControlCallButtons : System.Windows.Controls.UserControl
    {
        #region Enums

        /// <summary>
        /// Call phases that select a button layout; values run from 0 for INCOMING to 5 for REMOTE
        /// in declaration order.
        /// </summary>
        public enum ButtonView
        {
            INCOMING = 0,
            INCOMING_IGNORE,
            OUTGOING,
            ESTABLISHED,
            HELD,
            REMOTE
        };

        /// <summary>
        /// Selects which video button FlashButton blinks; eMUTE_VIDEO is 0 and eSTOP_VIDEO is 1.
        /// </summary>
        public enum etButtonTypes
        {
            eMUTE_VIDEO = 0,
            eSTOP_VIDEO,
        };

        /// <summary>
        /// Parameterless signature shared by the events raised when a video button is clicked.
        /// </summary>
        public delegate void ButtonPressedEvent();

        #endregion

        #region Variables

        //-----------------------------------------------------------
        //Purpose:  Events that can be fired from this control that the MainWindow Registers to
        public event ButtonPressedEvent AcceptVideoButtonPressedEvent;

        public event ButtonPressedEvent MuteVideoButtonPressedEvent;

        public event ButtonPressedEvent StopVideoButtonPressedEvent;
        //-----------------------------------------------------------


        private ButtonView buttonView;
        /// <summary>
        /// Last value applied by SetHoldState; it starts false, so a first SetHoldState(false)
        /// leaves the hold button untouched.
        /// </summary>
        private bool hold = false;
        /// <summary>
        /// Last value applied by SetMuteState; it starts false, so a first SetMuteState(false)
        /// changes nothing and only SetMuteState(true) causes the first image swap.
        /// </summary>
        private bool mute = false;
        /// <summary>
        /// Session data supplied by Initialize and read here for remoteSession, videoAccepted,
        /// video and conferenceId.
        /// </summary>
        private CallSessionData callData;
        private DateTime timeStamp = System.DateTime.Now;

        #endregion


        /// <summary>
        /// Starts with all four call buttons and the video buttons hidden, so nothing shows until
        /// SetButtonView chooses a layout.
        /// </summary>
        public UserControlCallButtons()
        {
            InitializeComponent();

            //By default, we hide these buttons
            ButtonMute.Visibility = System.Windows.Visibility.Hidden;
            ButtonHold.Visibility = System.Windows.Visibility.Hidden;
            ButtonEnd.Visibility = System.Windows.Visibility.Hidden;
            ButtonTransfer.Visibility = System.Windows.Visibility.Hidden;
            
            //By default, we hide these buttons

            HideVideoButtons();
        }


        /// <summary>
        /// Keeps the session data for the later guards and checks, and hides the video buttons so
        /// video controls start hidden for this session.
        /// </summary>
        public void Initialize(ref Session.CallSessionData data)
        {
            callData = data;

            //By default, we hide these buttons
            HideVideoButtons();
        }

        public ButtonView GetButtonView()
        {
            return buttonView;
        }

        public void SetButtonView(ButtonView view)
        {
            // Once the layout is REMOTE and the session is remote, every later view change is
            // ignored; for example, SetButtonView(ESTABLISHED) in that state returns and the
            // REMOTE layout stays.
            if ((buttonView == ButtonView.REMOTE) && (callData.remoteSession == true))
            {
                return;
            }

            // The new view is stored before the switch because ConvertHoldToAnswer reads
            // buttonView; in the REMOTE case it then sees REMOTE and sets the Join tooltip instead
            // of Accept.
            buttonView = view;

            switch (view)
            {
                case UserControlCallButtons.ButtonView.INCOMING:
                    {
                        // The hold button becomes an answer button and the end button becomes
                        // Ignore, giving an accept and decline pair.
                        ConvertHoldToAnswer();
                        
                        ConvertEndToIgnore();

                        ButtonMute.Visibility = System.Windows.Visibility.Hidden;
                        ButtonHold.Visibility = System.Windows.Visibility.Visible;
                        ButtonEnd.Visibility = System.Windows.Visibility.Visible;
                        ButtonTransfer.Visibility = System.Windows.Visibility.Hidden;

                        HideVideoButtons();
                    }
                    break;

                case UserControlCallButtons.ButtonView.INCOMING_IGNORE:
                    {
                        // Same answer button as INCOMING but with no decline option; the end
                        // button stays hidden, so its tooltip is left unchanged.
                        ConvertHoldToAnswer();
                        
                        ButtonMute.Visibility = System.Windows.Visibility.Hidden;
                        ButtonHold.Visibility = System.Windows.Visibility.Visible;
                        ButtonEnd.Visibility = System.Windows.Visibility.Hidden;
                        ButtonTransfer.Visibility = System.Windows.Visibility.Hidden;

                        HideVideoButtons();
                    }
                    break;

                case UserControlCallButtons.ButtonView.OUTGOING:
                    {
                        ButtonMute.Visibility = System.Windows.Visibility.Hidden;

                        // Only the end button is shown, relabelled as hang-up; the hold button
                        // keeps its current images because it is hidden.
                        ConvertIgnoreToEnd();

                        ButtonHold.Visibility = System.Windows.Visibility.Hidden;
                        ButtonEnd.Visibility = System.Windows.Visibility.Visible;
                        ButtonTransfer.Visibility = System.Windows.Visibility.Hidden;

                        HideVideoButtons();
                    }
                    break;

                case UserControlCallButtons.ButtonView.ESTABLISHED:
                    {
                        // Restores the hold images and tooltip and the hang-up tooltip, undoing an
                        // earlier INCOMING or REMOTE conversion.
                        ConvertAnswerToHold();
                        
                        ConvertIgnoreToEnd();

                        // The mute button is shown and the video buttons are not hidden,
                        // so any video state shown during the call survives this transition.
                        ButtonMute.Visibility = System.Windows.Visibility.Visible;
                        ButtonHold.Visibility = System.Windows.Visibility.Visible;
                        ButtonEnd.Visibility = System.Windows.Visibility.Visible;
                        ButtonTransfer.Visibility = System.Windows.Visibility.Visible;
                    }
                    break;

                case UserControlCallButtons.ButtonView.HELD:
                    {
                        // Only the hold button remains, and its images are not converted here, so
                        // it shows whatever SetHoldState or an earlier layout set last.
                        ButtonMute.Visibility = System.Windows.Visibility.Hidden;
                        ButtonHold.Visibility = System.Windows.Visibility.Visible;
                        ButtonEnd.Visibility = System.Windows.Visibility.Hidden;
                        ButtonTransfer.Visibility = System.Windows.Visibility.Hidden;

                        HideVideoButtons();
                    }
                    break;

                case UserControlCallButtons.ButtonView.REMOTE:
                    {
                        // Shows the answer images with the Join tooltip, because buttonView
                        // already holds REMOTE when this runs.
                        ConvertHoldToAnswer();

                        ButtonMute.Visibility = System.Windows.Visibility.Hidden;
                        ButtonHold.Visibility = System.Windows.Visibility.Visible;
                        ButtonEnd.Visibility = System.Windows.Visibility.Hidden;
                        ButtonTransfer.Visibility = System.Windows.Visibility.Hidden;

                        HideVideoButtons();
                    }
                    break;
            }
        }

        //We need to hide the video buttons, in some cases
        public void HideVideoButtons()
        {
            // The accept button is collapsed and takes no layout space, while the other two are
            // only hidden and keep their slots.
            ButtonAcceptVideo.Visibility = System.Windows.Visibility.Collapsed;
            ButtonMuteVideo.Visibility = System.Windows.Visibility.Hidden;
            ButtonStopVideo.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Starts or stops blinking on the one video button chosen by eType; any other eType value
        /// does nothing.
        /// </summary>
        public void FlashButton(etButtonTypes eType, bool bBlink)
        {
            //This needs to be called from the UI thread!!!
            switch (eType)
            {
                case etButtonTypes.eMUTE_VIDEO:
                    ButtonMuteVideo.BlinkImage(bBlink);
                    break;

                case etButtonTypes.eSTOP_VIDEO:
                    ButtonStopVideo.BlinkImage(bBlink);
                    break;
            }
        }

        //This method sets the button state to reflect the status of the Mute
        public void SetMuteState(bool muted)
        {
            // Returns early when the state is unchanged, so repeated notifications don't rewrite
            // the images or the tooltip.
            if (muted == mute)
            {
                return;
            }

            mute = muted;
            if (mute == true)
            {
                ButtonMute.ImageNormal = "Images\\callctrl_mute_BT.png";
                ButtonMute.ImageOver = "Images\\callctrl_mute_RL.png";
                ButtonMute.ImageDown = "Images\\callctrl_mute_AT.png";
                // The tooltip is bound by resource reference, so it follows later changes to the
                // String_ButtonUnmute resource, such as a language switch.
                ButtonMute.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_ButtonUnmute");
            }
            else
            {
                ButtonMute.ImageNormal = "Images\\callctrl_unmute_BT.png";
                ButtonMute.ImageOver = "Images\\callctrl_unmute_RL.png";
                ButtonMute.ImageDown = "Images\\callctrl_unmute_AT.png";
                ButtonMute.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_ButtonMute");
            }
        }

        //This method sets the button state to reflect the status of the Hold
        public void SetHoldState(bool held)
        {
            // Remote sessions ignore hold updates entirely, leaving the hold button as the Join
            // button set by the REMOTE layout.
            if (callData.remoteSession == true)
            {
                return;
            }

            if (held == hold)
            {
                return;
            }

            // hold records only values passed here; the view conversions in SetButtonView swap the
            // same images without updating it, so a later call with an equal value is still
            // skipped.
            hold = held;
            if (hold == true)
            {
                // A held call shows the same answer images that ConvertHoldToAnswer uses, but with
                // a retrieve tooltip.
                ButtonHold.ImageNormal = "Images\\callctrl_answer_BT.png";
                ButtonHold.ImageOver = "Images\\callctrl_answer_RL.png";
                ButtonHold.ImageDown = "Images\\callctrl_answer_AT.png";
                ButtonHold.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_RetrieveCall");
            }
            else
            {
                ButtonHold.ImageNormal = "Images\\callctrl_hold_BT.png";
                ButtonHold.ImageOver = "Images\\callctrl_hold_RL.png";
                ButtonHold.ImageDown = "Images\\callctrl_hold_AT.png";
                ButtonHold.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_ButtonHold");
            }
        }

        //When we get a request for video, the Accept/Reject video buttons need to be made visible
        public void EnableVideoInitiateButton(bool bEnable)
        {
            // The accept prompt appears only while video is offered and not yet accepted; for
            // bEnable true with videoAccepted true, the else branch runs and shows the normal
            // video buttons instead.
            if (bEnable == true && !callData.videoAccepted)
            {
                //In this case, we show the button and blink it
                ButtonAcceptVideo.BlinkImage(true);
                ButtonMuteVideo.Visibility = System.Windows.Visibility.Collapsed;
                ButtonAcceptVideo.Visibility = System.Windows.Visibility.Visible;
                ButtonStopVideo.Visibility = System.Windows.Visibility.Hidden;
                // While the prompt is up, the stop button carries the reject tooltip but stays
                // hidden; the else branch restores the stop tooltip.
                ButtonStopVideo.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_ButtonRejectVideo");
            }
            else
            {
                //In this case, we hide the Accept and reject video buttons, and show the others
                ButtonAcceptVideo.BlinkImage(false);
                ButtonAcceptVideo.Visibility = System.Windows.Visibility.Collapsed;
                // After the prompt ends, the mute-video and stop-video buttons are shown only when
                // the session has video.
                if (callData.video == true)
                {
                    ButtonMuteVideo.Visibility = System.Windows.Visibility.Visible;
                    ButtonStopVideo.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    ButtonMuteVideo.Visibility = System.Windows.Visibility.Hidden;
                    ButtonStopVideo.Visibility = System.Windows.Visibility.Hidden;
                }
                ButtonStopVideo.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_ButtonStopVideo");
            }
        }

        /// <summary>
        /// Unlike the audio mute, no state is cached, so each call rewrites the images and tooltip.
        /// </summary>
        public void SetVideoMuteState(bool bMuted)
        {
            if (bMuted == true)
            {
                ButtonMuteVideo.ImageNormal = "Images\\callctrl_video_mute_BT.png";
                ButtonMuteVideo.ImageOver = "Images\\callctrl_video_mute_RL.png";
                ButtonMuteVideo.ImageDown = "Images\\callctrl_video_mute_AT.png";
                ButtonMuteVideo.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_ButtonVideoMuted");
            }
            else
            {
                ButtonMuteVideo.ImageNormal = "Images\\callctrl_video_Join_BT.png";
                ButtonMuteVideo.ImageOver = "Images\\callctrl_video_Join_RL.png";
                ButtonMuteVideo.ImageDown = "Images\\callctrl_video_Join_AT.png";
                ButtonMuteVideo.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_ButtonVideoActive");
            }

        }


        #region Internal Private Functions

        /// <summary>
        /// Reads buttonView, so the caller must store the new view first to get the Join tooltip
        /// for REMOTE.
        /// </summary>
        private void ConvertHoldToAnswer()
        {
            ButtonHold.ImageNormal = "Images\\callctrl_answer_BT.png"; 
            ButtonHold.ImageOver = "Images\\callctrl_answer_RL.png";
            ButtonHold.ImageDown = "Images\\callctrl_answer_AT.png";
            if (buttonView == ButtonView.REMOTE)
            {
                ButtonHold.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_ButtonJoin");
            }
            else
            {
                ButtonHold.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_ButtonAccept");
            }
        }

        private void ConvertAnswerToHold()
        {
            ButtonHold.ImageNormal = "Images\\callctrl_hold_BT.png";
            ButtonHold.ImageOver = "Images\\callctrl_hold_RL.png";
            ButtonHold.ImageDown = "Images\\callctrl_hold_AT.png";
            ButtonHold.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_ButtonHold");
        }

        /// <summary>
        /// Only the tooltip changes; the end button keeps the same images in both roles.
        /// </summary>
        private void ConvertEndToIgnore()
        {
            ButtonEnd.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_ButtonIgnore");
        }

        private void ConvertIgnoreToEnd()
        {
            ButtonEnd.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "String_ButtonHangUp");
        }

        #endregion

        #region Controls Events

        private void ButtonMute_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void ButtonHold_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void ButtonEnd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void ButtonTransfer_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void ButtonAcceptVideo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void ButtonMuteVideo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The event is raised only when a subscriber exists; the null check avoids invoking an
            // empty delegate.
            if (MuteVideoButtonPressedEvent != null)
            {
                MuteVideoButtonPressedEvent();
            }
        }

        private void ButtonStopVideo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (StopVideoButtonPressedEvent != null)
            {
                StopVideoButtonPressedEvent();
            }
        }

        #endregion


        //used by main window
        public bool IsConference() 
        {
            // Any conferenceId of 0 or more counts as a conference, so -1 marks a plain call; for
            // example, conferenceId 0 returns true.
            if (callData.conferenceId > -1)
            {
                return true;
            }
            return false;
        }
     }
}
