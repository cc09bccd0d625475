/*
 * A drop-down panel that asks the user to confirm logout, and a binding converter that turns
 * presence states and avatar addresses into images. SetLoginDropDownState is the entry point: it
 * sets the bindable flags and the status message, disables or re-enables the main grid, and asks
 * SlideEffect to play the slideUp or slideDown storyboard. SlideEffect records the last direction
 * in lastSlidingRequest, which IsAllowedToTrigger also reads. Confirming the logout switches to
 * the progress view and starts Root.Logout on its own thread. When slideUp_Completed runs after a
 * logout, it resets the login drop-down. StatusIconConverter loads its icons once, in its static
 * constructor.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using OnexPAdapter;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlLogOutDropDown.xaml
    /// </summary>
    public partial class UserControlLogOutDropDown : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as true, so the logout content is visible before any state has been set.
        /// </summary>
        private bool showLogOut = true;
        public UserControlLogOutDropDown()
        {
            InitializeComponent();
            // The control is its own binding source, so the XAML binds straight to the properties
            // below, and their setters raise PropertyChanged.
            this.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. Each setter passes its name as a
        /// literal string, which must match the property name exactly or bound targets will not
        /// refresh.
        /// </summary>
        public void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Properties

        private bool showLogoutProgress;
        public bool ShowLogoutProgress
        {
            get { return showLogoutProgress; }
            set
            {
                // Returns early on an unchanged value, so bindings are only notified of real
                // changes.
                if (showLogoutProgress.Equals(value)) return;
                showLogoutProgress = value;
                OnPropertyChanged("ShowLogoutProgress");
            }
        }
        public bool ShowLogOut
        {
            get { return showLogOut; }
            set
            {
                if (showLogOut.Equals(value)) return;
                showLogOut = value;
                OnPropertyChanged("ShowLogOut");
            }

        }

        private string logoutStatusMessage = string.Empty;
        public string LogoutStatusMessage
        {
            get { return logoutStatusMessage; }
            set
            {
                // Compares against the current field, which starts as string.Empty, so the first
                // non-empty message always notifies.
                if (logoutStatusMessage.Equals(value)) return;

                logoutStatusMessage = value;
                OnPropertyChanged("LogoutStatusMessage");
            }
        }
        #endregion


        /// <summary>
        /// Maps each drop-down state to flag values, a slide direction and the enabled state of the
        /// main grid. Any value not listed here changes nothing.
        /// </summary>
        public void SetLoginDropDownState(LoginDropDownState state)
        {
            //this LogInDropDown implements the react to every 
            //control for the LogIn Dorp Down Box.
            switch (state)
            {
                // Cancel path: hides both views, slides up and re-enables the main grid that
                // ShowLogout disabled.
                case LoginDropDownState.ShowNone:
                    //other panels are not implemented, so we just slide up.
                    this.ShowLogOut = false;
                    SlideEffect(DropDownSlidingState.Up);
                    this.ShowLogoutProgress = false;
                    UserControlMain.GetInstance().MainGrid.IsEnabled = true;
                    break;

                // Only slides up. It leaves the flags and the main grid as they are.
                case LoginDropDownState.ShowLogin:
                    //for other panels that are not implemented.
                    SlideEffect(DropDownSlidingState.Up);
                    break;

                // Disables the main grid while the panel is down, so the rest of the UI cannot be
                // used until the user confirms or cancels.
                case LoginDropDownState.ShowLogout:
                    ShowLogOut = true;
                    SlideEffect(DropDownSlidingState.Down);
                    UserControlMain.GetInstance().MainGrid.IsEnabled = false;
                    break;
                // No slide and no change to the main grid. The panel stays down and the grid stays
                // disabled while the logout runs. The message is read from ResourceStrings under
                // the key String_LabelLoggingOut.
                case LoginDropDownState.ShowLoggingOut:
                    ShowLogOut = false;
                    this.ShowLogoutProgress = true;
                    this.LogoutStatusMessage = UserControlMain.GetInstance().ResourceStrings["String_LabelLoggingOut"].ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Begins a storyboard only when the direction differs from the previous request. For
        /// example, Down followed by Down plays one animation. lastSlidingRequest is updated even
        /// when nothing plays.
        /// </summary>
        public void SlideEffect(DropDownSlidingState effect)
        {
            //this Log_Out_Panel_Full_Grid 
            //is the thing we want to hide and show now.

            if (effect
                    != lastSlidingRequest
               )
            {
                switch (effect)
                {
                    case DropDownSlidingState.Up:
                        // Clearing IsDefault means the Enter key no longer presses the logout
                        // button once the panel is going up.
                        this.ButtonLogout.IsDefault = false;
                        (this.FindResource("slideUp") as Storyboard).Begin(this);
                        break;
                    case DropDownSlidingState.Down:
                        // Made visible before slideDown starts so the animation can be seen. This
                        // method never hides the control; only the storyboard could do that.
                        this.Visibility = Visibility.Visible;
                        // While the panel is down, pressing Enter triggers the logout button.
                        this.ButtonLogout.IsDefault = true;
                        (this.FindResource("slideDown") as Storyboard).Begin(this);
                        break;
                }
            }
            lastSlidingRequest = effect;
        }

        /// <summary>
        /// Returns false while the last request was Down, and true otherwise.
        /// </summary>
        public bool IsAllowedToTrigger()
        {
            return !(lastSlidingRequest == DropDownSlidingState.Down);
        }

        /// <summary>
        /// Shows the progress view, runs the logout off the UI thread and clears the IM tabs.
        /// </summary>
        private void ButtonLogout_Click(object sender, RoutedEventArgs e)
        {
            UserControlMain Root = UserControlMain.GetInstance();


            // we try to start an extra thread, but try to avoid asynchronous user actions 
            // -> control and disable the user controls

            this.ShowLogoutProgress = true;
            SetLoginDropDownState(LoginDropDownState.ShowLoggingOut);
            // Root.Logout runs on a new thread, so the UI thread keeps rendering the progress
            // view. The tab cleanup below runs right after Start and does not wait for Logout to
            // finish.
            logoutThreadStart = new ThreadStart(Root.Logout);
            logoutThread = new Thread(logoutThreadStart);
            logoutThread.Start();

            //now cleanup the imtabcontrol
            Root.IMTabControl.clearIMTabControl();

            Root = null;

        }

        /// <summary>
        /// Holds only the most recent logout thread; each click replaces it.
        /// </summary>
        private Thread logoutThread;
        private ThreadStart logoutThreadStart;

        /// <summary>
        /// Slides up and restores the main grid, leaving the session logged in.
        /// </summary>
        private void ButtonLogoutCancel_Click(object sender, RoutedEventArgs e)
        {
            SetLoginDropDownState(LoginDropDownState.ShowNone);
        }

        private void slideUp_Completed(object sender, EventArgs e)
        {
            // After a logout the login drop-down is reset to LoginReady; a cancelled logout leaves
            // the user logged in and the login drop-down up.
            if (!UserControlMain.isLoggedIn)
                UserControlMain.GetInstance().LoginWindow.LogInDropDown.SetState(LogInState.LoginReady);
        }

        /// <summary>
        /// Shared by SlideEffect and IsAllowedToTrigger. It starts at the enum's default value
        /// until the first slide request.
        /// </summary>
        DropDownSlidingState lastSlidingRequest;

    }

    /// <summary>
    /// A one-way converter for bindings. It chooses an image based on the runtime type of the bound
    /// value.
    /// </summary>
    public class StatusIconConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Runs once, before the converter is first used. If a load throws, the error is printed
        /// and every icon from the failing one onward stays null, so Convert can return null for
        /// those states.
        /// </summary>
        static StatusIconConverter()
        {
            try
            {
                xmpponlineIcon = ImageFactory.Instance.Load(new Uri(@"pack://application:,,,/CalriRo;component/Images/available_xmpp.png"));
                xmppbusyIcon = ImageFactory.Instance.Load(new Uri(@"pack://application:,,,/CalriRo;component/Images/busy_xmpp.png"));
                xmppawayIcon = ImageFactory.Instance.Load(new Uri(@"pack://application:,,,/CalriRo;component/Images/away_xmpp.png"));
                xmppofflineIcon = ImageFactory.Instance.Load(new Uri(@"pack://application:,,,/CalriRo;component/Images/offline_xmpp.png"));
                xmppunknownIcon = ImageFactory.Instance.Load(new Uri(@"pack://application:,,,/CalriRo;component/Images/unknown_xmpp.png"));

                onhook_dnd_teleIcon = ImageFactory.Instance.Load(new Uri(@"pack://application:,,,/CalriRo;component/Images/onhook_dnd_tele.png"));
                onhook_teleIcon = ImageFactory.Instance.Load(new Uri(@"pack://application:,,,/CalriRo;component/Images/onhook_tele.png"));
                online_teleIcon = ImageFactory.Instance.Load(new Uri(@"pack://application:,,,/CalriRo;component/Images/online_tele.png"));
                status_unknown_teleIcon = ImageFactory.Instance.Load(new Uri(@"pack://application:,,,/CalriRo;component/Images/status_unknown_tele.png"));
                offhook_teleIcon = ImageFactory.Instance.Load(new Uri(@"pack://application:,,,/CalriRo;component/Images/offhook_tele.png"));
                onhook_ringing_teleIcon = ImageFactory.Instance.Load(new Uri(@"pack://application:,,,/CalriRo;component/Images/onhook_ringing.png"));
                loggedoff_teleIcon = ImageFactory.Instance.Load(new Uri(@"pack://application:,,,/CalriRo;component/Images/loggedout_tele.png"));

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }
        //xmpp icons.
        private static BitmapImage xmpponlineIcon;
        private static BitmapImage xmppbusyIcon;
        private static BitmapImage xmppawayIcon;
        private static BitmapImage xmppofflineIcon;
        private static BitmapImage xmppunknownIcon;

        //telephony icons.
        private static BitmapImage onhook_dnd_teleIcon;
        private static BitmapImage onhook_teleIcon;
        private static BitmapImage online_teleIcon;
        private static BitmapImage status_unknown_teleIcon;
        private static BitmapImage offhook_teleIcon;
        private static BitmapImage onhook_ringing_teleIcon;
        private static BitmapImage loggedoff_teleIcon;

        /// <summary>
        /// Tests the value's type in a fixed order: XMPP presence, then telephony presence, then
        /// Uri. Null and any other type are returned unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //check, if the value is XMPP presence information.
            if (value != null && value is XMPPPresenceState)
            {
                XMPPPresenceState presence = (XMPPPresenceState)value;

                switch (presence)
                {
                    case XMPPPresenceState.AVAILABLE:
                        return xmpponlineIcon;

                    case XMPPPresenceState.AWAY:
                        return xmppawayIcon;

                    case XMPPPresenceState.DND:
                        return xmppbusyIcon;

                    case XMPPPresenceState.OFFLINE:
                        return xmppofflineIcon;

                    case XMPPPresenceState.UNKNOWN:
                        return xmppunknownIcon;

                    // NOTAVAILABLE shares the unknown icon.
                    case XMPPPresenceState.NOTAVAILABLE:
                        return xmppunknownIcon;
                    default:
                        // Returns the state's name as a string instead of an image, for enum
                        // values that no case above covers.
                        return presence.ToString();
                }
            }

            //maybe this is a telephony presenceinformation.
            if (value != null && value is TelehonyPresenceState)
            {
                TelehonyPresenceState teleState = (TelehonyPresenceState)value;
                switch (teleState)
                {
                    case TelehonyPresenceState.LOGGEDOFF:
                        return loggedoff_teleIcon;

                    case TelehonyPresenceState.AVAILABLE:
                        return online_teleIcon;

                    // A telephony OFFLINE state uses the on-hook do-not-disturb icon, and BUSY
                    // uses the off-hook icon.
                    case TelehonyPresenceState.OFFLINE:
                        return onhook_dnd_teleIcon;

                    case TelehonyPresenceState.RINGING:
                        return onhook_ringing_teleIcon;

                    case TelehonyPresenceState.UNKNOWN:
                        return status_unknown_teleIcon;

                    case TelehonyPresenceState.BUSY:
                        return offhook_teleIcon;

                    default:
                        // Any telephony value not listed falls back to the unknown icon.
                        return status_unknown_teleIcon;
                }
            }

            if (value != null && value is Uri)
            {

                // There are no format arguments, so String.Format returns the pack URI text
                // unchanged.
                String defaultJidImage = String.Format(
                    @"pack://application:,,,/CalriRo;component/Images/avatar_generic.png");

                // An address ending in "/.png" has an empty file name and is replaced by the
                // generic avatar. For example, ".../avatars/.png" becomes avatar_generic.png,
                // while ".../avatars/user1.png" is passed on as it is.
                Uri imagesUri = value.ToString().EndsWith("/.png") ? new Uri(defaultJidImage) : (Uri)value;

                return ImageFactory.Instance.LoadAvatar(imagesUri);

            }
            return value;
        }

        #region IValueConverter Members
        /// <summary>
        /// Converting back is unsupported, so any binding that writes a value back through this
        /// converter throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion

    }





}
