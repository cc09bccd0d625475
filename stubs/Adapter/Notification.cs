// Stand-in for the session and callback types of the maker's telephony client library
// (DesktopIntegration.Adapter): the login configuration and the INotification interface through which
// the telephony server reports its events to the client.
namespace DesktopIntegration.Adapter
{
    using System.Collections.Generic;

    #region Session

    /// <summary>
    /// What the client logs in with. extn, HTTPSPort and haConfig are filled in by the server at login.
    /// </summary>
    public class ClientConfig
    {
        public string server { get; set; }

        public string port { get; set; }

        public string localPort { get; set; }

        public bool UseSecureModeforCommunication { get; set; }

        public string uName { get; set; }

        public string password { get; set; }

        public string applicationID { get; set; }

        public string appVersion { get; set; }

        public bool RobustLoggingEnabled { get; set; }

        public string extn { get; set; }

        public string HTTPSPort { get; set; }

        public HAConfig haConfig { get; set; }
    }

    /// <summary>
    /// The server pair of a resilient (high-availability) installation.
    /// </summary>
    public class HAConfig
    {
        public string primaryServer { get; set; }

        public string secondaryServer { get; set; }
    }

    /// <summary>
    /// The client's session on the server.
    /// </summary>
    public class ClientApplication
    {
        public string SessionId { get; set; }

        public ClientConfig Config { get; set; }
    }

    /// <summary>
    /// An error the server reports for a request of the client.
    /// </summary>
    public class AdapterError
    {
        public AdapterError(string message)
        {
            this.Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// Why the server ended the session. The two naming styles come from two library generations.
    /// </summary>
    public enum logoutEventReasonCode
    {
        Logout_UnSet,
        Logout_User_Logout,
        Logout_Forced_Logout,
        Logout_Admin_Logout,
        Logout_Invalid_SoftPhone,
        LOGOUT_EVENT_SYSTEM_OUT_OF_SERVICE,
        LOGOUT_EVENT_HTTPS_SERVER_CONNECTION_LOST
    }

    /// <summary>
    /// Why the server asks the client to log out.
    /// </summary>
    public enum OpenApiErrorCode
    {
        INVALID_CLIENT_SESSION_ID
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Receives the server's events. The client hands its implementation to OnexPAdapter.Login; the adapter
    /// calls it on a thread of its own. Holds the members both client generations implement.
    /// </summary>
    public interface INotification
    {
        string SessionId { get; set; }

        ClientConfig Config { get; set; }

        void Notify(string sData);

        void Notify(string sTitle, string sData);

        void ConfigurationReceived();

        void AdapterErrorOccured(AdapterError error);

        void UserLoggedOut(logoutEventReasonCode code);

        void ServerLinkDown();

        void ServerLinkUp();

        void ServerRestart();

        void SystemOutOfService(EventCause cause);

        void SystemBackInService(EventCause cause);

        void DeviceOffHook();

        void DeviceOnHook();

        void SnapshotDataReceived(List<SnapshotDeviceResponseInfo> snapshots);

        void IncomingCall(string number, ConnectionID id, MediaClassComponents mt, string callingPartyName, CallControlServices operationsPermitted, EventCause eventCause);

        void AlertingCall(string calledNumber, string alertingNumber, ConnectionID id, MediaClassComponents mt, string calledPartyName, CallControlServices operationsPermitted, EventCause eventCause);

        void ConnectedCall(string calledNumber, string connectedNumber, string callingNumber, ConnectionID id, MediaClassComponents mt, bool bHeld, AdditionalServiceType[] arServices, string connectedPartyName, string callingPartyName, CallControlServices operationsPermitted, EventCause eventCause);

        void CallInformationReceived(string calledNumber, string calledPartyName, string callingNumber, string callingPartyName, ConnectionID id, CallControlServices allowedServices, AdditionalServiceType[] arServices);

        void HeldCall(ConnectionID id, MediaClassComponents mt, CallControlServices operationsPermitted);

        void RetrievedCall(ConnectionID id, MediaClassComponents mt, CallControlServices operationsPermitted);

        void ClearedCall(ConnectionID id, CallControlServices operationsPermitted, EventCause cause);

        void FailedCall(string number, ConnectionID id, string failingPartyName, CallControlServices operationsPermitted);

        void ConsultedCall(string originalCallId, string consultedCallId, string consulter, string consultee, CallControlServices operationsPermitted);

        void CallParked(string connectionId, int parkedInSlot);

        void CallUnParked(string calledNumber, string connectedNumber, string callingNumber, ConnectionID id, MediaClassComponents mt, bool bHeld, AdditionalServiceType[] arServices, string connectedPartyName, string callingPartyName, CallControlServices operationsPermitted);

        void CallMuted(string callId, bool isMuteOn);

        void CallRecordingStarted(ARSRecordCallStartedEvent callRecording);

        void CallRecordingStopped(string callId);

        void ConferencedCall(Conferencce conference, CallControlServices operationsPermitted);

        void ConferenceLocked(Conferencce conference);

        void ConferenceParticipantMuted(Conferencce conference, bool isMuteOn);

        void ConferenceParticipantHeld(Conferencce conference, bool isHeld);

        void ConferenceActiveSpeaker(Conferencce conference);

        void ReceivedCallLog(CallLogEvent eventEntry);

        void VoiceMessageSnapshotReceived(List<AVMsnapshotData> avmList);

        void VoiceMessageStateChanged(long messageId, voicemailStates newState);

        void GreetingsSnapshotReceived(List<AVMGreetingSnapshotData> greetings);

        void VoicemailConfigReceived(AVMGetVoicemailConfigEvent voicemailConfig);

        void AVMVoicemailStatusChanged(AVMVoicemailStatusEvent voicemailStatus);

        void DirectoryUpdated(directoryEvent updateData);

        void DirectoryGroupChanged(directoryGroupChangeEvent groupData);

        void ContactXMPPPresenceChange(List<PresenceState> states);

        void ContactTelephonyPresenceChange(telephonyPresenceEvent presenceStateData);

        void DoNotDisturbSelfPresence(bool donotDisturb);

        void PhotoChange(PhotoChangedEvent photoChanged);

        void IMReceived(string message, string fromUser);

        void IMToSend(string to, string strMessage, string from);

        void UserConfigDataChanged(UserConfigDataChangedEvent userProfileData);

        void IPOConfigDataChanged(IPOConfigDataChangedEvent configData);
    }

    #endregion
}
