using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace CalriRo
{
    /// <summary>
    /// Helpers shared by the panel's controls: text formatting and credential encryption (the tray
    /// application's ACAUtility does that work), contact lookup by number and the sort state of
    /// data grids.
    /// </summary>
    public static class Utility
    {
        #region Text

        /// <summary>
        /// Pads the input on the left with the character up to the required length.
        /// </summary>
        public static string AddLeadingChar(string input, string character, int requiredLength)
        {
            return TeldaLor.ACAUtility.AddLeadingChar(input, character, requiredLength);
        }

        /// <summary>
        /// Removes every digit from the text, e.g. "15 March" gives " March".
        /// </summary>
        public static string RemoveDigits(string key)
        {
            return TeldaLor.ACAUtility.RemoveDigits(key);
        }

        /// <summary>
        /// Encrypts the text with a key of the current Windows user; the result is Base64.
        /// </summary>
        public static string EncryptText(string plainText)
        {
            return TeldaLor.ACAUtility.EncryptText(plainText);
        }

        /// <summary>
        /// Decrypts text made by EncryptText; text that is not such gives itself back.
        /// </summary>
        public static string DecryptText(string encryptedText)
        {
            return TeldaLor.ACAUtility.DecryptText(encryptedText);
        }

        #endregion

        #region Contacts

        /// <summary>
        /// The first directory contact with a work, mobile, home or other phone equal to the number;
        /// null when none matches.
        /// </summary>
        public static Contact GetContactByNumber(string number, List<Contact> directory)
        {
            if (string.IsNullOrEmpty(number) || directory == null)
            {
                return null;
            }
            return directory.FirstOrDefault(c => c.DirectoryContact != null &&
                (number == c.DirectoryContact.workPhone || number == c.DirectoryContact.mobilePhone ||
                 number == c.DirectoryContact.homePhone || number == c.DirectoryContact.otherPhone));
        }

        /// <summary>
        /// A new nameless contact with the generic avatar, for calls from numbers not in the directory.
        /// </summary>
        public static Contact GetDummyContactForAvatar()
        {
            return new Contact(new directoryContact(), true, true);
        }

        #endregion

        #region Data grid sorting

        /// <summary>
        /// The sort descriptions the grid's view has now.
        /// </summary>
        public static List<SortDescription> GetSortInfo(DataGrid grid)
        {
            return grid.Items.SortDescriptions.ToList();
        }

        /// <summary>
        /// The grid's columns, whose sort arrows SetColumnInfo sets again after a new ItemsSource.
        /// </summary>
        public static List<DataGridColumn> GetColumnInfo(DataGrid grid)
        {
            return grid.Columns.ToList();
        }

        /// <summary>
        /// Shows the sort arrow of the sort description on the column whose header text is the
        /// header, and clears it on the others.
        /// </summary>
        public static void SetColumnInfo(DataGrid grid, List<DataGridColumn> columns, string header, SortDescription sortDescription)
        {
            foreach (DataGridColumn column in columns.Count > 0 ? columns : grid.Columns.ToList())
            {
                TextBlock text = column.Header as TextBlock;
                column.SortDirection = (text != null && text.Text == header) ? (ListSortDirection?)sortDescription.Direction : null;
            }
        }

        /// <summary>
        /// Sorts the grid's view by the sort descriptions.
        /// </summary>
        public static void SetSortInfo(DataGrid grid, List<SortDescription> sortInfo)
        {
            grid.Items.SortDescriptions.Clear();
            foreach (SortDescription sortDescription in sortInfo)
            {
                grid.Items.SortDescriptions.Add(sortDescription);
            }
            grid.Items.Refresh();
        }

        #endregion
    }
}
