/*
 * Settings page for the user. Update writes the current values of the bridge number box, the
 * autologin checkbox, the unread-IM sound checkbox and the sound file path to their binding
 * sources, then saves the settings. Button_Click lets the user pick a single .wav file and puts
 * its path into the path box.
 */
namespace CalriRo
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public partial class UserControlSettingsUser : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalriRo.UserControlSettingsUser"/> class.
        /// </summary>
        public UserControlSettingsUser()
        {
            this.InitializeComponent();
        }

        public void Update()
        {
            // UpdateSource copies each control's current value to its bound source, so edits reach
            // the settings before Save persists them.
            BindingExpression bindext = tbBridgenumber.GetBindingExpression(TextBox.TextProperty);
            bindext.UpdateSource();
            bindext = cbAutologin.GetBindingExpression(CheckBox.IsCheckedProperty);
            bindext.UpdateSource();
            bindext = cbPlayUnreadIMNotification.GetBindingExpression(CheckBox.IsCheckedProperty);
            bindext.UpdateSource();
            bindext = IMNotificationFilePath.GetBindingExpression(TextBox.TextProperty);
            bindext.UpdateSource();
            TalriVia.Properties.Settings.Default.Save();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                // The filter uses OpenFileDialog's description|pattern format: localized text
                // followed by the .wav pattern.
                dlg.Filter = UserControlMain.GetInstance().ResourceStrings["String_WaveFileFilter"] + " (*.wav)|*.wav";
                dlg.Multiselect = false;
                dlg.ShowDialog();
                // A cancelled dialog leaves FileNames empty, so this check also covers cancel;
                // only the first name is used.
                if (dlg.FileNames.Length > 0)
                {
                    foreach (string fileName in dlg.FileNames)
                    {
                        IMNotificationFilePath.Text = fileName;
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure while browsing is logged through CalriRoLogger with the full
                // exception text, and the path box is left unchanged.
                UserControlMain.GetInstance().CalriRoLogger.LogError("Button_Click", "Exception while browsing for a sound file - " + ex.ToString());
            }
        }
    }
}
