/*
 * Login drop-down for the user's credentials, which uses itself as its own DataContext so its XAML
 * binds to the bool and string properties below. Each of those properties raises PropertyChanged
 * only when its value really changes. SetState turns a LogInState into a set of those flags and a
 * slide request, and it always ends by checking the server address. SlideEffect starts the slideUp
 * and slideDown storyboards only when the request differs from the previous one; when an animation
 * completes, its handler moves focus and sets the default button. A login click stores the
 * credentials, marks a manual login on the UserControlMain singleton and runs that singleton's
 * Login on a new thread.
 */
namespace CalriRo
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    public partial class UserControlLogInDropDown : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Bindings subscribe here; every property setter below raises it through
        /// OnPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with this control as sender; with no subscribers it does nothing.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Parameterless delegate type, so ClearPassword can hand an anonymous method to
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void LogInDropDownDelegate();

        /// <summary>
        /// Backing fields for ShowLoginError and ShowLoginProgress; both start hidden.
        /// </summary>
        private bool showLoginError = false;
        private bool showLoginProgress = false;

        /// <summary>
        /// Last effect passed to SlideEffect; it starts as Initial, so the first Up or Down request
        /// always plays its storyboard; IsAllowedToTrigger also reads it.
        /// </summary>
        private DropDownSlidingState lastSlidingRequest = DropDownSlidingState.Initial;

        // Indicates if the UserControl should display a login option
        // or if there is already a successful login done
        private LogInState inState = LogInState.Initial;

        // Login/Logout values
        private bool isLoginAllowed = true;
        private bool isAutoLoginAllowed = true;
        private bool isLoginCancelAllowed = true;
        private bool showLogIn = true;

        // Login/Logout texts
        private string loginStatusMessage = string.Empty;
        /// <summary>
        /// Starts as an empty string rather than null, so the Equals call in the LoginErrorMessage
        /// setter has an instance to run on.
        /// </summary>
        private string loginErrorMessage = string.Empty;

        // Threading for logging in
        private Thread loginThread;
        /// <summary>
        /// ButtonLogin_Click creates a new ThreadStart and Thread pair for each login, replacing
        /// the previous references.
        /// </summary>
        private ThreadStart loginThreadStart;

        // Helper for settings
        private TalriVia.Properties.Settings settings = TalriVia.Properties.Settings.Default;

        /// <summary>
        /// InitializeComponent must run first, because the named fields such as TextBoxUsername are
        /// only assigned while the XAML loads.
        /// </summary>
        public UserControlLogInDropDown()
        {
            this.InitializeComponent();

            this.DataContext = this;

            // The stored username and password pass through Utility.DecryptText before they fill
            // the fields.
            TextBoxUsername.Text = Utility.DecryptText(TalriVia.Properties.Settings.Default.Username);
            TextBoxPassword.Password = Utility.DecryptText(TalriVia.Properties.Settings.Default.Password);

            // Attach a handler for key up so that we know when backspace is pressed in the Username texbox               
            this.TextBoxUsername.KeyUp -= (this.TextBoxUsername_KeyUp);
            // Removing before adding leaves at most one subscription of this handler.
            this.TextBoxUsername.KeyUp += (this.TextBoxUsername_KeyUp);
        }

        /// <summary>
        /// Gets and sets if a login is allowed
        /// </summary>
        public bool IsLoginAllowed
        {
            get 
            {
                return this.isLoginAllowed; 
            }
            set
            {
                // Assigning the value it already holds raises no notification, so bindings are not
                // refreshed for nothing; every property below follows the same rule.
                if (this.isLoginAllowed.Equals(value) == false)
                {
                    this.isLoginAllowed = value;
                    this.OnPropertyChanged("IsLoginAllowed");
                }
            }
        }

        /// <summary>
        /// SetState turns this off while LoggingIn and back on for LoginReady and LoginError.
        /// </summary>
        public bool IsAutoLoginAllowed
        {
            get
            {
                return this.isAutoLoginAllowed;
            }
            set
            {
                if (this.isAutoLoginAllowed.Equals(value) == false)
                {
                    this.isAutoLoginAllowed = value;
                    this.OnPropertyChanged("IsAutoLoginAllowed");
                }
            }
        }

        /// <summary>
        /// Cleared during LoggingIn, so the user cannot cancel while the login thread runs.
        /// </summary>
        public bool IsLoginCancelAllowed
        {
            get
            {
                return this.isLoginCancelAllowed;
            }
            set
            {
                if (this.isLoginCancelAllowed.Equals(value) == false)
                {
                    this.isLoginCancelAllowed = value;
                    this.OnPropertyChanged("IsLoginCancelAllowed");
                }
            }
        }

        /// <summary>
        /// Also set to false by UpdateServerInformation when no server address is configured, even
        /// after SetState has just set it to true.
        /// </summary>
        public bool ShowLogIn
        {
            get
            {
                return this.showLogIn;
            }
            set
            {
                if (this.showLogIn.Equals(value) == false)
                {
                    this.showLogIn = value;
                    this.OnPropertyChanged("ShowLogIn");
                }
            }
        }

        /// <summary>
        /// Gets and sets the LoginStatusMessage 
        /// </summary>
        public string LoginStatusMessage
        {
            get 
            {
                return this.loginStatusMessage; 
            }
            set
            {
                // Compares with string.Equals, so a value differing only in case still counts as a
                // change and is raised.
                if (this.loginStatusMessage.Equals(value) == false)
                {
                    this.loginStatusMessage = value;
                    this.OnPropertyChanged("LoginStatusMessage");
                }
            }
        }

        /// <summary>
        /// Gets and sets the LoginErrorMessage 
        /// </summary>
        public string LoginErrorMessage
        {
            get
            {
                return this.loginErrorMessage;
            }
            set
            {
                if (this.loginErrorMessage.Equals(value) == false)
                {
                    this.loginErrorMessage = value;
                    this.OnPropertyChanged("LoginErrorMessage");
                }
            }
        }

        /// <summary>
        /// Gets and sets if the LoginProgress indicator should be shown 
        /// </summary>
        public bool ShowLoginProgress
        {
            get 
            {
                return this.showLoginProgress; 
            }
            set
            {
                if (this.showLoginProgress.Equals(value) == false)
                {
                    this.showLoginProgress = value;
                    this.OnPropertyChanged("ShowLoginProgress");
                }
            }
        }

        /// <summary>
        /// Gets and sets if the LoginError should be displayed
        /// </summary>
        public bool ShowLoginError
        {
            get 
            {
                return this.showLoginError; 
            }
            set
            {
                if (this.showLoginError.Equals(value) == false)
                {
                    this.showLoginError = value;
                    this.OnPropertyChanged("ShowLoginError");
                }
            }
        }

        /// <summary>
        /// Clears the text in the username textbox
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="e">Event Argument</param>
        private void ButtonClearUsername_Click(object sender, RoutedEventArgs e)
        {
            // Focus comes back to the box, so the user can type a new value at once.
            this.TextBoxUsername.Clear();
            this.TextBoxUsername.Focus();
        }

        /// <summary>
        /// Clears the text in the password textbox
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="e">Event Argument</param>
        private void ButtonClearPassword_Click(object sender, RoutedEventArgs e)
        {
            this.TextBoxPassword.Clear();
            this.TextBoxPassword.Focus();
        }

        /// <summary>
        /// Issues a login
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void ButtonLogin_Click(object sender, RoutedEventArgs e)
        {
            // Only an exactly empty username is rejected; whitespace passes. The rejection shows
            // the invalid-credentials resource text and enters LoginError, which keeps the
            // drop-down open, and no thread is started.
            if (this.TextBoxUsername.Text == string.Empty)
            {
                this.LoginError_Message.SetResourceReference(TextBlock.TextProperty, "String_MessageInvalidCredentials");
                this.SetState(LogInState.LoginError);
                return;
            }

            // Writes the typed credentials and the autologin choice into settings before the login
            // begins.
            this.Update();
            // Make sure the state machine starts a login process
            UserControlMain.GetInstance().manualLoginInProgress = true;
            // Set the state as logging in
            this.SetState(LogInState.LoggingIn);
            // Perform the login
            this.loginThreadStart = new ThreadStart(UserControlMain.GetInstance().Login);
            // Login runs off the UI thread, so the drop-down stays responsive; WPF controls can
            // only be touched from their own thread, so the worker must go through the Dispatcher
            // to update this control.
            this.loginThread = new Thread(this.loginThreadStart);
            this.loginThread.Start();
        }

        /// <summary>
        /// Handles keyboard input for logging in
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void TextBoxUsername_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Backspace is forwarded, and the KeyDown handler only sets Handled to false, so
            // a Backspace key-up stays unhandled and keeps routing.
            if (e.Key == System.Windows.Input.Key.Back)
            {
                TextBoxUsername_KeyDown(sender, e);
            }
        }

        /// <summary>
        /// Handles key pressed for logging in
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void TextBoxUsername_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Back)
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// A request equal to the last one starts no animation, so Down followed by Down plays
        /// slideDown once, and a later Up plays slideUp. Down makes the control visible before it
        /// animates; Up leaves Visibility as it is. Any other value is only recorded.
        /// </summary>
        public void SlideEffect(DropDownSlidingState effect)
        {
            if (effect != this.lastSlidingRequest)
            {
                switch (effect)
                {
                    case DropDownSlidingState.Up:
                        (FindResource("slideUp") as Storyboard).Begin();
                        break;
                    case DropDownSlidingState.Down:
                        this.Visibility = Visibility.Visible;
                        (FindResource("slideDown") as Storyboard).Begin();
                        break;
                    default:
                        break;
                }
            }
            this.lastSlidingRequest = effect;
        }

        /// <summary>
        /// Returns false only while the last request was Down; Initial and Up both return true.
        /// </summary>
        public bool IsAllowedToTrigger()
        {
            if (this.lastSlidingRequest == DropDownSlidingState.Down)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// After the drop-down opens, focus goes to the first field that needs input, and Login
        /// becomes the default button, so Enter submits.
        /// </summary>
        private void slideDownDoubleAnimationUsingKeyFrames_Completed(object sender, EventArgs e)
        {
            this.UpdateLogInFieldFocus();
            this.ButtonLogin.IsDefault = true;
        }

        /// <summary>
        /// Once the drop-down has slid up, Enter no longer triggers Login.
        /// </summary>
        private void slideUpDoubleAnimationUsingKeyFrames_Completed(object sender, EventArgs e)
        {
            this.ButtonLogin.IsDefault = false;
        }

        /// <summary>
        /// Selects the Username text in the text box upon get focus
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void TextBoxExtension_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting everything lets typing replace the existing username.
            this.TextBoxUsername.SelectAll();
        }

        /// <summary>
        /// Selects the Password text in the password box upon get focus
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void TextBoxPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            // Wired to TextBoxPassword.GotFocus, so typing replaces the whole stored password.
            this.TextBoxPassword.SelectAll();
        }

        /// <summary>
        /// Updates the Username when the value is changed
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void TextBoxExtension_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Pushes the text to its binding source on every change, without waiting for the
            // binding's own update trigger.
            this.TextBoxUsername.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        /// <summary>
        /// Clears the password box
        /// </summary>
        private void ClearPassword()
        {
            // Invoke runs the clear on the control's dispatcher thread at Background priority and
            // blocks the caller until it finishes, so any thread can call this method.
            this.Dispatcher.Invoke(DispatcherPriority.Background, new LogInDropDownDelegate(delegate()
            {
                this.TextBoxPassword.Clear();
            }));
        }

        private void UpdateLogInFieldFocus()
        {
            // IsNullOrEmpty also covers a null Text, sending focus to the username box.
            if (string.IsNullOrEmpty(this.TextBoxUsername.Text))
            {
                this.TextBoxUsername.Focus();
            }
            else
            {
                this.TextBoxPassword.Focus();
            }
        }

        private void ButtonLoginCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only slides the drop-down up; inState and the flags stay as they are.
            this.SetLoginDropDownState(LoginDropDownState.ShowNone);
        }

        /// <summary>
        /// Runs both values through Utility.EncryptText, writes the autologin checkbox back to its
        /// binding source, then saves the settings. If any step throws, the steps after it are
        /// skipped, including Save, and the exception is swallowed, so the login still goes ahead.
        /// </summary>
        private void Update()
        {
            try
            {
                TalriVia.Properties.Settings.Default.Username = Utility.EncryptText(TextBoxUsername.Text);
                TalriVia.Properties.Settings.Default.Password = Utility.EncryptText(TextBoxPassword.Password);
                BindingExpression bindext = cbAutologin.GetBindingExpression(CheckBox.IsCheckedProperty);
                bindext.UpdateSource();
                TalriVia.Properties.Settings.Default.Save();	
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Clears the version text and shows the configured server address. An empty address hides
        /// the fields, shows the server-not-available message and blocks login. A non-empty address
        /// undoes that only when the error shown is that same message, compared against its
        /// ResourceStrings text; other errors are left in place.
        /// </summary>
        public void UpdateServerInformation()
        {
            this.lblServerVersion.Text = string.Empty;
            this.lblServerAddress.Text = this.settings.ApplicationServerAddress;

            if (this.lblServerAddress.Text == string.Empty)
            {
                this.ShowLogIn = false;
                this.ShowLoginError = true;
                this.LoginError_Message.SetResourceReference(TextBlock.TextProperty, "String_MessageServerInformationNotAvailable");
                this.IsLoginAllowed = false;
            }           
            else
            {
                // Example: after a call with an empty address, a later call with an address set
                // restores ShowLogIn true, ShowLoginError false and IsLoginAllowed true.
                if (this.ShowLoginError == true && this.LoginError_Message.Text == UserControlMain.GetInstance().ResourceStrings["String_MessageServerInformationNotAvailable"].ToString())
                {
                    this.ShowLogIn = true;
                    this.ShowLoginError = false;
                    this.LoginError_Message.Text = "";
                    this.IsLoginAllowed = true;
                }
            }
        }

        /// <summary>
        /// ShowNone and ShowLogout both slide up and ShowLogin slides down; any other value does
        /// nothing.
        /// </summary>
        public void SetLoginDropDownState(LoginDropDownState state)
        {
            switch (state)
            {
                case LoginDropDownState.ShowNone:
                    this.SlideEffect(DropDownSlidingState.Up);
                    break;
                case LoginDropDownState.ShowLogin:
                    this.SlideEffect(DropDownSlidingState.Down);
                    break;
                case LoginDropDownState.ShowLogout:
                    {
                        this.SlideEffect(DropDownSlidingState.Up);
                        break;
                    }
            }
        }
    
        /// <summary>
        /// Initial, Idle and LoggedIn only slide up and leave the flags untouched. LoginReady and
        /// LoginError slide down and re-enable the inputs. LoggingIn sends no slide request, so the
        /// drop-down stays where it is while the inputs are disabled and progress is shown.
        /// </summary>
        public void SetState(LogInState state)
        {
            this.inState = state;
            switch (this.inState)
            {
                case LogInState.Initial:
                case LogInState.Idle:
                case LogInState.LoggedIn:
                    this.SetLoginDropDownState(LoginDropDownState.ShowNone);
                    break;
                case LogInState.LoginReady:
                    this.SetLoginDropDownState(LoginDropDownState.ShowLogin);
                    this.IsLoginAllowed = true;
                    this.IsAutoLoginAllowed = true;
                    this.IsLoginCancelAllowed = true;
                    this.ShowLogIn = true;
                    this.ShowLoginProgress = false;
                    this.ShowLoginError = false;
                    break;
                case LogInState.LoggingIn:
                    this.IsLoginAllowed = false;
                    this.IsAutoLoginAllowed = false;
                    this.IsLoginCancelAllowed = false;
                    this.ShowLogIn = false;
                    // The status text is looked up by key in UserControlMain's ResourceStrings and
                    // converted with ToString.
                    this.LoginStatusMessage = UserControlMain.GetInstance().ResourceStrings["String_LabelLoggingIn"].ToString();
                    this.ShowLoginProgress = true;
                    this.ShowLoginError = false;
                    break;
                case LogInState.LoginError:
                    this.SetLoginDropDownState(LoginDropDownState.ShowLogin);
                    this.IsLoginAllowed = true;
                    this.IsAutoLoginAllowed = true;
                    this.IsLoginCancelAllowed = true;
                    // On error, the login fields stay shown beside the error message, so the user
                    // can correct them and retry.
                    this.ShowLogIn = true;
                    this.ShowLoginProgress = false;
                    this.ShowLoginError = true;
                    break;
                default:
                    break;
            }

            // Runs after every state change, so an empty server address overrides flags set just
            // above; for example, LoginReady sets IsLoginAllowed true, and this call sets it back
            // to false.
            this.UpdateServerInformation();
        }

        private void LoginError_Message_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {

        }

        private void LoginSpinner_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {

        }
    }
}
