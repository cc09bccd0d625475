// Stand-in for the call, conference and call-log types of the maker's telephony client library
// (DesktopIntegration.Adapter): the objects the telephony server hands to the client with its events.
namespace DesktopIntegration.Adapter
{
    using System;
    using System.Collections.Generic;
    using InterfaceClassLibrary;

    #region Calls

    /// <summary>
    /// Names one call on the server. Items[0] is the call id (a string).
    /// </summary>
    public class ConnectionID
    {
        public object[] Items { get; set; }
    }

    /// <summary>
    /// What the client may do with a call in its present state.
    /// </summary>
    public class CallControlServices
    {
        public bool answerCall { get; set; }

        public bool holdCall { get; set; }

        public bool retrieveCall { get; set; }

        public bool clearConnection { get; set; }

        public bool singleStepTransfer { get; set; }

        public bool consultationCall { get; set; }
    }

    /// <summary>
    /// Why the server raised a call event.
    /// </summary>
    public enum EventCause
    {
        NEW_CALL,
        NORMAL_CLEARING,
        CALLING_PARTY_CONSULTING,
        CONSULT_REPLACED,
        EV_WO_FAILED
    }

    /// <summary>
    /// The media of a call (voice only here).
    /// </summary>
    public class MediaClassComponents
    {
    }

    /// <summary>
    /// A further service offered on a call.
    /// </summary>
    public class AdditionalServiceType
    {
    }

    /// <summary>
    /// A device (phone) of the server.
    /// </summary>
    public class DeviceID
    {
    }

    /// <summary>
    /// State of one device, as the server reports it in a snapshot.
    /// </summary>
    public class SnapshotDeviceResponseInfo
    {
    }

    /// <summary>
    /// Sent when the server starts recording a call.
    /// </summary>
    public class ARSRecordCallStartedEvent
    {
        public ConnectionID recordedConnection { get; set; }

        public bool isManuallyRecorded { get; set; }
    }

    #endregion

    #region Conferences

    /// <summary>
    /// A conference on the server.
    /// </summary>
    public class Conferencce
    {
        /// <summary>
        /// Names a conference: the call it grew from, its conference call id, whether it is locked and its name.
        /// </summary>
        public Conferencce(string primaryCall, string connectionId, bool isLocked, string name)
        {
            this.PrimaryCall = primaryCall;
            this.ConnectionId = connectionId;
            this.IsLocked = isLocked;
            this.Name = name;
            this.Participants = new List<Participant>();
        }

        public string PrimaryCall { get; set; }

        public string ConnectionId { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public Participant Originator { get; set; }

        public List<Participant> Participants { get; set; }

        public bool IsLocked { get; set; }

        public bool IsMuted { get; set; }

        public bool CanLockConference { get; set; }

        public bool CanMuteParticipants { get; set; }

        public bool CanDropParticipants { get; set; }
    }

    /// <summary>
    /// One party of a conference.
    /// </summary>
    public class Participant
    {
        public string Extn { get; set; }

        public string Name { get; set; }

        public Conferencce Conference { get; set; }

        public bool IsDropped { get; set; }

        public bool IsHeld { get; set; }

        public bool IsMuted { get; set; }

        public bool IsActiveSpeaker { get; set; }
    }

    #endregion

    #region Call log

    /// <summary>
    /// One call-log entry: calls of one type with one number, counted.
    /// </summary>
    public class callLogEntry
    {
        public long id { get; set; }

        public callType call_type { get; set; }

        public string dialback_number { get; set; }

        public string calling_party_name { get; set; }

        public DateTime call_timestamp { get; set; }

        /// <summary>Duration in seconds.</summary>
        public int duration { get; set; }

        public int number_of_calls { get; set; }
    }

    /// <summary>
    /// Kind of a call-log event.
    /// </summary>
    public enum callLogEventType
    {
        System_Synchronization_Data,
        Entry_Added
    }

    /// <summary>
    /// Sent when the call log changes.
    /// </summary>
    public class CallLogEvent
    {
        public callLogEventType type { get; set; }

        public callLogEntry entry { get; set; }
    }

    #endregion
}
