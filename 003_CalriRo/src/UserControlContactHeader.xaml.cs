/*
 * A WPF header row for one contact in a directory list, with a name, presence icons and action
 * icons for dialing, instant messaging, viewing, adding, updating and deleting. The contact
 * reaches the control as its DataContext, and the mouse-enter handler shows the action icons that
 * fit the contact's type. Each action goes through the UserControlMain singleton: its directory
 * service, its call method, its IM tab and its group selector, which affects how a delete is
 * carried out. EnablementConverter turns an ActionType into a boolean for bindings.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Data;
using System;

namespace CalriRo
{
    public partial class UserControlContactHeader : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Copied from contact.DirectoryContact by the Contact constructor; the parameterless
        /// constructor leaves it null.
        /// </summary>
        private directoryContact _dirContact;
        private Contact _contact;

        /// <summary>
        /// Reads and writes only the _dirContact field; setting it changes neither DataContext nor
        /// _contact and raises no PropertyChanged.
        /// </summary>
        public directoryContact ContactRef
        {
            get { return _dirContact; }
            set { _dirContact = value; }
        }

        /// <summary>
        /// Starts as Hidden to match GridOptions, which both constructors hide.
        /// </summary>
        private Visibility _actionsVisibility = Visibility.Hidden;
        /// <summary>
        /// Set true as the last step of each constructor, so OnPropertyChanged stays silent during
        /// InitializeComponent.
        /// </summary>
        bool initialized = false;

        /// <summary>
        /// Registered with a null default and no change callback; the CLR property of the same name
        /// stores into _dirContact rather than calling GetValue or SetValue.
        /// </summary>
        public static readonly DependencyProperty ContactProperty = DependencyProperty.Register(name: "ContactRef",
                                                                        propertyType: typeof(Contact),
                                                                        ownerType: typeof(UserControlContactHeader),
                                                                        typeMetadata: new FrameworkPropertyMetadata(null));


        /// <summary>
        /// The empty delegate lets _propertyChanged be invoked without a null check when nothing
        /// has subscribed.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged = delegate { };
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Sets no DataContext, so the contact must come from an inherited or assigned DataContext.
        /// </summary>
        public UserControlContactHeader()
        {
            InitializeComponent();
            GridOptions.Visibility = Visibility.Hidden;
            initialized = true;
        }

        /// <summary>
        /// Dereferences contact.DirectoryContact, so a null contact throws here. GridOptions gets
        /// this control as its DataContext, so bindings inside it resolve against the control
        /// rather than the contact.
        /// </summary>
        public UserControlContactHeader(Contact contact)
        {
            InitializeComponent();
            this.DataContext = contact;
            _contact = contact;
            _dirContact = contact.DirectoryContact;
            SystemPresenceIcon.DataContext = contact;
            XMPPPresenceIcon.DataContext = contact;
            GridOptions.DataContext = this;
            GridOptions.Visibility = Visibility.Hidden;
            initialized = true;
        }

        /// <summary>
        /// Hidden hides GridOptions and widens UserName to 250; any other value, Collapsed
        /// included, narrows UserName to 122 and is applied to GridOptions. No PropertyChanged is
        /// raised.
        /// </summary>
        public Visibility ActionsVisibility
        {
            get { return _actionsVisibility; }
            set
            {
                _actionsVisibility = value;
                if (value == Visibility.Hidden)
                {
                    GridOptions.Visibility = Visibility.Hidden;
                    UserName.Width = 250;
                }
                else
                {
                    UserName.Width = 122;
                    GridOptions.Visibility = value;
                }
            }
        }

        /// <summary>
        /// Does nothing unless DataContext is a Contact. Corporate contacts show only the add icon,
        /// and personal ones show update and delete; any other type leaves those three icons as
        /// they were.
        /// </summary>
        private void control_MouseEnter(object sender, MouseEventArgs e)
        {
            Contact con = null;
            // The is test already fails on null, so the first check is redundant but harmless.
            if (DataContext != null && DataContext is Contact)
            {
                con = (Contact)DataContext;
            }

            if (con != null)
            {
                ColumnStatus.ToolTip = con.XMPPPresenceStates;
                if (con.DirectoryContact.contactType == ContactType.Corporate)
                {
                    imageAdd.Visibility = Visibility.Visible;
                    imageUpdate.Visibility = Visibility.Hidden;
                    imageDelete.Visibility = Visibility.Hidden;
                }
                else if (con.DirectoryContact.contactType == ContactType.Personal)
                {
                    imageAdd.Visibility = Visibility.Hidden;
                    imageUpdate.Visibility = Visibility.Visible;
                    imageDelete.Visibility = Visibility.Visible;
                }
                // IM is collapsed for the signed-in user's own entry and for contacts without a
                // JID.
                imageIM.Visibility = (UserControlMain.GetInstance().Me.DirectoryContact.sysJID == con.DirectoryContact.sysJID || con.DirectoryContact.sysJID == null) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Reads the contact from UserName.DataContext and casts it, so anything other than a
        /// Contact throws; the last two call arguments are empty strings.
        /// </summary>
        private void DialPrimaryNumber(object sender, RoutedEventArgs e)
        {
            var contact = (Contact)UserName.DataContext;
            UserControlMain.GetInstance().MakeCall(contact.DirectoryContact.primaryPhone, "", "");
        }

        /// <summary>
        /// Opens WindowContactDetails modally on the current contact in update mode; ShowDialog
        /// blocks until the window closes.
        /// </summary>
        public void UpdateContact(object sender, RoutedEventArgs e)
        {
            WindowContactDetails updateContactWindow = new WindowContactDetails((Contact)DataContext, ActionType.Update);
            updateContactWindow.ShowDialog();
        }

        /// <summary>
        /// Same window in view mode, which EnablementConverter maps to disabled inputs.
        /// </summary>
        public void ShowContactDetails(object sender, RoutedEventArgs e)
        {
            WindowContactDetails details = new WindowContactDetails((Contact)DataContext, ActionType.View);
            details.ShowDialog();
        }

        /// <summary>
        /// Same window in add mode, started from the corporate contact being shown.
        /// </summary>
        public void AddPersonalContact(object sender, RoutedEventArgs e)
        {
            WindowContactDetails addContactWindow = new WindowContactDetails((Contact)DataContext, ActionType.Add);
            addContactWindow.ShowDialog();
        }

        /// <summary>
        /// The first group found, skipping the all-contacts group, whose name is empty or one of
        /// two fixed names supplies groupID, and such contacts are deleted from that group.
        /// Otherwise, with the combo at index 1 or on an all-group entry, the contact is deleted
        /// outright after a warning; in any other view it is only removed from the selected group.
        /// </summary>
        public void DeleteContact(object sender, RoutedEventArgs e)
        {
            try
            {
                bool groupFound = false;
                long groupID = -1;
                Contact contactToDelete = (Contact)DataContext;
                if (contactToDelete != null && contactToDelete.DirectoryContact.groups != null)
                {
                    // If its a group contact then find person group id
                    foreach (directoryContactGroup group in contactToDelete.DirectoryContact.groups)
                    {
                        if (group.groupID == UserControlMain.GetInstance().DirectoryService.AllGroupID)
                            continue;

                        if (String.IsNullOrEmpty(group.groupName) || (!String.IsNullOrEmpty(group.groupName) && (group.groupName == "Outlook" || group.groupName == "null")))
                        {
                            groupFound = true;
                            groupID = group.groupID;
                            break;
                        }
                    }
                }

                if (groupFound == false)
                {
                    // The index test short-circuits, so at index 1 the Tag cast is never
                    // evaluated.
                    if (UserControlMain.GetInstance().ContactTypeCombo.SelectedIndex == 1 || ((ContactGroup)((ComboBoxItem)UserControlMain.GetInstance().ContactTypeCombo.SelectedItem).Tag).Type == ContactGroup.GroupType.GroupAll)
                    {
                        if (System.Windows.Forms.DialogResult.No == System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_QuestionDeleteContact"].ToString() + "\n" +
                                                         UserControlMain.GetInstance().ResourceStrings["String_GroupSubscriptionWarning"].ToString(), "Galdevia IP Office Plug-In", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question))
                            return;

                        UserControlMain.GetInstance().DirectoryService.DeletePersonalContact(contactToDelete);
                        return;
                    }
                }

                if (System.Windows.Forms.DialogResult.No == System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_QuestionDeleteContact"].ToString(), "Galdevia IP Office Plug-In", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question))
                    return;

                // Removing from the current view rewrites the contact's groups and saves it,
                // rather than deleting it.
                if (groupFound == false && contactToDelete != null)
                {
                    List<directoryContactGroup> list = new List<directoryContactGroup>();
                    if (contactToDelete.DirectoryContact.groups != null)
                    {
                        foreach (directoryContactGroup dirContactGrp in contactToDelete.DirectoryContact.groups)
                        {
                            if (dirContactGrp.groupID != ((ContactGroup)((ComboBoxItem)UserControlMain.GetInstance().ContactTypeCombo.SelectedItem).Tag).DirectoryGroup.groupID)
                                list.Add(dirContactGrp);
                        }
                    }
                    // For example, groups {A, B, C} with C selected in the combo become a
                    // two-element array {A, B}.
                    directoryContactGroup[] groups = new directoryContactGroup[list.Count];

                    for (int i = 0; i < list.Count; i++)
                        groups.SetValue(list[i], i);

                    contactToDelete.DirectoryContact.groups = groups;
                    UserControlMain.GetInstance().DirectoryService.UpdatePersonalContact(contactToDelete);
                }
                else
                {
                    List<Contact> selectedContacts = new List<Contact>();
                    selectedContacts.Add(contactToDelete);
                    // Passes groupID as an int through a string round trip; a value outside the
                    // int range throws and is caught below.
                    UserControlMain.GetInstance().DirectoryService.DeletePersonalContacts(selectedContacts, Int32.Parse(groupID.ToString()));
                }
            }
            catch (Exception exc)
            {
                // Any failure, including a bad cast of the combo's selected item, is logged and
                // swallowed, so the user sees no error.
                UserControlMain.GetInstance().CalriRoLogger.LogError("DeleteContact",
                                                                            "Exception occured while deleting contact.",
                                                                            "INNEREXCEPTION : " + exc.InnerException,
                                                                            "STACKTRACE : " + exc.StackTrace);
            }
        }

        /// <summary>
        /// Selects the IM tab before adding the contact; the as cast passes null when UserName's
        /// DataContext is not a Contact.
        /// </summary>
        private void OpenIMTab(object sender, RoutedEventArgs e)
        {
            Contact contact = UserName.DataContext as Contact;
            UserControlMain ctrl = UserControlMain.GetInstance();
            ctrl.IMTab.IsSelected = true;
            ctrl.IMTabControl.AddIMUser(contact);
        }

        /// <summary>
        /// Raises the event only once construction has finished.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            if (initialized)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    
    public class EnablementConverter : IValueConverter
    {
        
        static EnablementConverter()
        {
        }

        #region IValueConverter Members

        /// <summary>
        /// View gives false and any other ActionType gives true; null or any non-ActionType value
        /// also gives false.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is ActionType)
            {
                ActionType action = (ActionType)value;

                if (action == ActionType.View)
                    return false;
                else
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returning UnsetValue means a two-way binding never writes back to its source.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
