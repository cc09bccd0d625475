namespace CalriRo
{
    /// <summary>
    /// One IM conversation partner of the IM tab: the entry in the conversation list and the
    /// conversation's history, both made for the contact.
    /// </summary>
    public class FullIMUser
    {
        private readonly UserControlIMContact imContact;
        private readonly UserControlIMHistory imHistory;

        public FullIMUser(Contact contact)
        {
            this.imContact = new UserControlIMContact(contact);
            this.imHistory = new UserControlIMHistory();
        }

        public UserControlIMContact getUserControlIMContact()
        {
            return this.imContact;
        }

        public UserControlIMHistory getUserControlIMHistory()
        {
            return this.imHistory;
        }

        /// <summary>
        /// Whether the conversation is with the contact (matched by full name, as the list entry does).
        /// </summary>
        public bool isSameContact(Contact contact)
        {
            return this.imContact.isSameContact(contact);
        }
    }
}
