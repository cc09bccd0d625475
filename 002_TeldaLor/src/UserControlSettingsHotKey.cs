/*
 * Shows the hotkeys held in MainWindow's HotkeyConfig and lets the user reassign them, speaking
 * control states and selections through queued text-to-speech prompts. When the control loads,
 * each config entry with a non-empty name is added to the list view. Selecting a row copies its
 * Control, Shift and key into the two checkboxes and the key combo, then speaks the combination.
 * The add button refuses a combination that another row already uses; otherwise it writes the
 * edited values into the matching config entry, replaces the row, saves the config and sets a
 * dirty flag. A later call to Update pushes the rows to MainWindow only while that flag is set,
 * and callers fill the key combo through AddKeyToCombo.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Threading;

namespace TeldaLor
{
    /// <summary>
    /// Interaction logic for UserControlSettingsHotKey.xaml
    /// </summary>
    public partial class UserControlSettingsHotKey : UserControl
    {
        /// <summary>
        /// Set by a successful btnAdd_Click and cleared by Update; it decides whether Update pushes
        /// any rows to MainWindow.
        /// </summary>
        private bool IsHotKeyDirty {get;set;}
        /// <summary>
        /// True between the combo's GotFocus and LostFocus. SpeakSelectedHotKeyChar speaks only
        /// while it is true, so a selection set in code while the combo lacks focus stays silent,
        /// such as the one made in lvHotKeys_SelectionChanged.
        /// </summary>
        private bool HotKeyComboFocused=false;
        /// <summary>
        /// Read through MainWindow.Instance on every access, so edits made through Config change
        /// the HotkeyConfig that MainWindow holds.
        /// </summary>
        internal HotkeyConfig Config
        {
            get { return MainWindow.Instance.HotkeyConfig; }
        }

        /// <summary>
        /// Key value Keys.None is listed as the localized "none" string instead of as a Keys value. Keys or
        /// strings already present are skipped, so repeated calls never add duplicates.
        /// </summary>
        public void AddKeyToCombo(System.Windows.Forms.Keys key)
        {
            if (key == System.Windows.Forms.Keys.None)
            {
                if (!cmbHotKeyChar.Items.Contains(ACAUtility.ResourceStrings["String_HotKeyNone"].ToString()))
                {
                    cmbHotKeyChar.Items.Add(ACAUtility.ResourceStrings["String_HotKeyNone"].ToString());
                }
            }
            else if (!cmbHotKeyChar.Items.Contains(key))
            {
                cmbHotKeyChar.Items.Add(key);
            }
        }
        public UserControlSettingsHotKey()
        {
            InitializeComponent();
            // The handlers are attached after InitializeComponent because the named controls exist
            // only once the XAML has been loaded.
            AddEventHandlers();
        }
        private void AddEventHandlers()
        {
            cbCtrl.Checked += new RoutedEventHandler(cbChecked);
            cbCtrl.Unchecked += new RoutedEventHandler(cbChecked);
            cbCtrl.GotFocus += new RoutedEventHandler(cbGotFocus);
            cbShft.Checked += new RoutedEventHandler(cbChecked);
            cbShft.Unchecked += new RoutedEventHandler(cbChecked);
            cbShft.GotFocus += new RoutedEventHandler(cbGotFocus);
            // The button's GotFocus goes to cbChecked, whose Button branch speaks the
            // update-hotkey prompt when the button receives focus.
            btnAdd.GotFocus += new RoutedEventHandler(cbChecked);
            cmbHotKeyChar.GotFocus += new RoutedEventHandler(cmbHotKeyChar_GotFocus);
            cmbHotKeyChar.LostFocus += new RoutedEventHandler(cmbHotKeyChar_LostFocus);
            cmbHotKeyChar.SelectionChanged += new SelectionChangedEventHandler(cmbHotKeyChar_SelectionChanged);
            // Registered with handledEventsToo set to true, so drag deltas from the column header
            // thumbs still reach Thumb_DragDelta after the header has handled them.
            lvHotKeys.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
        }
        /// <summary>
        /// Speaks the checkbox label followed by its checked or unchecked state. IsChecked must not
        /// be null here, because .Value throws on an indeterminate box.
        /// </summary>
        private void cbGotFocus(object sender, RoutedEventArgs e)
        {
            string Status = string.Empty;
            if (((CheckBox)sender).IsChecked.Value)
            {
                Status = ACAUtility.ResourceStrings["String_Checked"].ToString();
            }
            else
            {
                Status = ACAUtility.ResourceStrings["String_UnChecked"].ToString();
            }
            // The prompt is queued on the thread pool with ACAUtility.PromptLow as the callback,
            // so the handler returns at once while speech runs off the UI thread.
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(((CheckBox)sender).Content.ToString() + " " + Status, "Checkbox"));
        }

        /// <summary>
        /// Serves both the checkboxes' Checked and Unchecked events and the add button's GotFocus,
        /// and tells them apart by the sender's exact runtime type.
        /// </summary>
        private void cbChecked(object sender, RoutedEventArgs e)
        {
            if (sender.GetType() == typeof(System.Windows.Controls.CheckBox))
            {
                // Only a focused box is announced, so IsChecked changes made in code, as in
                // lvHotKeys_SelectionChanged, are not spoken. The label is left out because
                // cbGotFocus already spoke it.
                if (((CheckBox)sender).IsFocused)
                {
                    string Status = string.Empty;
                    if (((CheckBox)sender).IsChecked.Value)
                    {
                        Status = ACAUtility.ResourceStrings["String_Checked"].ToString();
                    }
                    else
                    {
                        Status = ACAUtility.ResourceStrings["String_UnChecked"].ToString();
                    }
                    ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(Status, "Checkbox"));
                }

            }
            if (sender.GetType() == typeof(System.Windows.Controls.Button))
            {
                ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_Update_Hotkey"].ToString(), "ScreenExit"));
            }
        }

        /// <summary>
        /// Marks the combo as focused before speaking, so selection changes made with the keyboard
        /// afterwards are announced by SpeakSelectedHotKeyChar.
        /// </summary>
        private void cmbHotKeyChar_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                HotKeyComboFocused = true;
                if (sender.GetType() == typeof(System.Windows.Controls.ComboBox))
                {
                    if (((ComboBox)sender).SelectedItem != null)
                    {
                        ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_Key"].ToString() + " " + ((ComboBox)sender).SelectedItem.ToString(), "Checkbox"));
                    }
                }
            }
            catch (Exception Err)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("cmbHotKeyChar_GotFocus", Err.ToString());
            }
        }

        private void cmbHotKeyChar_LostFocus(object sender, RoutedEventArgs e)
        {
            HotKeyComboFocused = false;
        }
        private void cmbHotKeyChar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SpeakSelectedHotKeyChar(sender);
        }

        /// <summary>
        /// Speaks the word for "key" plus the selected item, but only when the combo has focus and
        /// something is selected.
        /// </summary>
        private void SpeakSelectedHotKeyChar(object sender)
        {
            try
            {
                if (sender.GetType() == typeof(System.Windows.Controls.ComboBox))
                {
                    if (((ComboBox)sender).SelectedItem != null && HotKeyComboFocused)
                    {
                        ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_Key"].ToString() + " " + ((ComboBox)sender).SelectedItem.ToString(), "Checkbox"));
                    }
                }
            }
            catch (Exception Err)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("SpeakSelectedHotKeyChar", Err.ToString());
            }
        }

        /// <summary>
        /// Loads the selected row into the editors and announces it. For example, a row with
        /// Control true, Shift false and key F5 is spoken as String_ValueOf filled with the row
        /// name and the Control label followed by four spaces and F5.
        /// </summary>
        private void lvHotKeys_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (lvHotKeys.SelectedItem != null)
                {
                    cbCtrl.IsChecked = ((HotKeys)lvHotKeys.SelectedItem).Control;
                    cbShft.IsChecked = ((HotKeys)lvHotKeys.SelectedItem).Shift;
                    // A key character of Keys.None matches no combo item, so the next step selects index
                    // 0, where the "none" entry is expected to be.
                    cmbHotKeyChar.SelectedItem = MainWindow.Instance.ParseKey(((HotKeys)lvHotKeys.SelectedItem).Key);
                    if (MainWindow.Instance.ParseKey(((HotKeys)lvHotKeys.SelectedItem).Key) == System.Windows.Forms.Keys.None)
                    {
                        cmbHotKeyChar.SelectedIndex = 0;
                    }
                    string Control = cbCtrl.IsChecked.Value ? ACAUtility.ResourceStrings["String_LabelControl"].ToString() : "";
                    string Shift = cbShft.IsChecked.Value ? ACAUtility.ResourceStrings["String_LabelShift"].ToString() : "";
                    // If the combo ends up with no selection, SelectedItem.ToString throws here
                    // and the catch below logs the error instead of speaking.
                    ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS((string.Format(ACAUtility.ResourceStrings["String_ValueOf"].ToString(),
                        ((HotKeys)lvHotKeys.SelectedItem).Name,
                                Control + Shift + "    " + cmbHotKeyChar.SelectedItem.ToString())), "ScreenExit"));
                }
            }
            catch (Exception GenExp)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("lvHotKeys_SelectionChanged", GenExp.ToString());
            }
        }

        /// <summary>
        /// Builds one string from every named hotkey in the config rather than from the list view,
        /// and ends each entry with four spaces to separate it from the next. The string is spoken
        /// in a single direct PromptLow call on GaldeviaTTS rather than through the thread pool.
        /// </summary>
        public void PlayHotkeys()
        {
            string strTTS = string.Empty;
            try
            {
                foreach (HotKeys hotKey in Config.Hotkeys.Keys)
                {
                    if (hotKey.Name != null && hotKey.Name != "")
                    {
                        string Control = hotKey.Control ? ACAUtility.ResourceStrings["String_LabelControl"].ToString() : "";
                        string Shift = hotKey.Shift ? ACAUtility.ResourceStrings["String_LabelShift"].ToString() : "";
                        strTTS = strTTS + (string.Format(ACAUtility.ResourceStrings["String_ValueOf"].ToString(),
                                hotKey.Name,
                                Control + Shift + "    " + hotKey.Key.ToString() + "    "));
                    }
                }
                // When GaldeviaTTS is null, nothing is spoken and the built string is discarded.
                if (ACAUtility.GaldeviaTTS != null)
                {
                    ACAUtility.GaldeviaTTS.PromptLow(strTTS);
                }
            }
            catch (Exception GenExp)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("PlayHotkeys", GenExp.ToString());
            }
        }
        /// <summary>
        /// Pushes every row to MainWindow by its position in Config.Hotkeys.Keys, then clears the
        /// dirty flag whether or not anything was pushed.
        /// </summary>
        public void Update()
        {
            if (IsHotKeyDirty)
            {
                for (int i = 0; i < lvHotKeys.Items.Count; i++)
                {
                    // IndexOf finds each row's position in Config.Hotkeys.Keys. UserControl_Loaded
                    // added the rows from that list but skipped some entries, so a row's list
                    // position can differ from its config position.
                    MainWindow.Instance.ConfigureHotKey(Config.Hotkeys.Keys.IndexOf((HotKeys)lvHotKeys.Items[i]), (HotKeys)lvHotKeys.Items[i]);
                }
            }
            IsHotKeyDirty = false; 

        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected, the click changes nothing.
            if (lvHotKeys.SelectedItem != null)
            {
                // Genric check for HotKey conflicts in ACA
                string ACA_Key = cmbHotKeyChar.SelectedItem.ToString();
                // A null checkbox state counts as false, the same way the values are stored
                // further below.
                bool ACA_Control = cbCtrl.IsChecked ?? false;
                bool ACA_Shift = cbShft.IsChecked ?? false;
                for (int i = 0; i < lvHotKeys.Items.Count; i++)
                {
                    // do not check already selected row for hot key conflict, skip this iteration.
                    if (i != lvHotKeys.SelectedIndex)
                    {
                        string Config_Key = ((HotKeys)lvHotKeys.Items[i]).Key;
                        bool Config_Control = ((HotKeys)lvHotKeys.Items[i]).Control;
                        bool Config_Shift = ((HotKeys)lvHotKeys.Items[i]).Shift;
                        // A conflict needs the key text, Control and Shift to all match another
                        // row, and rows whose key is the "none" string never conflict, so several
                        // actions can stay unassigned. For example, setting row 2 to Ctrl+F5 while
                        // row 0 holds Ctrl+F5 notifies, logs and returns with nothing changed.
                        if (ACA_Key.Equals(Config_Key) && ACA_Control == Config_Control && ACA_Shift == Config_Shift && !ACA_Key.Equals(ACAUtility.ResourceStrings["String_HotKeyNone"].ToString()))
                        {
                            // Client may be null, in which case no notification is sent but the
                            // error is still logged.
                            if (MainWindow.Instance.Client != null)
                            {
                                MainWindow.Instance.Client.Notify(ACAUtility.ResourceStrings["String_Hotkey_Error"].ToString(), "ScreenExit");
                            }
                            MainWindow.Instance.TeldaLorLogger.LogError("UpdateHotKey", ACAUtility.ResourceStrings["String_Hotkey_Error"].ToString());
                            return;
                        }
                    }
                }
                // The selected row is located in Config.Hotkeys.Keys by reference, because the
                // loader skips some entries and list positions can differ from config positions.
                int _index = lvHotKeys.SelectedIndex;
                int _keyIndex = Config.Hotkeys.Keys.IndexOf((HotKeys)lvHotKeys.SelectedItem);
                // The combo item's ToString is stored, so a Keys value is kept as its enum name
                // and the "none" entry as its localized string.
                Config.Hotkeys.Keys[_keyIndex].Key = cmbHotKeyChar.SelectedItem.ToString();
                Config.Hotkeys.Keys[_keyIndex].Control = cbCtrl.IsChecked ?? false;
                Config.Hotkeys.Keys[_keyIndex].Shift = cbShft.IsChecked ?? false;
                if (((HotKeys)lvHotKeys.SelectedItem).Name.Equals(ACAUtility.ResourceStrings["String_HotKeyNone"].ToString()))
                {
                    Config.Hotkeys.Keys[_keyIndex].Name = ACAUtility.ResourceStrings["String_HotKeyNone"].ToString();
                }
                else
                {
                    Config.Hotkeys.Keys[_keyIndex].Name = ((HotKeys)lvHotKeys.SelectedItem).Name;
                }
                // Removing the row and inserting the config entry at the same index refreshes what
                // the list view displays for that row.
                lvHotKeys.Items.RemoveAt(_index);
                lvHotKeys.Items.Insert(_index, Config.Hotkeys.Keys[_keyIndex]);
                // The config is saved straight away, while MainWindow's own hotkey setup changes
                // only when Update runs.
                Config.Save();
                IsHotKeyDirty = true;
            }
        }
        /// <summary>
        /// Adds each config entry that is non-null and has a non-empty name; the skipped entries
        /// are why list positions and config positions can differ. Each Loaded event appends rows
        /// without clearing the list first.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (HotKeys hotKey in MainWindow.Instance.HotkeyConfig.Hotkeys.Keys)
                {
                    if (hotKey != null && hotKey.Name != null && hotKey.Name != "")
                    {
                        if (hotKey.Key.Equals(ACAUtility.ResourceStrings["String_HotKeyNone"].ToString()))
                        {
                            hotKey.Key = ACAUtility.ResourceStrings["String_HotKeyNone"].ToString();
                        }
                        lvHotKeys.Items.Add(hotKey);
                    }
                }
            }
            catch (Exception Err)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("UserControl_Loaded", Err.ToString());
            }
        }

        /// <summary>
        /// Keeps a GridView column from staying narrower than 50. For example, dragging a column
        /// down to 32 sets its width back to 50.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                Thumb t = e.OriginalSource as Thumb;
                // A null Thumb throws here; the exception is caught and only its message is
                // logged.
                GridViewColumnHeader h = t.TemplatedParent as GridViewColumnHeader;
                if (h != null)
                {
                    if (h.Column.ActualWidth < 50)
                    {
                        h.Column.Width = 50;
                    }
                }
            }
            catch (Exception Err)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("lvHotKeys_Thumb_DragDelta", Err.Message);
            }
        }
    }
}
