// Stand-in for Outlook's windows (Microsoft.Office.Interop.Outlook Explorer, Selection, View, Inspector and the
// navigation pane types): the one explorer of the session with its selection, view, command bars and contacts
// module, and the inspector that shows one item.
namespace Microsoft.Office.Interop.Outlook
{
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Word;

    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

    /// <summary>
    /// The main window: selection, current view, command bars and navigation pane.
    /// </summary>
    public class Explorer
    {
        internal Explorer(NameSpace session)
        {
            this.Selection = new Selection();
            this.CurrentView = new View();
            this.NavigationPane = new NavigationPane(session);
            this.CommandBars = new _CommandBars(session);
        }

        /// <summary>
        /// Raised when the selection changed.
        /// </summary>
        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;

        public Selection Selection { get; private set; }

        public object CurrentView { get; private set; }

        public object CommandBars { get; private set; }

        public NavigationPane NavigationPane { get; private set; }

        /// <summary>
        /// Adds an item to the selection.
        /// </summary>
        public void AddToSelection(object item)
        {
            this.Selection.Add(item);
            this.OnSelectionChange();
        }

        /// <summary>
        /// Empties the selection.
        /// </summary>
        public void ClearSelection()
        {
            this.Selection.Clear();
            this.OnSelectionChange();
        }

        private void OnSelectionChange()
        {
            if (this.SelectionChange != null)
            {
                this.SelectionChange();
            }
        }
    }

    /// <summary>
    /// The selected items, indexed from 1.
    /// </summary>
    public class Selection : IEnumerable
    {
        private readonly List<object> items = new List<object>();

        internal Selection()
        {
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public object this[object index]
        {
            get { return this.items[(int)index - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        internal void Add(object item)
        {
            this.items.Add(item);
        }

        internal void Clear()
        {
            this.items.Clear();
        }
    }

    /// <summary>
    /// The explorer's current view.
    /// </summary>
    public class View
    {
        internal View()
        {
        }
    }

    /// <summary>
    /// The window that shows one item; its Word editor edits the item's body.
    /// </summary>
    public class Inspector
    {
        internal Inspector(OutlookItem item)
        {
            this.CurrentItem = item;
            this.WordEditor = new Document(item);
        }

        public object CurrentItem { get; private set; }

        public object WordEditor { get; private set; }
    }

    /// <summary>
    /// The navigation pane and its modules.
    /// </summary>
    public class NavigationPane
    {
        internal NavigationPane(NameSpace session)
        {
            this.Modules = new NavigationModules(session);
        }

        public NavigationModules Modules { get; private set; }
    }

    /// <summary>
    /// The modules of the navigation pane; only the contacts module is there.
    /// </summary>
    public class NavigationModules
    {
        private readonly ContactsModule contacts;

        internal NavigationModules(NameSpace session)
        {
            this.contacts = new ContactsModule(session);
        }

        public NavigationModule GetNavigationModule(OlNavigationModuleType moduleType)
        {
            return moduleType == OlNavigationModuleType.olModuleContacts ? this.contacts : null;
        }
    }

    /// <summary>
    /// A module of the navigation pane.
    /// </summary>
    public class NavigationModule
    {
        internal NavigationModule()
        {
        }
    }

    /// <summary>
    /// The contacts module: one group showing the contacts folder and its subfolders.
    /// </summary>
    public class ContactsModule : NavigationModule
    {
        private readonly NameSpace session;

        internal ContactsModule(NameSpace session)
        {
            this.session = session;
        }

        public NavigationGroups NavigationGroups
        {
            get
            {
                MAPIFolder contacts = this.session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
                NavigationGroup group = new NavigationGroup();
                group.NavigationFolders.Add(new NavigationFolder(contacts));
                contacts.Folders.ForEach(f => group.NavigationFolders.Add(new NavigationFolder(f)));
                return new NavigationGroups { group };
            }
        }
    }

    /// <summary>
    /// The groups of a navigation module.
    /// </summary>
    public class NavigationGroups : List<NavigationGroup>
    {
    }

    /// <summary>
    /// A group of folders in a navigation module.
    /// </summary>
    public class NavigationGroup
    {
        public NavigationFolders NavigationFolders { get; } = new NavigationFolders();
    }

    /// <summary>
    /// The folders of a navigation group.
    /// </summary>
    public class NavigationFolders : List<NavigationFolder>
    {
    }

    /// <summary>
    /// A folder shown in a navigation group.
    /// </summary>
    public class NavigationFolder
    {
        internal NavigationFolder(MAPIFolder folder)
        {
            this.Folder = folder;
        }

        public MAPIFolder Folder { get; private set; }
    }
}
