/*
 * Receives telephony, voicemail, call-log and server-state events through the INotification
 * callbacks and turns them into call toasts, notification toasts, spoken prompts, tray icon
 * changes and logout or reconnect requests on MainWindow. Most call handlers wrap their work in an
 * Action and run it on the WPF dispatcher thread, synchronously through Invoke when called from
 * another thread, because they touch WindowCallToast and its toasts. A call toast is found by its
 * ConnectionID; a handler either edits that toast's sessionData and calls UpdateSession, or builds
 * a new CallSessionData and passes it to AddCallAppearance. Remote party names come from the event
 * or from GetContactNameByNumber over the Contacts list, and numeric names or numbers are read out
 * one character at a time through GetTranslatedNumber. MissedCalls and Voicemails together choose
 * the tray icon, while the static CallList and ConferenceCallList keep primary call ids across
 * conference and clear events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using DesktopIntegration.Adapter;
using InterfaceClassLibrary;
using TeldaLor.Session;
using TeldaLor.Properties;
using System.Windows.Automation;
using System.Linq;

namespace TeldaLor
{
    /// <summary>
    /// Implements the INotification callbacks. The adapter field must be set before the conference
    /// overload of ConferencedCall runs, because that handler reads adapter.Extension whenever the
    /// conference has an originator.
    /// </summary>
    public class ServiceClient : INotification
    {
        /// <summary>
        /// Backing store for SessionId. Nothing else in this class reads or writes it.
        /// </summary>
        private string _sessionID = string.Empty;
        /// <summary>
        /// Set by the constructor and the Config setter. Its extn value decides which side of a
        /// call is the remote party in ConnectedCall and CallInformationReceived. Its server and
        /// haConfig.primaryServer values drive PrimaryServerStateChanged.
        /// </summary>
        private ClientConfig _config = null;
        /// <summary>
        /// Holds one reference per missed call, not one per log entry. ReceivedCallLog adds an
        /// entry number_of_calls times, so an entry with 3 calls makes Count 3. Count, together
        /// with Voicemails.Count, picks the tray icon.
        /// </summary>
        public List<callLogEntry> MissedCalls = new List<callLogEntry>();
        /// <summary>
        /// Ids of voicemail messages whose state is UNREAD or READ_AND_UNREAD. Every add is guarded
        /// by Contains, so an id appears at most once. The list is emptied only through
        /// VoiceMessageStateChanged.
        /// </summary>
        public List<Int64> Voicemails = new List<Int64>();
        /// <summary>
        /// Static, so all instances share it. It holds primary call ids as strings, the text of a
        /// ConnectionID's first item. ConferencedCall checks and adds to it so the conference
        /// prompt plays once per primary call. ClearedCall checks it before the transfer prompt.
        /// </summary>
        public static List<string> CallList = new List<string>();
        /// <summary>
        /// Static primary call ids of conferences started by this extension. ConferencedCall adds
        /// an id and ClearedCall removes it when that call clears.
        /// </summary>
        public static List<string> ConferenceCallList = new List<string>();
        /// <summary>
        /// Assigned from outside the class. Only its Extension is read here, where it is compared
        /// with a conference originator's extension.
        /// </summary>
        public DesktopIntegration.Adapter.OnexPAdapter adapter;
        /// <summary>
        /// The directory that GetContactNameByNumber searches in list order. Starts empty, so
        /// lookups return an empty string until Contacts is set.
        /// </summary>
        private List<directoryContact> _contacts = new List<directoryContact>();

        /// <summary>
        /// Replaces the whole list reference on set. A null value is tolerated:
        /// GetContactNameByNumber checks for null and then returns an empty string.
        /// </summary>
        public List<directoryContact> Contacts
        {
            get { return _contacts; }
            set { _contacts = value; }
        }

        /// <summary>
        /// Only stores the config. Contacts, adapter and SessionId are left for the caller to set
        /// afterwards.
        /// </summary>
        public ServiceClient(ClientConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Shows sData as a notification toast only, with no spoken prompt. Any exception is
        /// written to the console and not rethrown.
        /// </summary>
        public void Notify(string sData)
        {
            try
            {

                // CheckAccess is false off the UI thread. Dispatcher.Invoke then blocks this
                // caller until the toast has been added. ShowNotificationToast repeats the same
                // check itself, so the direct call is also correct.
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ShowNotificationToast(sData)));
                }
                else
                {
                    ShowNotificationToast(sData);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Both speaks and shows a notification. sTitle is the text shown and spoken; sData is
        /// passed only as MessageTTS's second argument, the slot other callers fill with labels
        /// such as "SystemNotifications" or "SystemErrors".
        /// </summary>
        public void Notify(string sTitle, string sData)
        {
            try
            {
                // BeginInvoke queues work to the dispatcher and returns at once. The queued action
                // only hands MessageTTS to the thread pool, so PromptHigh never runs on the UI
                // thread and this call does not wait for speech.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(sTitle, sData))));
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ShowNotificationToast(sTitle)));
                }
                else
                {
                    ShowNotificationToast(sTitle);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        #region INotification Implementation

        /// <summary>
        /// Like the other empty handlers below, it accepts the INotification event and does
        /// nothing.
        /// </summary>
        public void ConfigurationReceived()
        {
        }

        /// <summary>
        /// Handles a ringing or consultation call. If a toast already exists for id, it refreshes
        /// that toast's name, direction and buttons. Otherwise it builds a new incoming session,
        /// queues spoken prompts, may start a screen pop, and adds a call appearance. All of this
        /// runs on the dispatcher thread.
        /// </summary>
        public void IncomingCall(string number, ConnectionID id, MediaClassComponents mt, string callingPartyName, CallControlServices operationsPermitted, EventCause eventCause)
        {
            Action action = new Action(() =>
            {
                WindowCallToast windowCallToast = WindowCallToast.Instance;
                // A non-null toast means this id is already on screen, for example a call becoming
                // a consultation, so the branch below edits it instead of adding a second
                // appearance.
                UserControlCallToast toast = windowCallToast.GetCallToast(id);
                if (toast != null)
                {
                    // A name supplied by the event always wins over a directory lookup.
                    if (!string.IsNullOrEmpty(callingPartyName))
                    {
                        toast.sessionData.name = callingPartyName;
                    }
                    else
                    {
                        //// If callingPartyNumber is not null and event is not consultation update with Number, if possible
                        string name = string.Empty;
                        // The directory lookup is skipped for consultation events and for toasts
                        // that already belong to a conference, so the name already on the toast is
                        // kept in those cases.
                        if (!string.IsNullOrEmpty(number) && !eventCause.Equals(EventCause.CALLING_PARTY_CONSULTING) && toast.sessionData.conferenceConnId == null)
                        {
                            name = this.GetContactNameByNumber(number);
                        }

                        // A directory match replaces the name. Otherwise an existing toast name is
                        // left alone, and only an empty one is reassigned.
                        if (!string.IsNullOrEmpty(name))
                        {
                            toast.sessionData.name = name;
                        }
                        else if (string.IsNullOrEmpty(toast.sessionData.name))
                        {
                            toast.sessionData.name = callingPartyName;
                        }
                    }

                    // A consultation on a toast that already has a conference connection is shown
                    // as CONFERENCE and keeps its current address. Every other case becomes
                    // INCOMING and takes the new number as its address.
                    if (eventCause.Equals(EventCause.CALLING_PARTY_CONSULTING) && toast.sessionData.conferenceConnId != null)
                    {
                        toast.sessionData.direction = CallDirection.CONFERENCE;
                    }
                    else
                    {
                        toast.sessionData.direction = CallDirection.INCOMING;
                        toast.sessionData.address = number;
                    }

                    toast.sessionData.callId = id;
                    // held mirrors whether retrieving the call is permitted. Answer and ignore are
                    // shown and hold is hidden, as for a ringing call.
                    toast.sessionData.held = operationsPermitted.retrieveCall;
                    toast.sessionData.answerbuttonvisibility = Visibility.Visible;
                    toast.sessionData.ignorebuttonvisibility = Visibility.Visible;
                    toast.sessionData.holdbuttonvisibility = Visibility.Hidden;

                    // Only consultation events also update the toast's hold flag and set the
                    // status line to the incoming-call text.
                    if (eventCause.Equals(EventCause.CALLING_PARTY_CONSULTING))
                    {
                        toast.IsCallOnHold = operationsPermitted.retrieveCall;
                        toast.CallStatus = ACAUtility.ResourceStrings["String_Incoming_Call_From"].ToString();
                    }

                    // Pushes the edited sessionData back through UpdateSession so the toast
                    // reflects the changes.
                    toast.UpdateSession(toast.sessionData);
                }
                else
                {
                    // No toast exists yet, so a fresh incoming session is built. The directory
                    // name is preferred, and callingPartyName is used when there is no match.
                    CallSessionData session = new CallSessionData();
                    var name = string.Empty;

                    if (!string.IsNullOrEmpty(number))
                    {
                        name = this.GetContactNameByNumber(number);
                    }

                    if (!string.IsNullOrEmpty(name))
                    {
                        session.name = name;
                    }
                    else
                    {
                        session.name = callingPartyName;
                    }
                    session.direction = CallDirection.INCOMING;
                    session.callId = id;
                    session.address = number;
                    session.held = operationsPermitted.retrieveCall;
                    session.answerbuttonvisibility = Visibility.Visible;
                    session.ignorebuttonvisibility = Visibility.Visible;
                    session.holdbuttonvisibility = Visibility.Hidden;
                    try
                    {
                        // The generic incoming-call prompt is queued before the caller prompt
                        // below. Both go through the thread pool, so this handler never waits on
                        // speech.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(ACAUtility.ResourceStrings["String_Incoming_Call_From"].ToString(), "IncomingCall"));
                        // Screen pop on caller identity happens only when all three settings are
                        // on.
                        if (Settings.Default.ScreenPopBrowserEnabled && Settings.Default.ScreenPopOutlookEnabled && Settings.Default.PoponCLI)
                        {
                            // The pop runs on its own thread set to STA before Start, off the
                            // dispatcher thread that this handler occupies. The number is passed
                            // as the thread's start argument.
                            Thread t = new Thread(delegate (object strNumber)
                            {
                                PopOutlookContact((string)strNumber);
                            });
                            t.SetApartmentState(ApartmentState.STA);
                            t.Start(number);
                        }
                        // m starts with the call-from text, and the name or number is appended to
                        // it.
                        string m = ACAUtility.ResourceStrings["String_Call_From"].ToString();
                        if (!string.IsNullOrEmpty(session.name))
                        {
                            try
                            {
                                // Double.Parse is used only as a test of whether the text is
                                // numeric. For "1234" it succeeds, and each character is appended
                                // with a leading space through GetTranslatedNumber, so the digits
                                // are spoken one by one. Text that is not numeric, such as "Ann
                                // Lee", throws, and the catch appends it whole.
                                Double.Parse(session.name);
                                foreach (char c in session.name)
                                {
                                    m = m + " " + ACAUtility.GetTranslatedNumber(c.ToString());
                                }
                            }
                            catch (Exception e)
                            {
                                // Here the non-numeric name is joined to the prefix with no space
                                // in between.
                                m = m + session.name;
                            }
                            ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(m, "CallFrom"));
                        }
                        else if (!string.IsNullOrEmpty(session.address))
                        {
                            try
                            {
                                Double.Parse(session.address);
                                foreach (char c in session.address)
                                {
                                    m = m + " " + ACAUtility.GetTranslatedNumber(c.ToString());
                                }
                            }
                            catch (Exception e)
                            {
                                m = m + session.address;
                            }
                            ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(m, "CallFrom"));
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                    }

                    // Sits outside the try, so the appearance is added even if a prompt or screen
                    // pop step throws.
                    windowCallToast.AddCallAppearance(session);
                }
            });

            // Dispatcher.Invoke blocks the event thread until the action finishes on the UI
            // thread. On the UI thread itself the action runs inline.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
            else
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Skips empty numbers and the literal "withheld". NonSupportedOutlook chooses between the
        /// NativeMethods call and the ACAUtility call. Any exception is logged with its inner
        /// exception and stack trace and is not rethrown.
        /// </summary>
        private void PopOutlookContact(string number)
        {
            try
            {
                if (!string.IsNullOrEmpty(number) && number != "withheld")
                {
                    if (!MainWindow.Instance.NonSupportedOutlook)
                    {
                        NativeMethods.PAMapiPopOutlookContact(number);
                    }
                    else
                    {
                        ACAUtility.PopOutlookContact(number);
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("PopOutlookContact", "Exception occured while popping an Outlook Contact.", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles an answered call. An existing toast is switched to the answered state and its
        /// name is refreshed, and an answered prompt is queued. A call with no toast gets a new
        /// outgoing remote-session appearance with no prompt.
        /// </summary>
        public void ConnectedCall(string calledNumber, string connectedNumber, string callingNumber, ConnectionID id, MediaClassComponents mt, bool bHeld, AdditionalServiceType[] arServices, string connectedPartyName, string callingPartyName, CallControlServices operationsPermitted, EventCause eventCause)
        {
            Action action = new Action(() =>
            {
                WindowCallToast windowCallToast = WindowCallToast.Instance;
                UserControlCallToast toast = windowCallToast.GetCallToast(id);

                if (toast != null)
                {
                    // Answered layout: answer is hidden, hold and ignore are shown, and the ignore
                    // tooltip becomes "drop".
                    toast.sessionData.answerbuttonvisibility = Visibility.Hidden;
                    toast.sessionData.holdbuttonvisibility = Visibility.Visible;
                    toast.sessionData.ignorebuttonvisibility = Visibility.Visible;
                  
                    toast.sessionData.ignorebuttontooltip = "drop";

                    // If the caller is not this extension, the caller is the remote party;
                    // otherwise the called number is. Example: with extn "201", a call from
                    // "5551234" to "201" sets the address to "5551234".
                    if (callingNumber != _config.extn)
                    {
                        toast.sessionData.address = callingNumber;
                        string name = string.Empty;
                        if (!string.IsNullOrEmpty(callingNumber))
                        {
                            name = this.GetContactNameByNumber(callingNumber);
                        }

                        // The name changes only on a directory match, so a name set earlier by
                        // IncomingCall or AlertingCall is kept otherwise.
                        if (!string.IsNullOrEmpty(name))
                        {
                            toast.sessionData.name = name;
                        }
                    }
                    else
                    {
                        toast.sessionData.address = calledNumber;
                        string name = string.Empty;
                        if (!string.IsNullOrEmpty(calledNumber))
                        {
                            name = this.GetContactNameByNumber(calledNumber);
                        }

                        if (!string.IsNullOrEmpty(name))
                        {
                            toast.sessionData.name = name;
                        }
                    }

                    toast.CallStatus = ACAUtility.ResourceStrings["String_Answered"].ToString();
                    toast.UpdateSession(toast.sessionData);
                    // m starts empty, so the catch branches below replace it with the whole name
                    // or address rather than appending.
                    string m = string.Empty;

                    if (!string.IsNullOrEmpty(toast.sessionData.name))
                    {
                        try
                        {
                            // Same numeric test as in IncomingCall: "1234" is spoken digit by
                            // digit, and any other text is spoken whole.
                            Double.Parse(toast.sessionData.name);
                            foreach (char c in toast.sessionData.name)
                            {
                                m = m + " " + ACAUtility.GetTranslatedNumber(c.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            m = toast.sessionData.name;
                        }
                    }
                    else if (!string.IsNullOrEmpty(toast.sessionData.address))
                    {
                        try
                        {
                            Double.Parse(toast.sessionData.address);
                            foreach (char c in toast.sessionData.address)
                            {                                
                                m = m + " " + ACAUtility.GetTranslatedNumber(c.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            m = toast.sessionData.address;
                        }
                    }

                    // The toast's stored direction picks the incoming or outgoing answered text,
                    // and m is formatted into it.
                    if (toast.sessionData.direction == CallDirection.INCOMING)
                    {
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_IncomingCall_Answered"].ToString(), m), "Answered"));
                    }
                    else
                    {
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_OutgoingCall_Answered"].ToString(), m), "Answered"));
                    }
                    // Called after every answered-toast update so the conference button reflects
                    // the current number of calls.
                    windowCallToast.UpdateConferenceButtonVisibility();
                }
                else
                {
                    try
                    {
                        // No toast exists for this id, so a remote session is created with fixed
                        // connectionId and lineAppearanceId values and the event's id as callId.
                        CallSessionData session = new CallSessionData();
                        session.connectionId = 10;
                        session.lineAppearanceId = 9;
                        session.remoteSession = true;
                        session.callId = id;

                        // This side compares calledNumber rather than callingNumber, which gives
                        // the same remote party: with extn "201" and a call from "5551234" to
                        // "201", calledNumber equals extn and the address becomes "5551234".
                        if (calledNumber != _config.extn)
                        {
                            session.address = calledNumber;
                            string name = string.Empty;
                            if (!string.IsNullOrEmpty(calledNumber))
                            {
                                name = this.GetContactNameByNumber(calledNumber);
                            }

                            if (!string.IsNullOrEmpty(name))
                            {
                                session.name = name;
                            }
                        }
                        else
                        {
                            session.address = callingNumber;
                            string name = string.Empty;
                            if (!string.IsNullOrEmpty(callingNumber))
                            {
                                name = this.GetContactNameByNumber(callingNumber);
                            }

                            if (!string.IsNullOrEmpty(name))
                            {
                                session.name = name;
                            }
                        }
                        // A new appearance made here is always marked OUTGOING, whatever the party
                        // check above chose.
                        session.direction = CallDirection.OUTGOING;
                        session.held = operationsPermitted.retrieveCall;
                        session.answerbuttonvisibility = Visibility.Hidden;
                        session.ignorebuttontooltip = "drop";
                        session.holdbuttonvisibility = Visibility.Visible;
                        session.ignorebuttonvisibility = Visibility.Visible;

                        windowCallToast.AddCallAppearance(session);
                        // Show brings up the toast window after the appearance is added. The
                        // incoming path leaves showing to AddCallAppearance or its caller.
                        windowCallToast.Show();
                    }
                    catch (Exception ex)
                    {
                        // Failures while building this appearance are logged, not rethrown, so the
                        // dispatcher call still returns normally.
                        MainWindow.Instance.TeldaLorLogger.LogError("ConnectedCall", "Exception occured while creating a call toast", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
                    }

                }
            });

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
            else
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Handles an outgoing call that is ringing at the far end. It may start a screen pop,
        /// resolves a name, queues an outgoing prompt, and always adds a new outgoing appearance
        /// and shows the toast window.
        /// </summary>
        public void AlertingCall(string calledNumber, string alertingNumber, ConnectionID id, MediaClassComponents mt, string calledPartyName, CallControlServices operationsPermitted, EventCause eventCause)
        {
            Action action = new Action(() =>
            {
                // Screen pop on outdial needs the browser, Outlook and PoponOutdial settings all
                // on. It uses the same STA-thread pattern as IncomingCall.
                if (Settings.Default.ScreenPopBrowserEnabled && Settings.Default.ScreenPopOutlookEnabled && Settings.Default.PoponOutdial)
                {
                    try
                    {
                        Thread t = new Thread(delegate (object strNumber)
                        {
                            PopOutlookContact((string)strNumber);
                        });
                        t.SetApartmentState(ApartmentState.STA);
                        t.Start(calledNumber);
                    }
                    catch (Exception ex)
                    {
                        MainWindow.Instance.TeldaLorLogger.LogError("AlertingCall", "Exception occured while popping an Outlook Contact.", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
                    }
                }

                // A directory match overwrites the calledPartyName parameter, so the prompt and
                // the session below both use the directory name.
                if (!string.IsNullOrEmpty(calledNumber))
                {
                    string name = this.GetContactNameByNumber(calledNumber);
                    if (!string.IsNullOrEmpty(name))
                    {
                        calledPartyName = name;
                    }
                }

                // Example: with name "Ann Lee", m is the outgoing-call text, a space and "Ann
                // Lee". With no name and number "5551234", the String_Number text is added first
                // and then each digit is translated.
                string m = ACAUtility.ResourceStrings["String_Outgoing_Call_To"].ToString();
                if (!string.IsNullOrEmpty(calledPartyName))
                {
                    try
                    {
                        Double.Parse(calledPartyName);
                        foreach (char c in calledPartyName)
                        {
                            m = m + " " + ACAUtility.GetTranslatedNumber(c.ToString());
                        }
                    }
                    catch (Exception e)
                    {
                        m = m + " " + calledPartyName;
                    }
                }
                else if (!string.IsNullOrEmpty(calledNumber))
                {
                    m = m + ACAUtility.ResourceStrings["String_Number"].ToString();
                    try
                    {
                        Double.Parse(calledNumber);
                        foreach (char c in calledNumber)
                        {
                            m = m + " " + ACAUtility.GetTranslatedNumber(c.ToString());
                        }
                    }
                    catch (Exception e)
                    {
                        m = m + " " + calledNumber;
                    }
                }

                // Queued even when both name and number are empty, in which case only the
                // outgoing-call text is spoken.
                ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(m, "Outgoing"));
                WindowCallToast windowCallToast = WindowCallToast.Instance;
                // No GetCallToast lookup is done here, so each alerting event adds its own
                // appearance for the id.
                CallSessionData session = new CallSessionData();
                session.connectionId = 10;
                session.name = calledPartyName;
                session.address = calledNumber;
                session.direction = CallDirection.OUTGOING;
                session.lineAppearanceId = 9;
                session.remoteSession = true;
                session.callId = id;
                session.answerbuttonvisibility = Visibility.Hidden;
                session.ignorebuttontooltip = "drop";
                session.holdbuttonvisibility = Visibility.Hidden;
                windowCallToast.AddCallAppearance(session);

                windowCallToast.Show();

                // Console tracing only; the printed values do not affect the behaviour.
                Console.WriteLine("outgoing " + calledNumber);
                Console.WriteLine(Settings.Default.ScreenPopBrowserEnabled.ToString() + Settings.Default.PoponOutdial.ToString());
            });

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
            else
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Handles a call ending. It removes the appearance and, for answered calls, shows and
        /// speaks an ended message. It also plays the transfer prompt and updates the static call
        /// lists. Nothing runs when the id has no toast.
        /// </summary>
        public void ClearedCall(ConnectionID id, CallControlServices operationsPermitted, EventCause cause)
        {
            Action action = new Action(() =>
            {
                Console.WriteLine("ClearedCall");
                WindowCallToast windowCallToast = WindowCallToast.Instance;
                UserControlCallToast toast = windowCallToast.GetCallToast(id);

                // Returning here also skips the CallList and ConferenceCallList updates below, so
                // ids for calls with no toast stay in those lists.
                if (toast == null)
                {
                    return;
                }

                // The bool returned by RemoveCallAppearance gates the ended notification and
                // prompt below; when it is false, neither is produced.
                bool answeredCall = windowCallToast.RemoveCallAppearance(id);
                if (answeredCall)
                {
                    string m = "";
                    // Builds the spoken form of the party: numeric names or addresses are
                    // translated digit by digit, other text is used whole, and m stays empty if
                    // both are empty.
                    if (!string.IsNullOrEmpty(toast.sessionData.name))
                    {
                        try
                        {
                            Double.Parse(toast.sessionData.name);
                            foreach (char c in toast.sessionData.name)
                            {
                                m = m + " " + ACAUtility.GetTranslatedNumber(c.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            m = toast.sessionData.name;
                        }
                    }
                    else if (!string.IsNullOrEmpty(toast.sessionData.address))
                    {
                        try
                        {
                            Double.Parse(toast.sessionData.address);
                            foreach (char c in toast.sessionData.address)
                            {
                                m = m + " " + ACAUtility.GetTranslatedNumber(c.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            m = toast.sessionData.address;
                        }
                    }
                    // The visible toast uses the raw name, or the address when there is no name,
                    // while the spoken line below uses the digit-translated m.
                    ShowNotificationToast(string.Format(ACAUtility.ResourceStrings["String_Call_With_NAME_ended"].ToString(), (!string.IsNullOrEmpty(toast.sessionData.name) ? toast.sessionData.name : toast.sessionData.address)));

                    ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_Call_With_NAME_ended"].ToString(), m), "Hangup"));
                }
                // Runs whether or not the call was answered, because the number of remaining
                // appearances has changed.
                windowCallToast.UpdateConferenceButtonVisibility();
                // The transfer prompt plays only when the clear was caused by CONSULT_REPLACED and
                // the first id item is already in CallList. The id is then added again, so
                // CallList can hold duplicates.
                if (cause.Equals(EventCause.CONSULT_REPLACED) && ServiceClient.CallList.Contains(id.Items[0].ToString()))
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(ACAUtility.ResourceStrings["String_CallTransferred"].ToString(), "CallTransferred"));
                    ServiceClient.CallList.Add(id.Items[0].ToString());
                }
                // Clears the conference marker for this primary call, so the same id can be marked
                // again later.
                if (ServiceClient.ConferenceCallList.Contains(id.Items[0].ToString()))
                {
                    ServiceClient.ConferenceCallList.Remove(id.Items[0].ToString());
                }
            });

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
            else
            {
                action.Invoke();
            }
        }

        public void ConferencedCall(ConnectionID id, string number, ConnectionID conf, MediaClassComponents mt, string addedPartyName, CallControlServices operationsPermitted)
        {
        }

        /// <summary>
        /// Shows a failed outgoing call as a new appearance and speaks a failure prompt. The whole
        /// body, dispatch included, is wrapped so that failures go only to the console.
        /// </summary>
        public void FailedCall(string number, ConnectionID id, string failingPartyName, CallControlServices operationsPermitted)
        {
            try
            {
                Action action = new Action(() =>
                {
                    WindowCallToast windowCallToast = WindowCallToast.Instance;
                    CallSessionData session = new CallSessionData();
                    session.connectionId = 10;
                    // In this appearance the name field holds the dialled number and the address
                    // field holds the localized call-failed label.
                    session.name = number;
                    session.address = ACAUtility.ResourceStrings["String_Call_Failed"].ToString();
                    session.direction = CallDirection.OUTGOING;
                    session.lineAppearanceId = 9;
                    session.remoteSession = true;
                    session.callId = id;
                    session.answerbuttonvisibility = Visibility.Hidden;
                    session.ignorebuttontooltip = "drop";
                    session.holdbuttonvisibility = Visibility.Hidden;
                    windowCallToast.AddCallAppearance(session);

                    string m = string.Empty;

                    // The dialled number is spoken digit by digit when numeric. A non-numeric
                    // number is appended after a space. An empty number gives an empty m, and the
                    // failure text is formatted with nothing inserted.
                    if (!string.IsNullOrEmpty(session.name))
                    {
                        try
                        {
                            Double.Parse(session.name);
                            foreach (char c in session.name)
                            {
                                m = m + " " + ACAUtility.GetTranslatedNumber(c.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            m = m + " " + session.name;
                        }
                    }
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_Call_To_Failed"].ToString(), m), "Outgoing"));
                    windowCallToast.Show();
                });

                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, action);
                }
                else
                {
                    action.Invoke();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Switches an existing toast to the on-hold layout and speaks the on-hold prompt. A call
        /// with no toast is ignored.
        /// </summary>
        public void HeldCall(ConnectionID id, MediaClassComponents mt, CallControlServices operationsPermitted)
        {
            Action action = new Action(() =>
            {
                WindowCallToast win = WindowCallToast.Instance;
                UserControlCallToast toast = win.GetCallToast(id);
                if (toast == null)
                {
                        return;
                }

                // The held layout is the reverse of RetrievedCall: answer is shown and hold is
                // hidden, and held and IsCallOnHold are both set true.
                toast.sessionData.answerbuttonvisibility = Visibility.Visible;
                toast.sessionData.held = true;
                toast.sessionData.holdbuttonvisibility = Visibility.Hidden;
                toast.sessionData.ignorebuttonvisibility = Visibility.Visible;
                toast.IsCallOnHold = true;
                toast.CallStatus = ACAUtility.ResourceStrings["String_On_Hold"].ToString();
                toast.UpdateSession(toast.sessionData);
                var m = "";
                try
                {
                    // The name is parsed without an empty check. Double.Parse throws on null or
                    // empty input, the catch then sets m to the name itself, and string.Format
                    // inserts a null as empty text.
                    Double.Parse(toast.sessionData.name);
                    foreach (char c in toast.sessionData.name)
                    {
                        m = m + " " + ACAUtility.GetTranslatedNumber(c.ToString());
                    }
                }
                catch (Exception e)
                {
                    m = toast.sessionData.name;
                }
                ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(string.Format(ACAUtility.ResourceStrings["String_Caller_On_Hold"].ToString(), m), "OnHold"));

                    // Refreshes the conference button after the hold state changes.
                    win.UpdateConferenceButtonVisibility();
                
            });

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
            else
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Switches an existing toast back to the connected layout and speaks the off-hold prompt.
        /// A call with no toast is ignored.
        /// </summary>
        public void RetrievedCall(ConnectionID id, MediaClassComponents mt, CallControlServices operationsPermitted)
        {
            Action action = new Action(() =>
            {
                WindowCallToast win = WindowCallToast.Instance;
                UserControlCallToast toast = win.GetCallToast(id);
                if (toast != null)
                {
                    // Answer is hidden, hold and ignore are shown, and both held flags are
                    // cleared, mirroring HeldCall.
                    toast.sessionData.answerbuttonvisibility = Visibility.Hidden;
                    toast.sessionData.holdbuttonvisibility = Visibility.Visible;
                    toast.sessionData.ignorebuttonvisibility = Visibility.Visible;
                    toast.sessionData.held = false;
                    toast.IsCallOnHold = false;
                    toast.CallStatus = ACAUtility.ResourceStrings["String_Off_Hold"].ToString();
                    toast.UpdateSession(toast.sessionData);
                    var m = "";
                    try
                    {
                        // Same numeric test as in HeldCall: "1234" is spoken digit by digit, and
                        // any other name is spoken whole.
                        Double.Parse(toast.sessionData.name);
                        foreach (char c in toast.sessionData.name)
                        {
                            m = m + " " + ACAUtility.GetTranslatedNumber(c.ToString());
                        }
                    }
                    catch (Exception e)
                    {
                        m = toast.sessionData.name;
                    }
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(string.Format( ACAUtility.ResourceStrings["String_Caller_Off_Hold"].ToString(), m), "OffHold"));

                    win.UpdateConferenceButtonVisibility();
                }
            });

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
            else
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Tracks a new or re-announced voicemail, updates the tray icon, and notifies the user. It
        /// runs on the dispatcher thread.
        /// </summary>
        public void NewVoiceMessage(string fromContact, Int64 messageId, voicemailStates vmStates)
        {
            Action action = new Action(() =>
            {
                Console.WriteLine("NewMessage");
                // Only UNREAD and READ_AND_UNREAD count as waiting. The Contains check keeps a
                // repeated event from adding the same id twice.
                if (vmStates == voicemailStates.UNREAD || vmStates == voicemailStates.READ_AND_UNREAD)
                {
                    if (!Voicemails.Contains(messageId))
                    {
                        Voicemails.Add(messageId);
                    }
                }

                // The icon changes only while voicemails are waiting. Paired with MissedCalls, the
                // choice is ACAVM when there are no missed calls and ACAMissedCallVM when there
                // are. Clearing back is left to VoiceMessageStateChanged.
                if (Voicemails.Count > 0)
                {
                    if (MissedCalls.Count == 0)
                    {
                        MainWindow.Instance._notifyicon.Icon = Resources.ACAVM;
                    }
                    else
                    {
                        MainWindow.Instance._notifyicon.Icon = Resources.ACAMissedCallVM;
                    }
                }

                // The notification and its spoken prompt fire on every unread event, including one
                // whose id was already in the list.
                if (vmStates == voicemailStates.UNREAD || vmStates == voicemailStates.READ_AND_UNREAD)
                {
                    this.Notify(ACAUtility.ResourceStrings["String_You_Have_Got_New_Voicemail"].ToString(), "SystemNotifications");
                }
            });

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
            else
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Runs on the calling thread; unlike NewVoiceMessage, it does not go through the
        /// dispatcher. Any state other than the two unread states counts as read and removes the
        /// id.
        /// </summary>
        public void VoiceMessageStateChanged(Int64 messageId, voicemailStates newState)
        {
            if (newState != voicemailStates.UNREAD && newState != voicemailStates.READ_AND_UNREAD)
            {
                Console.WriteLine("RemoveMessage");
                if (Voicemails.Contains(messageId))
                {
                    Voicemails.Remove(messageId);
                }

                // Once no voicemails remain, the icon falls back to ACAConnected, or to
                // ACAMissedCall if missed calls are still listed.
                if (Voicemails.Count == 0)
                {
                    if (MissedCalls.Count == 0)
                    {
                        MainWindow.Instance._notifyicon.Icon = Resources.ACAConnected;
                    }
                    else
                    {
                        MainWindow.Instance._notifyicon.Icon = Resources.ACAMissedCall;
                    }
                }
            }
        }

        /// <summary>
        /// Merges a full snapshot into Voicemails without clearing it first. Ids already present
        /// and no longer unread in the snapshot are not removed here.
        /// </summary>
        public void VoiceMessageSnapshotReceived(List<AVMsnapshotData> avmList)
        {
            Console.WriteLine("Voicemail Snapshot Received");
            foreach (AVMsnapshotData avmEntry in avmList)
            {
                if (avmEntry.newState == voicemailStates.UNREAD || avmEntry.newState == voicemailStates.READ_AND_UNREAD)
                {
                    if (!Voicemails.Contains(avmEntry.messageId))
                    {
                        Voicemails.Add(avmEntry.messageId);
                    }
                }
            }

            // Uses the same icon rule as NewVoiceMessage. An empty result leaves the icon
            // unchanged.
            if (Voicemails.Count > 0)
            {
                if (MissedCalls.Count == 0)
                {
                    MainWindow.Instance._notifyicon.Icon = Resources.ACAVM;
                }
                else
                {
                    MainWindow.Instance._notifyicon.Icon = Resources.ACAMissedCallVM;
                }
            }
        }

        public void DeviceOffHook()
        {
        }

        public void DeviceOnHook()
        {
        }

        public void InService(DeviceID id)
        {
        }

        /// <summary>
        /// Notifies that the system is down and then asks MainWindow to log out with false. Any
        /// exception from either call is written to the console.
        /// </summary>
        public void SystemOutOfService(EventCause cause)
        {
            try
            {
                Notify(ACAUtility.ResourceStrings["String_MessageSystemDown"].ToString(), "SystemErrors");
                MainWindow.Instance.UserLoggedOut(false);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Only notifies; the user has to log in again through the UI.
        /// </summary>
        public void SystemBackInService(EventCause cause)
        {
            Notify(ACAUtility.ResourceStrings["String_System_Is_Back_In_Service_You_Need_To_Relogin"].ToString(), "SystemNotifications");
        }

        /// <summary>
        /// Updates MissedCalls from call-log events, recalculates the tray icon, and forwards every
        /// non-null event to MainWindow.UpdateCallLogs. Exceptions are written to the console, and
        /// UpdateCallLogs is skipped when one occurs.
        /// </summary>
        public void ReceivedCallLog(CallLogEvent eventEntry)
        {
            try
            {
                if (eventEntry != null)
                {

                    /// Check for callLogEventType
                    if (eventEntry.type == callLogEventType.System_Synchronization_Data)
                    {
                        // Replacing by id keeps the count correct on repeats. Example: entry 7 was
                        // added 3 times; a later sync of entry 7 with number_of_calls 1 removes
                        // all 3 copies and adds 1. With number_of_calls 0 the entry drops out
                        // entirely.
                        this.MissedCalls.RemoveAll(val => val.id == eventEntry.entry.id);
                        for (int count = 0; count < eventEntry.entry.number_of_calls; count++)
                        {
                            this.MissedCalls.Add(eventEntry.entry);
                        }

                        // The full icon table: no missed calls and no voicemail gives
                        // ACAConnected, missed calls only gives ACAMissedCall, voicemail only
                        // gives ACAVM, and both give ACAMissedCallVM.
                        if (MissedCalls.Count > 0)
                        {
                            if (Voicemails.Count == 0)
                            {
                                MainWindow.Instance._notifyicon.Icon = Resources.ACAMissedCall;
                            }
                            else
                            {
                                MainWindow.Instance._notifyicon.Icon = Resources.ACAMissedCallVM;
                            }
                        }
                        else
                        {
                            if (Voicemails.Count == 0)
                            {
                                MainWindow.Instance._notifyicon.Icon = Resources.ACAConnected;
                            }
                            else
                            {
                                MainWindow.Instance._notifyicon.Icon = Resources.ACAVM;
                            }
                        }
                    }
                    else
                    {
                        // Non-sync events change MissedCalls only for entries typed Missed or
                        // Unanswered. Other call types leave the list and the icon untouched but
                        // still reach UpdateCallLogs.
                        if (eventEntry.entry != null)
                        {
                            /// Check if the entry is a Missed Call or a Unanswered Call and update the list
                            if (eventEntry.entry.call_type == callType.Missed || eventEntry.entry.call_type == callType.Unanswered)
                            {
                                // Same remove-then-add-N rule as the sync branch, so a repeated
                                // event for the same id never double counts.
                                this.MissedCalls.RemoveAll(val => val.id == eventEntry.entry.id);
                                for (int count = 0; count < eventEntry.entry.number_of_calls; count++)
                                {
                                    this.MissedCalls.Add(eventEntry.entry);
                                }

                                if (MissedCalls.Count > 0)
                                {
                                    if (Voicemails.Count == 0)
                                    {
                                        MainWindow.Instance._notifyicon.Icon = Resources.ACAMissedCall;
                                    }
                                    else
                                    {
                                        MainWindow.Instance._notifyicon.Icon = Resources.ACAMissedCallVM;
                                    }
                                }
                                else
                                {
                                    if (Voicemails.Count == 0)
                                    {
                                        MainWindow.Instance._notifyicon.Icon = Resources.ACAConnected;
                                    }
                                    else
                                    {
                                        MainWindow.Instance._notifyicon.Icon = Resources.ACAVM;
                                    }
                                }
                            }
                        }
                    }

                    // Reached for sync and non-sync events alike, after the list and icon updates.
                    MainWindow.Instance.UpdateCallLogs(eventEntry);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        #endregion

        #region ~Getter or Setter

        /// <summary>
        /// Stored for callers; this class does not read it.
        /// </summary>
        public string SessionId
        {
            get
            {
                return _sessionID;
            }
            set
            {
                _sessionID = value;
            }
        }

        /// <summary>
        /// Replacing the config changes what later events compare against: extn for party
        /// direction, and server and haConfig for failover.
        /// </summary>
        public ClientConfig Config
        {
            get { return _config; }
            set
            {
                _config = value;
            }
        }

        #endregion ~Getter or Setter

        #region INotification members to be implemented

        /// <summary>
        /// Only writes the error message to the console.
        /// </summary>
        public void AdapterErrorOccured(AdapterError error)
        {
            Console.WriteLine(error.Message);
        }

        /// <summary>
        /// Notifies according to the reason code, waits, and then logs out. A forced logout adds
        /// the login-override line. The listed admin, unset, user and invalid-softphone codes show
        /// only the logged-out line. Any other code shows nothing but still logs out.
        /// </summary>
        public void UserLoggedOut(logoutEventReasonCode code)
        {
            try
            {
                if (code == logoutEventReasonCode.Logout_Forced_Logout)
                {
                    Notify(ACAUtility.ResourceStrings["String_User_Logged_Out"].ToString() + "\n" + ACAUtility.ResourceStrings["String_User_Login_Override"].ToString(), "SystemNotifications");
                }
                else if (code == logoutEventReasonCode.Logout_Admin_Logout || code == logoutEventReasonCode.Logout_UnSet || code == logoutEventReasonCode.Logout_User_Logout || code == logoutEventReasonCode.Logout_Invalid_SoftPhone)
                {
                    Notify(ACAUtility.ResourceStrings["String_User_Logged_Out"].ToString(), "SystemNotifications");
                }
                // Blocks the calling thread for 2.5 seconds before
                // MainWindow.UserLoggedOut(false). The empty catch below swallows any exception
                // from the notification, the wait or the logout.
                Thread.Sleep(2500);
                MainWindow.Instance.UserLoggedOut(false);
                
            }
            catch
            {
            }
        }

        /// <summary>
        /// Acts only on INVALID_CLIENT_SESSION_ID: it notifies, waits 2.5 seconds, and logs out.
        /// Every other reason is ignored.
        /// </summary>
        public void UserLogoutRequired(OpenApiErrorCode logoutReason)
        {
            try
            {
                if (logoutReason == OpenApiErrorCode.INVALID_CLIENT_SESSION_ID)
                {
                    Notify(ACAUtility.ResourceStrings["String_User_Logged_Out"].ToString() + " " +"INVALID_CLIENT_SESSION_ID", "SystemNotifications");
                    Thread.Sleep(2500);
                    MainWindow.Instance.UserLoggedOut(false);
                }
            }
            catch
            {
            }
        }

        public void ConferenceParticipantMuted(Conferencce conference, bool isMuteOn)
        {
        }
        /// <summary>
        /// Static, so any code can add a toast. It marshals to the UI thread with a blocking Invoke
        /// when needed. retryNotification is passed unchanged to AddNotification.
        /// </summary>
        public static void ShowNotificationToast(string sData, bool retryNotification = false)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    WindowCallToast windowCallToast = WindowCallToast.Instance;
                    windowCallToast.AddNotification(sData, retryNotification);
                }));
            }
            else
            {
                WindowCallToast windowCallToast = WindowCallToast.Instance;
                windowCallToast.AddNotification(sData, retryNotification);
            }
        }

        #region ~Private Methods


        /// <summary>
        /// Returns the first contact, in list order, whose primary, work, mobile or other phone
        /// equals number exactly. Returns an empty string when there is no match, when the list is
        /// null, or when an exception occurs.
        /// </summary>
        public string GetContactNameByNumber(string number)
        {
            try
            {
                if (_contacts != null)
                {
                    foreach (directoryContact contact in _contacts)
                    {
                        // Plain string equality, so "5551234" does not match a stored "555-1234".
                        if (contact.primaryPhone == number || contact.workPhone == number || contact.mobilePhone == number || contact.otherPhone == number)
                        {
                            string name = string.Empty;
                            // Example: first "Ann", last "Lee" gives "Ann Lee". An empty first
                            // name with last "Lee" gives " Lee", with a leading space. Both empty
                            // gives "".
                            if (contact.firstName != string.Empty)
                            {
                                name = contact.firstName;
                            }
                            if (contact.lastName != string.Empty)
                            {
                                name = name + " "+ contact.lastName;
                            }
                            // Stops at the first match, so a number shared by several contacts
                            // always resolves to the earliest one.
                            return name;
                        }
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }
        #endregion ~Private Methods

        

        #endregion INotification members to be implemented

        /// <summary>
        /// Handles a conference event. It may announce the conference once and record its primary
        /// call, then updates or creates the toast keyed by the conference's primary call id.
        /// </summary>
        public void ConferencedCall(Conferencce conference, CallControlServices operationsPermitted)
        {
            Action action = new Action(() =>
            {
                // The announcement and the list adds happen only when this extension is the
                // originator and the primary call is not yet in CallList. That check keeps a
                // second event for the same conference silent.
                if (conference.Originator != null && conference.Originator.Extn.Equals(adapter.Extension) && !string.IsNullOrEmpty(conference.PrimaryCall) && !ServiceClient.CallList.Contains(conference.PrimaryCall))
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ACAUtility.PromptHigh), new MessageTTS(ACAUtility.ResourceStrings["String_Conference"].ToString(), "Conference"));
                    ServiceClient.ConferenceCallList.Add(conference.PrimaryCall);
                    ServiceClient.CallList.Add(conference.PrimaryCall);
                }

                WindowCallToast windowCallToast = WindowCallToast.Instance;
                // Wraps PrimaryCall in a new ConnectionID with one item, the same form ClearedCall
                // reads back through Items[0].
                UserControlCallToast toast = windowCallToast.GetCallToast(new ConnectionID() { Items = new object[] { conference.PrimaryCall } });
                if (toast != null)
                {
                    if (!string.IsNullOrEmpty(conference.Name))
                    {
                        toast.sessionData.name = conference.Name;
                    }

                    toast.sessionData.address = conference.Number;

                    toast.sessionData.direction = CallDirection.CONFERENCE;
                    // Only the originating extension records conferenceConnId. IncomingCall checks
                    // that field to treat a later consultation as part of the conference.
                    if (conference.Originator != null && conference.Originator.Extn.Equals(adapter.Extension))
                    {
                        toast.sessionData.conferenceConnId = new ConnectionID() { Items = new object[] { conference.ConnectionId } };
                    }

                    toast.sessionData.callId = new ConnectionID() { Items = new object[] { conference.PrimaryCall } };
                    toast.sessionData.held = false;
                    toast.sessionData.ignorebuttontooltip = "drop";

                    // Answer is set Hidden here, so the check below shows the hold button for an
                    // existing toast.
                    toast.sessionData.answerbuttonvisibility = Visibility.Hidden;
                    if (toast.sessionData.answerbuttonvisibility == Visibility.Visible)
                    {
                        toast.sessionData.holdbuttonvisibility = Visibility.Hidden;
                    }
                    else
                    {
                        toast.sessionData.holdbuttonvisibility = Visibility.Visible;
                    }
                    toast.UpdateSession(toast.sessionData);
                }
                else
                {
                    // New conference appearance. Here, unlike the existing-toast path, held and
                    // the buttons come from operationsPermitted.
                    CallSessionData session = new CallSessionData();
                    session.connectionId = 10;
                    session.lineAppearanceId = 9;
                    session.name = conference.Name;
                    session.address = conference.Number;
                    session.direction = CallDirection.CONFERENCE;
                    if (conference.Originator != null && conference.Originator.Extn.Equals(adapter.Extension))
                    {
                        session.conferenceConnId = new ConnectionID() { Items = new object[] { conference.ConnectionId } };
                    }

                    session.callId = new ConnectionID() { Items = new object[] { conference.PrimaryCall } };
                    session.held = operationsPermitted.retrieveCall;
                    session.ignorebuttontooltip = "drop";
                    // Answer is visible if answering or retrieving is allowed, and hold is then
                    // hidden. Example: retrieveCall true gives answer visible and hold hidden;
                    // neither allowed gives hold visible.
                    session.answerbuttonvisibility = ((operationsPermitted.answerCall || operationsPermitted.retrieveCall) ? Visibility.Visible : Visibility.Hidden);
                    if (session.answerbuttonvisibility == Visibility.Visible)
                    {
                        session.holdbuttonvisibility = Visibility.Hidden;
                    }
                    else
                    {
                        session.holdbuttonvisibility = Visibility.Visible;
                    }
                    windowCallToast.AddCallAppearance(session);
                }
            });

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
            else
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Only writes a fixed line to the console; the snapshots are not used.
        /// </summary>
        public void SnapshotDataReceived(List<SnapshotDeviceResponseInfo> snapshots)
        {
            Console.WriteLine("Hi");
        }

        /// <summary>
        /// Builds or refreshes a call's name, address, direction and buttons from a full call
        /// description. It edits the existing toast's session in place or creates a new appearance.
        /// </summary>
        public void CallInformationReceived(string calledNumber, string calledPartyName, string callingNumber, string callingPartyName, ConnectionID id, CallControlServices allowedServices, DesktopIntegration.Adapter.AdditionalServiceType[] additionalServices)
        {
            Action action = new Action(() =>
            {
                WindowCallToast win = WindowCallToast.Instance;
                UserControlCallToast toast = win.GetCallToast(id);
                // When a toast exists, session is the same object as toast.sessionData, so the
                // assignments below change the toast's data before UpdateSession is called.
                CallSessionData session = null;
                if (toast != null)
                {
                    session = toast.sessionData;
                }
                else
                {
                    session = new CallSessionData();
                }

                // A call to this extension is INCOMING and shows the caller. Any other call is
                // OUTGOING and shows the called party.
                if (calledNumber == _config.extn)
                {
                    // Only an exact empty string triggers the directory lookup. A null party name
                    // is assigned as is.
                    if (callingPartyName == "")
                    {
                        session.name = this.GetContactNameByNumber(callingNumber);
                    }
                    else
                    {
                        session.name = callingPartyName;
                    }
                    session.address = callingNumber;
                    session.direction = CallDirection.INCOMING;
                }
                else
                {
                    if (calledPartyName == "")
                    {
                        session.name = this.GetContactNameByNumber(calledNumber);
                    }
                    else
                    {
                        session.name = calledPartyName;
                    }
                    session.address = calledNumber;
                    session.direction = CallDirection.OUTGOING;

                }
                session.callId = id;

                // The button rule is the same as in ConferencedCall: answer is shown if answering
                // or retrieving is allowed, and hold is shown otherwise.
                session.held = allowedServices.retrieveCall;
                session.answerbuttonvisibility = ((allowedServices.answerCall || allowedServices.retrieveCall) ? Visibility.Visible : Visibility.Hidden);

                if (session.answerbuttonvisibility == Visibility.Visible)
                {
                    session.holdbuttonvisibility = Visibility.Hidden;
                }
                else
                {
                    session.holdbuttonvisibility = Visibility.Visible;
                }

                // Existing toasts are refreshed through UpdateSession; new sessions go to
                // AddCallAppearance.
                if (toast != null)
                {
                    toast.UpdateSession(session);
                }
                else
                {
                    win.AddCallAppearance(session);
                }
            });

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
            else
            {
                action.Invoke();
            }
        }

        public void ConsultedCall(string originalCallId, string consultedCallId, string consulter, string consultee, CallControlServices operationsPermitted)
        {
        }

        public void CallParked(string connectionId, int parkedInSlot)
        {
        }

        public void CallUnParked(string calledNumber, string connectedNumber, string callingNumber, ConnectionID id, MediaClassComponents mt, bool bHeld, AdditionalServiceType[] arServices, string connectedPartyName, string callingPartyName, CallControlServices operationsPermitted)
        {
        }

        public void CallMuted(string callId, bool isMuteOn)
        {
        }

        public void ConferenceLocked(Conferencce conference)
        {
        }

        public void CallRecordingStarted(ARSRecordCallStartedEvent callRecording)
        {
        }
        public void CallRecordingStopped(string callId)
        {
        }

        public void ConferenceParticipantHeld(Conferencce conference, bool isHeld)
        {
        }

        public void ContactPresenceChange(List<PresenceState> states)
        {
        }

        public void DirectoryUpdated(directoryEvent updateData)
        {
        }

        public void DirectoryGroupChanged(directoryGroupChangeEvent groupData)
        {
        }
         
        public void ContactXMPPPresenceChange(List<PresenceState> states)
        {
        }

        public void ContactTelephonyPresenceChange(telephonyPresenceEvent presenceStateData)
        {
        }

        public void ConferenceActiveSpeaker(Conferencce conference)
        {
        }

        /// <summary>
        /// Notifies with the connection-lost and re-login lines, then logs out with true, where the
        /// other logout paths here pass false.
        /// </summary>
        public void ServerLinkDown()
        {
            string m = ACAUtility.ResourceStrings["String_ServerConnectionLost"].ToString();
            m = m + "\n" + ACAUtility.ResourceStrings["String_Relogin"].ToString();
            this.Notify(m, "SystemErrors");
            MainWindow.Instance.UserLoggedOut(true);
        }

        public void ServerLinkUp()
        {
        }

        public void IMReceived(string message, string fromUser)
        {
        }

        public void IMToSend(string to, string strMessage, string from)
        {
        }

        public void PhotoChange(PhotoChangedEvent photoChanged)
        {
        }

        public void DoNotDisturbSelfPresence(bool donotDisturb)
        {
        }

        public void ServerRestart()
        {
        }

        public void UserConfigDataChanged(UserConfigDataChangedEvent userProfileData)
        {
        }

        public void GreetingsSnapshotReceived(List<AVMGreetingSnapshotData> greetings)
        {
        }

        public void VoicemailConfigReceived(AVMGetVoicemailConfigEvent voicemailConfig)
        {
        }

        /// <summary>
        /// Watches for a SIP password change while logged in. Each such entry notifies, waits 3
        /// seconds, and logs out with false. Exceptions are logged with inner exception and stack
        /// trace.
        /// </summary>
        public void IPOConfigDataChanged(IPOConfigDataChangedEvent configData)
        {
            try
            {
                // Null, missing or empty change arrays are ignored.
                if (configData != null && configData.IPOConfigDataChangeEntry != null && configData.IPOConfigDataChangeEntry.Length > 0)
                {
                    foreach (IPOConfigDataChangeEntry change in configData.IPOConfigDataChangeEntry)
                    {
                        // IsLoggedIn is read again for each entry, so a later matching entry in
                        // the same event depends on the state left by the previous logout.
                        if (change != null && change.ipoConfigurationDataType == IPOConfigurationDataType.IPO_Config_Data_Sip_Password && MainWindow.Instance.IsLoggedIn)
                        {
                            string m = ACAUtility.ResourceStrings["String_User_Password_Changed"].ToString();
                            m = m + "\n" + ACAUtility.ResourceStrings["String_Re_Login"].ToString();
                            Notify(m, "SystemNotifications");
                            Thread.Sleep(3000);
                            MainWindow.Instance.UserLoggedOut(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.Instance.TeldaLorLogger.LogError("IPOConfigDataChanged", "Exception occured while notifying ipo config change event.", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }
        }

        public void AVMVoicemailStatusChanged(AVMVoicemailStatusEvent voicemailStatus)
        {
        }

        public void ConferenceScheduleSnapshotReceived(GetScheduledConferenceSnapshotEvent snapshotDataEvt)
        {
        }

        public void ScheduledConferenceAdded(ScheduledConferenceEvent scheduledConferenceEvt)
        {
        }

        public void ScheduledConferenceUpdated(ScheduledConferenceEvent scheduledConferenceEvt)
        {
        }

        public void ScheduledConferenceDeleted(ScheduledConferenceEvent scheduledConferenceEvt)
        {
        }

        /// <summary>
        /// Expects a non-null value; reading .Value on a null nullable throws
        /// InvalidOperationException, and nothing here catches it.
        /// </summary>
        public void PrimaryServerStateChanged(bool? hasPrimaryServerBecomeActive)
        {
            if (hasPrimaryServerBecomeActive.Value)
            {
                // Primary came back: a session logged in to a server other than the primary is
                // logged out and PrimaryUp(false) follows. A session already on the primary is
                // left alone.
                if(MainWindow.Instance.IsLoggedIn && _config != null && _config.server != _config.haConfig.primaryServer)
                {
                    MainWindow.Instance.UserLoggedOut(false);
                    MainWindow.Instance.PrimaryUp(false);
                }
            }
            else
            {
                // Primary went down: only a session on the primary server is logged out with true
                // and then Reconnect(true) is called.
                if (_config != null && _config.server == _config.haConfig.primaryServer)
                {
                    MainWindow.Instance.UserLoggedOut(true);
                    MainWindow.Instance.Reconnect(true);
                }
            }
        }

        /// <summary>
        /// Passes the status straight to MainWindow.
        /// </summary>
        public void XMPPServiceStatusChanged(bool xmppServerOn)
        {
            MainWindow.Instance.XMPPServerStatusChanged(xmppServerOn);
        }

        /// <summary>
        /// Passes both host domains straight to MainWindow; _config is not updated here.
        /// </summary>
        public void HAConfigurationChanged(string primaryHostDomain, string secondaryHostDomain)
        {
            MainWindow.Instance.HAConfigurationChanged(primaryHostDomain,secondaryHostDomain);
        }
    }
}
