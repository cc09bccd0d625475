/*
 * Shows a single icon and tooltip describing a call's kind. UpdateType picks a CallType from
 * CallSessionData flags in a fixed priority order and passes it to UpdateImage. UpdateImage sets
 * the image paths on ImageButtonType and a tooltip resource reference. FlashImage forwards a blink
 * request to the same image button.
 */
using System.Windows;
using System.Windows.Controls;
using TeldaLor;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using TeldaLor.Controls;

namespace TeldaLor
{
    /// <summary>
    /// Interaction logic for UserControlCallType.xaml
    /// </summary>
    public partial class UserControlCallType : UserControl
    {
        /// <summary>
        /// UpdateImage handles both BRIDGE values, but UpdateType never selects them, so they
        /// appear only if UpdateImage is reached some other way.
        /// </summary>
        public enum CallType {INCOMING, OUTGOING, HELD, CONFERENCE, BRIDGE_INCOMING, BRIDGE_OUTGOING, VIDEO}
        public UserControlCallType()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The checks run in priority order: held, conferenceId above -1, isFocus, video, incoming,
        /// and otherwise outgoing. For example, a held video call shows HELD, and conferenceId 0
        /// already counts as a conference.
        /// </summary>
        public void UpdateType(TeldaLor.Session.CallSessionData data)
        {
            if (data.held == true)
            {
                UpdateImage(CallType.HELD);
                return;
            }
            else if (data.conferenceId > -1)
            {
                UpdateImage(CallType.CONFERENCE);
                return;
            }
            else if (data.isFocus == true)
            {
                UpdateImage(CallType.CONFERENCE);
                return;
            }
            else if (data.video==true)
            {
                UpdateImage(CallType.VIDEO);
            }
            else if (data.direction == TeldaLor.Session.CallDirection.INCOMING)
            {
                UpdateImage(CallType.INCOMING);
                return;
            }
            else
            { 
                UpdateImage(CallType.OUTGOING);
            }
        }
        /// <summary>
        /// The flash flag is passed straight to ImageButtonType.BlinkImage.
        /// </summary>
        public void FlashImage(bool flash)
        {
            ImageButtonType.BlinkImage(flash);
        }

        /// <summary>
        /// The normal and disabled images get the same path, so the icon looks the same when the
        /// button is disabled. The tooltip is a resource reference and follows later changes to
        /// that resource.
        /// </summary>
        private void UpdateImage(CallType type)
        {
            switch (type)
            {
                case CallType.HELD:
                    ImageButtonType.ImageNormal = "Images\\calltype_hold.png";
                    ImageButtonType.ImageDisabled = "Images\\calltype_hold.png";
                    this.SetResourceReference(UserControlCallType.ToolTipProperty, "String_LabelHeld");
                   
                    break;
                case CallType.INCOMING:
                    ImageButtonType.ImageNormal = "Images\\calltype_incoming.png";
                    ImageButtonType.ImageDisabled = "Images\\calltype_incoming.png";
                    this.SetResourceReference(UserControlCallType.ToolTipProperty, "String_LabelIncoming");
                    
                    break;
                case CallType.OUTGOING:
                    ImageButtonType.ImageNormal = "Images\\calltype_outgoing.png";
                    ImageButtonType.ImageDisabled = "Images\\calltype_outgoing.png";
                    this.SetResourceReference(UserControlCallType.ToolTipProperty, "String_LabelOutgoing");
                   
                    break;
                case CallType.CONFERENCE:
                    ImageButtonType.ImageNormal = "Images\\calltype_conference.png";
                    ImageButtonType.ImageDisabled = "Images\\calltype_conference.png";
                    this.SetResourceReference(UserControlCallType.ToolTipProperty, "String_ButtonConference");
                    
                    break;
                case CallType.BRIDGE_INCOMING:
                    ImageButtonType.ImageNormal = "Images\\calltype_bridge_in.png";
                    ImageButtonType.ImageDisabled = "Images\\calltype_bridge_in.png";
                    this.SetResourceReference(UserControlCallType.ToolTipProperty, "String_LabelIncomingBridged");
                    break;
                case CallType.BRIDGE_OUTGOING:
                    ImageButtonType.ImageNormal = "Images\\calltype_bridge_out.png";
                    ImageButtonType.ImageDisabled = "Images\\calltype_bridge_out.png";
                    this.SetResourceReference(UserControlCallType.ToolTipProperty, "String_LabelOutgoingBridged");
                    break;


                case CallType.VIDEO:
                    ImageButtonType.ImageNormal = "Images\\calltype_video.png";
                    ImageButtonType.ImageDisabled = "Images\\calltype_video.png";
                    this.SetResourceReference(UserControlCallType.ToolTipProperty, "String_LabelActiveVideoCall");
                    break;


            }       
        }       
    }
}
