using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using DesktopIntegration.Adapter;
using DrasaVex;
using TeldaLor.Properties;
using Forms = System.Windows.Forms;

namespace TeldaLor
{
    /// <summary>
    /// The hidden main window of the tray application. It creates the logger, the tray icon and
    /// its menu, the adapter with the ServiceClient that receives its events, and the global hot
    /// keys, and it keeps the session state: logged in, logged out, and the retry countdown after
    /// a lost connection.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Private fields

        /// <summary>
        /// The action of each hot key, by its index in HotkeyConfig.Hotkeys.Keys, with the string
        /// key of its default name.
        /// </summary>
        private static readonly string[][] HotKeyActions =
        {
            new[] { "Answer", "String_Answer", "A" },
            new[] { "HoldOffHold", "String_HoldCall", "H" },
            new[] { "Drop", "String_DropCall", "E" },
            new[] { "Conference", "String_ConferenceCall", "C" },
            new[] { "Transfer", "String_TransferCall", "T" },
            new[] { "Dial", "String_Make_Call", "D" },
            new[] { "ClearToasts", "String_ClearToasts", "X" },
            new[] { "PlayHotkeys", "String_PlayHotkeys", "K" },
            new[] { "PlayLast", "String_PlayLast", "R" },
            new[] { "MuteUnmute", "String_MuteSpeech", "M" },
        };

        private readonly HotKey[] hotKeys = new HotKey[HotKeyActions.Length];
        private readonly DispatcherTimer retryTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private int retrySecondsLeft;
        private WindowCallLogs callLogsWindow;

        #endregion

        #region Constructor

        public MainWindow()
        {
            Instance = this;
            this.TeldaLorLogger = LoggingService.GetLogger(typeof(MainWindow), "TeldaLor");
            this.TeldaLorLogger.DebugloggingEnabled = Settings.Default.EnableLogging;
            this.TeldaLorLogger.EventLoggingEnabled = Settings.Default.EnableEventLogging;
            this.TeldaLorLogger.MaxLogSize = Settings.Default.MaxLogSize;
            this.TeldaLorLogger.MaxLogDuration = Settings.Default.MaxLogDuration;
            this.TeldaLorLogger.LogDebug("MainWindow", "Started");

            Application.Current.Resources.MergedDictionaries.Add(ACAUtility.ResourceStrings);
            this.InitializeComponent();

            // Created here, on the UI thread, before any adapter event can touch it.
            WindowCallToast.Instance.Hide();
            this.CreateNotifyIcon();
            this.ApplySpeechSettings();

            this.NonSupportedOutlook = Type.GetTypeFromProgID("Outlook.Application") == null;
            if (Settings.Default.ScreenPopOutlookEnabled && !this.NonSupportedOutlook)
            {
                NativeMethods.PAMapiScanForContacts(false);
            }

            this.HotkeyConfig = new HotkeyConfig();
            if (this.HotkeyConfig.Hotkeys == null || this.HotkeyConfig.Hotkeys.Keys.Count == 0)
            {
                this.HotkeyConfig.Hotkeys = new HotKeysList();
                foreach (string[] action in HotKeyActions)
                {
                    this.HotkeyConfig.Hotkeys.AddKey(ACAUtility.ResourceStrings[action[1]].ToString(), action[2], true, true);
                }
                this.HotkeyConfig.Save();
            }
            new WindowInteropHelper(this).EnsureHandle();
            this.ChangeHotkeys();

            this.retryTimer.Tick += this.RetryTimer_Tick;
            if (!string.IsNullOrEmpty(Settings.Default.ApplicationServerAddress))
            {
                this.Login(false);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The one main window, set when it is constructed.
        /// </summary>
        public static MainWindow Instance { get; private set; }

        public ILogger TeldaLorLogger { get; private set; }

        /// <summary>
        /// The tray icon; ServiceClient sets its icon from the missed-call and voicemail state.
        /// </summary>
        public Forms.NotifyIcon _notifyicon;

        /// <summary>
        /// Receives the adapter's events; null until the adapter is first created.
        /// </summary>
        public ServiceClient Client { get; private set; }

        /// <summary>
        /// The connection to the telephony server; null until InitializeAdapter runs.
        /// </summary>
        public DesktopIntegration.Adapter.OnexPAdapter Adapter { get; private set; }

        public bool IsLoggedIn { get; private set; }

        /// <summary>
        /// True when no Outlook is installed to pop contacts from.
        /// </summary>
        public bool NonSupportedOutlook { get; private set; }

        internal HotkeyConfig HotkeyConfig { get; private set; }

        /// <summary>
        /// Length of the reconnect countdown after a lost connection, in seconds.
        /// </summary>
        public int retryTimeSeconds = 60;

        #endregion

        #region Session

        /// <summary>
        /// Creates the adapter and a ServiceClient for the saved connection settings, so that the
        /// adapter can be used before login.
        /// </summary>
        public void InitializeAdapter()
        {
            this.CreateClient(this.CreateConfig());
        }

        /// <summary>
        /// A new ServiceClient for this connection config; the adapter is created once.
        /// </summary>
        private void CreateClient(ClientConfig config)
        {
            if (this.Adapter == null)
            {
                this.Adapter = new DesktopIntegration.Adapter.OnexPAdapter();
            }
            this.Client = new ServiceClient(config) { adapter = this.Adapter };
        }

        /// <summary>
        /// The connection config from the saved settings. Username and password are stored
        /// encrypted and are decrypted here; the port goes across as text.
        /// </summary>
        public ClientConfig CreateConfig()
        {
            return new ClientConfig()
            {
                RobustLoggingEnabled = Settings.Default.RobustLogging,
                password = ACAUtility.DecryptText(Settings.Default.Password),
                uName = ACAUtility.DecryptText(Settings.Default.Username),
                server = Settings.Default.ApplicationServerAddress,
                port = Settings.Default.ApplicationServerPort.ToString(),
                applicationID = "TeldaLor",
                UseSecureModeforCommunication = Settings.Default.UseSecureMode,
                localPort = Settings.Default.LocalPort,
                appVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()
            };
        }

        /// <summary>
        /// Logs in with the adapter (created from the saved settings if there is none) and loads
        /// the directory used to name callers. On failure, retry starts the reconnect countdown.
        /// </summary>
        private void Login(bool retry)
        {
            this.retryTimer.Stop();
            try
            {
                if (this.Adapter == null)
                {
                    this.InitializeAdapter();
                }
                this.IsLoggedIn = this.Adapter.Login(this.Client.Config, this.Client);
            }
            catch (Exception ex)
            {
                this.IsLoggedIn = false;
                this.TeldaLorLogger.LogError("Login", ex.Message);
            }

            if (this.IsLoggedIn)
            {
                this.Client.Contacts = this.Adapter.GetDirectory();
                this._notifyicon.Icon = Properties.Resources.ACAConnected;
            }
            else if (retry)
            {
                this.StartRetry();
            }
            else
            {
                this.Client.Notify(ACAUtility.ResourceStrings["String_Login_Failed"].ToString(), "SystemErrors");
            }
            this._notifyicon.Text = ACAUtility.ResourceStrings[this.IsLoggedIn ? "String_Logged_In" : "String_User_Logged_Out"].ToString();
        }

        /// <summary>
        /// The session has ended. With retry (the connection was lost) the reconnect countdown
        /// starts; otherwise the user logs in again through the settings window.
        /// </summary>
        public void UserLoggedOut(bool retry)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.IsLoggedIn = false;
                this._notifyicon.Text = ACAUtility.ResourceStrings["String_User_Logged_Out"].ToString();
                if (retry)
                {
                    this.StartRetry();
                }
            }));
        }

        /// <summary>
        /// The primary server failed while this client was on it: logs in again at once, to the
        /// secondary server when there is one.
        /// </summary>
        public void Reconnect(bool retry)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (!string.IsNullOrEmpty(this.Client.Config.haConfig.secondaryServer))
                {
                    this.Client.Config.server = this.Client.Config.haConfig.secondaryServer;
                }
                this.Login(retry);
            }));
        }

        /// <summary>
        /// The primary server is back while this client is on another one: moves back to it.
        /// </summary>
        public void PrimaryUp(bool retry)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Client.Config.server = this.Client.Config.haConfig.primaryServer;
                this.Login(retry);
            }));
        }

        public void XMPPServerStatusChanged(bool xmppServerOn)
        {
            this.TeldaLorLogger.LogInfo("XMPPServerStatusChanged", "XMPP server on: " + xmppServerOn);
        }

        /// <summary>
        /// Keeps the new server pair: the primary for PrimaryUp, the secondary for Reconnect.
        /// </summary>
        public void HAConfigurationChanged(string primaryHostDomain, string secondaryHostDomain)
        {
            this.Client.Config.haConfig.primaryServer = primaryHostDomain;
            this.Client.Config.haConfig.secondaryServer = secondaryHostDomain;
        }

        /// <summary>
        /// Applies the connection settings saved by the settings window: logs out and in again
        /// with them.
        /// </summary>
        public void UpdateConfig(ClientConfig config)
        {
            this.CreateClient(config);
            this.Login(false);
        }

        private void StartRetry()
        {
            this.retrySecondsLeft = this.retryTimeSeconds;
            ServiceClient.ShowNotificationToast(this.retrySecondsLeft.ToString(), true);
            this.retryTimer.Start();
        }

        /// <summary>
        /// Counts the retry down on the toast each second, and logs in when it reaches 0.
        /// </summary>
        private void RetryTimer_Tick(object sender, EventArgs e)
        {
            this.retrySecondsLeft--;
            ServiceClient.ShowNotificationToast(this.retrySecondsLeft.ToString(), true);
            if (this.retrySecondsLeft < 1)
            {
                this.Login(true);
            }
        }

        #endregion

        #region Call logs

        /// <summary>
        /// Hands a call-log change to the call-log window while it is open.
        /// </summary>
        public void UpdateCallLogs(CallLogEvent eventEntry)
        {
            WindowCallLogs window = this.callLogsWindow;
            if (window != null)
            {
                window.UpdateCallLogDetail(eventEntry);
            }
        }

        #endregion

        #region Hot keys

        /// <summary>
        /// Turns the saved key text (Keys.ToString(), e.g. "A", "D0", "F1") into the key; the
        /// "none" text and anything else gives Keys.None.
        /// </summary>
        public Forms.Keys ParseKey(string keyText)
        {
            Forms.Keys key;
            return Enum.TryParse(keyText, out key) ? key : Forms.Keys.None;
        }

        /// <summary>
        /// Registers the hot key at this index again with its new modifiers and key.
        /// </summary>
        public void ConfigureHotKey(int index, HotKeys hotKey)
        {
            if (this.hotKeys[index] != null)
            {
                this.hotKeys[index].Dispose();
                this.hotKeys[index] = null;
            }
            try
            {
                ModifierKeys modifiers = (hotKey.Control ? ModifierKeys.Control : ModifierKeys.None) | (hotKey.Shift ? ModifierKeys.Shift : ModifierKeys.None);
                this.hotKeys[index] = new HotKey(modifiers, this.ParseKey(hotKey.Key), this, HotKeyActions[index][0]);
                this.hotKeys[index].HotKeyPressed += this.HotKey_Pressed;
            }
            catch (ApplicationException ex)
            {
                this.TeldaLorLogger.LogError("ConfigureHotKey", ex.Message, hotKey.Name);
            }
        }

        /// <summary>
        /// Registers every saved hot key again.
        /// </summary>
        public void ChangeHotkeys()
        {
            var keys = this.HotkeyConfig.Hotkeys.Keys;
            for (int i = 0; i < keys.Count && i < this.hotKeys.Length; i++)
            {
                this.ConfigureHotKey(i, keys[i]);
            }
        }

        private void HotKey_Pressed(HotKey hotKey)
        {
            WindowCallToast toast = WindowCallToast.Instance;
            switch (hotKey.FunctionId)
            {
                case "Answer": toast.AnswerCallFromHotKey(); break;
                case "HoldOffHold": toast.HoldOffHoldFromHotKey(); break;
                case "Drop": toast.CallDropFromHotKey(); break;
                case "Conference": toast.AdHocConferenceFromHotKey(); break;
                case "Transfer": toast.CallTransferFromHotKey(DialingRules.ApplyDialingRules(this.CopySelectedText())); break;
                case "Dial": this.Adapter.MakeCall(DialingRules.ApplyDialingRules(this.CopySelectedText()), "", ""); break;
                case "ClearToasts": toast.ClearAllToastsAndWindow(); break;
                case "PlayHotkeys": WindowSettingsGeneral.Create(this).PlayHotkeys(); break;
                case "PlayLast": ACAUtility.GaldeviaTTS.PlayLast(); break;
                case "MuteUnmute": ACAUtility.GaldeviaTTS.MuteUnmute(); break;
            }
        }

        /// <summary>
        /// Copies the text selected in the window in front (cut-through) and returns it.
        /// </summary>
        private string CopySelectedText()
        {
            ACAUtility.SendCtrlC(NativeMethods.GetForegroundWindow());
            Thread.Sleep(200);
            return Clipboard.GetText();
        }

        #endregion

        #region Tray icon and windows

        private void CreateNotifyIcon()
        {
            var menu = new Forms.ContextMenuStrip();
            menu.Items.Add(ACAUtility.ResourceStrings["String_Settings"].ToString(), null, (s, e) => this.ShowSettings());
            var callLogs = menu.Items.Add(ACAUtility.ResourceStrings["String_CallLogs"].ToString(), null, (s, e) => this.ShowCallLogs());
            menu.Items.Add(ACAUtility.ResourceStrings["String_About"].ToString(), null, (s, e) => new AboutDialog().Show());
            menu.Items.Add(ACAUtility.ResourceStrings["String_Exit"].ToString(), null, (s, e) => Application.Current.Shutdown());
            // The call logs come from the server, so they open only while logged in.
            menu.Opening += (s, e) => callLogs.Enabled = this.IsLoggedIn;

            this._notifyicon = new Forms.NotifyIcon
            {
                Icon = Properties.Resources.ACAConnected,
                Text = ACAUtility.ResourceStrings["String_User_Logged_Out"].ToString(),
                ContextMenuStrip = menu,
                Visible = true
            };
        }

        private void ShowSettings()
        {
            WindowSettingsGeneral settings = WindowSettingsGeneral.Create(this);
            settings.Show();
            settings.Activate();
        }

        private void ShowCallLogs()
        {
            if (this.callLogsWindow == null)
            {
                this.callLogsWindow = new WindowCallLogs();
                this.callLogsWindow.Closed += (s, e) => this.callLogsWindow = null;
            }
            this.callLogsWindow.Show();
            this.callLogsWindow.Activate();
        }

        /// <summary>
        /// Version text for the About box: major, minor and build of the assembly version.
        /// </summary>
        public string GetProductVersion(string assemblyVersion)
        {
            return new Version(assemblyVersion).ToString(3);
        }

        /// <summary>
        /// Applies the saved speech settings; the speech engine starts disabled.
        /// </summary>
        private void ApplySpeechSettings()
        {
            ITTS tts = ACAUtility.GaldeviaTTS;
            if (tts == null)
            {
                return;
            }
            tts.GaldeviaTTSLogger.DebugloggingEnabled = Settings.Default.EnableLoggingTTS;
            tts.GaldeviaTTSLogger.EventLoggingEnabled = Settings.Default.EnableEventLoggingTTS;
            tts.GaldeviaTTSLogger.MaxLogSize = Settings.Default.MaxLogSize;
            tts.GaldeviaTTSLogger.MaxLogDuration = Settings.Default.MaxLogDuration;
            tts.VoiceSpeed = Settings.Default.VoiceSpeed;
            tts.VoiceVolume = Settings.Default.VoiceVolume;
            var voice = tts.Voices.FirstOrDefault(v => v.Id == Settings.Default.CurrentVoice);
            if (voice != null)
            {
                tts.CurrentVoice = voice;
            }
            tts.IsEnabled = Settings.Default.TTSEnabled;
        }

        #endregion

        #region Window events

        /// <summary>
        /// The window is only loaded to count as the application's running main window; it stays
        /// hidden.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.retryTimer.Stop();
            foreach (HotKey hotKey in this.hotKeys.Where(k => k != null))
            {
                hotKey.Dispose();
            }
            if (this.Adapter != null && this.IsLoggedIn)
            {
                this.Adapter.Logout();
            }
            NativeMethods.PAMapiShutdown();
            this._notifyicon.Dispose();
        }

        #endregion
    }
}
