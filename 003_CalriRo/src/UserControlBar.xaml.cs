/*
 * Runs the title bar's drop-down menu. Clicking the Down button opens its context menu, refreshes
 * each item's label from the main control's resource strings, and places the menu against the
 * button. Each menu item either forwards its click to the shared UserControlMain instance or opens
 * a window.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Security;
using System.Security.Permissions;


namespace CalriRo
{
	/// <summary>
	/// Interaction logic for UserControlBar.xaml
	/// </summary>
	public partial class UserControlBar : UserControl
	{
		public UserControlBar()
		{
			this.InitializeComponent();
		}
        private void ButtonDown_Click(object sender, RoutedEventArgs e)
        {
            Down.ContextMenu.IsOpen = true;

            // Labels are read again on every open, so a change to ResourceStrings shows the next
            // time the menu opens.
            Help.Header = UserControlMain.GetInstance().ResourceStrings["String_LabelHelp"].ToString();
            Maximize.Header = UserControlMain.GetInstance().ResourceStrings["String_LabelMaximize"].ToString();
            Settings.Header = UserControlMain.GetInstance().ResourceStrings["String_LabelSettings"].ToString();
            Logs.Header = UserControlMain.GetInstance().ResourceStrings["String_LabelLogsCalriRo"].ToString();
            About.Header = UserControlMain.GetInstance().ResourceStrings["String_LabelAboutCalriRo"].ToString();
            LogOut.Header = UserControlMain.GetInstance().ResourceStrings["String_LabelLogOut"].ToString();

            try
            {
                // The menu is already open, but these settings still set where it appears. The
                // rectangle runs from x -22 to x 302 at y 20 in Down's coordinates and has zero
                // height.
                Down.ContextMenu.Placement = PlacementMode.Relative;
                Down.ContextMenu.PlacementTarget = Down;
                Down.ContextMenu.PlacementRectangle = new Rect(
                    new Point(-22, 20),
                    new Point(302, 20)
                );
            }
            catch (Exception ex)
            {
                // A failure here is logged and swallowed, so the menu stays open with whatever
                // placement it already had.
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlBar_ButtonDown_Click",
                   "Exception occured while trying to set placement location for contextmenu",
                    "INNEREXCEPTION : " + ex.InnerException,
                    "STACKTRACE : " + ex.StackTrace
                    );
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // Forwards the same sender and arguments, so the main control's handler runs as if it
            // had been clicked itself.
            UserControlMain.GetInstance().Help_Click(sender,e);
        }

        private void Maximize_Click(object sender, RoutedEventArgs e)
        {
            UserControlMain.GetInstance().Maximize_Click(sender, e);
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            WindowSettingsGeneral w = WindowSettingsGeneral.Create();

            w.Show();

            // A minimized window would not be seen after Show, so it is brought back to Normal.
            if (w.WindowState == System.Windows.WindowState.Minimized)
                w.WindowState = System.Windows.WindowState.Normal;
        }

        private void LogOut_Click(object sender, RoutedEventArgs e)
        {
            // Opens the logout question; its Log Out button does the logout.
            if (UserControlMain.GetInstance().LogOutDropDown.IsAllowedToTrigger())
                UserControlMain.GetInstance().LogOutDropDown.SetLoginDropDownState(LoginDropDownState.ShowLogout);
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            // Each click opens a new, non-modal About window.
            new WindowAboutDialog().Show();
        }

        private void Logs_Click(object sender, RoutedEventArgs e)
        {
            // Forwards the click to the main control's Logs handler.
            UserControlMain.GetInstance().Logs_Click(sender, e);
        }

    }
}
