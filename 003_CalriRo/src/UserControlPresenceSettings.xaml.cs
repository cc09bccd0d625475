/*
 * Code-behind for a WPF control where the logged-in user picks a chat presence and edits a status
 * message. A button opens a presence menu beneath it, and each menu item sends one presence state
 * through the DirectoryService of the shared UserControlMain instance. The Contact in DataContext
 * supplies the current presence and status message for status edits, and mouse hover uses it for
 * tooltips and a fallback avatar.
 */
using System;
using System.DirectoryServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace CalriRo
{
    public partial class UserControlPresenceSettings : UserControl
    {
        public UserControlPresenceSettings()
        {
            InitializeComponent();
        }

        private void ButtonPresence_Click(object sender, RoutedEventArgs e)
        {
            // Anchoring the menu to the button and opening it via IsOpen shows it on a left click,
            // directly below the button.
            ButtonPresence.ContextMenu.PlacementTarget = ButtonPresence; 
            ButtonPresence.ContextMenu.Placement = PlacementMode.Bottom;
            ContextMenuService.SetPlacement(ButtonPresence, PlacementMode.Bottom);
            ButtonPresence.ContextMenu.IsOpen = true;
        }


        private void MenuItemPresenceAvailable_Click(object sender, RoutedEventArgs e)
        {
            UserControlMain.GetInstance().DirectoryService.SetLoggedInUserPresence(XMPPPresenceState.AVAILABLE);

        }

        private void MenuItemPresenceAway_Click(object sender, RoutedEventArgs e)
        {
            UserControlMain.GetInstance().DirectoryService.SetLoggedInUserPresence(XMPPPresenceState.AWAY);

        }

        private void MenuItemPresenceBusy_Click(object sender, RoutedEventArgs e)
        {
            UserControlMain.GetInstance().DirectoryService.SetLoggedInUserPresence(XMPPPresenceState.DND);
        }

        private void MenuItemPresenceUnavailable_Click(object sender, RoutedEventArgs e)
        {
            // Unavailable sends the same OFFLINE state as the Offline item.
            UserControlMain.GetInstance().DirectoryService.SetLoggedInUserPresence(XMPPPresenceState.OFFLINE);
        }

        private void MenuItemPresenceOffline_Click(object sender, RoutedEventArgs e)
        {
            UserControlMain.GetInstance().DirectoryService.SetLoggedInUserPresence(XMPPPresenceState.OFFLINE);
        }

        /// <summary>
        /// An edited status message is sent with the user's current chat presence.
        /// </summary>
        private void editStatusMSg_LostFocus(object sender, RoutedEventArgs e)
        {
            Contact me = DataContext as Contact;
            // Nothing is sent when DataContext is not a Contact or the text equals the stored
            // message, so leaving the box unchanged causes no call.
            if (me != null && editStatusMSg.Text != me.XMPPStatusMsg)
            {
                UserControlMain.GetInstance().DirectoryService.SetLoggedInUserStatusMsg(me.XMPPPresence, editStatusMSg.Text);
            }
        }
        
        private void control_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                Contact contactItem = null;

                if(DataContext != null && DataContext is Contact)
                {
                    contactItem = (Contact)DataContext;
                }
                
                if (contactItem != null)
                {
                    // Both tooltips show the contact's XMPPPresenceStates value, refreshed on
                    // every hover.
                    ButtonPresence.ToolTip = contactItem.XMPPPresenceStates;
                    SystemPresenceIcon.ToolTip = contactItem.XMPPPresenceStates;

                    if (contactItem.AvatarURI == null)
                    {
                        // This changes the bound Contact itself, so anything bound to AvatarURI
                        // afterwards sees the generic image instead of null.
                        contactItem.AvatarURI = new Uri("pack://application:,,,/CalriRo;component/Images/avatar_generic.png");
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only written to the console and not rethrown, so a failure here
                // leaves the hover handler silent.
                System.Console.WriteLine(ex.ToString());
            }
        }
    }
}
