using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DesktopIntegration.Adapter;
using TalriVia.Properties;

namespace CalriRo
{
    /// <summary>
    /// The add-in's panel and controller: one instance per process, hosted by UserControlBase in the
    /// task pane. It owns the adapter session (login, logout, the ServiceClient that receives the adapter's
    /// events), the directory, the calls, IM, voicemail and call log, and the string table its controls use.
    /// Adapter events arrive on other threads and are handed to this control's dispatcher.
    /// </summary>
    public partial class UserControlMain : UserControl
    {
        #region fields

        private static UserControlMain instance;

        /// <summary>
        /// True between a successful Login and the next logout.
        /// </summary>
        public static bool isLoggedIn;

        /// <summary>
        /// Set by the login drop-down when the user starts the login; auto-login leaves it false.
        /// </summary>
        public bool manualLoginInProgress;

        /// <summary>
        /// The notification sink of the adapter session, built from the settings at login.
        /// </summary>
        public ServiceClient client;

        public List<callLogEntry> callLog = new List<callLogEntry>();

        public List<AVMsnapshotData> voiceMessageLog = new List<AVMsnapshotData>();

        /// <summary>
        /// Null until the adapter answers GetGreetingSnapshot.
        /// </summary>
        public List<AVMGreetingSnapshotData> greetings;

        public AVMGetVoicemailConfigEvent voicemailSettings;

        public AVMVoicemailStatusEvent voicemailStatus;

        /// <summary>
        /// Subject and account code of the next call, kept by the search box.
        /// </summary>
        public string subjectOfCall = string.Empty;

        public string accountCode = string.Empty;

        /// <summary>
        /// Screen position of the panel, where the call details dialog is placed.
        /// </summary>
        public double initialXPos;

        public double initialYPos;

        // Pane width before Maximize_Click widened it; 0 while not maximized.
        private int restoreWidth;

        public delegate void ProfileUpdateEventHandler(object sender);

        /// <summary>
        /// Raised when the server reports a change of the user's profiles.
        /// </summary>
        public event ProfileUpdateEventHandler ProfileUpdateEvent;

        #endregion

        #region constructor

        /// <summary>
        /// Loads the string table and builds the panel.
        /// </summary>
        private UserControlMain()
        {
            // The controls built below read GetInstance() and the strings while they are created.
            instance = this;
            this.ResourceStrings = (ResourceDictionary)Application.LoadComponent(new Uri("/CalriRo;component/ResourceDictionaryStrings.xaml", UriKind.Relative));
            this.Resources.MergedDictionaries.Add(this.ResourceStrings);
            this.Adapter = new DesktopIntegration.Adapter.OnexPAdapter();

            this.InitializeComponent();

            this.DTMFKeyPad.OnClickCall += this.DTMFKeyPad_OnClickCall;
        }

        /// <summary>
        /// Returns the panel, creating it on first use; the task pane's load does that on the UI thread.
        /// </summary>
        public static UserControlMain GetInstance()
        {
            if (instance == null)
            {
                instance = new UserControlMain();
            }
            return instance;
        }

        #endregion

        #region properties

        /// <summary>
        /// The string table; merged into this control's resources, so DynamicResource strings resolve.
        /// </summary>
        public ResourceDictionary ResourceStrings { get; private set; }

        /// <summary>
        /// The add-in's log, shared with ThisAddIn.
        /// </summary>
        public ILogger CalriRoLogger
        {
            get { return ThisAddIn.CalriRoLogger; }
        }

        /// <summary>
        /// The telephony adapter; it exists before login, so IsUserLoggedIn can always be asked.
        /// </summary>
        public DesktopIntegration.Adapter.OnexPAdapter Adapter { get; private set; }

        internal DirectoryService DirectoryService { get; private set; }

        public IPOConference IPOConferenceDetails { get; private set; }

        /// <summary>
        /// The logged-in user's own contact, set while the directory loads.
        /// </summary>
        public Contact Me { get; private set; }

        /// <summary>
        /// The user's audio conference bridge, as entered in the user settings.
        /// </summary>
        public string ConferenceBridge
        {
            get { return Settings.Default.BridgeNumber; }
        }

        /// <summary>
        /// The bridge's DID; no setting or adapter member names one, so it stays empty.
        /// </summary>
        public string ConferenceBridgeDID { get; private set; }

        /// <summary>
        /// The login area: the login drop-down is part of this control.
        /// </summary>
        public UserControlMain LoginWindow
        {
            get { return this; }
        }

        #endregion

        #region login and logout

        /// <summary>
        /// Logs in with the saved settings (runs on a thread of its own), then loads the directory, the
        /// conference details, the call log, voicemail and greetings, and tells the login drop-down.
        /// </summary>
        public void Login()
        {
            this.CalriRoLogger.LogDebug("Login", "Started");
            try
            {
                Settings settings = Settings.Default;
                ClientConfig config = new ClientConfig()
                {
                    uName = Utility.DecryptText(settings.Username),
                    password = Utility.DecryptText(settings.Password),
                    server = settings.ApplicationServerAddress,
                    port = settings.ApplicationServerPort,
                    applicationID = "CalriRo",
                    UseSecureModeforCommunication = settings.SecureMode,
                    localPort = settings.LocalPort,
                    appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString()
                };
                this.client = new ServiceClient(config);
                if (!this.Adapter.Login(config, this.client))
                {
                    throw new InvalidOperationException("The server refused the login of " + config.uName);
                }

                this.DirectoryService = new DirectoryService();
                this.DirectoryService.GetDirectory();
                // The directory keeps system and personal contacts; the user's own entry is built
                // here, and its Contact sets Me.
                foreach (directoryContact own in this.Adapter.GetDirectory().Where(c => c.contactType == ContactType.PRIMARY))
                {
                    new Contact(own);
                }
                this.DirectoryService.GetXMPPPresence();
                this.IPOConferenceDetails = new IPOConference();
                // The voicemail list comes with the adapter's login snapshots.
                this.callLog = this.Adapter.GetCallLogSnapshot() ?? new List<callLogEntry>();
                this.Adapter.GetGreetingSnapshot();
                isLoggedIn = true;

                this.OnUIThread("Login", () =>
                {
                    this.UpdateGroupsList();
                    this.ShowCallLog();
                    this.LogInDropDown.SetState(LogInState.LoggedIn);
                });
            }
            catch (Exception ex)
            {
                this.CalriRoLogger.LogError("Login", "Exception occured while logging in", "EXCEPTION : " + ex.ToString());
                this.OnUIThread("Login", () =>
                {
                    this.LogInDropDown.LoginError_Message.SetResourceReference(TextBlock.TextProperty, "String_MessageInvalidCredentials");
                    this.LogInDropDown.SetState(LogInState.LoginError);
                });
            }
            finally
            {
                this.manualLoginInProgress = false;
            }
        }

        /// <summary>
        /// Logs out (runs on a thread of its own) and returns the panel to the login.
        /// </summary>
        public void Logout()
        {
            this.CalriRoLogger.LogDebug("Logout", "Started");
            try
            {
                if (this.Adapter.IsUserLoggedIn)
                {
                    this.Adapter.Logout();
                }
            }
            catch (Exception ex)
            {
                this.CalriRoLogger.LogError("Logout", "Exception occured while logging out", "EXCEPTION : " + ex.ToString());
            }
            isLoggedIn = false;
            this.OnUIThread("Logout", () =>
            {
                this.ClearSession();
                // Sliding the logout panel up sets the login drop-down to LoginReady.
                this.LogOutDropDown.SetLoginDropDownState(LoginDropDownState.ShowNone);
            });
        }

        /// <summary>
        /// The server ended the session.
        /// </summary>
        public void UserLoggedOut(logoutEventReasonCode code)
        {
            this.CalriRoLogger.LogDebug("UserLoggedOut", "Started " + code);
            isLoggedIn = false;
            this.OnUIThread("UserLoggedOut", () =>
            {
                this.ClearSession();
                this.IMTabControl.clearIMTabControl();
                this.LogInDropDown.SetState(LogInState.LoginReady);
            });
        }

        // Empties everything the session filled (UI thread).
        private void ClearSession()
        {
            this.CallList.Children.Clear();
            this.activeCallControl.Visibility = Visibility.Collapsed;
            this.DirectoryList.ItemsSource = null;
            this.ContactTypeCombo.Items.Clear();
            this.DirectoryService = null;
            this.Me = null;
            this.PresenceSettings.DataContext = null;
            this.callLog = new List<callLogEntry>();
            this.voiceMessageLog = new List<AVMsnapshotData>();
            this.greetings = null;
            this.VoiceMessages.ShowVoiceMessages();
            this.ShowCallLog();
        }

        /// <summary>
        /// Remembers the logged-in user's contact and shows its presence in the panel.
        /// </summary>
        public void SetLoggedInUserPresenceStates(Contact me)
        {
            this.Me = me;
            this.OnUIThread("SetLoggedInUserPresenceStates", () => this.PresenceSettings.DataContext = me);
        }

        #endregion

        #region user actions

        /// <summary>
        /// Dials a number; called from the controls, the Outlook menus and the command service.
        /// </summary>
        public void MakeCall(string number, string subject, string accountCode)
        {
            this.CalriRoLogger.LogDebug("MakeCall", "Started");
            this.Adapter.MakeCall(number, subject, accountCode);
        }

        public void AnswerCall(ConnectionID id)
        {
            this.Adapter.AnswerCall(id);
        }

        public void DropCall(ConnectionID id)
        {
            this.Adapter.ClearCall(id);
        }

        public void HoldCall(ConnectionID id)
        {
            this.Adapter.HoldCall(id);
        }

        public void UnholdCall(ConnectionID id)
        {
            this.Adapter.RetrieveCall(id);
        }

        public void AlternateCall(ConnectionID activeCall, ConnectionID otherCall)
        {
            this.Adapter.AlternateCall(activeCall, otherCall);
        }

        public void CompleteTransfer(ConnectionID consultCall, ConnectionID originalCall)
        {
            this.Adapter.TransferCall(originalCall, consultCall);
        }

        public void MuteCall(ConnectionID id)
        {
            this.Adapter.MuteCall(id);
        }

        public void UnMuteCall(ConnectionID id)
        {
            this.Adapter.UnMuteCall(id);
        }

        public void SendIM(string toJid, string fromUser, string message)
        {
            this.Adapter.SendIM(toJid, fromUser, message);
        }

        /// <summary>
        /// Starts playing a message; the playback is a call, whose connection is returned.
        /// </summary>
        public ConnectionID PlayVoiceMail(long messageId)
        {
            return this.Adapter.PlayVoiceMail(messageId);
        }

        public void PauseVoiceMail(ConnectionID id, long messageId)
        {
            this.Adapter.PauseVoiceMail(id, messageId);
        }

        public void ResumeVoiceMail(ConnectionID id, long messageId)
        {
            this.Adapter.ResumeVoiceMail(id, messageId);
        }

        public void StopVoiceMail(ConnectionID id, long messageId)
        {
            this.Adapter.StopVoiceMail(id, messageId);
        }

        /// <summary>
        /// Moves the playback back (-1) or forward (+1).
        /// </summary>
        public void RepositionVoiceMail(ConnectionID id, long messageId, int direction)
        {
            this.Adapter.RepositionVoiceMail(id, messageId, direction);
        }

        public void DeleteVoiceMail(long messageId)
        {
            this.Adapter.DeleteVoiceMail(messageId);
        }

        public UserProfiles GetAllUserProfilesWithDetails()
        {
            return this.Adapter.GetAllUserProfilesWithDetails();
        }

        public UserConfigSettings GetUserConfigurationSettings()
        {
            return this.Adapter.GetUserConfigurationSettings();
        }

        public void CreateUserProfile(UserProfileSettings profile)
        {
            this.Adapter.CreateUserProfile(profile);
        }

        public void UpdateUserProfile(UserProfileSettings profile)
        {
            this.Adapter.UpdateUserProfile(profile);
        }

        public void DeleteUserProfile(string profileName)
        {
            this.Adapter.DeleteUserProfile(profileName);
        }

        public void SetActiveUserProfile(string profileName)
        {
            this.Adapter.SetActiveUserProfile(profileName);
        }

        /// <summary>
        /// Text of the About box's version label.
        /// </summary>
        public string GetProductVersion(string assemblyVersion)
        {
            return string.Format("{0} {1}", this.ResourceStrings["String_ProgramName"], assemblyVersion);
        }

        /// <summary>
        /// Plays the chosen sound for an unread IM, when the user settings ask for it.
        /// </summary>
        public void PlaySoundNotification()
        {
            if (Settings.Default.PlayUnreadIMNotification && File.Exists(Settings.Default.IMNotificationFilePath))
            {
                new SoundPlayer(Settings.Default.IMNotificationFilePath).Play();
            }
        }

        /// <summary>
        /// The add-in ships no help (the settings window's OpenHelp is empty as well).
        /// </summary>
        public void Help_Click(object sender, RoutedEventArgs e)
        {
            this.CalriRoLogger.LogDebug("Help_Click", "Started");
        }

        /// <summary>
        /// Widens the task pane to half the screen, or gives it back its former width.
        /// </summary>
        public void Maximize_Click(object sender, RoutedEventArgs e)
        {
            if (ThisAddIn.PluginPane == null)
            {
                return;
            }
            if (this.restoreWidth == 0)
            {
                this.restoreWidth = ThisAddIn.PluginPane.Width;
                ThisAddIn.PluginPane.Width = (int)(SystemParameters.WorkArea.Width / 2);
            }
            else
            {
                ThisAddIn.PluginPane.Width = this.restoreWidth;
                this.restoreWidth = 0;
            }
        }

        /// <summary>
        /// Opens the folder the adapter's logging service writes to.
        /// </summary>
        public void Logs_Click(object sender, RoutedEventArgs e)
        {
            string folder = Environment.GetEnvironmentVariable("LOG_DIR");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DesktopIntegration", "Logs");
            }
            Process.Start(folder);
        }

        #endregion

        #region panel parts

        /// <summary>
        /// Shows the contact in the directory list; null (nothing matched) leaves the list as it is.
        /// </summary>
        public void SelectDirectoryContact(Contact contact)
        {
            if (contact == null || this.DirectoryService == null)
            {
                return;
            }
            this.HomeTab.IsSelected = true;
            this.ContactTypeCombo.SelectedIndex = this.DirectoryService.PersonalContacts.Contains(contact) ? 1 : 0;
            contact.IsHidden = false;
            this.DirectoryList.SelectedItem = contact;
            this.DirectoryList.ScrollIntoView(contact);
        }

        public void ShowDialPad()
        {
            this.HomeTab.IsSelected = true;
            this.DTMFKeyPad.FadeInDTMFKeyPad(UserControlDTMFKeyPad.DialMode.DialPad);
        }

        /// <summary>
        /// Gives the focus back to the home tab once the key pad is hidden.
        /// </summary>
        public void SetHomeTabFocus(Visibility keypadVisibility)
        {
            if (keypadVisibility != Visibility.Visible)
            {
                this.HomeTab.Focus();
            }
        }

        private void DTMFKeyPad_OnClickCall(object sender, DataEventArgs<string> e)
        {
            this.MakeCall(e.Data, string.Empty, string.Empty);
        }

        /// <summary>
        /// Fills the group selector: the system directory, all personal contacts, then the personal groups.
        /// </summary>
        public void UpdateGroupsList()
        {
            this.OnUIThread("UpdateGroupsList", () =>
            {
                this.ContactTypeCombo.Items.Clear();
                ComboBoxItem directory = new ComboBoxItem();
                directory.SetResourceReference(ContentControl.ContentProperty, "String_GroupDirectory");
                this.ContactTypeCombo.Items.Add(directory);

                List<ContactGroup> groups = new List<ContactGroup>(this.DirectoryService.DirectoryGroups);
                groups.Sort();
                ComboBoxItem all = new ComboBoxItem();
                all.Tag = groups.FirstOrDefault(g => g.Type == ContactGroup.GroupType.GroupAll);
                all.SetResourceReference(ContentControl.ContentProperty, "String_Group_All");
                this.ContactTypeCombo.Items.Add(all);
                foreach (ContactGroup group in groups.Where(g => g.Type != ContactGroup.GroupType.GroupAll))
                {
                    this.ContactTypeCombo.Items.Add(new ComboBoxItem() { Content = group.DirectoryGroup.groupName, Tag = group });
                }
                this.ContactTypeCombo.SelectedIndex = 0;
            });
        }

        /// <summary>
        /// Shows the system contacts (first entry) or the personal contacts of the chosen group.
        /// </summary>
        private void ContactTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.DirectoryService == null || this.ContactTypeCombo.SelectedIndex < 0)
                {
                    return;
                }
                if (this.ContactTypeCombo.SelectedIndex == 0)
                {
                    this.DirectoryList.ItemsSource = this.DirectoryService.SystemContacts;
                    return;
                }
                ContactGroup group = ((ComboBoxItem)this.ContactTypeCombo.SelectedItem).Tag as ContactGroup;
                if (group == null || group.Type == ContactGroup.GroupType.GroupAll)
                {
                    foreach (Contact contact in this.DirectoryService.PersonalContacts)
                    {
                        contact.IsHidden = false;
                    }
                }
                else
                {
                    this.DirectoryService.FilterPersonalDirectory(group.DirectoryGroup.groupID);
                }
                this.DirectoryList.ItemsSource = this.DirectoryService.PersonalContacts;
            }
            catch (Exception ex)
            {
                this.CalriRoLogger.LogError("ContactTypeCombo_SelectionChanged", "Exception occured while filtering the directory", "EXCEPTION : " + ex.ToString());
            }
        }

        private void TabControlMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IMTab.IsSelected)
            {
                this.ButtonUnreadIM.Visibility = Visibility.Collapsed;
            }
        }

        // The tab pages size their lists to the height the tab control gives them.
        private void TabControlMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double height = e.NewSize.Height - 30;
            this.IMTabControl.AdjustHeight(height);
            this.VoiceMessages.AdjustHeight(height);
            this.CallLog.AdjustHeight(height);
        }

        private void ButtonUnreadIM_Click(object sender, RoutedEventArgs e)
        {
            this.IMTab.IsSelected = true;
        }

        private void ButtonMessages_Click(object sender, RoutedEventArgs e)
        {
            this.VoicemailTab.IsSelected = true;
        }

        /// <summary>
        /// Once the panel is shown: notes its screen position and offers the login, or starts the
        /// auto-login when stored credentials allow it.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= this.UserControl_Loaded;
            Point position = this.PointToScreen(new Point(0, 0));
            this.initialXPos = position.X;
            this.initialYPos = position.Y;

            this.LogInDropDown.SetState(LogInState.LoginReady);
            if (Settings.Default.AutoLogin && !string.IsNullOrEmpty(Settings.Default.Username))
            {
                this.LogInDropDown.SetState(LogInState.LoggingIn);
                new Thread(this.Login).Start();
            }
        }

        private void ShowCallLog()
        {
            this.CallLog.ShowAllCalls();
            this.CallLog.ShowIncomingCalls();
            this.CallLog.ShowOutgoingCalls();
            this.CallLog.ShowMissedCalls();
        }

        /// <summary>
        /// Runs the action on this control's dispatcher (queued when called from another thread) and
        /// logs what it throws, so adapter and thread-pool callers never see an exception.
        /// </summary>
        private void OnUIThread(string method, Action action)
        {
            Action guarded = () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    this.CalriRoLogger.LogError(method, "Exception occured while updating the panel", "EXCEPTION : " + ex.ToString());
                }
            };
            if (this.Dispatcher.CheckAccess())
            {
                guarded();
            }
            else
            {
                this.Dispatcher.BeginInvoke(guarded);
            }
        }

        #endregion

        #region calls

        /// <summary>
        /// Finds the appearance of a call in CallList by its connection id (first item, as text).
        /// </summary>
        public UserControlCallAppearance GetCallAppearance(string callId)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                return (UserControlCallAppearance)this.Dispatcher.Invoke(new Func<string, UserControlCallAppearance>(this.GetCallAppearance), callId);
            }
            return this.CallList.Children.OfType<UserControlCallAppearance>().FirstOrDefault(
                ca => ca.GetConnectionId() != null && ca.GetConnectionId().Items[0].ToString() == callId);
        }

        public UserControlCallAppearance GetCallAppearance(ConnectionID id)
        {
            return id == null ? null : this.GetCallAppearance(id.Items[0].ToString());
        }

        /// <summary>
        /// Finds the row of a conference participant (by extension) in the active call panel.
        /// </summary>
        public UserControlConferenceParticipant FindParticipantControl(Participant participant)
        {
            if (participant == null)
            {
                return null;
            }
            return this.activeCallControl.conferenceActionPanel.Children.OfType<UserControlConferenceParticipant>().FirstOrDefault(
                row => row.Participant.Extn == participant.Extn);
        }

        public void ShowActiveCall(CallSessionData data)
        {
            this.activeCallControl.UpdateActiveCall(data);
            this.activeCallControl.Visibility = Visibility.Visible;
        }

        public void SetActiveCallControlVisibility(Visibility visibility)
        {
            this.activeCallControl.Visibility = visibility;
        }

        public void IncomingCall(string number, ConnectionID id, MediaClassComponents mt, string callingPartyName, CallControlServices servicesPermitted, EventCause eventCause)
        {
            this.OnUIThread("IncomingCall", () => this.AddCall(number, id, callingPartyName, CallDirection.INCOMING, servicesPermitted));
        }

        public void OutgoingCall(string number, ConnectionID id, MediaClassComponents mt, string calledPartyName, CallControlServices servicesPermitted, EventCause eventCause)
        {
            this.OutgoingCall(number, id, MediaType.audio, calledPartyName, servicesPermitted, eventCause);
        }

        /// <summary>
        /// Shows a call placed from here (or a failed one, whose name is the failure message). A
        /// number starting with "#" is a voicemail playback, which the voicemail page follows.
        /// </summary>
        public void OutgoingCall(string number, ConnectionID id, MediaType mt, string calledPartyName, CallControlServices servicesPermitted, EventCause eventCause)
        {
            if (number != null && number.StartsWith("#"))
            {
                return;
            }
            this.OnUIThread("OutgoingCall", () =>
            {
                UserControlCallAppearance ca = this.GetCallAppearance(id);
                if (ca == null)
                {
                    this.AddCall(number, id, calledPartyName, CallDirection.OUTGOING, servicesPermitted);
                    return;
                }
                CallSessionData data = ca.GetCallData();
                data.name = calledPartyName ?? string.Empty;
                data.servicesPermitted = servicesPermitted;
                ca.viewModel.Update(data, false);
            });
        }

        // Adds an appearance for a new call (UI thread).
        private UserControlCallAppearance AddCall(string number, ConnectionID id, string name, CallDirection direction, CallControlServices servicesPermitted)
        {
            CallSessionData data = new CallSessionData()
            {
                name = name ?? string.Empty,
                address = number ?? string.Empty,
                direction = direction,
                connectionId = id,
                servicesPermitted = servicesPermitted
            };
            UserControlCallAppearance ca = new UserControlCallAppearance(data);
            this.CallList.Children.Add(ca);
            return ca;
        }

        public void ConnectedCall(ConnectionID id, CallControlServices servicesPermitted, MediaType mt, string calledNumber, string connectedPartyName, string callingNumber, string callingPartyName, AdditionalServiceType[] arServices, EventCause eventCause)
        {
            this.OnUIThread("ConnectedCall", () =>
            {
                UserControlCallAppearance ca = this.GetCallAppearance(id) ?? this.AddCall(calledNumber, id, connectedPartyName, CallDirection.OUTGOING, servicesPermitted);
                CallSessionData data = ca.GetCallData();
                data.isAnswered = true;
                data.servicesPermitted = servicesPermitted;
                // Calls are recorded on the voicemail server, so recording is offered while it reports itself online.
                data.canRecordCall = this.voicemailStatus != null && this.voicemailStatus.voicemailStatus == DesktopIntegration.Adapter.voicemailStatus.ONLINE;
                if (string.IsNullOrEmpty(data.name))
                {
                    data.name = (data.direction == CallDirection.INCOMING ? callingPartyName : connectedPartyName) ?? string.Empty;
                }
                ca.Establish();
                ca.UpdateCallButtons(servicesPermitted);
            });
        }

        /// <summary>
        /// A voicemail playback call was connected; the voicemail page follows it.
        /// </summary>
        public void ConnectedVoicemailCall(ConnectionID id, string connectedNumber, CallControlServices servicesPermitted)
        {
            this.OnUIThread("ConnectedVoicemailCall", () => this.VoiceMessages.UpdateView(id, servicesPermitted));
        }

        public void ClearedCall(ConnectionID id, CallControlServices servicesPermitted)
        {
            this.OnUIThread("ClearedCall", () =>
            {
                UserControlCallAppearance ca = this.GetCallAppearance(id);
                if (ca == null)
                {
                    // Not a listed call: a voicemail playback.
                    this.VoiceMessages.UpdateView(id, servicesPermitted);
                    return;
                }
                ca.End();
                this.CallList.Children.Remove(ca);
                if (this.activeCallControl.CallData != null && this.activeCallControl.CallData == ca.GetCallData())
                {
                    this.activeCallControl.Visibility = Visibility.Collapsed;
                }
            });
        }

        public void HeldCall(ConnectionID id, CallControlServices servicesPermitted)
        {
            this.OnUIThread("HeldCall", () =>
            {
                UserControlCallAppearance ca = this.GetCallAppearance(id);
                if (ca == null)
                {
                    this.VoiceMessages.UpdateView(id, servicesPermitted);
                    return;
                }
                ca.GetCallData().held = true;
                ca.GetCallData().servicesPermitted = servicesPermitted;
                ca.Hold();
                ca.UpdateCallButtons(servicesPermitted);
            });
        }

        public void UnheldCall(ConnectionID id, CallControlServices servicesPermitted)
        {
            this.OnUIThread("UnheldCall", () =>
            {
                UserControlCallAppearance ca = this.GetCallAppearance(id);
                if (ca == null)
                {
                    this.VoiceMessages.UpdateView(id, servicesPermitted);
                    return;
                }
                ca.GetCallData().held = false;
                ca.GetCallData().servicesPermitted = servicesPermitted;
                ca.Unhold();
                ca.UpdateCallButtons(servicesPermitted);
            });
        }

        /// <summary>
        /// Marks the consultation call, so its panel offers to complete the transfer of the original.
        /// </summary>
        public void ConsultedCall(string originalCallId, string consultedCallId, string consulter, string consultee, CallControlServices servicesPermitted)
        {
            this.OnUIThread("ConsultedCall", () =>
            {
                UserControlCallAppearance consult = this.GetCallAppearance(consultedCallId);
                UserControlCallAppearance original = this.GetCallAppearance(originalCallId);
                if (consult == null || original == null)
                {
                    return;
                }
                CallSessionData data = consult.GetCallData();
                data.isConsultationCall = true;
                data.OriginalCallInConsult = original.GetConnectionId();
                data.servicesPermitted = servicesPermitted;
                consult.UpdateCallButtons(servicesPermitted);
            });
        }

        public void CallInformationReceived(string calledNumber, string calledPartyName, string callingNumber, string callingPartyName, ConnectionID id, CallControlServices allowedServices, AdditionalServiceType[] arServices)
        {
            this.OnUIThread("CallInformationReceived", () =>
            {
                UserControlCallAppearance ca = this.GetCallAppearance(id);
                if (ca == null)
                {
                    return;
                }
                CallSessionData data = ca.GetCallData();
                bool incoming = data.direction == CallDirection.INCOMING;
                data.name = (incoming ? callingPartyName : calledPartyName) ?? string.Empty;
                data.address = (incoming ? callingNumber : calledNumber) ?? string.Empty;
                data.servicesPermitted = allowedServices;
                ca.viewModel.Update(data, false);
                if (this.activeCallControl.CallData == data)
                {
                    this.activeCallControl.UpdateActiveCall(data);
                }
            });
        }

        /// <summary>
        /// The calls were joined: the primary call's appearance becomes the conference, with its participants.
        /// </summary>
        public void ConferencedCall(Conferencce conference, CallControlServices servicesPermitted)
        {
            this.OnUIThread("ConferencedCall", () =>
            {
                UserControlCallAppearance ca = this.GetCallAppearance(conference.PrimaryCall);
                if (ca == null)
                {
                    return;
                }
                CallSessionData data = ca.GetCallData();
                data.conferenceId = new ConnectionID() { Items = new object[] { conference.ConnectionId } };
                data.servicesPermitted = servicesPermitted;
                ca.AssociatedConference = conference;
                ca.ShowConferenceDetails(conference);
                this.activeCallControl.conferenceActionPanel.Children.Clear();
                foreach (Participant participant in conference.Participants)
                {
                    this.activeCallControl.conferenceActionPanel.Children.Add(new UserControlConferenceParticipant(this.Adapter, participant));
                }
                ca.viewModel.Update(data, true);
            });
        }

        public void CallMutedCallBack(object callId)
        {
            this.SetMuted(callId as string, true);
        }

        public void CallUnMutedCallBack(object callId)
        {
            this.SetMuted(callId as string, false);
        }

        private void SetMuted(string callId, bool muted)
        {
            this.OnUIThread("SetMuted", () =>
            {
                UserControlCallAppearance ca = this.GetCallAppearance(callId);
                if (ca == null)
                {
                    return;
                }
                ca.GetCallData().isMuted = muted;
                if (muted)
                {
                    ca.Mute();
                }
                else
                {
                    ca.Unmute();
                }
                ca.UpdateCallButtons(ca.GetCallData().servicesPermitted);
            });
        }

        public void ConferenceParticipantMutedCallBack(Conferencce conference, bool isMuteOn)
        {
            this.OnUIThread("ConferenceParticipantMutedCallBack", () =>
            {
                this.activeCallControl.IsConferenceMuted = conference.IsMuted;
                this.UpdateParticipants(conference, row => row.IsMuted = row.Participant.IsMuted);
            });
        }

        public void ConferenceParticipantHeldCallBack(Conferencce conference, bool isHeld)
        {
            this.OnUIThread("ConferenceParticipantHeldCallBack", () => this.UpdateParticipants(conference, row => row.IsHeld = row.Participant.IsHeld));
        }

        public void ConferenceActiveSpeakerCallBack(Conferencce conference)
        {
            this.OnUIThread("ConferenceActiveSpeakerCallBack", () => this.UpdateParticipants(conference, row => row.IsActiveSpeaker = row.Participant.IsActiveSpeaker));
        }

        // Redraws the rows of the conference's participants (UI thread).
        private void UpdateParticipants(Conferencce conference, Action<UserControlConferenceParticipant> update)
        {
            foreach (Participant participant in conference.Participants)
            {
                UserControlConferenceParticipant row = this.FindParticipantControl(participant);
                if (row != null)
                {
                    update(row);
                }
            }
        }

        #endregion

        #region voicemail, call log, directory, IM and profile events

        public void ReceivedVoiceMessageSnapshot(List<AVMsnapshotData> messages)
        {
            this.voiceMessageLog = messages ?? new List<AVMsnapshotData>();
            this.OnUIThread("ReceivedVoiceMessageSnapshot", () => this.VoiceMessages.ShowVoiceMessages());
        }

        /// <summary>
        /// A new message arrived; the list is fetched again.
        /// </summary>
        public void ReceivedNewVoiceMessage(string fromContact, long messageId)
        {
            this.Adapter.GetVoiceMessageSnapshot();
        }

        public void VoiceMessageStateChanged(long messageId, voicemailStates newState)
        {
            AVMsnapshotData entry = this.voiceMessageLog.FirstOrDefault(m => m.messageId == messageId);
            if (entry == null)
            {
                return;
            }
            entry.newState = newState;
            this.OnUIThread("VoiceMessageStateChanged", () => this.VoiceMessages.UpdateMessageStateChanged(entry));
        }

        /// <summary>
        /// A call log change: a synchronization loads the whole log again, any other event replaces its entry.
        /// </summary>
        public void ReceivedCallLog(CallLogEvent eventEntry)
        {
            if (eventEntry.type == callLogEventType.System_Synchronization_Data)
            {
                this.callLog = this.Adapter.GetCallLogSnapshot() ?? new List<callLogEntry>();
            }
            else if (eventEntry.entry != null)
            {
                List<callLogEntry> log = this.callLog.Where(entry => entry.id != eventEntry.entry.id).ToList();
                log.Insert(0, eventEntry.entry);
                this.callLog = log;
            }
            this.OnUIThread("ReceivedCallLog", this.ShowCallLog);
        }

        /// <summary>
        /// The server changed the directory: it is loaded again.
        /// </summary>
        public void UpdateDirectory(directoryEvent updateData)
        {
            this.DirectoryService.GetDirectory();
            this.DirectoryService.GetXMPPPresence();
            this.UpdateGroupsList();
        }

        /// <summary>
        /// Tells the IM page of a chat partner's new chat presence.
        /// </summary>
        public void UpdateIMContactXMPPPresence(PresenceState state)
        {
            this.OnUIThread("UpdateIMContactXMPPPresence", () => this.UpdateIMContacts(c => state.jid != null && state.jid.StartsWith(c.getJID())));
        }

        /// <summary>
        /// Tells the IM page of a chat partner's new phone state (matched by work phone, as the directory does).
        /// </summary>
        public void UpdateIMContactTelephonyPresence(telephonyPresenceEvent presence)
        {
            this.OnUIThread("UpdateIMContactTelephonyPresence", () => this.UpdateIMContacts(c => c.getContact().DirectoryContact.workPhone == presence.telephonyPresence.forDevice));
        }

        private void UpdateIMContacts(Func<UserControlIMContact, bool> matches)
        {
            foreach (UserControlIMContact item in this.IMTabControl.IMContactListView.Items.OfType<UserControlIMContact>().Where(matches).ToList())
            {
                this.IMTabControl.PresenceChanged(item);
            }
        }

        public void ShowIMMessage(string message, string fromUser)
        {
            this.OnUIThread("ShowIMMessage", () => this.IMTabControl.ShowReceivedMessage(message, fromUser));
        }

        public void ReceivedGreetingSnapshot(List<AVMGreetingSnapshotData> greetings)
        {
            this.greetings = greetings;
        }

        public void ReceivedVoicemailConfig(AVMGetVoicemailConfigEvent voicemailConfig)
        {
            this.voicemailSettings = voicemailConfig;
        }

        public void ReceivedVoicemailStatusChanged(AVMVoicemailStatusEvent status)
        {
            this.voicemailStatus = status;
        }

        public void ReceivedProfileUpdate()
        {
            this.OnUIThread("ReceivedProfileUpdate", () =>
            {
                if (this.ProfileUpdateEvent != null)
                {
                    this.ProfileUpdateEvent(this);
                }
            });
        }

        #endregion
    }
}
