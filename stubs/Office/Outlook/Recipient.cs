// Stand-in for Outlook's recipients and address book (Microsoft.Office.Interop.Outlook Recipients, Recipient,
// PropertyAccessor, AddressEntry, ExchangeUser): plain in-memory records.
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The recipients of a mail item.
    /// </summary>
    public class Recipients : IEnumerable
    {
        private readonly List<Recipient> recipients = new List<Recipient>();

        /// <summary>
        /// Adds a recipient for a name or address.
        /// </summary>
        public Recipient Add(string name)
        {
            Recipient recipient = new Recipient(name);
            this.recipients.Add(recipient);
            return recipient;
        }

        public IEnumerator GetEnumerator()
        {
            return this.recipients.GetEnumerator();
        }
    }

    /// <summary>
    /// One recipient: its address entry and its MAPI properties.
    /// </summary>
    public class Recipient
    {
        /// <summary>
        /// The MAPI property tag of a recipient's SMTP address.
        /// </summary>
        private const string SmtpAddressTag = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

        internal Recipient(string name)
        {
            this.AddressEntry = new AddressEntry();
            this.PropertyAccessor = new PropertyAccessor();
            this.PropertyAccessor.SetProperty(SmtpAddressTag, name);
        }

        public AddressEntry AddressEntry { get; private set; }

        public PropertyAccessor PropertyAccessor { get; private set; }
    }

    /// <summary>
    /// Reads and writes MAPI properties by their schema name.
    /// </summary>
    public class PropertyAccessor
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object GetProperty(string schemaName)
        {
            object value;
            if (!this.properties.TryGetValue(schemaName, out value))
            {
                throw new COMException("Property not found: " + schemaName);
            }
            return value;
        }

        internal void SetProperty(string schemaName, object value)
        {
            this.properties[schemaName] = value;
        }
    }

    /// <summary>
    /// An address book entry; an Exchange entry also gives its Exchange user.
    /// </summary>
    public class AddressEntry
    {
        private readonly ExchangeUser exchangeUser = new ExchangeUser();

        internal AddressEntry()
        {
            this.ID = Guid.NewGuid().ToString("N");
            this.AddressEntryUserType = OlAddressEntryUserType.olSmtpAddressEntry;
        }

        internal string ID { get; private set; }

        public OlAddressEntryUserType AddressEntryUserType { get; set; }

        /// <summary>
        /// Returns the Exchange user of an Exchange entry, else null.
        /// </summary>
        public ExchangeUser GetExchangeUser()
        {
            if (this.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry
                || this.AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
            {
                return this.exchangeUser;
            }
            return null;
        }
    }

    /// <summary>
    /// The Exchange directory data of an address entry.
    /// </summary>
    public class ExchangeUser
    {
        internal ExchangeUser()
        {
        }

        public string BusinessTelephoneNumber { get; set; }

        public string MobileTelephoneNumber { get; set; }

        public string PrimarySmtpAddress { get; set; }
    }
}
