// Stand-in for Outlook's items (Microsoft.Office.Interop.Outlook ContactItem, MailItem,
// AppointmentItem, MeetingItem, UserProperties, UserProperty): in-memory items that are saved into their
// default folder, deleted from it and displayed in an inspector.
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// What every item has: subject, body, the folder it is saved in, its inspector.
    /// </summary>
    public abstract class OutlookItem
    {
        private readonly NameSpace session;

        private readonly OlDefaultFolders defaultFolder;

        /// <summary>
        /// The folder the item is saved in, or null while unsaved.
        /// </summary>
        private MAPIFolder folder;

        private Inspector inspector;

        internal OutlookItem(NameSpace session, OlDefaultFolders defaultFolder)
        {
            this.session = session;
            this.defaultFolder = defaultFolder;
        }

        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// Gets the item's inspector, creating it on first use.
        /// </summary>
        public Inspector GetInspector
        {
            get { return this.inspector ?? (this.inspector = new Inspector(this)); }
        }

        /// <summary>
        /// Saves the item into its default folder.
        /// </summary>
        public void Save()
        {
            if (this.folder == null)
            {
                this.folder = this.session.GetDefaultFolder(this.defaultFolder);
                this.folder.Items.Add(this);
            }
        }

        /// <summary>
        /// Deletes the item from its folder.
        /// </summary>
        public void Delete()
        {
            if (this.folder != null)
            {
                this.folder.Items.Remove(this);
                this.folder = null;
            }
        }

        /// <summary>
        /// Shows the item in its inspector, which becomes the active inspector.
        /// </summary>
        public void Display(object modal = null)
        {
            this.session.ActiveInspector = this.GetInspector;
        }
    }

    /// <summary>
    /// A contact.
    /// </summary>
    public class ContactItem : OutlookItem
    {
        internal ContactItem(NameSpace session)
            : base(session, OlDefaultFolders.olFolderContacts)
        {
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email1Address { get; set; }

        public string Email2Address { get; set; }

        public string Email3Address { get; set; }

        public string PrimaryTelephoneNumber { get; set; }

        public string HomeTelephoneNumber { get; set; }

        public string MobileTelephoneNumber { get; set; }

        public string BusinessTelephoneNumber { get; set; }
    }

    /// <summary>
    /// A mail message.
    /// </summary>
    public class MailItem : OutlookItem
    {
        private readonly NameSpace session;

        internal MailItem(NameSpace session)
            : base(session, OlDefaultFolders.olFolderDrafts)
        {
            this.session = session;
            this.Recipients = new Recipients();
            this.SenderEmailType = "SMTP";
        }

        public string SenderEmailType { get; set; }

        public string SenderEmailAddress { get; set; }

        public Recipients Recipients { get; private set; }

        public OlBodyFormat BodyFormat { get; set; }

        /// <summary>
        /// Creates a reply addressed to the sender.
        /// </summary>
        public MailItem Reply()
        {
            MailItem reply = new MailItem(this.session);
            reply.Recipients.Add(this.SenderEmailAddress);
            reply.Subject = "RE: " + this.Subject;
            return reply;
        }
    }

    /// <summary>
    /// An appointment or meeting in the calendar.
    /// </summary>
    public class AppointmentItem : OutlookItem
    {
        internal AppointmentItem(NameSpace session)
            : base(session, OlDefaultFolders.olFolderCalendar)
        {
            this.Start = DateTime.Now;
            this.End = this.Start.AddMinutes(30);
            this.UserProperties = new UserProperties();
        }

        public string Location { get; set; }

        public OlMeetingStatus MeetingStatus { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        /// <summary>
        /// Gets the length in minutes.
        /// </summary>
        public int Duration
        {
            get { return (int)(this.End - this.Start).TotalMinutes; }
        }

        public UserProperties UserProperties { get; private set; }
    }

    /// <summary>
    /// A meeting request; it carries its appointment.
    /// </summary>
    public class MeetingItem
    {
        private readonly AppointmentItem appointment;

        public MeetingItem(AppointmentItem appointment)
        {
            this.appointment = appointment;
        }

        /// <summary>
        /// Returns the appointment, saving it to the calendar when asked to.
        /// </summary>
        public AppointmentItem GetAssociatedAppointment(bool addToCalendar)
        {
            if (addToCalendar)
            {
                this.appointment.Save();
            }
            return this.appointment;
        }
    }

    /// <summary>
    /// Named custom properties of an item.
    /// </summary>
    public class UserProperties
    {
        private readonly List<UserProperty> properties = new List<UserProperty>();

        internal UserProperties()
        {
        }

        /// <summary>
        /// Gets a property by name, or by its 1-based position; null when there is no such name.
        /// </summary>
        public UserProperty this[object index]
        {
            get
            {
                if (index is int)
                {
                    return this.properties[(int)index - 1];
                }
                return this.properties.Find(p => p.Name == (string)index);
            }
        }

        /// <summary>
        /// Adds a property (or returns the one of that name).
        /// </summary>
        public UserProperty Add(string name, OlUserPropertyType type, object addToFolderFields = null, object displayFormat = null)
        {
            UserProperty property = this[name];
            if (property == null)
            {
                property = new UserProperty(this.properties, name);
                this.properties.Add(property);
            }
            return property;
        }
    }

    /// <summary>
    /// One named custom property.
    /// </summary>
    public class UserProperty
    {
        private readonly List<UserProperty> owner;

        internal UserProperty(List<UserProperty> owner, string name)
        {
            this.owner = owner;
            this.Name = name;
        }

        internal string Name { get; private set; }

        public object Value { get; set; }

        /// <summary>
        /// Removes the property from its item.
        /// </summary>
        public void Delete()
        {
            this.owner.Remove(this);
        }
    }
}
