/*
 * Holds the work, mobile and home phone numbers copied from an Outlook Exchange user or contact
 * item, with read-write properties over each.
 */
namespace CalriRo
{
    public class ContactNumbers
    {
        #region [Private Variables]

        private string _work;
        private string _mobile;
        private string _home;
        #endregion

        #region [Public Methods-Properties]
        public string WorkPhone
        {
            get { return _work; }
            set { _work = value; }
        }

        public string MobilePhone
        {
            get { return _mobile; }
            set { _mobile = value; }
        }

        public string HomePhone
        {
            get { return _home; }
            set { _home = value; }
        }
        #endregion
        /// <summary>
        /// An Exchange user supplies only business and mobile numbers, so HomePhone stays null
        /// after this constructor until it is set.
        /// </summary>
        public ContactNumbers(Microsoft.Office.Interop.Outlook.ExchangeUser user)
        {
            _work = user.BusinessTelephoneNumber;
            _mobile = user.MobileTelephoneNumber;
        }
        /// <summary>
        /// A contact item also has a home number, so all three fields are filled.
        /// </summary>
        public ContactNumbers(Microsoft.Office.Interop.Outlook.ContactItem user)
        {
            _work = user.BusinessTelephoneNumber;
            _mobile = user.MobileTelephoneNumber;
            _home = user.HomeTelephoneNumber;
        }

    }
}
