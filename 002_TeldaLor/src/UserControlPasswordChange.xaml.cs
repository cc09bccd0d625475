/*
 * A WPF user control that collects a user name, current password, new password and confirmation,
 * checks them locally, then sends them through MainWindow.Instance.Adapter.ChangePassword and
 * shows the result. The edit panel BorderChangePassword starts hidden; ButtonChangePassword_Click,
 * or ShowPasswordChange from other code, opens it and resets every field. ButtonConfirm_Click, or
 * Return in a field wired to TextBoxEnter_PreviewKeyDown, runs validation and the request, maps
 * any server failure code to a resource message in ErrorGrid, and raises OnPasswordChange on
 * success. Focus handlers queue ACAUtility prompt work items with a MessageTTS for each field and
 * button. The complexity popup fetches the user's security settings through the adapter and keeps
 * them in _settings.
 */
using DrasaVex;
using DesktopIntegration.Adapter;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Windows.Media.Animation;

namespace TeldaLor
{
    /// <summary>
    /// Interaction logic for UserControlPasswordChange.xaml
    /// </summary>
    public partial class UserControlPasswordChange : UserControl
    {
        // for password change event
        public delegate void PasswordChangeHandler();
        /// <summary>
        /// Raised only after the server returns a SUCCESS status code; the raise site checks for
        /// null, so having no subscriber is allowed.
        /// </summary>
        public event PasswordChangeHandler OnPasswordChange;
        /// <summary>
        /// Set at the end of the first Loaded event. WPF can raise Loaded again when the control
        /// re-enters the visual tree, and this flag stops those later events from hiding a panel
        /// the user has open.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Last security settings fetched for TextBoxUserName. It is kept between popup openings,
        /// so when the user name is empty the previous settings are shown again, or no popup
        /// appears if none were ever fetched.
        /// </summary>
        private SecuritySettings _settings;

        public UserControlPasswordChange()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            bool isLogin = false;
            // Any exception from reading the adapter, for example when Instance or Adapter is
            // still null, is swallowed and leaves isLogin false, so the user name stays editable.
            try
            {
                isLogin = MainWindow.Instance.Adapter.IsUserLoggedIn;
            } 
            catch
            {
            }
            // The panel is hidden only on the first load; later Loaded events keep its current
            // visibility.
            if (!loaded)
            {
                BorderChangePassword.Visibility = Visibility.Hidden;
            }
            // A logged-in session locks the user name, so only the current account's password can
            // be changed; otherwise the user types the account name.
            if (isLogin)
            {
                ButtonClearUserName.IsEnabled = false;
                TextBoxUserName.IsEnabled = false;
            }
            else
            {
                ButtonClearUserName.IsEnabled = true;
                TextBoxUserName.IsEnabled = true;
            }
            loaded = true;
        }

        /// <summary>
        /// Each clear button empties its own field and moves focus back to it for retyping; if
        /// focus actually moves, that field's GotFocus handler queues its prompt again.
        /// </summary>
        private void ButtonClearUserName_Click(object sender, RoutedEventArgs e)
        {
            TextBoxUserName.Text = string.Empty;
            TextBoxUserName.Focus();
        }

        private void ButtonClearCurrentPassword_Click(object sender, RoutedEventArgs e)
        {
            TextBoxCurrentPassword.Password = string.Empty;
            TextBoxCurrentPassword.Focus();
        }

        private void ButtonClearNewPassword_Click(object sender, RoutedEventArgs e)
        {
            TextBoxNewPassword.Password = string.Empty;
            TextBoxNewPassword.Focus();
        }

        private void ButtonClearConfirmPassword_Click(object sender, RoutedEventArgs e)
        {
            TextBoxConfirmPassword.Password = string.Empty;
            TextBoxConfirmPassword.Focus();
        }

        /// <summary>
        /// SelectAll makes new typing replace the old entry. The prompt goes to the thread pool so
        /// the UI thread does not wait on it; fields use PromptLow, while buttons and error
        /// messages use PromptHigh.
        /// </summary>
        private void TextBoxCurrentPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxCurrentPassword.SelectAll();
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_CurrentPassword"].ToString(), "SystemNotifications"));
        }

        private void TextBoxNewPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxNewPassword.SelectAll();
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_NewPassword"].ToString(), "SystemNotifications"));
        }

        private void TextBoxConfirmPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxConfirmPassword.SelectAll();
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_ConfirmPassword"].ToString(), "SystemNotifications"));
        }

        /// <summary>
        /// The prompt fills the String_ValueOf format with the field label and the name currently
        /// in the box, so it includes the entered name rather than only the label.
        /// </summary>
        private void TextBoxUserName_GotFocus(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(String.Format(ACAUtility.ResourceStrings["String_ValueOf"].ToString(), ACAUtility.ResourceStrings["String_User_Name"].ToString(), TextBoxUserName.Text), "SystemNotifications"));
        }

        private void ButtonChangePassword_GotFocus(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptHigh, new MessageTTS(ACAUtility.ResourceStrings["String_Change_Password"].ToString(), "SystemNotifications"));
        }

        private void ButtonConfirm_GotFocus(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptHigh, new MessageTTS(ACAUtility.ResourceStrings["String_Confirm"].ToString(), "SystemNotifications"));
        }

        private void ButtonCancel_GotFocus(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptHigh, new MessageTTS(ACAUtility.ResourceStrings["String_Cancel"].ToString(), "SystemNotifications"));
        }

        /// <summary>
        /// Cancel hides the panel and closes the complexity popup but leaves the typed values in
        /// place; ButtonChangePassword_Click clears them the next time the panel opens.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            BorderChangePassword.Visibility = Visibility.Hidden;
            MessagePopup.IsOpen = false;
        }

        /// <summary>
        /// Reopening always starts clean: the user name is restored from the decrypted saved
        /// setting, all three password boxes and the error area are reset, and any earlier input is
        /// discarded.
        /// </summary>
        private void ButtonChangePassword_Click(object sender, RoutedEventArgs e)
        {
            BorderChangePassword.Visibility = Visibility.Visible;
            TextBoxUserName.Text = ACAUtility.DecryptText(Properties.Settings.Default.Username);
            TextBoxCurrentPassword.Password = string.Empty;
            TextBoxNewPassword.Password = string.Empty;
            TextBoxConfirmPassword.Password = string.Empty;
            TextBlockErrorMessage.Text = string.Empty;
            ErrorGrid.Visibility = Visibility.Hidden;
            
            // When logged in, the name box has been disabled by UserControl_Loaded, so focus
            // starts at the current password instead.
            if (MainWindow.Instance.IsLoggedIn)
            {
                TextBoxCurrentPassword.Focus();
            }
            else
            {
                TextBoxUserName.Focus();
            }
        }

        private void ButtonConfirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strErrMsg = string.Empty;

                // Local checks run in order and only the first failure is reported. An empty name
                // wins over a mismatch. Two empty new-password boxes count as matching, because
                // password length and content are left for the server to judge.
                if (string.IsNullOrEmpty(TextBoxUserName.Text))
                {
                    strErrMsg = ACAUtility.ResourceStrings["String_MessageUserNameEmpty"].ToString();
                    TextBoxUserName.Focus();
                }
                else if (TextBoxNewPassword.Password != TextBoxConfirmPassword.Password)
                {
                    strErrMsg = ACAUtility.ResourceStrings["String_MessagePasswordMismatch"].ToString();
                    TextBoxConfirmPassword.Focus();
                }

                // A local failure shows the message, queues it at PromptHigh, and returns before
                // the adapter is contacted.
                if (string.IsNullOrEmpty(strErrMsg))
                {
                    ErrorGrid.Visibility = Visibility.Hidden;
                    TextBlockErrorMessage.Text = string.Empty;
                }
                else
                {
                    ErrorGrid.Visibility = Visibility.Visible;
                    TextBlockErrorMessage.Text = strErrMsg;
                    ThreadPool.QueueUserWorkItem(ACAUtility.PromptHigh, new MessageTTS(strErrMsg, "SystemNotifications"));
                    return;
                }

                UserPasswordChangeResponse changePasswordResponse = null;
                // The result comes back only through the out parameter. A null response falls
                // through to the generic String_MessagePasswordChangedError message below.
                MainWindow.Instance.Adapter.ChangePassword(TextBoxUserName.Text, TextBoxCurrentPassword.Password, TextBoxNewPassword.Password, out changePasswordResponse);

                if (changePasswordResponse != null)
                {
                    // Success returns early and skips the error display and popup closing at the
                    // end. ErrorGrid stays hidden because the local checks already hid it.
                    if (changePasswordResponse.StatusCode == (int)Connection.STATUSCODES.SUCCESS)
                    {
                        // A confirmation is announced and sent through Client.Notify only when no
                        // session is logged in; a logged-in change is left to OnPasswordChange
                        // subscribers.
                        if (!MainWindow.Instance.IsLoggedIn)
                        {
                            strErrMsg = ACAUtility.ResourceStrings["String_User_Password_Changed"].ToString();
                            ThreadPool.QueueUserWorkItem(ACAUtility.PromptHigh, new MessageTTS(strErrMsg, "SystemNotifications"));
                            MainWindow.Instance.Client.Notify(strErrMsg, "SystemNotifications");
                        }

                        if (OnPasswordChange != null)
                        {
                            OnPasswordChange();
                        }
                        return;
                    }
                    else
                    {
                        // With a failure status, PasswordChangeInfo.code chooses both the message
                        // and the field to correct. For example, INCORRECT_CURRENT_PWD selects
                        // String_MessageIncorrectCurrentPassword and focuses the current-password
                        // box.
                        if (changePasswordResponse.PasswordChangeInfo != null)
                        {
                            switch (changePasswordResponse.PasswordChangeInfo.code)
                            {
                                // A SUCCESS password code under a failed status is still reported
                                // in the error area; it does not raise OnPasswordChange.
                                case (int)Connection.PASSWORDCODES.SUCCESS:
                                    strErrMsg = ACAUtility.ResourceStrings["String_MessagePasswordChanged"].ToString();
                                    break;
                                case (int)Connection.PASSWORDCODES.INCORRECT_CURRENT_PWD:
                                    strErrMsg = ACAUtility.ResourceStrings["String_MessageIncorrectCurrentPassword"].ToString();
                                    TextBoxCurrentPassword.Focus();
                                    break;
                                case (int)Connection.PASSWORDCODES.SAME_AS_OLD_PWD:
                                    strErrMsg = ACAUtility.ResourceStrings["String_MessageOldNewPasswordSame"].ToString();
                                    TextBoxNewPassword.Focus();
                                    break;
                                // Runs the complexity-rules handler, which reloads _settings for
                                // the entered user name and fills in the rule texts.
                                case (int)Connection.PASSWORDCODES.REQ_COMPLEXITY_MISMATCH:
                                    strErrMsg = ACAUtility.ResourceStrings["String_MessagePasswordComplexity"].ToString();
                                    complexityRulesLabel_MouseUp(null, null);
                                    TextBoxNewPassword.Focus();
                                    break;
                                case (int)Connection.PASSWORDCODES.EXCEED_MAX_LENGTH:
                                    strErrMsg = ACAUtility.ResourceStrings["String_MessagePasswordLongerThanMax"].ToString();
                                    TextBoxNewPassword.Focus();
                                    break;
                                case (int)Connection.PASSWORDCODES.REPEATED_CHARACTERS:
                                    strErrMsg = ACAUtility.ResourceStrings["String_MessageRepeatedCharacters"].ToString();
                                    TextBoxNewPassword.Focus();
                                    break;
                                case (int)Connection.PASSWORDCODES.CONTAINS_NAME_EXTN:
                                    strErrMsg = ACAUtility.ResourceStrings["String_MessageContainsNameExtn"].ToString();
                                    TextBoxNewPassword.Focus();
                                    break;
                                case (int)Connection.PASSWORDCODES.INCORRECT_MODE:
                                    strErrMsg = ACAUtility.ResourceStrings["String_MessageReferredMode"].ToString();
                                    TextBoxNewPassword.Focus();
                                    break;
                                // INTERVAL_FAIL and GENERAL_FAILURE set only the message and leave
                                // focus where it is.
                                case (int)Connection.PASSWORDCODES.INTERVAL_FAIL:
                                    strErrMsg = ACAUtility.ResourceStrings["String_MessageIntervalFail"].ToString();
                                    break;
                                case (int)Connection.PASSWORDCODES.INSUFFICIENT_RIGHTS:
                                    strErrMsg = ACAUtility.ResourceStrings["String_MessageInsufficientRights"].ToString();
                                    TextBoxCurrentPassword.Focus();
                                    break;
                                case (int)Connection.PASSWORDCODES.GENERAL_FAILURE:
                                    strErrMsg = ACAUtility.ResourceStrings["String_MessageGeneralFailure"].ToString();
                                    break;
                                // Any code not listed here is reported as a complexity failure,
                                // and the complexity rules are loaded the same way.
                                default:
                                    strErrMsg = ACAUtility.ResourceStrings["String_MessagePasswordComplexity"].ToString();
                                    complexityRulesLabel_MouseUp(null, null);
                                    break;
                            }
                        }
                        else
                        {
                            // A failed status without PasswordChangeInfo gets the same generic
                            // message as a null response.
                            strErrMsg = ACAUtility.ResourceStrings["String_MessagePasswordChangedError"].ToString();
                        }
                    }
                }
                else
                {
                    strErrMsg = ACAUtility.ResourceStrings["String_MessagePasswordChangedError"].ToString();
                }

                // Every path that reaches this point has assigned a resource message, which is
                // shown and queued at PromptHigh.
                if (string.IsNullOrEmpty(strErrMsg))
                {
                    ErrorGrid.Visibility = Visibility.Hidden;
                    TextBlockErrorMessage.Text = string.Empty;
                }
                else
                {
                    ErrorGrid.Visibility = Visibility.Visible;
                    TextBlockErrorMessage.Text = strErrMsg;
                    ThreadPool.QueueUserWorkItem(ACAUtility.PromptHigh, new MessageTTS(strErrMsg, "SystemNotifications"));
                }
                MessagePopup.IsOpen = false;
            }
            catch (Exception ex)
            {
                // Failures from resource lookups, the adapter or the popup are only logged. The
                // panel keeps its current state and no message is shown to the user.
                MainWindow.Instance.TeldaLorLogger.LogError("ButtonConfirm_Click", "Exception occured while changing password", "Exception : " + ex.ToString());
            }
        }

        /// <summary>
        /// Opens and resets the panel exactly as the button does; passing null is fine because the
        /// handler does not read its arguments.
        /// </summary>
        internal void ShowPasswordChange()
        {
            ButtonChangePassword_Click(null, null);
        }

        /// <summary>
        /// Closes the popup and returns focus to TextBlockComplexityMessage, whose focus state
        /// complexityRulesLabel_MouseUp checks before queuing its prompt.
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            MessagePopup.IsOpen = false;
            TextBlockComplexityMessage.Focus();
        }

        /// <summary>
        /// Shared by mouse clicks, End or Space key presses, and ButtonConfirm_Click's complexity
        /// cases, which is why callers pass null arguments.
        /// </summary>
        private void complexityRulesLabel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The complexity prompt is queued only while TextBlockComplexityMessage does not
                // have focus.
                if (!TextBlockComplexityMessage.IsFocused)
                {
                    ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_Password_Complexity"].ToString(), "SystemNotifications"));
                }

                // Settings are fetched only for a non-empty user name; otherwise the earlier
                // _settings is reused.
                if (!string.IsNullOrEmpty(TextBoxUserName.Text))
                {
                    // With no adapter or an empty SwitchingDevice, the connection hot key settings
                    // are updated, all settings are saved, and the adapter is reinitialised before
                    // the query. If the adapter is still null afterwards, the next line throws and
                    // the exception is logged.
                    if (MainWindow.Instance.Adapter == null || string.IsNullOrEmpty(MainWindow.Instance.Adapter.SwitchingDevice))
                    {
                        WindowSettingsGeneral.GetInstance().SettingsConnectionHotKey.Update();
                        Properties.Settings.Default.Save();
                        MainWindow.Instance.InitializeAdapter();
                    }

                    _settings = MainWindow.Instance.Adapter.GetUserSecuritySettings(TextBoxUserName.Text);
                }

                if(_settings != null)
                {
                    // Low is the default level. MinPasswordComplexity 2 selects Medium and 3
                    // selects High, while any other value, such as 1 or 4, stays Low.
                    string strComplexity = ACAUtility.ResourceStrings["String_MessageComplexityLow"].ToString();
                    if (_settings.IpoUser.MinPasswordComplexity == 2)
                    {
                        strComplexity = ACAUtility.ResourceStrings["String_MessageComplexityMedium"].ToString();
                    }
                    else if (_settings.IpoUser.MinPasswordComplexity == 3)
                    {
                        strComplexity = ACAUtility.ResourceStrings["String_MessageComplexityHigh"].ToString();
                    }

                    MessageHeaderText.Text = String.Format(ACAUtility.ResourceStrings["String_MessageComplexityRule"].ToString(), strComplexity);
                    // MinPasswordLength and MaxPasswordLength are passed as the format's first and
                    // second arguments.
                    MessagePopupText_Length.Text = String.Format(ACAUtility.ResourceStrings["String_MessageComplexity_Length"].ToString(), _settings.IpoUser.MinPasswordLength, _settings.IpoUser.MaxPasswordLength);
                    // The level is tested by comparing resource strings. Medium and High show the
                    // character-class lines, with MinPasswordComplexity as the required count (for
                    // example, 3 for High). Low hides all ten of those elements.
                    if (strComplexity != ACAUtility.ResourceStrings["String_MessageComplexityLow"].ToString())
                    {
                        MessagePopupText_Compexity.Text = String.Format(ACAUtility.ResourceStrings["String_MessageComplexity_Characters"].ToString(), _settings.IpoUser.MinPasswordComplexity);
                        MessagePopupText_Compexity_1.Text = ACAUtility.ResourceStrings["String_MessageComplexity_Characters_Lower_Case"].ToString();
                        MessagePopupText_Compexity_2.Text = ACAUtility.ResourceStrings["String_MessageComplexity_Characters_Upper_Case"].ToString();
                        MessagePopupText_Compexity_3.Text = ACAUtility.ResourceStrings["String_MessageComplexity_Characters_Numeric"].ToString();
                        MessagePopupText_Compexity_4.Text = ACAUtility.ResourceStrings["String_MessageComplexity_Characters_Special"].ToString();
                        MessagePopupText_2.Visibility = System.Windows.Visibility.Visible;
                        MessagePopupText_2_1.Visibility = System.Windows.Visibility.Visible;
                        MessagePopupText_2_2.Visibility = System.Windows.Visibility.Visible;
                        MessagePopupText_2_3.Visibility = System.Windows.Visibility.Visible;
                        MessagePopupText_2_4.Visibility = System.Windows.Visibility.Visible;
                        MessagePopupText_Compexity.Visibility = System.Windows.Visibility.Visible;
                        MessagePopupText_Compexity_1.Visibility = System.Windows.Visibility.Visible;
                        MessagePopupText_Compexity_2.Visibility = System.Windows.Visibility.Visible;
                        MessagePopupText_Compexity_3.Visibility = System.Windows.Visibility.Visible;
                        MessagePopupText_Compexity_4.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        MessagePopupText_2.Visibility = System.Windows.Visibility.Hidden;
                        MessagePopupText_2_1.Visibility = System.Windows.Visibility.Hidden;
                        MessagePopupText_2_2.Visibility = System.Windows.Visibility.Hidden;
                        MessagePopupText_2_3.Visibility = System.Windows.Visibility.Hidden;
                        MessagePopupText_2_4.Visibility = System.Windows.Visibility.Hidden;
                        MessagePopupText_Compexity.Visibility = System.Windows.Visibility.Hidden;
                        MessagePopupText_Compexity_1.Visibility = System.Windows.Visibility.Hidden;
                        MessagePopupText_Compexity_2.Visibility = System.Windows.Visibility.Hidden;
                        MessagePopupText_Compexity_3.Visibility = System.Windows.Visibility.Hidden;
                        MessagePopupText_Compexity_4.Visibility = System.Windows.Visibility.Hidden;

                    }

                    // The popup is restyled and opened only when settings are available; with null
                    // _settings, nothing is shown.
                    ComplexityGrid.Visibility = Visibility.Visible;
                    BorderHD.Background = new SolidColorBrush(Colors.Black);
                    BorderMain.BorderBrush = new SolidColorBrush(Colors.Black);

                    MessagePopup.IsOpen = true;
                }                
            }
            catch (Exception ex)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("complexityRulesLabel_MouseUp", "Exception occured while showing password complecity rules", "Exception : " + ex.ToString());
            }
        }

        private void complexityRulesLabel_GotFocus(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_Password_Complexity"].ToString(), "SystemNotifications"));
        }

        /// <summary>
        /// End and Space open the rules the same way a mouse click does; other keys are ignored.
        /// </summary>
        private void complexityRulesLabel_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.End || e.Key == Key.Space)
            {
                complexityRulesLabel_MouseUp(null, null);
            }
        }

        /// <summary>
        /// Return in any field wired here submits like the Confirm button. The key event is not
        /// marked handled, so it keeps routing after the submit.
        /// </summary>
        private void TextBoxEnter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ButtonConfirm_Click(ButtonConfirm, new RoutedEventArgs());
            }
        }
    }
}
