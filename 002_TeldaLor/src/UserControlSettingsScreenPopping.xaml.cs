/*
 * Settings panel for screen-pop options that speaks each checkbox's label and state as focus moves
 * or boxes toggle, and only commits choices when Update is called. Update pushes the four checkbox
 * bindings to their source and saves the settings. It then compares the Outlook contact-pop
 * setting with the value captured in the constructor to start or stop the native contact scan.
 * Announcements are queued on the thread pool through ACAUtility.PromptLow, so the UI thread does
 * not wait for speech.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace TeldaLor
{
    /// <summary>
    /// Interaction logic for UserControlSettingsScreenPopping.xaml
    /// </summary>
    public partial class UserControlSettingsScreenPopping : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Outlook contact-pop setting as read when the control was constructed; Update compares
        /// against it to decide whether to start or shut down the native scan, and nothing here
        /// refreshes it afterwards.
        /// </summary>
        private bool contactPopEnabled;

        public UserControlSettingsScreenPopping()
        {
            InitializeComponent();
            AddEventHandlers();
            
            contactPopEnabled = Properties.Settings.Default.ScreenPopOutlookEnabled;
        }

        /// <summary>
        /// All four checkboxes share two handlers: focus announces label plus state, and both
        /// Checked and Unchecked go to one handler that reads the new IsChecked value itself.
        /// </summary>
        private void AddEventHandlers()
        {
            chkPoponCLI.GotFocus += new RoutedEventHandler(cbGotFocus);
            chkPoponOutdial.GotFocus += new RoutedEventHandler(cbGotFocus);
            chkPopOutlook.GotFocus += new RoutedEventHandler(cbGotFocus);
            chkScreenPopEnabled.GotFocus += new RoutedEventHandler(cbGotFocus);

            chkPoponCLI.Checked += new RoutedEventHandler(cbChecked);
            chkPoponCLI.Unchecked += new RoutedEventHandler(cbChecked);
            chkPoponOutdial.Checked += new RoutedEventHandler(cbChecked);
            chkPoponOutdial.Unchecked += new RoutedEventHandler(cbChecked);
            chkPopOutlook.Checked += new RoutedEventHandler(cbChecked);
            chkPopOutlook.Unchecked += new RoutedEventHandler(cbChecked);
            chkScreenPopEnabled.Checked += new RoutedEventHandler(cbChecked);
            chkScreenPopEnabled.Unchecked += new RoutedEventHandler(cbChecked);
        }

        private void cbGotFocus(object sender, RoutedEventArgs e)
        {
            string msg = string.Empty;
            if (((CheckBox)sender).IsChecked.Value)
            {
                msg = ACAUtility.ResourceStrings["String_Checked"].ToString();
            }
            else
            {
                msg = ACAUtility.ResourceStrings["String_UnChecked"].ToString();
            }
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(((TextBlock)((CheckBox)sender).Content).Text + " " + msg, "Checkbox"));
           
        }

        private void cbChecked(object sender, RoutedEventArgs e)
        {
           
            // Announcing only while the box has focus keeps changes made without focus, for
            // example by bindings or code, silent; only the state is spoken here, since the focus
            // announcement already included the label.
            if (sender.GetType() == typeof(CheckBox) && ((CheckBox)sender).IsFocused)
            {
                string msg = string.Empty;
            
                if (((CheckBox)sender).IsChecked.Value)
                {
                    msg = ACAUtility.ResourceStrings["String_Checked"].ToString();
                }
                else
                {
                    msg = ACAUtility.ResourceStrings["String_UnChecked"].ToString();
                }
                ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(msg, "Checkbox"));
            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Update()
        {
            // update the settings for chkbox
            System.Windows.Data.BindingExpression expression = chkScreenPopEnabled.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
            // Each UpdateSource pushes a checkbox value to its bound source now; this has to
            // happen before Save and before the comparison below, or they would not see the user's
            // choices.
            expression.UpdateSource();

            expression = chkPoponOutdial.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
            expression.UpdateSource();

            expression = chkPoponCLI.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
            expression.UpdateSource();

            expression = chkPopOutlook.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
            expression.UpdateSource();

            Properties.Settings.Default.Save();

            try
            {
               // Example: constructed with the setting false, the user ticks Outlook pop and
               // Outlook is supported, so the scan starts with isToggle false; unticking later
               // takes the else branch, which calls PAMapiShutdown only for supported Outlook and
               // always logs. An unchanged setting makes no native call.
               if (contactPopEnabled != Properties.Settings.Default.ScreenPopOutlookEnabled)
               {
                    // start PA for contact scan only if needs to be enabled and OL is not Non-supported OL version
                    if (Properties.Settings.Default.ScreenPopOutlookEnabled && !MainWindow.Instance.NonSupportedOutlook)
                    {
                        bool isToggle = false;

                        // start/update outlook contact scan  
                        NativeMethods.PAMapiScanForContacts(isToggle);
                    }
                    else
                   {
                        if (!MainWindow.Instance.NonSupportedOutlook)
                        {
                            NativeMethods.PAMapiShutdown();
                        }

                        MainWindow.Instance.TeldaLorLogger.LogInfo("Update", "Disabling the scan for outlook contact pop feature as either the outlook is not installed or an unsupported version of Outlook is installed on machine or OL contact pop is disabled.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from the native calls are logged with message and stack trace and not
                // rethrown, so Update returns normally after the settings were already saved.
                MainWindow.Instance.TeldaLorLogger.LogError("Update", "Exception occured while scanning for Outlook contacts", new object[] { "EXCEPTION : " + ex.ToString(), "STACKTRACE : " + ex.StackTrace });
            }

           
        }
    }
}
