/*
 * Dialog for naming a personal directory group, either creating a new one or renaming the group
 * passed in, depending on ActionMode. The constructor pre-fills the name box from the given group.
 * The OK button and Enter in the name box both run UpdateGroup. UpdateGroup checks the name
 * against existing and reserved names, then sends it to the adapter's add or modify call. The
 * window closes only when UpdateGroup returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using Galdevia.OnexPAdapter;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for WindowDirectoryGroup.xaml
    /// </summary>
    public partial class WindowDirectoryGroup : Window
    {
        public ActionType ActionMode
        {
            set { _actionMode = value; }
            get { return _actionMode; }
        }
        /// <summary>
        /// Defaults to Update; the constructor overwrites it with its action argument.
        /// </summary>
        private ActionType _actionMode = ActionType.Update;
        /// <summary>
        /// Group being renamed in Update mode; the constructor accepts null here.
        /// </summary>
        private directoryContactGroup grp = null;

        public WindowDirectoryGroup(directoryContactGroup gp, ActionType action)
        {
            InitializeComponent();
            // Insert code required on object creation below this point.
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            grp = gp;
            ActionMode = action;
            if (gp != null && !string.IsNullOrEmpty(gp.groupName))
            {
                NameTextBox.Text = gp.groupName;
            }
            // OK starts enabled only when a name was pre-filled.
            ButtonOk.IsEnabled = !String.IsNullOrEmpty(NameTextBox.Text);
            // Makes bindings in the XAML resolve against this window's own properties.
            this.DataContext = this;
            NameTextBox.Focus();
        }

        /// <summary>
        /// Close button click event handler.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            if (UpdateGroup())
            {
                this.Close();
            }
        }
        /// <summary>
        /// Returns true after handing the group to the adapter. Returns false when the name is
        /// empty, clashes with another name, or an exception is thrown; callers close the window
        /// only on true.
        /// </summary>
        private bool UpdateGroup()
        {
            try
            {
                if (!string.IsNullOrEmpty(NameTextBox.Text))
                {

                    foreach (ContactGroup cGp in UserControlMain.GetInstance().DirectoryService.DirectoryGroups)
                    {
                        // Rejects a name equal to an existing directory group's name, the
                        // localized String_Group_All text, or "Outlook"; the first clash shows an
                        // error box and stops.
                        if (cGp.DirectoryGroup.groupName == NameTextBox.Text || NameTextBox.Text == UserControlMain.GetInstance().ResourceStrings["String_Group_All"].ToString() || NameTextBox.Text == "Outlook")
                        {
                            System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_MsgGroupNameExists"].ToString(), "Galdevia IP Office Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }

                    if (_actionMode == ActionType.Add)
                    {
                        // create group section
                        personalDirectoryGroup group = new personalDirectoryGroup();
                        // A new personal group wraps a fresh directory group that carries only the
                        // typed name.
                        group.group = new directoryContactGroup();
                        group.group.groupName = NameTextBox.Text;
                        UserControlMain.GetInstance().Adapter.AddPersonalContactGroup(group);
                    }
                    else if (_actionMode == ActionType.Update)
                    {
                        // modify group section
                        grp.groupName = NameTextBox.Text;
                        // grp was renamed just above, before the adapter call, so the caller's
                        // object holds the new name even if the adapter call throws.
                        personalDirectoryGroup group = new personalDirectoryGroup();
                        group.group = grp;
                        UserControlMain.GetInstance().Adapter.ModifyPersonalContactGroup(group);
                    }
                    return true;

                }
                return false;
            }
            catch (Exception ex)
            { 
                // Logs the inner exception and stack trace; returning false keeps the dialog open.
                UserControlMain.GetInstance().CalriRoLogger.LogError("UpdateGroup", "Exception occured while performing group operation.", new Object[] { "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace });
                return false;
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CustomBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be moved by dragging the custom background with the left button.
            this.DragMove();
        }
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return is intercepted here but triggers nothing; saving on Enter happens in
            // NameTextBox_PreviewKeyDown.
            switch (e.Key)
            {
                case Key.Return:
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
        }

        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only names also disable OK; the IsNullOrWhiteSpace test covers the empty
            // case too.
            ButtonOk.IsEnabled = (!String.IsNullOrEmpty(NameTextBox.Text) && !String.IsNullOrWhiteSpace(NameTextBox.Text));
        }

        private void NameTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marking the key handled stops Enter from reaching later handlers; it then takes
                // the same save path as OK.
                e.Handled = true;
                if (UpdateGroup())
                {
                    this.Close();
                }
            }
        }

    }
}
