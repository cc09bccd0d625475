// Stand-in for the maker's telephony client adapter (DesktopIntegration.Adapter.OnexPAdapter) and the
// telephony server behind it. The server commands phones, so it is not rebuilt: this class keeps a small
// in-memory server. Calls move through their states and are reported through INotification on a thread
// of its own; ended calls go into the call log; the directory, presence, voicemail, profiles and
// settings come from AdapterData.xml (embedded) and change as the client asks (see OnexPAdapter.Data.cs).
//
// How a client starts it (no project file shows this, so this is the plainest form):
//     var adapter = new DesktopIntegration.Adapter.OnexPAdapter();
//     bool ok = adapter.Login(clientConfig, serviceClient);   // ClientConfig with uName, password, server
//     ...
//     adapter.Logout();
// Write the type name in full: the project also imports a namespace OnexPAdapter, which hides the class.
// Login checks uName/password against the users of AdapterData.xml, fills ClientConfig.extn, HTTPSPort
// and haConfig, sets INotification.SessionId and then sends the first snapshots (voicemail, call log, ...).
// What only another party starts goes through the methods of the regions "Other parties": a user or contact
// of AdapterData.xml answers a call after answerAfter seconds, and after login the user's afterLogin list of
// AdapterData.xml is played, each entry after its delay (OnexPAdapter.Data.cs).
namespace DesktopIntegration.Adapter
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using InterfaceClassLibrary;

    /// <summary>
    /// Conference participant control as the conference view sees it.
    /// </summary>
    public interface IAdapter
    {
        void MuteParticipantInConference(Participant participant, Conferencce conference);

        void UnMuteParticipantInConference(Participant participant, Conferencce conference);

        void DropParticipantFromConference(Participant participant, Conferencce conference);
    }

    /// <summary>
    /// The client's connection to the telephony server.
    /// </summary>
    public partial class OnexPAdapter : IAdapter
    {
        /// <summary>
        /// What the user's licence allows.
        /// </summary>
        public enum UserLicenseType
        {
            Basic,
            AnyTime
        }

        #region Fields

        private static readonly ILogger Logger = LoggingService.GetLogger(typeof(OnexPAdapter), "DesktopIntegration.Adapter");

        private readonly object sync = new object();

        private readonly BlockingCollection<Action> events = new BlockingCollection<Action>();

        private readonly Dictionary<string, Call> calls = new Dictionary<string, Call>();

        private readonly Dictionary<string, Conferencce> conferences = new Dictionary<string, Conferencce>();

        private INotification notification;

        private int nextId = 1000;

        #endregion

        #region Construction and session

        /// <summary>
        /// Creates the adapter with the server state of AdapterData.xml and starts its event thread.
        /// </summary>
        public OnexPAdapter()
        {
            this.LoadData();
            Thread eventThread = new Thread(this.DeliverEvents) { IsBackground = true, Name = "OnexPAdapter events" };
            eventThread.Start();
        }

        public ClientApplication ClientApplication { get; private set; }

        public bool IsUserLoggedIn { get; private set; }

        /// <summary>The logged-in user's extension.</summary>
        public string Extension { get; private set; }

        /// <summary>The phone system the adapter was last logged in to; empty before the first login.</summary>
        public string SwitchingDevice { get; private set; }

        /// <summary>
        /// Logs in with the user name and password of the config. The notification receives every event of the
        /// session. Returns false (and reports AdapterErrorOccured) for an unknown user or a wrong password.
        /// </summary>
        public bool Login(ClientConfig config, INotification notification)
        {
            Logger.LogDebug("Login", "Started");
            if (config == null || notification == null)
            {
                throw new ArgumentNullException(config == null ? "config" : "notification");
            }

            if (this.IsUserLoggedIn)
            {
                this.Logout();
            }

            lock (this.sync)
            {
                this.notification = notification;
                User user = this.FindUser(config.uName);
                if (user == null || user.Password != config.password)
                {
                    this.Raise(n => n.AdapterErrorOccured(new AdapterError("Login failed: wrong user name or password.")));
                    this.notification = null;
                    return false;
                }

                this.user = user;
                this.server = config.server;
                config.extn = user.Contact.workPhone;
                config.HTTPSPort = this.httpsPort;
                config.haConfig = new HAConfig() { primaryServer = config.server, secondaryServer = this.secondaryServer };
                this.ClientApplication = new ClientApplication() { SessionId = Guid.NewGuid().ToString("N"), Config = config };
                this.Extension = config.extn;
                this.SwitchingDevice = config.server;
                this.IsUserLoggedIn = true;
                notification.SessionId = this.ClientApplication.SessionId;
                this.RaiseSnapshots();
                this.PlanOtherParties();
            }

            return true;
        }

        /// <summary>
        /// Ends the session: calls are cleared on the server and no further events are sent.
        /// </summary>
        public void Logout()
        {
            Logger.LogDebug("Logout", "Started");
            lock (this.sync)
            {
                this.EndSession();
            }
        }

        /// <summary>
        /// The licence check stays in force: this stand-in grants no AnyTime licence.
        /// </summary>
        public UserLicenseType GetUserLicenseType()
        {
            return UserLicenseType.Basic;
        }

        private void EndSession()
        {
            this.calls.Clear();
            this.conferences.Clear();
            this.IsUserLoggedIn = false;
            this.notification = null;
            this.user = null;
        }

        #endregion

        #region Calls

        public void MakeCall(string number, string subject, string accountCode)
        {
            Logger.LogDebug("MakeCall", "Started");
            lock (this.sync)
            {
                this.PlaceCall(number);
            }
        }

        /// <summary>
        /// Dials a meet-me conference bridge of the server; the bridge answers at once.
        /// </summary>
        public void ProxyMakeCallMeetMe(string bridgeNumber, string subject, string accountCode, bool isHost)
        {
            Logger.LogDebug("ProxyMakeCallMeetMe", "Started");
            lock (this.sync)
            {
                Call call = this.PlaceCall(bridgeNumber);
                if (call != null)
                {
                    this.Connect(call);
                }
            }
        }

        public void AnswerCall(ConnectionID id)
        {
            Logger.LogDebug("AnswerCall", "Started");
            lock (this.sync)
            {
                Call call = this.GetCall(id, CallState.Ringing);
                if (call != null)
                {
                    this.Connect(call);
                }
            }
        }

        public void HoldCall(ConnectionID id)
        {
            Logger.LogDebug("HoldCall", "Started");
            lock (this.sync)
            {
                Call call = this.GetCall(id, CallState.Connected);
                if (call != null)
                {
                    this.Hold(call);
                }
            }
        }

        /// <summary>
        /// Takes back a held call (the active call is held); a call that is already active stays so.
        /// </summary>
        public void RetrieveCall(ConnectionID id)
        {
            Logger.LogDebug("RetrieveCall", "Started");
            lock (this.sync)
            {
                Call call = this.GetCall(id, null);
                if (call != null && call.State == CallState.Held)
                {
                    this.Retrieve(call);
                }
                else if (call != null && call.State != CallState.Connected)
                {
                    this.Error("RetrieveCall: call " + call.Id + " is not held.");
                }
            }
        }

        /// <summary>
        /// Swaps calls: the active one is held and the other, if held, is taken back.
        /// </summary>
        public void AlternateCall(ConnectionID activeCall, ConnectionID otherCall)
        {
            Logger.LogDebug("AlternateCall", "Started");
            lock (this.sync)
            {
                Call active = this.GetCall(activeCall, null);
                Call other = this.GetCall(otherCall, null);
                if (active != null && other != null && active != other)
                {
                    if (active.State == CallState.Connected)
                    {
                        this.Hold(active);
                    }

                    if (other.State == CallState.Held)
                    {
                        this.Retrieve(other);
                    }
                }
            }
        }

        public void ClearCall(ConnectionID id)
        {
            Logger.LogDebug("ClearCall", "Started");
            lock (this.sync)
            {
                Call call = this.GetCall(id, null);
                if (call != null)
                {
                    this.Clear(call, call.State == CallState.Ringing ? callType.Missed : (call.Incoming ? callType.Incoming : callType.Outgoing), EventCause.NORMAL_CLEARING);
                }
            }
        }

        /// <summary>
        /// Single-step transfer: the far party of the call is put through to the destination and the user's
        /// side of the call ends.
        /// </summary>
        public void TransferCall(ConnectionID id, string destination, string subject, string accountCode)
        {
            Logger.LogDebug("TransferCall", "Started");
            lock (this.sync)
            {
                Call call = this.GetCall(id, null);
                if (call == null || (call.State != CallState.Connected && call.State != CallState.Held))
                {
                    this.Error("TransferCall: the call is not answered.");
                }
                else if (!IsDialable(destination))
                {
                    this.Error("TransferCall: " + destination + " is not a number.");
                }
                else
                {
                    this.Clear(call, call.Incoming ? callType.Incoming : callType.Outgoing, EventCause.CONSULT_REPLACED);
                }
            }
        }

        /// <summary>
        /// Consultation: the active call is held and a new call is made to the number.
        /// Returns the new call, or null when it could not be made.
        /// </summary>
        public ConnectionID ConsultationCall(ConnectionID activeCall, string number)
        {
            Logger.LogDebug("ConsultationCall", "Started");
            lock (this.sync)
            {
                Call original = this.GetCall(activeCall, CallState.Connected);
                Call consult = original == null ? null : this.PlaceCall(number);
                if (consult == null)
                {
                    return null;
                }

                string extension = this.Extension;
                this.Raise(n => n.ConsultedCall(original.Id, consult.Id, extension, number, Services(CallState.Alerting)));
                return consult.ConnectionID;
            }
        }

        /// <summary>
        /// Completes a consultation transfer: the two far parties are joined and both of the user's calls end.
        /// </summary>
        public void TransferCall(ConnectionID heldCall, ConnectionID activeCall)
        {
            Logger.LogDebug("TransferCall", "Started");
            lock (this.sync)
            {
                Call held = this.GetCall(heldCall, CallState.Held);
                Call active = this.GetCall(activeCall, null);
                if (held != null && active != null && held != active)
                {
                    this.Clear(active, active.Incoming ? callType.Incoming : callType.Outgoing, EventCause.CONSULT_REPLACED);
                    this.Clear(held, held.Incoming ? callType.Incoming : callType.Outgoing, EventCause.CONSULT_REPLACED);
                }
            }
        }

        public void MuteCall(ConnectionID id)
        {
            this.SetMute(id, true);
        }

        public void UnMuteCall(ConnectionID id)
        {
            this.SetMute(id, false);
        }

        /// <summary>
        /// Sends touch tones on an answered call.
        /// </summary>
        public void SendDTMFDigit(ConnectionID id, string digits)
        {
            Logger.LogDebug("SendDTMFDigit", "Started");
            lock (this.sync)
            {
                Call call = this.GetCall(id, CallState.Connected);
                if (call != null && (string.IsNullOrEmpty(digits) || digits.Any(c => "0123456789*#ABCD".IndexOf(c) < 0)))
                {
                    this.Error("SendDTMFDigit: '" + digits + "' are not touch-tone digits.");
                }
            }
        }

        /// <summary>
        /// Starts recording an answered call. Returns false when the call is not answered.
        /// </summary>
        public bool RecordCall(string callId)
        {
            Logger.LogDebug("RecordCall", "Started");
            lock (this.sync)
            {
                Call call;
                if (!this.calls.TryGetValue(callId ?? string.Empty, out call) || call.State != CallState.Connected)
                {
                    return false;
                }

                call.Recording = true;
                this.Raise(n => n.CallRecordingStarted(new ARSRecordCallStartedEvent() { recordedConnection = call.ConnectionID, isManuallyRecorded = true }));
                return true;
            }
        }

        public void StopRecordCall(string callId)
        {
            Logger.LogDebug("StopRecordCall", "Started");
            lock (this.sync)
            {
                Call call;
                if (this.calls.TryGetValue(callId ?? string.Empty, out call) && call.Recording)
                {
                    call.Recording = false;
                    this.Raise(n => n.CallRecordingStopped(callId));
                }
            }
        }

        private Call PlaceCall(string number)
        {
            if (!this.IsUserLoggedIn)
            {
                this.Error("MakeCall: not logged in.");
                return null;
            }

            Call call = new Call(this.NewId(), number, this.NameOf(number), false);
            if (!IsDialable(number) || number == this.Extension)
            {
                this.Raise(n => n.FailedCall(number, call.ConnectionID, call.Name, Services(CallState.Cleared)));
                return null;
            }

            this.HoldActiveCalls();
            this.calls.Add(call.Id, call);
            this.OffHook();
            this.Raise(n => n.AlertingCall(number, number, call.ConnectionID, new MediaClassComponents(), call.Name, Services(CallState.Alerting), EventCause.NEW_CALL));
            if (call.Name.Length > 0)
            {
                // A user or contact of the data answers after a short ring; any other number rings until it is ended.
                this.After(this.answerAfter, () =>
                {
                    if (this.InState(call.Id, CallState.Alerting))
                    {
                        this.FarEndAnswers(call.Id);
                    }
                });
            }

            return call;
        }

        private void Connect(Call call)
        {
            this.HoldActiveCalls();
            bool wasRinging = call.State == CallState.Ringing;
            call.State = CallState.Connected;
            call.Answered = DateTime.Now;
            if (wasRinging)
            {
                this.OffHook();
            }

            string called = call.Incoming ? this.Extension : call.Number;
            string calling = call.Incoming ? call.Number : this.Extension;
            string calledName = call.Incoming ? this.OwnName : call.Name;
            string callingName = call.Incoming ? call.Name : this.OwnName;
            this.Raise(n => n.ConnectedCall(called, called, calling, call.ConnectionID, new MediaClassComponents(), false, new AdditionalServiceType[0], calledName, callingName, Services(CallState.Connected), EventCause.NEW_CALL));
        }

        private void Hold(Call call)
        {
            call.State = CallState.Held;
            this.Raise(n => n.HeldCall(call.ConnectionID, new MediaClassComponents(), Services(CallState.Held)));
            this.RaiseConferenceHeld(call, true);
        }

        private void Retrieve(Call call)
        {
            this.HoldActiveCalls();
            call.State = CallState.Connected;
            this.Raise(n => n.RetrievedCall(call.ConnectionID, new MediaClassComponents(), Services(CallState.Connected)));
            this.RaiseConferenceHeld(call, false);
        }

        /// <summary>
        /// Ends a call, logs it under the given type and reports ClearedCall; the phone goes on hook with its last call.
        /// </summary>
        private void Clear(Call call, callType logType, EventCause cause)
        {
            this.calls.Remove(call.Id);
            call.State = CallState.Cleared;
            foreach (Conferencce conference in this.conferences.Values.Where(c => c.PrimaryCall == call.Id).ToList())
            {
                this.conferences.Remove(conference.ConnectionId);
            }

            this.Raise(n => n.ClearedCall(call.ConnectionID, Services(CallState.Cleared), cause));
            if (!call.Message.HasValue)
            {
                this.AddCallLogEntry(call.Number, call.Name, logType, call.Answered.HasValue ? (int)(DateTime.Now - call.Answered.Value).TotalSeconds : 0);
            }

            if (this.calls.Count == 0)
            {
                this.Raise(n => n.DeviceOnHook());
                this.RaiseTelephonyPresence();
            }
        }

        private void SetMute(ConnectionID id, bool mute)
        {
            lock (this.sync)
            {
                Call call = this.GetCall(id, CallState.Connected);
                if (call != null && call.Muted != mute)
                {
                    call.Muted = mute;
                    this.Raise(n => n.CallMuted(call.Id, mute));
                }
            }
        }

        private void HoldActiveCalls()
        {
            foreach (Call active in this.calls.Values.Where(c => c.State == CallState.Connected).ToList())
            {
                this.Hold(active);
            }
        }

        private void OffHook()
        {
            if (this.calls.Values.Count(c => c.State != CallState.Ringing) == 1)
            {
                this.Raise(n => n.DeviceOffHook());
                this.RaiseTelephonyPresence();
            }
        }

        /// <summary>
        /// Finds a call of this session, in the given state if one is named; reports an adapter error otherwise.
        /// </summary>
        private Call GetCall(ConnectionID id, CallState? state)
        {
            Call call = null;
            string key = id != null && id.Items != null && id.Items.Length > 0 && id.Items[0] != null ? id.Items[0].ToString() : string.Empty;
            if (!this.calls.TryGetValue(key, out call) || (state.HasValue && call.State != state.Value))
            {
                this.Error("No " + (state.HasValue ? state.Value.ToString().ToLowerInvariant() + " " : string.Empty) + "call " + key + ".");
                return null;
            }

            return call;
        }

        private static bool IsDialable(string number)
        {
            return !string.IsNullOrEmpty(number) && number.All(c => char.IsDigit(c) || c == '*' || c == '#' || c == '+');
        }

        /// <summary>
        /// What the client may do with a call in the given state.
        /// </summary>
        private static CallControlServices Services(CallState state)
        {
            return new CallControlServices()
            {
                answerCall = state == CallState.Ringing,
                holdCall = state == CallState.Connected,
                retrieveCall = state == CallState.Held,
                clearConnection = state != CallState.Cleared,
                singleStepTransfer = state == CallState.Connected || state == CallState.Held,
                consultationCall = state == CallState.Connected
            };
        }

        private string NewId()
        {
            return (++this.nextId).ToString();
        }

        #endregion

        #region Conferences

        /// <summary>
        /// Joins a held and an active call into a conference that goes on under the active call's id.
        /// </summary>
        public void ConferenceCall(ConnectionID heldCall, ConnectionID activeCall)
        {
            Logger.LogDebug("ConferenceCall", "Started");
            lock (this.sync)
            {
                Call held = this.GetCall(heldCall, CallState.Held);
                Call active = this.GetCall(activeCall, CallState.Connected);
                if (held == null || active == null)
                {
                    return;
                }

                Conferencce conference = this.conferences.Values.FirstOrDefault(c => c.PrimaryCall == active.Id || c.PrimaryCall == held.Id);
                if (conference == null)
                {
                    conference = new Conferencce(active.Id, this.NewId(), false, "Conference");
                    conference.Number = this.Extension;
                    conference.CanLockConference = conference.CanMuteParticipants = conference.CanDropParticipants = true;
                    conference.Originator = new Participant() { Extn = this.Extension, Name = this.OwnName, Conference = conference };
                    conference.Participants.Add(conference.Originator);
                    conference.Participants.Add(new Participant() { Extn = active.Number, Name = active.Name, Conference = conference });
                    this.conferences.Add(conference.ConnectionId, conference);
                }
                else if (conference.PrimaryCall == held.Id)
                {
                    Call swap = held;
                    held = active;
                    active = swap;
                }

                conference.Participants.Add(new Participant() { Extn = held.Number, Name = held.Name, Conference = conference });
                this.Clear(held, held.Incoming ? callType.Incoming : callType.Outgoing, EventCause.CONSULT_REPLACED);
                if (active.State == CallState.Held)
                {
                    this.Retrieve(active);
                }

                this.Raise(n => n.ConferencedCall(conference, Services(CallState.Connected)));
            }
        }

        public void ClearConference(Conferencce conference)
        {
            Logger.LogDebug("ClearConference", "Started");
            lock (this.sync)
            {
                Conferencce known = this.FindConference(conference);
                Call call;
                if (known != null && this.calls.TryGetValue(known.PrimaryCall, out call))
                {
                    this.Clear(call, call.Incoming ? callType.Incoming : callType.Outgoing, EventCause.NORMAL_CLEARING);
                }
            }
        }

        public void LockConference(Conferencce conference, bool isLocked)
        {
            Logger.LogDebug("LockConference", "Started");
            lock (this.sync)
            {
                Conferencce known = this.FindConference(conference);
                if (known != null)
                {
                    known.IsLocked = isLocked;
                    this.Raise(n => n.ConferenceLocked(known));
                }
            }
        }

        public void MuteConference(Conferencce conference)
        {
            this.SetConferenceMute(conference, null, true);
        }

        public void UnMuteConference(Conferencce conference)
        {
            this.SetConferenceMute(conference, null, false);
        }

        public void MuteParticipantInConference(Participant participant, Conferencce conference)
        {
            this.SetConferenceMute(conference, participant, true);
        }

        public void UnMuteParticipantInConference(Participant participant, Conferencce conference)
        {
            this.SetConferenceMute(conference, participant, false);
        }

        public void DropParticipantFromConference(Participant participant, Conferencce conference)
        {
            Logger.LogDebug("DropParticipantFromConference", "Started");
            lock (this.sync)
            {
                Conferencce known = this.FindConference(conference);
                Participant party = known == null || participant == null ? null : known.Participants.FirstOrDefault(p => p.Extn == participant.Extn && p != known.Originator);
                if (party != null && !party.IsDropped)
                {
                    party.IsDropped = true;
                    this.Raise(n => n.ConferencedCall(known, Services(CallState.Connected)));
                }
            }
        }

        /// <summary>
        /// Mutes or unmutes one participant, or every participant but the originator when none is named.
        /// </summary>
        private void SetConferenceMute(Conferencce conference, Participant participant, bool mute)
        {
            Logger.LogDebug("SetConferenceMute", "Started");
            lock (this.sync)
            {
                Conferencce known = this.FindConference(conference);
                if (known == null)
                {
                    return;
                }

                foreach (Participant party in known.Participants.Where(p => p != known.Originator && (participant == null || p.Extn == participant.Extn)))
                {
                    party.IsMuted = mute;
                }

                if (participant == null)
                {
                    known.IsMuted = mute;
                }

                this.Raise(n => n.ConferenceParticipantMuted(known, mute));
            }
        }

        private void RaiseConferenceHeld(Call call, bool held)
        {
            foreach (Conferencce conference in this.conferences.Values.Where(c => c.PrimaryCall == call.Id))
            {
                conference.Originator.IsHeld = held;
                this.Raise(n => n.ConferenceParticipantHeld(conference, held));
            }
        }

        private Conferencce FindConference(Conferencce conference)
        {
            Conferencce known = null;
            if (conference == null || !this.conferences.TryGetValue(conference.ConnectionId ?? string.Empty, out known))
            {
                this.Error("No conference " + (conference == null ? string.Empty : conference.ConnectionId) + ".");
            }

            return known;
        }

        #endregion

        #region Call log

        /// <summary>
        /// The call log of the logged-in user, newest first.
        /// </summary>
        public List<callLogEntry> GetCallLogSnapshot()
        {
            Logger.LogDebug("GetCallLogSnapshot", "Started");
            lock (this.sync)
            {
                return this.user == null ? new List<callLogEntry>() : this.user.CallLog.Select(Copy).ToList();
            }
        }

        public void DeleteCallLogs(List<callLogEntry> entries)
        {
            Logger.LogDebug("DeleteCallLogs", "Started");
            lock (this.sync)
            {
                if (this.user != null && entries != null)
                {
                    HashSet<long> ids = new HashSet<long>(entries.Where(e => e != null).Select(e => e.id));
                    this.user.CallLog.RemoveAll(e => ids.Contains(e.id));
                }
            }
        }

        /// <summary>
        /// Logs an ended call. A call of the same type with the same number as the newest entry is counted into it.
        /// </summary>
        private void AddCallLogEntry(string number, string name, callType type, int duration)
        {
            callLogEntry entry = this.user.CallLog.FirstOrDefault();
            if (entry != null && entry.call_type == type && entry.dialback_number == number)
            {
                entry.number_of_calls++;
                entry.call_timestamp = DateTime.Now;
                entry.duration = duration;
            }
            else
            {
                entry = new callLogEntry() { id = ++this.nextId, call_type = type, dialback_number = number, calling_party_name = name, call_timestamp = DateTime.Now, duration = duration, number_of_calls = 1 };
                this.user.CallLog.Insert(0, entry);
            }

            CallLogEvent logEvent = new CallLogEvent() { type = callLogEventType.Entry_Added, entry = Copy(entry) };
            this.Raise(n => n.ReceivedCallLog(logEvent));
        }

        #endregion

        #region Other parties

        /// <summary>
        /// A call from outside rings at the user's phone. Returns its call id.
        /// </summary>
        private string IncomingCallFrom(string number)
        {
            lock (this.sync)
            {
                if (!this.IsUserLoggedIn)
                {
                    return null;
                }

                Call call = new Call(this.NewId(), number, this.NameOf(number), true) { State = CallState.Ringing };
                this.calls.Add(call.Id, call);
                this.Raise(n => n.IncomingCall(number, call.ConnectionID, new MediaClassComponents(), call.Name, Services(CallState.Ringing), EventCause.NEW_CALL));
                this.RaiseTelephonyPresence();
                return call.Id;
            }
        }

        /// <summary>
        /// The called party answers an outgoing call.
        /// </summary>
        private void FarEndAnswers(string callId)
        {
            lock (this.sync)
            {
                Call call = this.GetCall(new ConnectionID() { Items = new object[] { callId } }, CallState.Alerting);
                if (call != null)
                {
                    this.Connect(call);
                }
            }
        }

        /// <summary>
        /// The far party hangs up. An incoming call that was still ringing is logged as unanswered.
        /// </summary>
        private void FarEndClears(string callId)
        {
            lock (this.sync)
            {
                Call call = this.GetCall(new ConnectionID() { Items = new object[] { callId } }, null);
                if (call != null)
                {
                    this.Clear(call, call.State == CallState.Ringing ? callType.Unanswered : (call.Incoming ? callType.Incoming : callType.Outgoing), EventCause.NORMAL_CLEARING);
                }
            }
        }

        /// <summary>
        /// Ends the session from the server's side (another login, the administrator, a failure).
        /// </summary>
        private void ForceLogout(logoutEventReasonCode reason)
        {
            lock (this.sync)
            {
                if (this.IsUserLoggedIn)
                {
                    this.Raise(n => n.UserLoggedOut(reason));
                    this.EndSession();
                }
            }
        }

        /// <summary>
        /// Runs what another party does after the delay, if the session it was planned in still goes on.
        /// </summary>
        private void After(double seconds, Action action)
        {
            string session = this.ClientApplication.SessionId;
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(delay =>
            {
                lock (this.sync)
                {
                    try
                    {
                        if (this.IsUserLoggedIn && this.ClientApplication.SessionId == session)
                        {
                            action();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("After", "Another party's action failed.", ex.ToString());
                    }
                }
            });
        }

        /// <summary>
        /// Whether the call is still there in that state: a party acts only on a call that still waits for it.
        /// </summary>
        private bool InState(string callId, CallState state)
        {
            Call call;
            return callId != null && this.calls.TryGetValue(callId, out call) && call.State == state;
        }

        #endregion

        #region Events

        /// <summary>
        /// Queues a callback for the session's notification; the event thread delivers it.
        /// </summary>
        private void Raise(Action<INotification> callback)
        {
            INotification target = this.notification;
            if (target != null)
            {
                this.events.Add(() => callback(target));
            }
        }

        private void Error(string message)
        {
            Logger.LogError("OnexPAdapter", message);
            this.Raise(n => n.AdapterErrorOccured(new AdapterError(message)));
        }

        private void DeliverEvents()
        {
            foreach (Action callback in this.events.GetConsumingEnumerable())
            {
                try
                {
                    callback();
                }
                catch (Exception ex)
                {
                    Logger.LogError("DeliverEvents", "The client failed on an event.", ex.ToString());
                }
            }
        }

        #endregion

        #region Call

        private enum CallState
        {
            Ringing,
            Alerting,
            Connected,
            Held,
            Cleared
        }

        /// <summary>
        /// One call of the user's phone with one far party.
        /// </summary>
        private class Call
        {
            public Call(string id, string number, string name, bool incoming)
            {
                this.Id = id;
                this.ConnectionID = new ConnectionID() { Items = new object[] { id } };
                this.Number = number;
                this.Name = name;
                this.Incoming = incoming;
                this.State = CallState.Alerting;
            }

            public string Id { get; private set; }

            public ConnectionID ConnectionID { get; private set; }

            public string Number { get; private set; }

            public string Name { get; private set; }

            public bool Incoming { get; private set; }

            public CallState State { get; set; }

            public DateTime? Answered { get; set; }

            public bool Muted { get; set; }

            public bool Recording { get; set; }

            /// <summary>The voice message the call plays, if it is a playback.</summary>
            public long? Message { get; set; }

            /// <summary>Playback position in seconds.</summary>
            public long Position { get; set; }
        }

        #endregion
    }
}
