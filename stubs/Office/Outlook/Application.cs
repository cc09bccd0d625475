// Stand-in for Outlook's Application and NameSpace (Microsoft.Office.Interop.Outlook): a plain in-memory Outlook
// whose one session (shared by every Application object, as one Outlook process is) holds the default folders,
// the address book, one explorer and the inspectors of displayed items. It also loads and unloads add-ins and opens
// the item context menu (Outlook 2007's ItemContextMenuDisplay).
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Core;
    using Microsoft.Office.Tools;

    /// <summary>
    /// The members of the Outlook application the code reaches through _Application.
    /// </summary>
    public interface _Application
    {
        Explorer ActiveExplorer();

        NameSpace Session { get; }
    }

    public delegate void ApplicationEvents_11_ItemContextMenuDisplayEventHandler(CommandBar CommandBar, Selection Selection);

    /// <summary>
    /// The Outlook application; every instance works on the one shared session.
    /// </summary>
    [ComVisible(true)]
    [Guid("0006F03A-0000-0000-C000-000000000046")]
    [ProgId("Outlook.Application")]
    public class Application : _Application
    {
        #region Fields

        private static readonly NameSpace session = new NameSpace();

        private readonly List<AddInBase> addIns = new List<AddInBase>();

        #endregion

        #region Events

        /// <summary>
        /// Raised when the context menu of the selected items opens, before it is shown.
        /// </summary>
        public event ApplicationEvents_11_ItemContextMenuDisplayEventHandler ItemContextMenuDisplay;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the session (MAPI namespace) shared by all Application objects.
        /// </summary>
        public NameSpace Session
        {
            get { return session; }
        }

        /// <summary>
        /// Gets or sets the version string the host reports.
        /// </summary>
        public string Version { get; set; } = "14.0.0.0";

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new, unsaved item of the given type.
        /// </summary>
        public object CreateItem(OlItemType itemType)
        {
            switch (itemType)
            {
                case OlItemType.olMailItem:
                    return new MailItem(session);
                case OlItemType.olAppointmentItem:
                    return new AppointmentItem(session);
                case OlItemType.olContactItem:
                    return new ContactItem(session);
                default:
                    throw new COMException("Item type not supported: " + itemType);
            }
        }

        /// <summary>
        /// Returns the explorer of the session.
        /// </summary>
        public Explorer ActiveExplorer()
        {
            return session.Explorer;
        }

        /// <summary>
        /// Returns the inspector of the item displayed last, or null.
        /// </summary>
        public Inspector ActiveInspector()
        {
            return session.ActiveInspector;
        }

        /// <summary>
        /// Opens the context menu of the explorer's selection: raises ItemContextMenuDisplay with a new, empty menu
        /// and returns it with the controls the handlers added.
        /// </summary>
        public CommandBar DisplayItemContextMenu()
        {
            CommandBar menu = new CommandBar();
            if (this.ItemContextMenuDisplay != null)
            {
                this.ItemContextMenuDisplay(menu, session.Explorer.Selection);
            }
            return menu;
        }

        /// <summary>
        /// Returns the session; "MAPI" is the only namespace.
        /// </summary>
        public NameSpace GetNamespace(string type)
        {
            if (type != "MAPI")
            {
                throw new COMException("Unknown namespace: " + type);
            }
            return session;
        }

        /// <summary>
        /// Starts an add-in the way the host does: initialize, hand over the ribbon, bind data, raise Startup.
        /// </summary>
        public void LoadAddIn(AddInBase addIn)
        {
            addIn.Host = this;
            addIn.Initialize();
            IRibbonExtensibility ribbon = addIn.CreateRibbonExtensibilityObject();
            if (ribbon != null)
            {
                RibbonUI.Load(ribbon, "Microsoft.Outlook.Explorer");
            }
            addIn.InitializeDataBindings();
            addIn.FinishInitialization();
            this.addIns.Add(addIn);
        }

        /// <summary>
        /// Stops every loaded add-in (raising Shutdown) and closes the inspectors.
        /// </summary>
        public void Quit()
        {
            foreach (AddInBase addIn in this.addIns)
            {
                addIn.OnShutdown();
            }
            this.addIns.Clear();
            session.ActiveInspector = null;
        }

        #endregion
    }

    /// <summary>
    /// The MAPI session: default folders, address book, current user, explorer and active inspector.
    /// </summary>
    public class NameSpace
    {
        #region Fields

        private readonly Dictionary<OlDefaultFolders, MAPIFolder> defaultFolders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        private readonly Dictionary<string, AddressEntry> addressBook = new Dictionary<string, AddressEntry>();

        #endregion

        #region Constructor

        internal NameSpace()
        {
            this.defaultFolders[OlDefaultFolders.olFolderContacts] = new MAPIFolder(OlItemType.olContactItem);
            this.defaultFolders[OlDefaultFolders.olFolderCalendar] = new MAPIFolder(OlItemType.olAppointmentItem);
            this.defaultFolders[OlDefaultFolders.olFolderDrafts] = new MAPIFolder(OlItemType.olMailItem);
            this.CurrentUser = this.CreateRecipient(Environment.UserName);
            this.Explorer = new Explorer(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the recipient standing for the logged-on user.
        /// </summary>
        public Recipient CurrentUser { get; private set; }

        internal Explorer Explorer { get; private set; }

        internal Inspector ActiveInspector { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the default folder of the given kind.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType)
        {
            MAPIFolder folder;
            if (!this.defaultFolders.TryGetValue(folderType, out folder))
            {
                throw new COMException("No default folder: " + folderType);
            }
            return folder;
        }

        /// <summary>
        /// Returns the address book entry with the given entry ID.
        /// </summary>
        public AddressEntry GetAddressEntryFromID(string id)
        {
            AddressEntry entry;
            if (id == null || !this.addressBook.TryGetValue(id, out entry))
            {
                throw new COMException("No address entry with ID " + id);
            }
            return entry;
        }

        /// <summary>
        /// Creates a recipient for a name or address and enters its address entry in the address book.
        /// </summary>
        private Recipient CreateRecipient(string recipientName)
        {
            Recipient recipient = new Recipient(recipientName);
            this.addressBook[recipient.AddressEntry.ID] = recipient.AddressEntry;
            return recipient;
        }

        #endregion
    }
}
