// Stand-in for the directory, presence, voicemail and settings types of the maker's telephony client
// library (DesktopIntegration.Adapter): the objects the telephony server keeps for a user.
namespace DesktopIntegration.Adapter
{
    using System.Collections.Generic;

    #region Directory

    /// <summary>
    /// Kind of a directory contact. The library generations used different names for the same kinds;
    /// each name is kept, and names of one kind share one value.
    /// </summary>
    public enum ContactType
    {
        SYSTEM_CONTACT,
        PERSONAL_CONTACT,
        PRIMARY,
        BUSINESS,
        userContact,
        Corporate = SYSTEM_CONTACT,
        Personal = PERSONAL_CONTACT
    }

    /// <summary>
    /// A contact of the system directory or of the user's personal directory.
    /// </summary>
    public class directoryContact
    {
        public int id { get; set; }

        public int personalId { get; set; }

        public ContactType contactType { get; set; }

        /// <summary>The user name of a system user.</summary>
        public string data { get; set; }

        public string sysJID { get; set; }

        public string[] xmppIds { get; set; }

        public string firstName { get; set; }

        public string lastName { get; set; }

        public string primaryPhone { get; set; }

        public string workPhone { get; set; }

        public string homePhone { get; set; }

        public string mobilePhone { get; set; }

        public string otherPhone { get; set; }

        public string workEmail { get; set; }

        public string personalEmail { get; set; }

        public string otherEmail { get; set; }

        public directoryContactGroup[] groups { get; set; }

        public TelephonyPresence telephonyPresence { get; set; }
    }

    /// <summary>
    /// A group of contacts.
    /// </summary>
    public class directoryContactGroup
    {
        public long groupID { get; set; }

        public string groupName { get; set; }
    }

    /// <summary>
    /// A personal contact the client adds or changes.
    /// </summary>
    public class personalDirectoryContact
    {
        public directoryContact contact { get; set; }
    }

    /// <summary>
    /// A personal group the client adds or changes.
    /// </summary>
    public class personalDirectoryGroup
    {
        public directoryContactGroup group { get; set; }
    }

    /// <summary>
    /// A contact of another directory (e.g. Outlook) offered for upload.
    /// </summary>
    public class externalDirectoryContact
    {
        public ContactType contactType { get; set; }

        public string firstName { get; set; }

        public string workEmail { get; set; }

        public string homeEmail { get; set; }

        public string otherEmail { get; set; }

        public string workPhone { get; set; }

        public string mobilePhone { get; set; }

        public string otherPhone { get; set; }
    }

    /// <summary>
    /// A list of external contacts.
    /// </summary>
    public class externalDirectoryContacts
    {
        public externalDirectoryContact[] list { get; set; }
    }

    /// <summary>
    /// Sent when contacts of the directory change.
    /// </summary>
    public class directoryEvent
    {
    }

    /// <summary>
    /// Kind of a change to the directory.
    /// </summary>
    public enum ChangeType
    {
        Add,
        Delete,
        Change
    }

    /// <summary>
    /// Sent when personal groups change.
    /// </summary>
    public class directoryGroupChangeEvent
    {
        public directoryContactGroup[] groups { get; set; }

        public ChangeType groupTypeChanged { get; set; }
    }

    /// <summary>
    /// Sent when the photo of a contact changes.
    /// </summary>
    public class PhotoChangedEvent
    {
        public string jid { get; set; }
    }

    #endregion

    #region Presence

    /// <summary>
    /// Instant-messaging presence of one user.
    /// </summary>
    public class PresenceState
    {
        public string jid { get; set; }

        public PresenceMode mode { get; set; }

        public PresenceType type { get; set; }

        public string status { get; set; }

        public bool sharedPresence { get; set; }
    }

    /// <summary>
    /// Presence mode; UNDEFINED means available.
    /// </summary>
    public enum PresenceMode
    {
        UNDEFINED,
        AWAY,
        DND,
        INVISIBLE
    }

    /// <summary>
    /// Presence type; NONE means online.
    /// </summary>
    public enum PresenceType
    {
        NONE,
        UNAVAILABLE,
        UNINIT
    }

    /// <summary>
    /// Telephony presence of one phone.
    /// </summary>
    public class TelephonyPresence
    {
        public string forDevice { get; set; }

        public bool stateUnknown { get; set; }

        public bool online { get; set; }

        public bool inservice { get; set; }

        public bool onhook { get; set; }

        public bool ringing { get; set; }

        public bool dndon { get; set; }

        public bool fwdon { get; set; }

        public string fwdTo { get; set; }
    }

    /// <summary>
    /// Sent when the telephony presence of a phone changes.
    /// </summary>
    public class telephonyPresenceEvent
    {
        public TelephonyPresence telephonyPresence { get; set; }
    }

    #endregion

    #region Voicemail

    /// <summary>
    /// State of a voice message. unread is the older name of UNREAD.
    /// </summary>
    public enum voicemailStates
    {
        UNREAD,
        READ,
        READ_AND_UNREAD,
        unread = UNREAD
    }

    /// <summary>
    /// State of the voicemail server.
    /// </summary>
    public enum voicemailStatus
    {
        ONLINE,
        OFFLINE
    }

    /// <summary>
    /// One voice message.
    /// </summary>
    public class AVMsnapshotData
    {
        public long messageId { get; set; }

        public voicemailStates newState { get; set; }

        public SenderDevice senderDevice { get; set; }

        public string senderName { get; set; }

        /// <summary>Local time packed one byte each: year - 2000 (bits 32-39), month, day, hour, minute (bits 0-7).</summary>
        public long dateTime { get; set; }

        /// <summary>Length in seconds.</summary>
        public long length { get; set; }
    }

    /// <summary>
    /// The number a voice message came from.
    /// </summary>
    public class SenderDevice
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// One recorded greeting.
    /// </summary>
    public class AVMGreetingSnapshotData
    {
        public string greetingId { get; set; }

        public string greetingName { get; set; }
    }

    /// <summary>
    /// How voice messages are sent on by e-mail.
    /// </summary>
    public enum VoicemailEmailModeType
    {
        NONE,
        FORWARD,
        COPY,
        ALERT
    }

    /// <summary>
    /// The user's voicemail configuration.
    /// </summary>
    public class AVMGetVoicemailConfigEvent
    {
        public VoicemailEmailModeType voicemailEmailMode { get; set; }
    }

    /// <summary>
    /// Sent when the voicemail server goes on or off line.
    /// </summary>
    public class AVMVoicemailStatusEvent
    {
        public voicemailStatus voicemailStatus { get; set; }

        public bool embaddedVMMode { get; set; }
    }

    #endregion

    #region Settings and profiles

    /// <summary>
    /// The user's profiles.
    /// </summary>
    public class UserProfiles
    {
        public UserProfileSettings[] UserProfileSettings { get; set; }
    }

    /// <summary>
    /// One profile (forwarding, twinning, telecommuter, voicemail). A ...Specified flag marks a value the client sets.
    /// </summary>
    public class UserProfileSettings
    {
        public string profileName { get; set; }

        public bool active { get; set; }

        public bool activeSpecified { get; set; }

        public int activeGreetingId { get; set; }

        public bool activeGreetingIdSpecified { get; set; }

        public bool callPickupEnabled { get; set; }

        public bool callPickupEnabledSpecified { get; set; }

        public UserProfileSettingsMobilityMode mobilityMode { get; set; }

        public bool mobilityModeSpecified { get; set; }

        public bool forwardingEnabled { get; set; }

        public bool forwardingEnabledSpecified { get; set; }

        public string forwardingNumber { get; set; }

        public UserProfileSettingsForwardingType forwardingType { get; set; }

        public bool forwardingTypeSpecified { get; set; }

        public bool mobileTwinningEnabled { get; set; }

        public bool mobileTwinningEnabledSpecified { get; set; }

        public string mobileTwinningNumber { get; set; }

        public bool telecommuterEnabled { get; set; }

        public bool telecommuterEnabledSpecified { get; set; }

        public bool telecommuterContinuous { get; set; }

        public bool telecommuterContinuousSpecified { get; set; }

        public string telecommuterNumber { get; set; }

        public bool voicemailOn { get; set; }

        public bool voicemailCallMeBackOn { get; set; }

        public bool voicemailEmailOn { get; set; }

        public bool voicemailEmailOnSpecified { get; set; }

        public UserProfileSettingsVoicemailEmailMode voicemailEmailMode { get; set; }

        public bool voicemailEmailModeSpecified { get; set; }

        public bool voiceMailOnPhone { get; set; }

        public bool voiceMailOnPhoneSpecified { get; set; }

        public bool voicemailOutcallingEnabled { get; set; }

        public bool voicemailOutcallingEnabledSpecified { get; set; }

        public string voicemailOutcallingNumber { get; set; }

        public bool voicemailRingbackOn { get; set; }

        public bool voicemailRingbackOnSpecified { get; set; }
    }

    public enum UserProfileSettingsMobilityMode
    {
        GALDEVIA_VOIP,
        FIXED
    }

    public enum UserProfileSettingsForwardingType
    {
        UNCONDITIONAL,
        BUSYOREXTERNALNOANSWER
    }

    public enum UserProfileSettingsVoicemailEmailMode
    {
        NONE,
        FORWARD,
        COPY,
        ALERT
    }

    /// <summary>
    /// What the administrator allows the user.
    /// </summary>
    public class UserConfigSettings
    {
        public bool oneXTelecommuterEnabled { get; set; }
    }

    /// <summary>
    /// Sent when the administrator changes the user's configuration.
    /// </summary>
    public class UserConfigDataChangedEvent
    {
    }

    /// <summary>
    /// Sent when configuration data of the phone system changes.
    /// </summary>
    public class IPOConfigDataChangedEvent
    {
        public IPOConfigDataChangeEntry[] IPOConfigDataChangeEntry { get; set; }
    }

    public class IPOConfigDataChangeEntry
    {
        public IPOConfigurationDataType ipoConfigurationDataType { get; set; }
    }

    public enum IPOConfigurationDataType
    {
        IPO_Config_Data_Sip_Password
    }

    /// <summary>
    /// The user's web-conference settings.
    /// </summary>
    public class WebConferenceConfigurationSettings
    {
        public string adminMeetingUrl { get; set; }
    }

    /// <summary>
    /// Scheduled conferences (not kept by this stand-in; the types carry the events' shape only).
    /// </summary>
    public class GetScheduledConferenceSnapshotEvent
    {
    }

    public class ScheduledConferenceEvent
    {
    }

    /// <summary>
    /// The password rules of the user's account.
    /// </summary>
    public class SecuritySettings
    {
        public IpoUserSecurity IpoUser { get; set; }
    }

    public class IpoUserSecurity
    {
        /// <summary>How many character classes (lower, upper, digit, other) a password must mix.</summary>
        public int MinPasswordComplexity { get; set; }

        public int MinPasswordLength { get; set; }

        public int MaxPasswordLength { get; set; }
    }

    /// <summary>
    /// Answer to a password change. StatusCode 0 is success; otherwise PasswordChangeInfo.code says why.
    /// </summary>
    public class UserPasswordChangeResponse
    {
        public int StatusCode { get; set; }

        public PasswordChangeInfo PasswordChangeInfo { get; set; }
    }

    public class PasswordChangeInfo
    {
        public int code { get; set; }
    }

    #endregion
}
