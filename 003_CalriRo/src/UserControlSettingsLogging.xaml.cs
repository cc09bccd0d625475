/*
 * Logging settings panel that keeps the shared logger from UserControlMain.GetInstance() in step
 * with its controls and the stored application settings. On construction it fills the duration
 * list with localized names, reads the saved duration into the logger and selects the matching
 * entry, then copies the size box and both checkboxes into the logger. Update runs later to push
 * control values back through their bindings, save the settings and refresh the logger. A
 * text-input filter lets only digits into the size box.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Galdevia.IPOffice;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlSettingsLogging.xaml
    /// </summary>
    public partial class UserControlSettingsLogging : UserControl
    {
        /// <summary>
        /// The duration list is filled before the logger is read, because
        /// PopulateMaxLogDurationOptions also sets the logger's MaxLogDuration.
        /// </summary>
        public UserControlSettingsLogging()
        {
            this.InitializeComponent();
            PopulateMaxLogDurationOptions();

            if (UserControlMain.GetInstance().CalriRoLogger != null)
            {
                int maxLogSize = 5120;
                // If the text doesn't parse, TryParse writes 0 into maxLogSize, so the logger gets
                // either the parsed number or 0.
                int.TryParse(txtMaxLogSize.Text, out maxLogSize);
                UserControlMain.GetInstance().CalriRoLogger.MaxLogSize = maxLogSize;
            }

            if (this.cbEnableLogging != null && this.cbEnableEventLogging != null)
            {
                // The logger is not null-checked here. If CalriRoLogger is null this line throws,
                // even though the size block above skips that case.
                UserControlMain.GetInstance().CalriRoLogger.DebugloggingEnabled = cbEnableLogging.IsChecked.Value;

                if (UserControlMain.GetInstance().CalriRoLogger.DebugloggingEnabled)
                {
                    // The handlers are called directly so that grdLoggingDetails is enabled or
                    // disabled to match the checkbox at construction, not only after a user
                    // toggles it.
                    cbEnableLogging_Checked(this, new RoutedEventArgs());
                }
                else
                {
                    cbEnableLogging_Unchecked(this, new RoutedEventArgs());
                }

                UserControlMain.GetInstance().CalriRoLogger.EventLoggingEnabled = cbEnableEventLogging.IsChecked.Value;
            }
        }

        /// <summary>
        /// Builds seven items whose Content is a localized label and whose Tag is a fixed key; the
        /// Tag is what gets compared and stored, so the labels can change by language without
        /// breaking the match.
        /// </summary>
        private void PopulateMaxLogDurationOptions()
        {
            if (this.cmbMaxLogDuration != null)
            {
                try
                {
                    cmbMaxLogDuration.Items.Clear();
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem { Content = UserControlMain.GetInstance().ResourceStrings["String_Minute"].ToString(), Tag = "Minute" });
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem { Content = UserControlMain.GetInstance().ResourceStrings["String_Hour"].ToString(), Tag = "Hour" });
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem { Content = UserControlMain.GetInstance().ResourceStrings["String_Day"].ToString(), Tag = "Day" });
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem { Content = UserControlMain.GetInstance().ResourceStrings["String_Week"].ToString(), Tag = "Week" });
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem { Content = UserControlMain.GetInstance().ResourceStrings["String_Month"].ToString(), Tag = "Month" });
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem { Content = UserControlMain.GetInstance().ResourceStrings["String_Year"].ToString(), Tag = "Year" });
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem { Content = UserControlMain.GetInstance().ResourceStrings["String_Midnight"].ToString(), Tag = "Midnight" });

                    // "Week" is used only if reading the setting throws; any string read
                    // successfully replaces it.
                    string durationString = "Week";

                    try
                    {
                        durationString = TalriVia.Properties.Settings.Default["MaxLogDuration"].ToString();
                        // Only the text after the first colon is kept, trimmed: "X: Day" gives
                        // "Day", while a plain "Day" with no colon is used as it stands.
                        String[] strSplit = TalriVia.Properties.Settings.Default["MaxLogDuration"].ToString().Split(new Char[] { ':' });
                        if (strSplit.Length > 1)
                        {
                            durationString = (strSplit[1]).Trim();
                        }
                    }
                    catch (Exception ex)
                    {
                       Console.WriteLine(ex.ToString());
                    }

                    UserControlMain.GetInstance().CalriRoLogger.MaxLogDuration = durationString;

                    // Selects the item whose Tag equals the logger's duration; if no Tag matches,
                    // the combo box is left with no selection.
                    foreach (ComboBoxItem item in cmbMaxLogDuration.Items)
                    {
                        if (item.Tag != null && item.Tag.ToString() == UserControlMain.GetInstance().CalriRoLogger.MaxLogDuration)
                        {
                            this.cmbMaxLogDuration.SelectedItem = item;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                  Console.WriteLine(ex.ToString());
                }
            }
        }
        
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Writes the current control values into their bound sources before saving the settings,
        /// so the save holds what the user entered. It then copies the same values into the logger.
        /// </summary>
        public void Update()
        {
            try
            {
                // If any of these controls has no binding, GetBindingExpression returns null and
                // the call throws into the outer catch, which skips every later step.
                System.Windows.Data.BindingExpression be = this.txtMaxLogSize.GetBindingExpression(TextBox.TextProperty);
                be.UpdateSource();
                be = this.cmbMaxLogDuration.GetBindingExpression(ComboBox.SelectedItemProperty);
                be.UpdateSource();
                be = this.cbEnableLogging.GetBindingExpression(CheckBox.IsCheckedProperty);
                be.UpdateSource();
                be = this.cbEnableEventLogging.GetBindingExpression(CheckBox.IsCheckedProperty);
                be.UpdateSource();


                // An empty LocalPort is stored as "0" before saving.
                if (TalriVia.Properties.Settings.Default["LocalPort"].ToString() == string.Empty)
                {
                    TalriVia.Properties.Settings.Default["LocalPort"] = "0";
                }
                // MaxLogDuration is set from the tag below and saved again there.
                TalriVia.Properties.Settings.Default.Save();

                UserControlMain.GetInstance().CalriRoLogger.DebugloggingEnabled = cbEnableLogging.IsChecked.Value;
                UserControlMain.GetInstance().CalriRoLogger.EventLoggingEnabled = cbEnableEventLogging.IsChecked.Value;

                int maxSize = 0;
                // maxSize stays 0 when the text is empty or not a valid Int32, so 0 is passed to
                // the logger.
                Int32.TryParse(txtMaxLogSize.Text, out maxSize);

                UserControlMain.GetInstance().CalriRoLogger.MaxLogSize = maxSize;

                // The Tag of the selected item overrides whatever the binding stored for
                // MaxLogDuration. The settings are then saved a second time so the stored value is
                // the bare key, such as "Month".
                if (this.cmbMaxLogDuration.SelectedItem != null && this.cmbMaxLogDuration.SelectedItem is ComboBoxItem 
                    && ((ComboBoxItem)cmbMaxLogDuration.SelectedItem).Tag != null)
                {
                    try
                    {
                        UserControlMain.GetInstance().CalriRoLogger.MaxLogDuration = ((ComboBoxItem)cmbMaxLogDuration.SelectedItem).Tag.ToString();
                       TalriVia.Properties.Settings.Default["MaxLogDuration"] = UserControlMain.GetInstance().CalriRoLogger.MaxLogDuration;
                       TalriVia.Properties.Settings.Default.Save();
                    }
                    catch (Exception ex)
                    {
                      Console.WriteLine(ex.ToString());
                    }
                }

            }
            catch (Exception ex)
            {
              Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Checking the box enables the details grid; the null check covers calls made before the
        /// named element exists.
        /// </summary>
        private void cbEnableLogging_Checked(object sender, RoutedEventArgs e)
        {
            if (this.grdLoggingDetails != null)
            {
                this.grdLoggingDetails.IsEnabled = true;
            }
        }
        private void cbEnableLogging_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.grdLoggingDetails != null)
            {
                this.grdLoggingDetails.IsEnabled = false;
            }
        }
        /// <summary>
        /// Marking the event handled stops the typed characters from reaching the box; a
        /// composition with any non-digit is rejected whole.
        /// </summary>
        private void txtMaxLogSize_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsNumericInput(e.Text))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Returns true only when every character is a digit; an empty string has no characters to
        /// reject, so it returns true.
        /// </summary>
        private bool IsNumericInput(string text)
        {
            foreach (char c in text)
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
