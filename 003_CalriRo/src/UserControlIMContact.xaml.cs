/*
 * Shows one IM contact in the contacts and IM tabs. The constructor binds the given Contact as the
 * data context of the control and its header, presence icons and name label, so these follow the
 * contact's properties. The control also carries an IM history string and a message string for its
 * owner, and it blinks by starting or stopping a storyboard resource. Contacts are matched and
 * keyed by FullName. A mouse button event asks the main control's IM tab control to remove this
 * control.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace CalriRo
{
    /// <summary>
    /// This defines an IM Contact which is displayed in the Contacts tab and IM tab
    /// </summary>
    public partial class UserControlIMContact : System.Windows.Controls.UserControl
    {
        private string imhistory;
        private String message;
        private Contact _contact;

        public Contact Contact
        {
            get { return _contact; }
            set { _contact = value; }
        }

        public UserControlIMContact(Contact contact)
        {
            InitializeComponent();

            // With a null contact, nothing is bound and _contact stays null. getJID, getName, Key
            // and isSameContact then throw when called.
            if (contact != null)
            {
                this._contact = contact;
                this.DataContext = _contact;
                this.ContactHeader.DataContext = this._contact;
                // The presence tooltip is read once here and read again on each header mouse
                // enter.
                this.ColumnStatus.ToolTip = _contact.XMPPPresenceStates;
                this.SystemPresenceIcon.DataContext = this._contact;
                this.XMPPPresenceIcon.DataContext = _contact;
                this.UserNameLabel.DataContext = _contact;
            }
            // History starts as an empty string rather than null.
            imhistory = "";
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
            }
        }

        bool blinking;

        public bool IsBlinking
        {
            get { return blinking; }
            set
            {
                // FindResource throws if no resource named "storyboard" is in scope.
                if (value)
                    ((System.Windows.Media.Animation.Storyboard)FindResource("storyboard")).Begin();
                else
                    ((System.Windows.Media.Animation.Storyboard)FindResource("storyboard")).Stop();
                // The flag is stored after starting or stopping. The getter reports this flag, not
                // the storyboard's actual state.
                blinking = value;
            }
        }

        public string IMHistory
        {
            get { return imhistory; }
            set { imhistory = value; }
        }
      
        public Contact getContact()
        {
            return _contact;
        }
        public string getJID()
        {
            return _contact.DirectoryContact.sysJID;
        }

        public bool isSameContact(Contact c)
        {
            // Only FullName is compared, so two distinct contacts with the same full name count as
            // the same. c must not be null.
            if (_contact.FullName == c.FullName)
                return true;
            return false;           
        }

        public string getName()
        {
            return _contact.FullName;
        }

        public string Key { get { return _contact.FullName; } }

        private Contact getContactfromUserName(IMUser imUser)
        {
            // Searches the main control's contact directory for a contact whose FullName equals
            // the IM user's UName.
            return UserControlMain.GetInstance().DirectoryService.ContactDirectory.Find(c => c.FullName == imUser.UName);
        }

        /// <summary>
        /// Removes the UserControl from the IMTabControl
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveIMUser(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            UserControlMain.GetInstance().IMTabControl.RemoveIMUser(this);
        }

        private void ContactHeader_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Contact contact = null;
            // Reads the contact from DataContext and refreshes the tooltip so the current presence
            // states show.
            if (this.DataContext != null && this.DataContext is Contact)
                contact = (Contact)this.DataContext;
            if (contact != null)
                this.ColumnStatus.ToolTip = contact.XMPPPresenceStates;
        }
    }
}
