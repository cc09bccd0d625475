/*
 * Toggles the general settings window from a settings button: a click opens a new window when none
 * exists, restores it when minimized, and otherwise closes it.
 */
namespace CalriRo {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for UserControlSettingsIcon.xaml
    /// </summary>

    public partial class UserControlSettingsIcon
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public UserControlSettingsIcon()
        {
            InitializeComponent();
        }

        private void ButtonSettings_Click(object sender, RoutedEventArgs e)
        {
            WindowSettingsGeneral form = WindowSettingsGeneral.GetInstance();
            if (form == null)
            {
                form = WindowSettingsGeneral.Create();
                form.Show();
                return;
            }
            // A minimized window is restored rather than closed, so the first click on it brings
            // it back.
            if (form.WindowState == System.Windows.WindowState.Minimized)
            {
                form.WindowState = System.Windows.WindowState.Normal;
                return;
            }
            // A visible, non-minimized window is closed.
            form.Close();
        }
    }
}
