/*
 * Shows the dialing-rule settings: three radio buttons for none, system or custom rules, eight
 * text fields for the custom values, and a remove-area-code checkbox, each announced through
 * ACAUtility's low-priority speech queue on focus. The radio choice is stored in
 * Properties.Settings.Default.DialingRules as 0, 1 or 2. UserControl_Loaded restores it and Update
 * writes it back, while the text fields and checkbox go through their markup bindings.
 * chkApplyDialingRules_Checked ties the two parts together by enabling the custom-rules grid only
 * while the custom option is selected. Nothing is persisted until the owner calls Update.
 */
#pragma warning disable 1591

namespace TeldaLor {
    using DrasaVex;
    using EocCommunications.Common;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    /// <summary>
    /// UserControlSettingsDialingRules
    /// </summary>
    public partial class UserControlSettingsDialingRules : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// All three radio buttons share cbGotFocus, and all eight text boxes share txtGotFocus,
        /// which tells them apart by Name. The checkbox gets a focus handler that speaks its label
        /// and state, and one handler for both Checked and Unchecked.
        /// </summary>
        public UserControlSettingsDialingRules()
        {
            this.InitializeComponent();
            rdbCustomDialingRules.GotFocus += new RoutedEventHandler(cbGotFocus);
            rdbNoDialingRules.GotFocus += new RoutedEventHandler(cbGotFocus);
            rdbSystemDialingRules.GotFocus += new RoutedEventHandler(cbGotFocus);
            txtOutsideLine.GotFocus += new RoutedEventHandler(txtGotFocus);
            txtCountryCode.GotFocus += new RoutedEventHandler(txtGotFocus);
            txtAreaCityCode.GotFocus += new RoutedEventHandler(txtGotFocus);
            txtPBXPrefix.GotFocus += new RoutedEventHandler(txtGotFocus);
            txtLongDistance.GotFocus += new RoutedEventHandler(txtGotFocus);
            txtInternational.GotFocus += new RoutedEventHandler(txtGotFocus);
            txtInternalExtns.GotFocus += new RoutedEventHandler(txtGotFocus);
            txtNationalPhoneNos.GotFocus += new RoutedEventHandler(txtGotFocus);
            chkRemoveAreaCityCode.GotFocus+= new RoutedEventHandler(chkRemoveAreaCityCode_GotFocus);
            chkRemoveAreaCityCode.Checked += new RoutedEventHandler(cbChecked);
            chkRemoveAreaCityCode.Unchecked += new RoutedEventHandler(cbChecked);
        }

        /// <summary>
        /// Speaks only the new state, not the label, because the label was already spoken when the
        /// checkbox got focus. The IsFocused check keeps changes made without keyboard focus, such
        /// as a binding setting the initial value, silent.
        /// </summary>
        private void cbChecked(object sender, RoutedEventArgs e)
        {
            if (sender.GetType() == typeof(System.Windows.Controls.CheckBox))
            {
                if(((System.Windows.Controls.CheckBox)sender).IsFocused)
                {
                    string state = string.Empty;
                    if (((System.Windows.Controls.CheckBox)sender).IsChecked.Value)
                    {
                        state = ACAUtility.ResourceStrings["String_Checked"].ToString();
                    }
                    else
                    {
                        state = ACAUtility.ResourceStrings["String_UnChecked"].ToString();
                    }
                    System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(state , "Checkbox"));
                }
            }
        }
        
        /// <summary>
        /// Speaks the radio button's Content followed by the checked or unchecked word. IsVisible
        /// keeps a hidden settings page silent. Any sender that is not exactly a RadioButton is
        /// ignored, which is why the call from UserControl_Loaded makes no sound.
        /// </summary>
        private void cbGotFocus(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible)
            {
                if (sender.GetType() == typeof(RadioButton))
                {
                    string state = string.Empty;
                    if (((RadioButton)sender).IsChecked.Value)
                    {
                        state = ACAUtility.ResourceStrings["String_Checked"].ToString();
                    }
                    else
                    {
                        state = ACAUtility.ResourceStrings["String_UnChecked"].ToString();
                    }
                    System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(((System.Windows.Controls.RadioButton)sender).Content.ToString() + " " + state, "Checkbox"));
                }
            }
        }
        
        /// <summary>
        /// Speaks the String_RemoveAreaCityCode label plus the current state when the checkbox
        /// gains focus. Unlike cbChecked, it does not test IsFocused, because the event itself
        /// means focus has arrived.
        /// </summary>
        private void chkRemoveAreaCityCode_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender.GetType() == typeof(System.Windows.Controls.CheckBox))
            {
                string state = string.Empty;
                if (((System.Windows.Controls.CheckBox)sender).IsChecked.Value)
                {
                    state = ACAUtility.ResourceStrings["String_Checked"].ToString();
                }
                else
                {
                    state = ACAUtility.ResourceStrings["String_UnChecked"].ToString();
                }
                System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_RemoveAreaCityCode"].ToString() + " " + state, "Checkbox"));
            }
        }

        /// <summary>
        /// Maps the selected radio button to 0 for none, 1 for system and 2 for custom. If no
        /// button is selected, DialingRules keeps its previous value. Every bound field is then
        /// pushed to its source, and a single Save persists them together with DialingRules.
        /// </summary>
        public void Update()
        {
            BindingExpression be;
            if ((bool)rdbNoDialingRules.IsChecked)
            {
                Properties.Settings.Default.DialingRules = 0;
            }
            else if ((bool)rdbSystemDialingRules.IsChecked)
            {
                Properties.Settings.Default.DialingRules = 1;
            }
            else if ((bool)rdbCustomDialingRules.IsChecked)
            {
                Properties.Settings.Default.DialingRules = 2;
            }
            // Each control must have a binding in markup, since GetBindingExpression returns null
            // for an unbound property. The eight text boxes bind Text and the checkbox binds
            // IsChecked.
            be = this.txtOutsideLine.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            be.UpdateSource();
            be = this.txtCountryCode.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            be.UpdateSource();
            be = this.txtAreaCityCode.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            be.UpdateSource();
            be = this.txtPBXPrefix.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            be.UpdateSource();
            be = this.txtLongDistance.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            be.UpdateSource();
            be = this.txtInternational.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            be.UpdateSource();
            be = this.txtInternalExtns.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            be.UpdateSource();
            be = this.txtNationalPhoneNos.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            be.UpdateSource();
            be = this.chkRemoveAreaCityCode.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
            be.UpdateSource();
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Announces the sender through cbGotFocus, then enables gdDialingRules only while the
        /// custom option is checked. For example, choosing the system option disables the custom
        /// fields, and choosing custom enables them again.
        /// </summary>
        private void chkApplyDialingRules_Checked(object sender, RoutedEventArgs e)
        {
            cbGotFocus(sender, e);
            // The null check covers any call made before the grid field has been assigned.
            if (this.gdDialingRules != null)
            {
                this.gdDialingRules.IsEnabled = (bool)(this.rdbCustomDialingRules.IsChecked);
            }
            
        }

        /// <summary>
        /// Restores the radio choice from DialingRules. A value other than 0, 1 or 2 leaves the
        /// buttons as the markup set them. The closing call passes the control itself as sender, so
        /// cbGotFocus stays silent and only the grid's enabled state is brought in line with the
        /// restored choice.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Properties.Settings.Default.DialingRules == 0)
            {
                this.rdbNoDialingRules.IsChecked = true;
            }
            else if (Properties.Settings.Default.DialingRules == 1)
            {
                this.rdbSystemDialingRules.IsChecked = true;
            }
            else if (Properties.Settings.Default.DialingRules == 2)
            {
                this.rdbCustomDialingRules.IsChecked = true; 
            }
            chkApplyDialingRules_Checked(this, new RoutedEventArgs());
        }
        
        /// <summary>
        /// The String_Is format receives a field label and that field's current text as its two
        /// arguments. The default branch ignores any text box not listed here.
        /// </summary>
        private void txtGotFocus(object sender, RoutedEventArgs e)
        {
            if(sender.GetType() == typeof(System.Windows.Controls.TextBox))
            {
                switch(((System.Windows.Controls.TextBox)sender).Name)
                {
                    case "txtOutsideLine":
                        System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_Is"].ToString(), ACAUtility.ResourceStrings["String_NumberForOutsideLine"].ToString(), this.txtOutsideLine.Text), "Checkbox"));
                        break;
                    case "txtCountryCode":
                        System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_Is"].ToString(), ACAUtility.ResourceStrings["String_CountryCode"].ToString(), this.txtCountryCode.Text), "Checkbox"));
                        break;
                    case "txtAreaCityCode":
                        System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_Is"].ToString(), ACAUtility.ResourceStrings["String_AreaCityCode"].ToString(), this.txtAreaCityCode.Text), "Checkbox"));
                        break;
                    case "txtPBXPrefix":
                        System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_Is"].ToString(), ACAUtility.ResourceStrings["String_PBXMainPrefix"].ToString(), this.txtPBXPrefix.Text), "Checkbox"));
                        break;
                    case "txtLongDistance":
                        System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_Is"].ToString(), ACAUtility.ResourceStrings["String_NumberForLongDistance"].ToString(), this.txtLongDistance.Text), "Checkbox"));
                        break;
                    case "txtInternational":
                        System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_Is"].ToString(), ACAUtility.ResourceStrings["String_NumberForInternational"].ToString(), this.txtInternational.Text), "Checkbox"));
                        break;
                    case "txtInternalExtns":
                        System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_Is"].ToString(), ACAUtility.ResourceStrings["String_InternalExtensions"].ToString(), this.txtInternalExtns.Text), "Checkbox"));
                        break;
                    case "txtNationalPhoneNos":
                        System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_Is"].ToString(), ACAUtility.ResourceStrings["String_NationalPhoneNumbers"].ToString(), this.txtNationalPhoneNos.Text), "Checkbox"));
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
