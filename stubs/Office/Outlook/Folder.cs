// Stand-in for Outlook's folders (Microsoft.Office.Interop.Outlook MAPIFolder, Folders, Items): in-memory
// folders holding items and subfolders.
namespace Microsoft.Office.Interop.Outlook
{
    using System.Collections.Generic;

    /// <summary>
    /// A folder with its items and subfolders.
    /// </summary>
    public class MAPIFolder
    {
        internal MAPIFolder(OlItemType defaultItemType)
        {
            this.DefaultItemType = defaultItemType;
            this.Items = new Items();
            this.Folders = new Folders();
        }

        public OlItemType DefaultItemType { get; private set; }

        public Items Items { get; private set; }

        public Folders Folders { get; private set; }
    }

    /// <summary>
    /// The subfolders of a folder.
    /// </summary>
    public class Folders : List<MAPIFolder>
    {
        internal Folders()
        {
        }
    }

    /// <summary>
    /// The items of a folder.
    /// </summary>
    public class Items : List<object>
    {
        internal Items()
        {
        }
    }
}
