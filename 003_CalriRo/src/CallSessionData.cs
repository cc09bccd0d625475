/*
 * Holds the state of one call, such as identity, line appearance, media, hold, mute, conference,
 * consultation and recording flags, and permitted call-control services. It has no logic, so every
 * field is public and mutable by any holder.
 */
using GaldeviaPhoneLib;

namespace CalriRo
{
    public class CallSessionData
    {
        /// <summary>
        /// Starts at -1 rather than 0 until a caller assigns a contact.
        /// </summary>
        public int contactId = -1;
        public string name = "";
        public string address = "";
        public CallDirection direction = CallDirection.OUTGOING;
        /// <summary>
        /// Also -1 until a line appearance is assigned.
        /// </summary>
        public int lineAppearanceId = -1;
        public string lineAppearanceOwner = "";
        public string lineAppearanceOwnerLabel = "";
        public MediaType mediatype = MediaType.audio;
        public ConnectionID connectionId;
        public bool held;
        public ConnectionID conferenceId;
        public bool remoteSession;
        public bool video;
        public bool videoAccepted;
        public bool videoRestartable;
        public bool isFocus;
        public bool isMuted;
        public bool isConferenceMuted;
        public bool isConsultationCall;
        public ConnectionID OriginalCallInConsult { get; set; }
        public CallControlServices servicesPermitted;
        public bool isCallBack;
        public bool isAnswered;
        public bool isCallBeingRecorded;
        public bool canRecordCall;
        public bool isWaitingForLine;
    }
}
