/*
 * Shows an icon and a tooltip for a call's type. UpdateType reduces a CallSessionData to one
 * CallType, and UpdateImage turns that type into an image path and a tooltip resource key on
 * ImageButtonType. UpdateImage marshals its work onto the control's dispatcher, so UpdateType and
 * UpdateImage can be called from any thread. FlashImage toggles blinking of the same button and
 * leaves the chosen image alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlCallType.xaml
    /// </summary>
    public partial class UserControlCallType : UserControl
    {
        /// <summary>
        /// Seven visual call types, each with its own image in UpdateImage.
        /// </summary>
        public enum CallType {INCOMING, OUTGOING, HELD, CONFERENCE, BRIDGE_INCOMING, BRIDGE_OUTGOING, VIDEO};
        public UserControlCallType()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Updates the call type to match the data
        /// </summary>
        /// <param name="data"></param>
        public void UpdateType(CallSessionData data)
        {
            // The checks run in priority order and the first match wins. A held video call shows
            // HELD, and a call with a conferenceId or isFocus shows CONFERENCE even if it is
            // video. Only a call that passes none of the earlier checks falls to direction, and
            // any direction other than INCOMING shows OUTGOING.
            if (data.held)
                UpdateImage(CallType.HELD);
            else if (data.conferenceId != null)
                UpdateImage(CallType.CONFERENCE);
            else if (data.isFocus)
                UpdateImage(CallType.CONFERENCE);
            else if (data.video)
                UpdateImage(CallType.VIDEO);
            else if (data.direction == CallDirection.INCOMING)
                UpdateImage(CallType.INCOMING);
            else
                UpdateImage(CallType.OUTGOING);
        }

        /// <summary>
        /// Passes the flag to ImageButtonType.BlinkImage. It does not change which image or tooltip
        /// is set.
        /// </summary>
        public void FlashImage(bool flash)
        {
          ImageButtonType.BlinkImage(flash);
        }


        /// <summary>
        /// Update the image to the new type
        /// </summary>
        /// <param name="type"></param>
        public void UpdateImage(CallType type)
        {
            {
                // Image and tooltip changes must run on the control's dispatcher thread. Invoke
                // runs the switch at once on that thread, and blocks another caller until the
                // switch has finished.
                this.Dispatcher.Invoke((Action)delegate
              {
                  // A type with no case here leaves the current image and tooltip unchanged.
                  switch (type)
                  {
                      case CallType.HELD:
                          // Normal and disabled images are given the same pack URI, so the icon
                          // looks the same when the button is disabled.
                          ImageButtonType.ImageNormal = "pack://application:,,,/CalriRo;component/Images/calltype_hold.png";
                          ImageButtonType.ImageDisabled = "pack://application:,,,/CalriRo;component/Images/calltype_hold.png";
                          // SetResourceReference binds the tooltip as a dynamic resource. The text
                          // follows later changes to the "String_LabelHeld" resource instead of
                          // being copied once.
                          this.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelHeld");
                          break;
                      case CallType.INCOMING:
                          ImageButtonType.ImageNormal = "pack://application:,,,/CalriRo;component/Images/calltype_incoming.png";
                          ImageButtonType.ImageDisabled = "pack://application:,,,/CalriRo;component/Images/calltype_incoming.png";
                          this.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelIncoming");
                          break;
                      case CallType.OUTGOING:
                          ImageButtonType.ImageNormal = "pack://application:,,,/CalriRo;component/Images/calltype_outgoing.png";
                          ImageButtonType.ImageDisabled = "pack://application:,,,/CalriRo;component/Images/calltype_outgoing.png";
                          this.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelOutgoing");
                          break;
                      case CallType.CONFERENCE:
                          ImageButtonType.ImageNormal = "pack://application:,,,/CalriRo;component/Images/calltype_conference.png";
                          ImageButtonType.ImageDisabled = "pack://application:,,,/CalriRo;component/Images/calltype_conference.png";
                          // Conference calls reuse the conference button's string as the tooltip,
                          // not a label string.
                          this.SetResourceReference(FrameworkElement.ToolTipProperty, "String_ButtonConference");
                          break;
                      case CallType.BRIDGE_INCOMING:
                          ImageButtonType.ImageNormal = "pack://application:,,,/CalriRo;component/Images/calltype_bridge_in.png";
                          ImageButtonType.ImageDisabled = "pack://application:,,,/CalriRo;component/Images/calltype_bridge_in.png";
                          this.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelIncomingBridged");
                          break;
                      case CallType.BRIDGE_OUTGOING:
                          ImageButtonType.ImageNormal = "pack://application:,,,/CalriRo;component/Images/calltype_bridge_out.png";
                          ImageButtonType.ImageDisabled = "pack://application:,,,/CalriRo;component/Images/calltype_bridge_out.png";
                          this.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelOutgoingBridged");
                          break;
                      case CallType.VIDEO:
                          ImageButtonType.ImageNormal = "pack://application:,,,/CalriRo;component/Images/calltype_video.png";
                          ImageButtonType.ImageDisabled = "pack://application:,,,/CalriRo;component/Images/calltype_video.png";
                          this.SetResourceReference(FrameworkElement.ToolTipProperty, "String_LabelActiveVideoCall");
                          break;

                  }
              });
            }
        }
    }
}
