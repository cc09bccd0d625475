/*
 * Runs a settings dialog as one shared window. Create builds it once and centers it on screen,
 * GetInstance returns the current window or null, and Window_Closed clears the shared reference so
 * that a later Create builds a new window. The constructor borrows string resources from the main
 * panel. It shows the Profiles entry only when the user is logged in, and asks for a greeting
 * snapshot if none is cached. Choosing a list entry hides every settings page except the matching
 * one. OK saves each page in a fixed order and closes the dialog only if the profiles page saves
 * successfully.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for WindowSettingsGeneral.xaml
    /// </summary>
    public partial class WindowSettingsGeneral : Window
    {

         #region Private Fields
              /// <summary>
              /// Refers to the one open settings window. It is null before the first Create and
              /// again after the window closes.
              /// </summary>
              static private WindowSettingsGeneral instance;
          #endregion

        #region Public Methods
              static public WindowSettingsGeneral GetInstance()
              {
                  // Returns null when no window is open, so callers must check the result; unlike
                  // Create, it never builds a window.
                  return WindowSettingsGeneral.instance;
              }

              static public WindowSettingsGeneral Create()
              {
                  // A second Create while the window is open returns that same window, so the
                  // user's unsaved edits on its pages stay in place.
                  if (WindowSettingsGeneral.instance == null)
                  {
                      WindowSettingsGeneral.instance = new WindowSettingsGeneral();
                      WindowSettingsGeneral.instance.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

                  }
                
                  return WindowSettingsGeneral.instance;
              }

              public void ShowSettingsPresence()
              {
                  // Show is non-modal and returns at once, so the caller keeps running while the
                  // dialog is open.
                  this.Show();
              }

              public void LoginStateChanged()
              {
              }

              public void PortalLoginStateChanged(bool bLoggedIn)
              {
              }

              public void TuningWizardCompleted()
              {
              }
          #endregion

        #region Constructor
              private WindowSettingsGeneral()
              {
                  InitializeComponent();
                  // Outlook hosts no WPF application, so the pages take the strings from the panel.
                  this.Resources.MergedDictionaries.Add(UserControlMain.GetInstance().ResourceStrings);
                  // The login state is read once, while the window is built, so the Profiles entry
                  // reflects the state at that moment.
                  if (UserControlMain.isLoggedIn)
                  {
                      // The adapter is asked for a snapshot only when logged in and no greetings
                      // are cached; an existing cache is left as it is.
                      if (UserControlMain.GetInstance().greetings == null)
                      {
                          UserControlMain.GetInstance().Adapter.GetGreetingSnapshot();
                      }

                      this.ListBoxItemProfiles.Visibility = Visibility.Visible;
                  }
                  else
                  {
                      // Collapsed hides the entry and frees its space, so the profiles page cannot
                      // be reached while logged out.
                      this.ListBoxItemProfiles.Visibility = Visibility.Collapsed;
                  }
              }
          #endregion

        #region Event Handlers

              private void ButtonClose_Click(object sender, RoutedEventArgs e)
              {
                  // Closing the window raises Closed, where the shared reference is cleared.
                  this.Close();
              }

              private void Window_Closed(object sender, System.EventArgs e)
              {
                  // A WPF window cannot be shown again after it closes, so dropping the reference
                  // makes the next Create build a fresh window.
                  WindowSettingsGeneral.instance = null;
              }

              private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
              {
              }
          #endregion
        #region Internal Methods

              private bool ValidateSettings()
              {
                  return true;
              }
          #endregion

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // The results of these five Update calls are not checked; only the profiles page
            // decides whether the dialog closes.
            this.SettingsConnection.Update();
            this.SettingsUser.Update();
            this.SettingsLogging.Update();
            this.SettingsDialingRules.Update();
            this.SettingsOutlook.Update();
            // This runs after the connection page has saved, so the login window's server
            // drop-down picks up the new server details.
            UserControlMain.GetInstance().LoginWindow.LogInDropDown.UpdateServerInformation();

            // Runs last, after the other pages and the server drop-down are already saved, so
            // a profile failure leaves those saved changes in place while the dialog stays open.
            bool profileSuccess = this.SettingsProfiles.Update();
            if (profileSuccess == true)
            {
                Close();
            }
            else
            {
                // Selecting the Profiles entry brings the profiles page into view before focus
                // moves to the fields that failed.
                this.ListBoxItemProfiles.IsSelected = true;
                this.SettingsProfiles.ApplyFocusOnErrors();
            }     
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CustomBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button held down, which this event guarantees; it lets
            // the user move the window by its custom background.
            this.DragMove();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 and the Help button both go through OpenHelp, so help behaves the same either
            // way.
            if (e.Key == Key.F1)
            {
               this.OpenHelp();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting Connection raises its Selected handler, so the connection page is the one
            // visible when the window first appears.
            this.ListBoxItemConnection.IsSelected = true;
        }

        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            this.OpenHelp();
        }

        private void OpenHelp()
        {
       
        }
        //Keep the Connection Settings up to date with what is selected in the ListBox Settings
        private void ListBoxItemConnection_Selected(object sender, RoutedEventArgs e)
        {
            // Each of the six Selected handlers hides the other five pages and shows its own, so
            // only one page is visible at a time. A new page needs a hiding line in every handler.
            this.SettingsUser.Visibility = Visibility.Collapsed;
            this.SettingsLogging.Visibility = Visibility.Collapsed;
            this.SettingsDialingRules.Visibility = Visibility.Collapsed;
            this.SettingsProfiles.Visibility = Visibility.Collapsed;
            this.SettingsOutlook.Visibility = Visibility.Collapsed;

            this.SettingsConnection.Visibility = Visibility.Visible;
            
        }

        //Keep the User Setting up to date with what is selected in the ListBox Settings
        private void ListBoxItemUser_Selected(object sender, RoutedEventArgs e)
        {
            this.SettingsConnection.Visibility = Visibility.Collapsed;
            this.SettingsLogging.Visibility = Visibility.Collapsed;
            this.SettingsDialingRules.Visibility = Visibility.Collapsed;
            this.SettingsProfiles.Visibility = Visibility.Collapsed;
            this.SettingsOutlook.Visibility = Visibility.Collapsed;

            this.SettingsUser.Visibility = Visibility.Visible;
           
        }

        //Keep the Logging Setting up to date with what is selected in the ListBox Settings
        private void ListBoxItemLogging_Selected(object sender, RoutedEventArgs e)
        {
            this.SettingsUser.Visibility = Visibility.Collapsed;
            this.SettingsConnection.Visibility = Visibility.Collapsed;
            this.SettingsDialingRules.Visibility = Visibility.Collapsed;
            this.SettingsProfiles.Visibility = Visibility.Collapsed;
            this.SettingsOutlook.Visibility = Visibility.Collapsed;

            this.SettingsLogging.Visibility = Visibility.Visible;
        }

        private void ListBoxItemDialingRules_Selected(object sender, RoutedEventArgs e)
        {
            this.SettingsUser.Visibility = Visibility.Collapsed;
            this.SettingsConnection.Visibility = Visibility.Collapsed;
            this.SettingsLogging.Visibility = Visibility.Collapsed;
            this.SettingsProfiles.Visibility = Visibility.Collapsed;
            this.SettingsOutlook.Visibility = Visibility.Collapsed;

            this.SettingsDialingRules.Visibility = Visibility.Visible;
        }

        private void ListBoxItemProfiles_Selected(object sender, RoutedEventArgs e)
        {
            // Profiles load each time this entry is selected, before the page becomes visible.
            this.SettingsProfiles.LoadUserProfiles();
            this.SettingsUser.Visibility = Visibility.Collapsed;
            this.SettingsConnection.Visibility = Visibility.Collapsed;
            this.SettingsLogging.Visibility = Visibility.Collapsed;
            this.SettingsDialingRules.Visibility = Visibility.Collapsed;
            this.SettingsOutlook.Visibility = Visibility.Collapsed;

            this.SettingsProfiles.Visibility = Visibility.Visible;
        }
        private void ListBoxItemOutlookIntegration_Selected(object sender, RoutedEventArgs e)
        {
            this.SettingsUser.Visibility = Visibility.Collapsed;
            this.SettingsConnection.Visibility = Visibility.Collapsed;
            this.SettingsLogging.Visibility = Visibility.Collapsed;
            this.SettingsDialingRules.Visibility = Visibility.Collapsed;
            this.SettingsProfiles.Visibility = Visibility.Collapsed;

            // This follows the same pattern as the other handlers: the other five pages are hidden
            // first, then the Outlook page is shown.
            this.SettingsOutlook.Visibility = Visibility.Visible;
        }
    }
}
