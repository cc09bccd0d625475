using System;
using System.Windows;

namespace CalriRo
{
    /// <summary>
    /// Shows a contact's name, numbers and e-mail: read-only to view, editable to add the contact
    /// to the personal directory or to change a personal contact. The fields are edited on a copy,
    /// so Cancel leaves the contact as it was.
    /// </summary>
    public partial class WindowContactDetails : Window
    {
        public WindowContactDetails(Contact contact, ActionType action)
        {
            InitializeComponent();
            // Outlook hosts no WPF application, so the window takes the strings from the panel.
            this.Resources.MergedDictionaries.Add(UserControlMain.GetInstance().ResourceStrings);
            this.Contact = contact;
            this.Action = action;
            this.Edited = new directoryContact();
            CopyFields(contact.DirectoryContact, this.Edited);
            this.DataContext = this;
        }

        public Contact Contact { get; private set; }

        public ActionType Action { get; private set; }

        /// <summary>
        /// The copy the fields edit.
        /// </summary>
        public directoryContact Edited { get; private set; }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fullName = ((this.Edited.firstName ?? "") + " " + (this.Edited.lastName ?? "")).Trim();
                if (this.Action == ActionType.Add)
                {
                    directoryContact added = new directoryContact { groups = new directoryContactGroup[0] };
                    CopyFields(this.Edited, added);
                    Contact personal = new Contact(added, true, true);
                    personal.FullName = fullName;
                    UserControlMain.GetInstance().DirectoryService.AddPersonalContact(personal);
                }
                else if (this.Action == ActionType.Update)
                {
                    CopyFields(this.Edited, this.Contact.DirectoryContact);
                    this.Contact.FullName = fullName;
                    UserControlMain.GetInstance().DirectoryService.UpdatePersonalContact(this.Contact);
                }
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("WindowContactDetails", "Error while saving the contact", new object[] { "EXCEPTION:" + ex.ToString() });
            }
        }

        private static void CopyFields(directoryContact from, directoryContact to)
        {
            to.firstName = from.firstName;
            to.lastName = from.lastName;
            to.workPhone = from.workPhone;
            to.mobilePhone = from.mobilePhone;
            to.homePhone = from.homePhone;
            to.otherPhone = from.otherPhone;
            to.workEmail = from.workEmail;
        }
    }
}
