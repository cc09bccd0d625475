/*
 * Wraps a directory contact group and classifies it once at construction, so that groups can be
 * sorted by name.
 */
using System;

namespace CalriRo
{
    public class ContactGroup : IComparable<ContactGroup>
    {
        public enum GroupType
        {
            Group,
            GroupAll,
            GroupOutlook
        }
        private directoryContactGroup _gp;
        
        private GroupType type;

        public directoryContactGroup DirectoryGroup
        {
            get { return _gp; }
            set{ _gp = value; }
        }
        public GroupType Type
        {
            get { return type; }
        }
        
        public ContactGroup(directoryContactGroup grp, SortableObservableCollection<Contact> contactList)
        {
            this._gp = grp;
            // An empty or null group name marks the group that holds all contacts, the name
            // "Outlook" marks the other special group, and any other name is an ordinary group.
            if (string.IsNullOrEmpty(grp.groupName))
            {
                this.type = GroupType.GroupAll;
            }
            else if (grp.groupName == "Outlook")
            {
                this.type = GroupType.GroupOutlook;
            }
            else
            {
                this.type = GroupType.Group;
            }
        }

        /// <summary>
        /// Compares group names with the culture-sensitive string.Compare, where a null name sorts
        /// before any other name.
        /// </summary>
        public int CompareTo(ContactGroup grp)
        {
            return string.Compare(DirectoryGroup.groupName, grp.DirectoryGroup.groupName);
        }
    }
}
