/*
 * Configures the application logger and the GaldeviaTTS logger, speaks control states as they gain
 * focus or change, and writes the edited values back. The constructor fills the duration combo,
 * reads the size text and checkbox states that come from bindings declared in the XAML, and copies
 * them into both loggers. Update commits those bindings to the application settings and saves
 * them. It then assigns the enable flags, size and duration to both loggers, and saves again when
 * a duration item is selected. Both loggers receive the same size and duration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Threading;

namespace TeldaLor
{
    /// <summary>
    /// Interaction logic for UserControlSettingsLogging.xaml
    /// </summary>
    public partial class UserControlSettingsLogging : UserControl
    {
        public UserControlSettingsLogging()
        {
            InitializeComponent();
            // Filling the combo also gives both loggers their MaxLogDuration, before the size and
            // enable flags below are applied.
            PopulateMaxLogDurationOptions();
            if(MainWindow.Instance.TeldaLorLogger != null)
            {
                // int.TryParse sets its out value to 0 on failure, so an empty or non-numeric text
                // gives a size of 0 rather than 5120.
                int MaxLogSize = 5120;
                int.TryParse(txtMaxLogSize.Text, out MaxLogSize);
                MainWindow.Instance.TeldaLorLogger.MaxLogSize = MaxLogSize;
                // The TTS logger gets the same size as the application logger.
                ACAUtility.GaldeviaTTS.GaldeviaTTSLogger.MaxLogSize = MaxLogSize;
            }
            
            if(cbEnableLogging != null && cbEnableEventLogging != null)
            {
                MainWindow.Instance.TeldaLorLogger.DebugloggingEnabled = cbEnableLogging.IsChecked.Value;
                // Both Checked and Unchecked go to cbChecked, which speaks only while the box has
                // focus.
                cbEnableEventLogging.Checked += new RoutedEventHandler(cbChecked);
                cbEnableLogging.Checked += new RoutedEventHandler(cbChecked);             
                cbEnableEventLogging.Unchecked += new RoutedEventHandler(cbChecked);
                cbEnableLogging.Unchecked += new RoutedEventHandler(cbChecked);

                cbEnableEventLogging.GotFocus += new RoutedEventHandler(cbGotFocus);
                cbEnableLogging.GotFocus += new RoutedEventHandler(cbGotFocus);

                txtMaxLogSize.GotFocus += new RoutedEventHandler(txtMaxLogSize_GotFocus);
                cmbMaxLogDuration.GotFocus += new RoutedEventHandler(cmbMaxLogDuration_GotFocus);
                MainWindow.Instance.TeldaLorLogger.EventLoggingEnabled = cbEnableEventLogging.IsChecked.Value;
            }
            
            if(cbEnableLoggingTTS != null && cbEnableEventLoggingTTS != null)
            {
                cbEnableEventLoggingTTS.Checked += new RoutedEventHandler(cbChecked);
                cbEnableLoggingTTS.Checked += new RoutedEventHandler(cbChecked);
                cbEnableEventLoggingTTS.Unchecked += new RoutedEventHandler(cbChecked);
                cbEnableLoggingTTS.Unchecked += new RoutedEventHandler(cbChecked);
                ACAUtility.GaldeviaTTS.GaldeviaTTSLogger.DebugloggingEnabled = cbEnableLoggingTTS.IsChecked.Value;
                cbEnableEventLoggingTTS.GotFocus += new RoutedEventHandler(cbGotFocus);
                cbEnableLoggingTTS.GotFocus += new RoutedEventHandler(cbGotFocus);
                ACAUtility.GaldeviaTTS.GaldeviaTTSLogger.EventLoggingEnabled = cbEnableEventLoggingTTS.IsChecked.Value;
            }
            // The debug gadget box gets only speech handlers here; its value reaches the settings
            // through its binding when Update runs.
            if (cbEnableDebugGadget != null)
            {
                cbEnableDebugGadget.Checked += new RoutedEventHandler(cbChecked);
                cbEnableDebugGadget.Unchecked += new RoutedEventHandler(cbChecked);
                cbEnableDebugGadget.GotFocus += new RoutedEventHandler(cbGotFocus);
            }

        }
        /// <summary>
        /// Speaks only the new state, without the label, and only for a focused box, so state
        /// changes made in code stay silent.
        /// </summary>
        private void cbChecked(object sender, RoutedEventArgs e)
        {
            if (sender.GetType() == typeof(System.Windows.Controls.CheckBox))
            {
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
        }
        /// <summary>
        /// Speaks the label followed by the state. IsChecked must not be null, because .Value
        /// throws on an indeterminate box.
        /// </summary>
        private void cbGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender.GetType() == typeof(System.Windows.Controls.CheckBox))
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
                ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(((CheckBox)sender).Content.ToString() + " " + Status, "Checkbox"));

            }
        }


        /// <summary>
        /// Fills the combo with seven duration units, each with a localized label and a fixed Tag.
        /// The Tag is the value handed to the loggers, and the item whose Tag equals the stored
        /// duration is selected.
        /// </summary>
        private void PopulateMaxLogDurationOptions()
        {

            if (cmbMaxLogDuration != null)
            {
                try
                {
                    // Clearing first means a repeat call does not duplicate the items.
                    cmbMaxLogDuration.Items.Clear();
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem() { Content = ACAUtility.ResourceStrings["String_Minute"].ToString(), Tag = "Minute" });
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem() { Content = ACAUtility.ResourceStrings["String_Hour"].ToString(), Tag = "Hour" });
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem() { Content = ACAUtility.ResourceStrings["String_Day"].ToString(), Tag = "Day" });
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem() { Content = ACAUtility.ResourceStrings["String_Week"].ToString(), Tag = "Week" });
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem() { Content = ACAUtility.ResourceStrings["String_Month"].ToString(), Tag = "Month" });
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem() { Content = ACAUtility.ResourceStrings["String_Year"].ToString(), Tag = "Year" });
                    cmbMaxLogDuration.Items.Add(new ComboBoxItem() { Content = ACAUtility.ResourceStrings["String_Midnight"].ToString(), Tag = "Midnight" });
                    // Existing MaxLogDuration in RPM in format of aca version:MaxLogDuration
                    string MaxLogDuration = "Week";
                    try
                    {
                        // The stored value may carry a prefix before a colon. For example, "x:Day"
                        // splits into "x" and "Day", and "Day" is used; a value without a colon,
                        // such as "Hour", is used whole.
                        MaxLogDuration = Properties.Settings.Default["MaxLogDuration"].ToString();
                        string[] arrLogDuration = Properties.Settings.Default["MaxLogDuration"].ToString().Split(new char[1] { ':'} );
                        if (arrLogDuration.Length > 1)
                        {
                            MaxLogDuration = arrLogDuration[1].Trim();
                        }
                    }
                    catch (Exception Err)
                    {
                        // If reading the setting fails, MaxLogDuration keeps its default of
                        // "Week".
                        Console.WriteLine(Err.ToString());
                    }
                    MainWindow.Instance.TeldaLorLogger.MaxLogDuration = MaxLogDuration;
                    ACAUtility.GaldeviaTTS.GaldeviaTTSLogger.MaxLogDuration = MaxLogDuration;
                    
                    // The match is checked against the value TeldaLorLogger now holds. If no Tag
                    // matches, for example for a stored "Fortnight", nothing is selected, but the
                    // loggers keep the stored value.
                    foreach (ComboBoxItem item in cmbMaxLogDuration.Items)
                    {
                        if (item.Tag != null && item.Tag.ToString() == MainWindow.Instance.TeldaLorLogger.MaxLogDuration)
                        {
                            cmbMaxLogDuration.SelectedItem = item;
                            break;
                        }
                    }
                }
                catch (Exception Err)
                {
                    Console.WriteLine(Err.ToString());
                }
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        public void Update()
        {
            try
            {
                // UpdateSource writes each control's current value into its binding source. An
                // unbound property returns null from GetBindingExpression, and the resulting
                // exception jumps to the outer catch, which skips every later step.
                BindingExpression expression = txtMaxLogSize.GetBindingExpression(TextBox.TextProperty);
                expression.UpdateSource();
                expression = cmbMaxLogDuration.GetBindingExpression(Selector.SelectedItemProperty);
                expression.UpdateSource();
                expression = cbEnableLogging.GetBindingExpression(ToggleButton.IsCheckedProperty);
                expression.UpdateSource();
                expression = cbEnableEventLogging.GetBindingExpression(ToggleButton.IsCheckedProperty);
                expression.UpdateSource();
                expression = cbEnableLoggingTTS.GetBindingExpression(ToggleButton.IsCheckedProperty);
                expression.UpdateSource();
                expression = cbEnableEventLoggingTTS.GetBindingExpression(ToggleButton.IsCheckedProperty);
                expression.UpdateSource();
                expression = cbEnableDebugGadget.GetBindingExpression(ToggleButton.IsCheckedProperty);
                expression.UpdateSource();
                //To make sure to get correct value for "LocalPort" if the user make it as NULL
                if (Properties.Settings.Default["LocalPort"].ToString() == string.Empty)
                {
                   Properties.Settings.Default["LocalPort"] = "0";
                }
                // Settings are saved before the loggers are updated. MaxLogDuration is assigned
                // further below and saved again there.
                Properties.Settings.Default.Save();

                MainWindow.Instance.TeldaLorLogger.DebugloggingEnabled = cbEnableLogging.IsChecked.Value;
                MainWindow.Instance.TeldaLorLogger.EventLoggingEnabled = cbEnableEventLogging.IsChecked.Value;
                ACAUtility.GaldeviaTTS.GaldeviaTTSLogger.DebugloggingEnabled = cbEnableLoggingTTS.IsChecked.Value;
                ACAUtility.GaldeviaTTS.GaldeviaTTSLogger.EventLoggingEnabled = cbEnableEventLoggingTTS.IsChecked.Value;
                int MaxLogSize = 0;
                // Here a failed parse leaves 0; for example, an empty text box sets a size of 0 on
                // both loggers.
                int.TryParse(txtMaxLogSize.Text, out MaxLogSize);
                MainWindow.Instance.TeldaLorLogger.MaxLogSize = MaxLogSize;
                ACAUtility.GaldeviaTTS.GaldeviaTTSLogger.MaxLogSize = MaxLogSize;
                // The duration is applied only when the selection is a ComboBoxItem with a Tag.
                // The stored setting is the Tag text, a plain unit name without the colon prefix
                // handled when reading.
                if (cmbMaxLogDuration.SelectedItem != null && (cmbMaxLogDuration.SelectedItem is System.Windows.Controls.ComboBoxItem) && ((System.Windows.Controls.ComboBoxItem)cmbMaxLogDuration.SelectedItem).Tag != null)
                {
                    try
                    {
                        MainWindow.Instance.TeldaLorLogger.MaxLogDuration = ((System.Windows.Controls.ComboBoxItem)cmbMaxLogDuration.SelectedItem).Tag.ToString();
                        ACAUtility.GaldeviaTTS.GaldeviaTTSLogger.MaxLogDuration = ((System.Windows.Controls.ComboBoxItem)cmbMaxLogDuration.SelectedItem).Tag.ToString();
                        Properties.Settings.Default["MaxLogDuration"] = MainWindow.Instance.TeldaLorLogger.MaxLogDuration;
                        Properties.Settings.Default.Save();
                    }
                    catch (Exception Err)
                    {
                        Console.WriteLine(Err.ToString());
                    }
                }
            
            }
            catch (Exception Err)
            {

                Console.WriteLine(Err.ToString());
            }
        }

        /// <summary>
        /// Blocks any input with a non-digit. For example, typing 7 passes, but "-" and "." are
        /// blocked, so negative or fractional sizes cannot be typed.
        /// </summary>
        private void txtMaxLogSize_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //validate text if it is numeric.
            if (!IsNumericInput(e.Text))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Returns true for an empty string, because the loop never runs.
        /// </summary>
        private bool IsNumericInput(string text)
        {
            foreach (char c in text)
            {
                //return if not numeric value
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;

        }
        private void txtMaxLogSize_GotFocus(object sender, RoutedEventArgs e)
        {
            // Speaks the size label and the current text through String_ValueOf.
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_ValueOf"].ToString(), lblMaxLogSize.Content.ToString(), txtMaxLogSize.Text), "Checkbox"));
        }

        private void cmbMaxLogDuration_GotFocus(object sender, RoutedEventArgs e)
        {
            cmbMaxLogDurationFocus(sender);
        }

        private void cmbMaxLogDuration_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cmbMaxLogDurationFocus(sender);
        }
        /// <summary>
        /// Shared by focus and selection changes. The IsVisible check keeps the selection made
        /// during construction silent while the page is not shown, and the spoken value is the
        /// item's localized Content, not its Tag.
        /// </summary>
        private void cmbMaxLogDurationFocus(object sender)
        {
            if (this.IsVisible)
            {
                if (cmbMaxLogDuration.SelectedItem != null)
                {
                    ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_ValueOf"].ToString(), lblMaxLogDuration.Content.ToString(), ((ComboBoxItem)cmbMaxLogDuration.SelectedItem).Content), "Checkbox"));
                }
            }
        }
    }
}
