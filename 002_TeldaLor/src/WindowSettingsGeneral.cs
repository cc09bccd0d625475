/*
 * Runs a single settings window that hosts several settings pages, with a list box choosing which
 * page is visible. Create sets the static instance and Window_Closed clears it, so repeated Create
 * calls return the open window instead of building another. OK calls each page's Update, then
 * builds a config through MainWindow.Instance, applies it and closes. Focus changes, and closing,
 * queue spoken prompts on the thread pool through ACAUtility.PromptLow with a MessageTTS payload.
 */
using TeldaLor.Controls;
using DesktopIntegration.Adapter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TeldaLor.Properties;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace TeldaLor
{
    public partial class WindowSettingsGeneral
    {
        /// <summary>
        /// Non-null only between a successful Create and Window_Closed, so GetInstance returns null
        /// while no settings window exists.
        /// </summary>
        private static WindowSettingsGeneral instance = null;
        /// <summary>
        /// Assigned only when Create builds a new window.
        /// </summary>
        private static MainWindow ownerWindow = null;

        public static WindowSettingsGeneral GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Create does not show the window; ShowSettingsPresence does that. Any exception,
        /// including the InvalidCastException raised when owner is not a MainWindow, makes Create
        /// return null.
        /// </summary>
        public static WindowSettingsGeneral Create(System.Windows.Window owner)
        {
            try
            {
                if (instance == null)
                {
                    ownerWindow = (MainWindow)owner;
                    instance = new WindowSettingsGeneral();
                    instance.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    
                }

                // Runs for both a new and an existing instance, so a repeated Create moves
                // keyboard focus to the open window.
                instance.Focus();
                return instance;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Show is non-modal, so this returns at once and the window lives until Close.
        /// </summary>
        public void ShowSettingsPresence()
        {
            Show();
        }

        public void PlayHotkeys()
        {
            SettingsHotKey.PlayHotkeys();
        }



        public void LoginStateChanged()
        {
            ValidatePhoneSettings();
        }

        public void PortalLoginStateChanged(bool bLoggedIn)
        {
        }

        public void TuningWizardCompleted()
        {
        }
        /// <summary>
        /// The constructor is private, so callers must go through Create. The hotkey combo is
        /// filled in the dictionary's value order, starting with None.
        /// </summary>
        private WindowSettingsGeneral()
        {            
            InitializeComponent();
            Dictionary<string, System.Windows.Forms.Keys> keyDict = PopulateKeysDict();
            foreach (System.Windows.Forms.Keys key in keyDict.Values)
            {
                SettingsHotKey.AddKeyToCombo(key);
            }
            // OK and Cancel speak their own Content. Close speaks a resource string instead.
            ButtonOk.GotFocus += Button_GotFocus;
            ButtonCancel.GotFocus += Button_GotFocus;
            ButtonClose.GotFocus += ButtonClose_GotFocus;
        }

        private void Button_GotFocus(object sender, RoutedEventArgs e)
        {
            // Reads the button text on the UI thread, then lets PromptLow run on a pool thread so
            // speech does not block the UI.
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS((((Button)sender).Content).ToString(), "ScreenExit"));
        }

        private void ButtonClose_GotFocus(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_ButtonClose"].ToString(), "ScreenExit"));
        }
        /// <summary>
        /// Maps display text to Keys in this order: the localized "none" entry, then A–Z, then 0–9,
        /// then F-keys. Add throws if the localized "none" text equals one of the later names.
        /// </summary>
        private Dictionary<string, System.Windows.Forms.Keys> PopulateKeysDict()
        {            
            Dictionary<string, System.Windows.Forms.Keys> keys = new Dictionary<string, System.Windows.Forms.Keys>();
            keys.Add(ACAUtility.ResourceStrings["String_HotKeyNone"].ToString(), System.Windows.Forms.Keys.None);

            int startIndex = (int)System.Windows.Forms.Keys.A; // 'A'
            string alphaString = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            for (int i = 0; i < alphaString.Length; i++)
            {
                // Keys.A to Keys.Z are consecutive values, so adding the offset works. Example:
                // i=2 gives "C", which maps to Keys.A+2, that is Keys.C.
                keys.Add(alphaString[i].ToString(), (System.Windows.Forms.Keys)(startIndex + i));
            }

            int startNum = (int)System.Windows.Forms.Keys.D0; // '0'
            for (int i = 0; i < 10; i++)
            {
                // Example: i=7 gives "7", which maps to Keys.D0+7, that is Keys.D7, the top-row
                // digit rather than the numpad key.
                keys.Add(i.ToString(), (System.Windows.Forms.Keys)(startNum + i));
            }

            int startf = (int)System.Windows.Forms.Keys.F1; // 'F1'
            // i runs from 1 to 11, giving F1 through F11. Example: i=3 gives "F3", which maps to
            // Keys.F1+2, that is Keys.F3.
            for (int i = 1; i < 12; i++)
            {
                keys.Add("F" + i.ToString(), (System.Windows.Forms.Keys)(startf + (i - 1)));                
            }

            return keys;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// OK, Cancel and Close all end in Close, so each path clears the instance and speaks the
        /// closing prompt.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            instance = null;
            PlayClose();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {

        }

        private bool ValidateSettings()
        {
            return true;
        }

        /// <summary>
        /// Each page's Update runs first, and the config below is read from Settings.Default
        /// afterwards.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // If any Update throws, the config is neither built nor applied and the window stays
            // open.
            SettingsConnectionHotKey.Update();
            SettingsHotKey.Update();
            SettingsScreenPopping.Update();
            SettingsLogging.Update();
            SettingsDialingRules.Update();
            SettingsTTS.Update();
            VocalizationSelection.Update();

            var config = MainWindow.Instance.CreateConfig();
            MainWindow.Instance.UpdateConfig(config);
            Close();
        }

        /// <summary>
        /// Closes without calling any page's Update.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void PlayClose()
        {
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_Settings_Closed"].ToString(), "ScreenExit"));
        }

        /// <summary>
        /// SelectionChanged can fire while the markup is still loading, before the page fields are
        /// assigned, so the handler returns until they exist.
        /// </summary>
        private void ListBoxSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SettingsConnectionHotKey == null)
                return;

            // Every page is hidden first, then at most one is shown. A selection that matches no
            // item leaves all pages hidden.
            SettingsConnectionHotKey.Visibility = Visibility.Hidden;
            SettingsScreenPopping.Visibility = Visibility.Hidden;
            SettingsHotKey.Visibility = Visibility.Hidden;
            SettingsLogging.Visibility = Visibility.Hidden;
            SettingsDialingRules.Visibility = Visibility.Hidden;
            SettingsTTS.Visibility = Visibility.Hidden;
            VocalizationSelection.Visibility = Visibility.Hidden;

            ListBoxItem item = (ListBoxItem)ListBoxSettings.SelectedItem;
            if (item == ListBoxItemConnectionHotKey)
            {
                SettingsConnectionHotKey.Visibility = Visibility.Visible;
            }
            else if (item == ListBoxItemScreenPopping)
            {
                SettingsScreenPopping.Visibility = Visibility.Visible;
            }
            else if (item == ListBoxItemHotKey)
            {
                SettingsHotKey.Visibility = Visibility.Visible;
            }
            else if (item == ListBoxItemLogging)
            {
                SettingsLogging.Visibility = Visibility.Visible;
            }
            else if (item == ListBoxItemDialingRules)
            {
                SettingsDialingRules.Visibility = Visibility.Visible;
            }
            else if (item == ListBoxItemTTS)
            {
                SettingsTTS.Visibility = Visibility.Visible;
            }
            else if (item == LBIVocalizationSetting)
            {
                VocalizationSelection.Visibility = Visibility.Visible;
            }
        }
        
        
        private void CustomBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// F1 opens the same help as the help button.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {
                OpenHelp();
            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ValidatePhoneSettings();

            // Selecting the first item fires SelectionChanged, which shows the connection hotkey
            // page. Focus is moved only if the item lacks it, and gaining focus speaks its label.
            ListBoxItemConnectionHotKey.IsSelected = true;
            if (!ListBoxItemConnectionHotKey.IsFocused)
            {
                ListBoxItemConnectionHotKey.Focus();
            }
        }


        private void ValidatePhoneSettings()
        {
            
        }


        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            OpenHelp();
        }

        private void OpenHelp()
        {
        }


        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }
        
        private void ListBoxItemConnectionHotKey_GotFocus(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = (ListBoxItem) sender;
            if (item != null)
            {
                // The item's Content is cast to TextBlock, and its Text is spoken.
                ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(((TextBlock)item.Content).Text, "ScreenExit"));
            }
        }

        private void SettingsConnectionHotKey_OnPasswordChange()
        {
            // Changing the password commits every page and closes the window, just as OK does. The
            // null arguments are harmless because ButtonOk_Click does not read them.
            ButtonOk_Click(null, null);
        }
    }
}
