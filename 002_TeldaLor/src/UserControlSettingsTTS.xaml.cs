/*
 * Text-to-speech settings panel that lists installed voices from ACAUtility.GaldeviaTTS, speaks
 * each control as it gains focus, and applies choices to the engine when Update is called. The
 * constructor fills voices and the combo box in the same order, so a combo index is also an index
 * into voices; Update, the sample button and the checkbox handler rely on that. Handlers are
 * attached in the Loaded handler, and speech requests go to the thread pool through
 * ACAUtility.PromptLow.
 */
using DrasaVex;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Linq;
using System.Globalization;

namespace TeldaLor
{
    /// <summary>
    /// Interaction logic for UserControlSettingsTTS.xaml
    /// </summary>
    public partial class UserControlSettingsTTS : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Voices in engine order; combo item i is built from voices[i], so the two must stay
        /// aligned.
        /// </summary>
        private List<IVoice> voices;
        public UserControlSettingsTTS()
        {
            InitializeComponent();	
        

            try
            {
                // Get voice list from SDK
                voices = new List<IVoice>();
                // If reading Voices throws, the catch below leaves the empty list assigned just
                // before in place, so the combo stays empty.
                voices = ACAUtility.GaldeviaTTS.Voices;

                // check if any microsoft voice is installed
                if(voices.Count <= 0)
                {
                    // disable TTS Engine
                    ACAUtility.GaldeviaTTS.IsEnabled = false;
                    Properties.Settings.Default.TTSEnabled = false;

                    MainWindow.Instance.Client.Notify(ACAUtility.ResourceStrings["String_NoVoicesInstalled"].ToString(), "SystemErrors");
                    MainWindow.Instance.TeldaLorLogger.LogError("UserControlSettingsTTS", "No microsoft voices are installed.", new object[] { });
                }
                else
                {
                    foreach (IVoice v in voices)
                    {
                        this.cmbVoices.Items.Add(v.Name + "-" + v.Culture + "-" + v.Gender);
                    }

                    // Restores the stored voice by matching its Id; when no installed voice
                    // matches, the engine's current voice is left unchanged.
                    var currentVoice = ACAUtility.GaldeviaTTS.Voices.Where(e => e.Id == Properties.Settings.Default.CurrentVoice).FirstOrDefault();
                    if(currentVoice != null)
                        ACAUtility.GaldeviaTTS.CurrentVoice = currentVoice;
                }
            }
            catch (Exception ex)
            {
                 MainWindow.Instance.TeldaLorLogger.LogError("UserControlSettingsTTS", ex.Message, new object[] { });
            }
        }

        /// <summary>
        /// Pushes every control binding to its source, copies enabled state, speed, volume and the
        /// selected voice to the engine, then saves the settings.
        /// </summary>
        public void Update()
        {
            //Force the update of data.
            System.Windows.Data.BindingExpression expForChkTTSEnabled = chkEnableTTS.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
            expForChkTTSEnabled.UpdateSource();

            System.Windows.Data.BindingExpression expForCmbVoices = cmbVoices.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedIndexProperty);
            expForCmbVoices.UpdateSource();

            System.Windows.Data.BindingExpression expForSldRate = sldRate.GetBindingExpression(System.Windows.Controls.Primitives.RangeBase.ValueProperty);
            expForSldRate.UpdateSource();

            System.Windows.Data.BindingExpression expForSldVolume = sldVolume.GetBindingExpression(System.Windows.Controls.Primitives.RangeBase.ValueProperty);
            expForSldVolume.UpdateSource();

            // refresh the hotkeys when text to speech gets switched on
            if (ACAUtility.GaldeviaTTS.IsEnabled != Properties.Settings.Default.TTSEnabled && !ACAUtility.GaldeviaTTS.IsEnabled)
            {
                MainWindow.Instance.ChangeHotkeys();
            }

            ACAUtility.GaldeviaTTS.IsEnabled = Properties.Settings.Default.TTSEnabled;

            // Slider values are truncated to int, for example 2.7 becomes 2.
            ACAUtility.GaldeviaTTS.VoiceSpeed = (int)sldRate.Value;
            ACAUtility.GaldeviaTTS.VoiceVolume = (int)sldVolume.Value;

            // With no voice selected SelectedIndex is -1 and the current voice is kept as it is;
            // the sample button does nothing in that case.
            if (cmbVoices.SelectedIndex >= 0)
            {
                ACAUtility.GaldeviaTTS.CurrentVoice = voices[cmbVoices.SelectedIndex];

                // store current voice
                Properties.Settings.Default.CurrentVoice = ACAUtility.GaldeviaTTS.CurrentVoice.Id;
            }

            Properties.Settings.Default.Save();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            chkEnableTTS.GotFocus += new RoutedEventHandler(ControlGotFocus);
            chkEnableTTS.Checked += new RoutedEventHandler(cbChecked);
            chkEnableTTS.Unchecked += new RoutedEventHandler(cbChecked);
            cmbVoices.GotFocus += new RoutedEventHandler(ControlGotFocus);
            sldRate.GotFocus += new RoutedEventHandler(ControlGotFocus);
            sldVolume.GotFocus += new RoutedEventHandler(ControlGotFocus);
            btnSample.GotFocus += new RoutedEventHandler(ControlGotFocus);
            btnSample.Click += new RoutedEventHandler(btnSample_Click);
        }

        private void btnSample_Click(object sender, RoutedEventArgs e)
        {
            if (cmbVoices.SelectedIndex < 0)
                return;
            // Slider values are passed directly, so the sample reflects the current, not yet
            // applied, volume and rate.
            ACAUtility.GaldeviaTTS.PlaySample(ACAUtility.ResourceStrings["String_SampleText"].ToString(),voices[cmbVoices.SelectedIndex], (int)sldVolume.Value, (int)sldRate.Value);
        }

        private void ControlGotFocus(object sender, RoutedEventArgs e)
        {
            string msg=string.Empty;
            // The exact type comparisons mean only controls whose runtime type is exactly
            // CheckBox, Button, ComboBox or Slider are announced, and at most one branch matches.
            if (sender.GetType() == typeof(CheckBox))
            {

                if (((CheckBox)sender).IsChecked.Value)
                {
                    msg = ACAUtility.ResourceStrings["String_Checked"].ToString();
                }
                else
                {
                    msg = ACAUtility.ResourceStrings["String_UnChecked"].ToString();
                }
                ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(((CheckBox)sender).Content.ToString() + " " + msg, "Checkbox"));
            }

            if (sender.GetType() == typeof(Button))
            {
                ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(((Button)sender).Content.ToString(), "ScreenExit"));
            }

            // A combo is announced only when a voice is selected, using its displayed text.
            if (sender.GetType() == typeof(ComboBox) && ((ComboBox)sender).SelectedItem != null)
            {
                ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_Selected_Voice"].ToString() + " " + ((ComboBox)sender).Text, "Checkbox"));
            }

            if (sender.GetType() == typeof(Slider))
            {
                // Sliders are told apart by Name; the spoken text is the label content followed by
                // the current value, for example the speed label then 5.
                if(((Slider)sender).Name == "sldRate")
                {
                    ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(this.lbVoiceSpeed.Content.ToString() + " " + this.sldRate.Value, "Checkbox"));
                }
                else if (((Slider)sender).Name == "sldVolume")
                {
                    ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(this.lbVolume.Content.ToString() + " " + this.sldVolume.Value, "Checkbox"));
                }
            }
        }

        private void cbChecked(object sender, RoutedEventArgs e)
        {
            if (sender.GetType() == typeof(CheckBox) && ((CheckBox)sender).IsFocused)
            {
                string msg = string.Empty;

                if (((CheckBox)sender).IsChecked.Value)
                {
                    msg = ACAUtility.ResourceStrings["String_Checked"].ToString();
                    // When speech is ticked, the first voice whose culture equals
                    // CultureInfo.CurrentCulture.Name, for example en-US, is selected; if none
                    // matches, the selection stays as it was.
                    for (int i = 0; i < voices.Count; i++)
                    {
                        IVoice v = voices[i];

                        if (v.Culture.Equals(CultureInfo.CurrentCulture.Name))
                        {
                            cmbVoices.SelectedItem = cmbVoices.Items.GetItemAt(i);
                            break;
                        }
                    }
                }
                else
                {
                    msg = ACAUtility.ResourceStrings["String_UnChecked"].ToString();
                }
                ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(msg, "Checkbox"));
            }
        }

        private void cmbVoices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Speaks only while the panel is visible, so selection changes while it is hidden stay
            // silent.
            if (this.IsVisible)
            {
                if (sender.GetType() == typeof(ComboBox) && ((ComboBox)sender).SelectedItem != null)
                {
                    ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_Selected_Voice"].ToString() + " " + ((ComboBox)sender).Text, "Checkbox"));
                }
            }
        }
    }
}
