/*
 * Shows the connection settings (server address, port, user name, password and a secure-mode
 * checkbox) and speaks each field through ACAUtility's prompt queues when it gets focus. Address,
 * port and the checkbox write back through their markup bindings. User name and password are read
 * from and written to Properties.Settings.Default by hand, using ACAUtility.DecryptText on load
 * and ACAUtility.EncryptText in Update. Nothing is persisted until the owner calls Update, which
 * ends with one Save. When the embedded password-change control reports a change, its credentials
 * replace the fields here and OnPasswordChange is raised.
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
    /// UserControlSettingsConnection
    /// </summary>
    public partial class UserControlSettingsConnection : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        public delegate void PasswordChangeHandler();
        public event PasswordChangeHandler OnPasswordChange;
        /// <summary>
        /// InitializeComponent must run first, because the named fields are null until it connects
        /// them. The two credentials are filled by hand here rather than through bindings, and
        /// AttachHandlers then wires the focus announcements.
        /// </summary>
        public UserControlSettingsConnection() {
            this.InitializeComponent();
            this.tbUsername.Text = ACAUtility.DecryptText(Properties.Settings.Default.Username);
            this.pbPassword.Password = ACAUtility.DecryptText(Properties.Settings.Default.Password);
            this.AttachHandlers();
        }
       
        /// <summary>
        /// The four entry fields share FieldGotFocus, which tells them apart by control name. The
        /// checkbox has its own handler because it speaks a checked state rather than a value.
        /// </summary>
        private void AttachHandlers() {
            
            tbApplicationServerAddress.GotFocus+= new RoutedEventHandler(FieldGotFocus);
            tbApplicationServerPort.GotFocus+= new RoutedEventHandler(FieldGotFocus);
            tbUsername.GotFocus += new RoutedEventHandler(FieldGotFocus);
            pbPassword.GotFocus+= new RoutedEventHandler(FieldGotFocus);
            cbSecureMode.GotFocus+= new RoutedEventHandler(cbGotFocus);
        }
        
        /// <summary>
        /// Speaks the secure-mode label followed by the localized checked or unchecked word. The
        /// speech is queued at low priority on the thread pool rather than run on the UI thread.
        /// </summary>
        private void cbGotFocus(object sender, RoutedEventArgs e)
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
            System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_lblSecureMode"].ToString() + " " + state, "Checkbox"));
        }
        
        /// <summary>
        /// Matches on the exact runtime type, so a control derived from TextBox or PasswordBox says
        /// nothing. For text boxes, the String_ValueOf format receives the field label and its
        /// current text. The password box speaks only its label, so its content is not spoken here.
        /// </summary>
        private void FieldGotFocus(object sender, RoutedEventArgs e)
        {
            
            if (sender.GetType() == typeof(TextBox))
            {
                switch (((TextBox)sender).Name)
                {
                    case "tbApplicationServerAddress":
                        System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_ValueOf"].ToString(), ACAUtility.ResourceStrings["String_Application_Server"].ToString(), tbApplicationServerAddress.Text), "Checkbox"));
                        break;
                    case "tbApplicationServerPort":
                        System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_ValueOf"].ToString(), ACAUtility.ResourceStrings["String_Server_Port"].ToString(), tbApplicationServerPort.Text), "Checkbox"));
                        break;
                    case "tbUsername":
                        System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_ValueOf"].ToString(), ACAUtility.ResourceStrings["String_User_Name"].ToString(), tbUsername.Text), "Checkbox"));
                        break;
                }
            }
            if (sender.GetType() == typeof(PasswordBox))
            {
                switch (((PasswordBox)sender).Name)
                {
                    case "pbPassword":
                        System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_Password"].ToString(), "Checkbox"));
                        break;
                }
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Pushes the pending values of the bound controls into their sources and stores the
        /// credentials by hand. Each bound property needs a binding in markup, since
        /// GetBindingExpression returns null for an unbound property.
        /// </summary>
        public void Update()
        {
            System.Windows.Data.BindingExpression be;
            be = this.tbApplicationServerAddress.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            be.UpdateSource();
            be = this.tbApplicationServerPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            be.UpdateSource();
            Properties.Settings.Default.Username = ACAUtility.EncryptText(this.tbUsername.Text, false);
            Properties.Settings.Default.Password = ACAUtility.EncryptText(this.pbPassword.Password, false);
            be = this.cbSecureMode.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
            be.UpdateSource();
            // Save comes last, so one write persists the bound values and both credentials
            // together.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Handles both states, since it branches on IsChecked. The IsLoaded check keeps changes
        /// raised before the checkbox is loaded, such as its initial bound value, from producing a
        /// toast or speech.
        /// </summary>
        private void cbSecureMode_Checked(object sender, RoutedEventArgs e)
        {

            if (cbSecureMode.IsChecked.HasValue)
            {
                if (cbSecureMode.IsLoaded)
                {
                    
                    string state = string.Empty;
                    string mode = string.Empty;
                    if (cbSecureMode.IsChecked.Value)
                    {
                        state = ACAUtility.ResourceStrings["String_Checked"].ToString();
                        mode = ACAUtility.ResourceStrings["String_MessageSecureMode"].ToString();
                    }
                    else
                    {
                        state = ACAUtility.ResourceStrings["String_UnChecked"].ToString();
                        mode = ACAUtility.ResourceStrings["String_MessageUnSecureMode"].ToString();
                    }
              
                    // The mode message is shown as a toast and spoken at high priority. The bare
                    // checked or unchecked word then follows on the low-priority queue.
                    ServiceClient.ShowNotificationToast(mode, false);
                    System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptHigh, new MessageTTS(mode, "SystemNotifications"));
                    System.Threading.ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(state, "Checkbox"));
                }
            }
        }

        private void UserControlPasswordChange_OnPasswordChange()
        {
            // The changed credentials are what OK saves and logs in with.
            this.tbUsername.Text = this.PasswordChangeCtrl.TextBoxUserName.Text;
            this.pbPassword.Password = this.PasswordChangeCtrl.TextBoxNewPassword.Password;
            // An event with no subscribers is null, so it is raised only when the owner has
            // attached a handler.
            if (OnPasswordChange != null)
            {
                this.OnPasswordChange();
            }
        }
    }
}
