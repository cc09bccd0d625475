/*
 * Builds the dialing-rules settings page entirely in code: three grouped radio buttons choose the
 * mode, and a grid holds one labelled text box per prefix setting plus a check box, each bound to
 * the application settings. Those bindings only push to the settings when told to, so the page
 * shows stored values but changes nothing until Update writes the checked mode's index, flushes
 * every binding and saves. Each time the page loads, the stored mode is checked again, and the
 * grid is enabled only while the custom mode is checked.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using TalriVia.Properties;

namespace CalriRo
{
    /// <summary>
    /// Settings page for dialing rules: none, the system's, or custom prefixes. Like the other
    /// pages, edits reach the settings only when Update runs (OK of the settings window).
    /// </summary>
    public class UserControlSettingsDialingRules : UserControl
    {
        /// <summary>
        /// Setting name and label key of each custom prefix field.
        /// </summary>
        private static readonly string[,] Fields =
        {
            { "OutsideLine", "String_NumberForOutsideLine" }, { "CountryCode", "String_CountryCode" },
            { "AreaCityCode", "String_AreaCityCode" }, { "PBXPrefix", "String_PBXMainPrefix" },
            { "LongDistance", "String_NumberForLongDistance" }, { "International", "String_NumberForInternational" },
            { "InternalExtensions", "String_InternalExtensions" }, { "NationalPhoneNumbers", "String_NationalPhoneNumbers" }
        };

        /// <summary>
        /// No rules, system rules, custom rules: the index is the stored DialingRules value.
        /// </summary>
        private readonly RadioButton[] modes = new RadioButton[3];
        /// <summary>
        /// Holds every prefix field and the check box, so enabling or disabling it switches all of
        /// them at once.
        /// </summary>
        private readonly Grid customRules = new Grid { Margin = new Thickness(20, 3, 3, 3) };
        /// <summary>
        /// Filled by Bind in the constructor; Update flushes these expressions, so any control
        /// bound without Bind would never be saved.
        /// </summary>
        private readonly List<BindingExpressionBase> bindings = new List<BindingExpressionBase>();

        public UserControlSettingsDialingRules()
        {
            StackPanel page = new StackPanel { Margin = new Thickness(10) };
            string[] modeKeys = { "String_NoDialingRules", "String_SystemDialingRules", "String_CustomDialingRules" };
            for (int i = 0; i < modes.Length; i++)
            {
                this.modes[i] = new RadioButton { GroupName = "DialingRules", Margin = new Thickness(3) };
                this.modes[i].SetResourceReference(ContentProperty, modeKeys[i]);
                page.Children.Add(this.modes[i]);
            }
            // Only the custom mode governs the grid; checking either other mode unchecks this one
            // and disables it.
            this.modes[2].Checked += delegate { this.customRules.IsEnabled = true; };
            this.modes[2].Unchecked += delegate { this.customRules.IsEnabled = false; };

            this.customRules.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            this.customRules.ColumnDefinitions.Add(new ColumnDefinition());
            // Uses <= to make one row more than there are fields: with eight fields, rows 0 to 7
            // hold the fields and row 8 the check box.
            for (int row = 0; row <= Fields.GetLength(0); row++)
            {
                this.customRules.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            for (int row = 0; row < Fields.GetLength(0); row++)
            {
                TextBlock label = new TextBlock { Margin = new Thickness(3), VerticalAlignment = VerticalAlignment.Center };
                label.SetResourceReference(TextBlock.TextProperty, Fields[row, 1]);
                TextBox field = new TextBox { Margin = new Thickness(3) };
                this.Bind(field, TextBox.TextProperty, Fields[row, 0]);
                Grid.SetRow(label, row);
                Grid.SetRow(field, row);
                Grid.SetColumn(field, 1);
                this.customRules.Children.Add(label);
                this.customRules.Children.Add(field);
            }
            CheckBox removeAreaCityCode = new CheckBox { Margin = new Thickness(3) };
            removeAreaCityCode.SetResourceReference(ContentProperty, "String_RemoveAreaCityCode");
            this.Bind(removeAreaCityCode, ToggleButton.IsCheckedProperty, "RemoveAreaCityCode");
            // Goes in the extra row after the last field, spanning both the label and field
            // columns.
            Grid.SetRow(removeAreaCityCode, Fields.GetLength(0));
            Grid.SetColumnSpan(removeAreaCityCode, 2);
            this.customRules.Children.Add(removeAreaCityCode);
            page.Children.Add(this.customRules);
            this.Content = page;

            this.Loaded += delegate
            {
                int mode = Settings.Default.DialingRules;
                // An out-of-range stored value checks no button, which leaves the custom grid
                // disabled below.
                if (mode >= 0 && mode < this.modes.Length)
                {
                    this.modes[mode].IsChecked = true;
                }
                // Needed because Checked fires only on a change; if a mode other than custom is
                // restored, nothing else disables the grid.
                this.customRules.IsEnabled = this.modes[2].IsChecked == true;
            };
        }

        /// <summary>
        /// Saves the chosen mode and every prefix field.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < this.modes.Length; i++)
            {
                // When no button is checked, the stored DialingRules value is left unchanged.
                if (this.modes[i].IsChecked == true)
                {
                    Settings.Default.DialingRules = i;
                }
            }
            // Copies each field's current text or check state into the settings object; Save then
            // persists it.
            this.bindings.ForEach(binding => binding.UpdateSource());
            Settings.Default.Save();
        }

        private void Bind(FrameworkElement element, DependencyProperty property, string setting)
        {
            // With the Explicit trigger, edits stay in the control until UpdateSource is called.
            Binding binding = new Binding(setting) { Source = Settings.Default, UpdateSourceTrigger = UpdateSourceTrigger.Explicit };
            this.bindings.Add(element.SetBinding(property, binding));
        }
    }
}
