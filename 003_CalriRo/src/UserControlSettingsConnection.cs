/*
 * Settings panel for the application server connection: Update copies the address, port and
 * secure-mode controls into their bound sources and then saves the application settings, while
 * toggling secure mode after the panel has loaded shows an information message.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlSettingsConnection.xaml
    /// </summary>
    public partial class UserControlSettingsConnection : UserControl
    {
        public UserControlSettingsConnection()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Call after editing so the controls' current values reach the bound settings; only then
        /// does Save persist them.
        /// </summary>
        public void Update()
        {
            System.Windows.Data.BindingExpression be = tbApplicationServerAddress.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbApplicationServerPort.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = cbSecureMode.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            // Save runs last, so it writes the values the three UpdateSource calls just pushed.
            TalriVia.Properties.Settings.Default.Save();
        }

        private void cbSecureMode_Checked(object sender, RoutedEventArgs e)
        {
            // A null IsChecked (indeterminate) or a change made before the control is loaded shows
            // no message.
            if (cbSecureMode.IsChecked != null && cbSecureMode.IsLoaded)
            {
                // True selects the secure-mode message and false the unsecure one, both titled
                // with the program name resource.
                if (cbSecureMode.IsChecked.Value)
                    System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_MessageSecureMode"].ToString(),
                        UserControlMain.GetInstance().ResourceStrings["String_ProgramName"].ToString(),
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Information);
                else
                    System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_MessageUnSecureMode"].ToString(),
                        UserControlMain.GetInstance().ResourceStrings["String_ProgramName"].ToString(),
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Information);
            }
        }
    }
}
