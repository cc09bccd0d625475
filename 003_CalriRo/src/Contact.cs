/*
 * Wraps a directory contact for display and binding: it builds the full name, keeps one XMPP
 * presence per XMPP id, and maps the directory's telephony flags to a single telephony presence
 * state. Both constructors run the same setup, and either may register the instance as the
 * logged-in user's own contact through the UserControlMain singleton. The second constructor can
 * also fetch live presence and copy the avatar from a matching system contact. Setters raise
 * PropertyChanged only after construction has finished, because the initialized flag is set last.
 * XMPPPresenceStates combines the telephony and XMPP states into one multi-line text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CalriRo
{
    public class Contact : INotifyPropertyChanged
    {
        /// <summary>
        /// The four flag bits are combined by getStateBitMask into a value from 0x00 to 0x0F, which
        /// SetContactTelephonyPresence then maps to a state.
        /// </summary>
        private static int OFFHOOK_FLAG = 0X01;
        private static int FWD_FLAG = 0X02;
        private static int DND_FLAG = 0X04;
        private static int IM_ONLINE_FLAG = 0X08;

        private directoryContact _dirContact;
        private XMPPPresenceState _XMPPPresence;
        private TelehonyPresenceState _systemPresence;
        private string _fullName;
        private string _teleStatus = string.Empty;
        /// <summary>
        /// Stays false for the whole constructor and gates OnPropertyChanged, so no change events
        /// fire before the object is fully built.
        /// </summary>
        private bool initialized;
        private bool _isEmailParticipant;
        private string _XMPPStatusMsg;
        private Dictionary<string, XMPPPresenceState> _xmppPresenceStates;

        private bool _hidden;

        private Uri _avatarURI;

        /// <summary>
        /// Builds the presence bitmask by OR-ing one bit per true argument; for example, off hook
        /// and do not disturb give 0x01 | 0x04 = 0x05.
        /// </summary>
        private int getStateBitMask(bool offhook, bool fwd, bool dnd, bool online)
        {
            int result = 0;
            if (fwd)
            {
                result |= FWD_FLAG;
            }
            if (dnd)
            {
                result |= DND_FLAG;
            }
            if (offhook)
            {
                result |= OFFHOOK_FLAG;
            }
            if (online)
            {
                result |= IM_ONLINE_FLAG;
            }

            return result;
        }

        /// <summary>
        /// A new CallHistory is built on every read, which rescans both logs each time, so repeated
        /// reads cost a full scan each.
        /// </summary>
        public CallHistory RecentCommunication
        {
            get
            {
                return new CallHistory(this.DirectoryContact);
            }
        }

        /// <summary>
        /// Holds a suffix that starts with ", ", such as the forwarded label and target, so that it
        /// can be appended straight after the telephony state text.
        /// </summary>
        public string TelephonyStatus
        {
            get
            {
                return _teleStatus;
            }
            set
            {
                _teleStatus = value;
                OnPropertyChanged("TelephonyStatus");
            }
        }

        /// <summary>
        /// ignorePresence is not read in this constructor. doNotSetSelfPresence stops the logged-in
        /// user's presence from being pushed from this contact.
        /// </summary>
        public Contact(directoryContact contact, bool ignorePresence = true, bool doNotSetSelfPresence = false)
        {
            // Must be assigned first, because every later step reads the contact through
            // _dirContact or DirectoryContact.
            this._dirContact = contact;
            _xmppPresenceStates = new Dictionary<string, XMPPPresenceState>();

            if (!string.IsNullOrEmpty(this._dirContact.firstName))
            {
                _fullName = this._dirContact.firstName;
            }
            else
            {
                _fullName = "";
            }
            // The full name is first and last name joined by one space, or whichever is non-empty,
            // or "" when both are empty.
            if (!string.IsNullOrEmpty(this._dirContact.lastName))
            {
                if (!string.IsNullOrEmpty(_fullName))
                {
                    _fullName = _fullName + " " + this._dirContact.lastName;
                }
                else
                {
                    _fullName = this._dirContact.lastName;
                }
            }

            _XMPPPresence = XMPPPresenceState.UNKNOWN;
            _systemPresence = TelehonyPresenceState.UNKNOWN;

            // Every XMPP id starts as UNKNOWN; a repeated id makes Dictionary.Add throw, and
            // because this runs outside the try block the constructor fails.
            if (contact.xmppIds != null)
            {
                foreach (string XMPPId in contact.xmppIds)
                {
                    _xmppPresenceStates.Add(XMPPId, XMPPPresenceState.UNKNOWN);
                }
            }

            // A missing presence record or one flagged stateUnknown leaves the state UNKNOWN;
            // otherwise the state comes from the flag mapping, and forwarding also sets the status
            // suffix, with the target number in parentheses when one is given.
            if (this._dirContact.telephonyPresence != null && !this._dirContact.telephonyPresence.stateUnknown)
            {
                _systemPresence = SetContactTelephonyPresence(this._dirContact.telephonyPresence);
                if (this._dirContact.telephonyPresence.fwdon)
                {
                    if (!string.IsNullOrEmpty(this._dirContact.telephonyPresence.fwdTo))
                    {
                        _teleStatus = ", " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyForwarded"].ToString() + " (" + this._dirContact.telephonyPresence.fwdTo + ")";
                    }
                    else
                    {
                        _teleStatus = ", " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyForwarded"].ToString();
                    }
                }
            }
            else
            {
                 _systemPresence = TelehonyPresenceState.UNKNOWN;
            }

            try
            {
                // The generic avatar is set before the self-presence check, so an exception in
                // that check still leaves this constructor with an avatar.
                this._avatarURI = new Uri("pack://application:,,,/CalriRo;component/Images/avatar_generic.png");

                // The contact is treated as the logged-in user when it is a PRIMARY contact whose
                // work phone equals the configured extension and whose data is either empty or
                // equals the configured user name; doNotSetSelfPresence skips this step entirely.
                if (!doNotSetSelfPresence && this.DirectoryContact.contactType == ContactType.PRIMARY)
                {
                    if (UserControlMain.GetInstance().client.Config.extn == this.DirectoryContact.workPhone)
                    {
                        if (!string.IsNullOrEmpty(this.DirectoryContact.data))
                        {
                            if (UserControlMain.GetInstance().client.Config.uName == this.DirectoryContact.data)
                            {
                                UserControlMain.GetInstance().SetLoggedInUserPresenceStates(this);
                            }
                        }
                        else
                        {
                            UserControlMain.GetInstance().SetLoggedInUserPresenceStates(this);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("Contact", "Error while setting logged in user's presence", new object[] { "EXCEPTION:" + ex.ToString() });
            }

            this.initialized = true;
        }

        /// <summary>
        /// Because C# prefers an overload that needs no omitted optional arguments, a call of the
        /// form new Contact(contact, true) reaches this constructor, while new Contact(contact)
        /// reaches the one above.
        /// </summary>
        public Contact(directoryContact contact, bool getPresence)
        {
            Initialize(contact);
            // Retrieves presence and avatar url if getPresence flag is set.
            try
            {
                if (getPresence)
                {
                    // Live presence is requested first, and then the avatar is copied from the
                    // first system contact with the same sysJID; when there is no match the
                    // generic avatar from Initialize stays. Because initialized is already true
                    // here, setting AvatarURI raises PropertyChanged.
                    UserControlMain.GetInstance().DirectoryService.GetPresenceForNewContact(this);
                    foreach (Contact con in UserControlMain.GetInstance().DirectoryService.SystemContacts)
                    {
                        if (con.DirectoryContact.sysJID == contact.sysJID)
                        {
                            this.AvatarURI = con.AvatarURI;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("Contact", "Error while updating xmpp presence and avatar uri", new object[] { "EXCEPTION:" + ex.ToString() });
            }
        }

        /// <summary>
        /// Runs the same setup as the first constructor with self-presence always checked, but here
        /// the generic avatar is assigned after that check, so an exception in the check leaves
        /// AvatarURI null.
        /// </summary>
        private void Initialize(directoryContact contact)
        {
            this._dirContact = contact;
            _xmppPresenceStates = new Dictionary<string, XMPPPresenceState>();

            if (!string.IsNullOrEmpty(this._dirContact.firstName))
            {
                _fullName = this._dirContact.firstName;
            }
            else
            {
                _fullName = "";
            }
            if (!string.IsNullOrEmpty(this._dirContact.lastName))
            {
                if (!string.IsNullOrEmpty(_fullName))
                {
                    _fullName = _fullName + " " + this._dirContact.lastName;
                }
                else
                {
                    _fullName = this._dirContact.lastName;
                }
            }

            _XMPPPresence = XMPPPresenceState.UNKNOWN;
            _systemPresence = TelehonyPresenceState.UNKNOWN;

            if (contact.xmppIds != null)
            {
                foreach (string XMPPId in contact.xmppIds)
                {
                    _xmppPresenceStates.Add(XMPPId, XMPPPresenceState.UNKNOWN);
                }
            }

            if (this._dirContact.telephonyPresence != null && !this._dirContact.telephonyPresence.stateUnknown)
            {
                _systemPresence = SetContactTelephonyPresence(this._dirContact.telephonyPresence);
                if (this._dirContact.telephonyPresence.fwdon)
                {
                    if (!string.IsNullOrEmpty(this._dirContact.telephonyPresence.fwdTo))
                    {
                        _teleStatus = ", " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyForwarded"].ToString() + " (" + this._dirContact.telephonyPresence.fwdTo + ")";
                    }
                    else
                    {
                        _teleStatus = ", " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyForwarded"].ToString();
                    }
                }
            }
            else
            {
                _systemPresence = TelehonyPresenceState.UNKNOWN;
            }

            try
            {
                if (this.DirectoryContact.contactType == ContactType.PRIMARY)
                {
                    if (UserControlMain.GetInstance().client.Config.extn == this.DirectoryContact.workPhone)
                    {
                        if (!string.IsNullOrEmpty(this.DirectoryContact.data))
                        {
                            if (UserControlMain.GetInstance().client.Config.uName == this.DirectoryContact.data)
                            {
                                UserControlMain.GetInstance().SetLoggedInUserPresenceStates(this);
                            }
                        }
                        else
                        {
                            UserControlMain.GetInstance().SetLoggedInUserPresenceStates(this);
                        }
                    }
                }
                this._avatarURI = new Uri("pack://application:,,,/CalriRo;component/Images/avatar_generic.png");
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("Contact", "Error while updating self presence.", new object[] { "EXCEPTION:" + ex.ToString() });
            }

            this.initialized = true;
        }

        /// <summary>
        /// Maps the directory presence to one state. A line that is out of service and on hook
        /// overrides the flags with 0x100 if a forward target exists, or 0xFF if not; otherwise
        /// ringing overrides them with 0xFE. For example, off hook false, fwdon true and online
        /// true give 0x02 | 0x08 = 0x0A, which is AVAILABLE.
        /// </summary>
        public TelehonyPresenceState SetContactTelephonyPresence(TelephonyPresence presence)
        {
            string forwardNumber = string.Empty;
            if (presence.fwdon && !string.IsNullOrEmpty(presence.fwdTo))
            {
                forwardNumber = presence.fwdTo;
            }

            int rawPresence = getStateBitMask(!presence.onhook, presence.fwdon, presence.dndon, presence.online);
            if (!presence.inservice && presence.onhook)
            {
                // forwardNumber starts as string.Empty and is only replaced by a non-empty fwdTo,
                // so the length test is what decides between the two logged-off codes.
                if (forwardNumber != null && forwardNumber.Length > 0)
                {
                    rawPresence = 0x100;
                }
                else
                {
                    rawPresence = 0xFF;
                }
            }
            else if (presence.ringing)
            {
                rawPresence = 0xFE;
            }

            // In the 0x00 to 0x0F range the offhook bit always gives BUSY; without it, the DND bit
            // gives OFFLINE, and anything else gives AVAILABLE. The online and forward bits never
            // change the result.
            switch (rawPresence)
            {
                case 0X00: //"good");
                     return TelehonyPresenceState.AVAILABLE;

                case 0X01: // "offHook");
                    return TelehonyPresenceState.BUSY;

                case 0X02: // "uCFwd");
                    return TelehonyPresenceState.AVAILABLE;

                case 0X03: // "offhookCFwd");
                    return TelehonyPresenceState.BUSY;

                case 0X04: // "dND");
                    return TelehonyPresenceState.OFFLINE;

                case 0X05: // "dND_offhook");
                    return TelehonyPresenceState.BUSY;

                case 0X06: // "dND_CFwd");
                    return TelehonyPresenceState.OFFLINE;

                case 0X07: // "offhook_dnd_cfdwd");
                    return TelehonyPresenceState.BUSY;

                case 0X08: // "lync");
                    return TelehonyPresenceState.AVAILABLE;

                case 0X09: // "lync_offhook");
                    return TelehonyPresenceState.BUSY;

                case 0X0A: // "lync_cfwd");
                    return TelehonyPresenceState.AVAILABLE;

                case 0X0B:// "offhook_lync_cfdwd":
                    return TelehonyPresenceState.BUSY;

                case 0X0C:// "lync_dnd":
                    return TelehonyPresenceState.OFFLINE;

                case 0X0D: // "lync_dnd_offhook":
                    return TelehonyPresenceState.BUSY;

                case 0X0E: // "lync_dnd_cfdwd":
                    return TelehonyPresenceState.OFFLINE;

                case 0X0F: // "lync_offhook_dnd_cfdwd":
                    return TelehonyPresenceState.BUSY;

                case 0XFE: // ringing
                    return TelehonyPresenceState.RINGING;

                case 0XFF: // logged off
                    return TelehonyPresenceState.LOGGEDOFF; 

                case 0X100: // forwarded logged off
                    return TelehonyPresenceState.LOGGEDOFF;

                default:
                    return TelehonyPresenceState.UNKNOWN;
            }
        }

        #region Properties

        /// <summary>
        /// To support telephony status
        /// </summary>
        public string XMPPPresenceStates
        {
            // Builds multi-line text: the first line is the name, the telephony label and any
            // status suffix, and then one line follows for each XMPP id with its label. The XMPP
            // DND state reuses the telephony busy label, and the XMPP OFFLINE state reuses the
            // logged-off label.
            get
            {
                string presenceText = string.Empty;
                if (this._systemPresence == TelehonyPresenceState.OFFLINE)
                {
                    presenceText = this._fullName + " - " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyDND"].ToString();
                }
                else if (this._systemPresence == TelehonyPresenceState.BUSY)
                {
                    presenceText = this._fullName + " - " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyBusy"].ToString();
                }
                else if (this._systemPresence == TelehonyPresenceState.LOGGEDOFF)
                {
                    presenceText = this._fullName + " - " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyLoggedOff"].ToString();
                }
                else if (this._systemPresence == TelehonyPresenceState.AVAILABLE)
                {
                    presenceText = this._fullName + " - " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyAvailable"].ToString();
                }
                else if (this._systemPresence == TelehonyPresenceState.RINGING)
                {
                    presenceText = this._fullName + " - " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyRinging"].ToString();
                }
                else if (this._systemPresence == TelehonyPresenceState.UNKNOWN)
                {
                    presenceText = this._fullName + " - " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyUnknown"].ToString();
                }
                else
                {
                    presenceText = this._fullName + " - " + this._systemPresence.ToString();
                }

                if (!string.IsNullOrEmpty(this._teleStatus))
                {
                    presenceText = presenceText + this._teleStatus + "\n";
                }
                else
                {
                    presenceText = presenceText + "\n";
                }
                
                foreach(string key in this.XmppPresenceStates.Keys)
                {
                    XMPPPresenceState xmppPresence = this.XmppPresenceStates[key];

                    if (xmppPresence == XMPPPresenceState.AVAILABLE)
                    {
                        presenceText = presenceText + key + " - " + UserControlMain.GetInstance().ResourceStrings["String_XMPPAvailable"].ToString() + "\n";
                    }
                    else if (xmppPresence == XMPPPresenceState.AWAY)
                    {
                        presenceText = presenceText + key + " - " + UserControlMain.GetInstance().ResourceStrings["String_XMPPAway"].ToString() + "\n";
                    }
                    else if (xmppPresence == XMPPPresenceState.DND)
                    {
                        presenceText = presenceText + key + " - " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyBusy"].ToString() + "\n";
                    }
                    else if (xmppPresence == XMPPPresenceState.NOTAVAILABLE)
                    {
                        presenceText = presenceText + key + " - " + UserControlMain.GetInstance().ResourceStrings["String_XMPPNotAvailable"].ToString() + "\n"; ;
                    }
                    else if (xmppPresence == XMPPPresenceState.OFFLINE)
                    {
                        presenceText = presenceText + key + " - " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyLoggedOff"].ToString() + "\n";
                    }
                    else if (xmppPresence == XMPPPresenceState.UNKNOWN)
                    {
                        presenceText = presenceText + key + " - " + UserControlMain.GetInstance().ResourceStrings["String_XMPPUnknown"].ToString() + "\n";
                    }
                    else
                    {
                        presenceText = presenceText + key + " - " + xmppPresence.ToString() + "\n";
                    }
                } 

                // XMPPStatusMsg returns the placeholder text when no message is set, so comparing
                // against the placeholder detects an unset message. A real message is appended in
                // parentheses after the last newline; otherwise Trim removes the trailing newline.
                if (!string.IsNullOrEmpty(this.XMPPStatusMsg) && this.XMPPStatusMsg != UserControlMain.GetInstance().ResourceStrings["String_SetStatusMsg"].ToString())
                {
                    presenceText = presenceText + "(" + this.XMPPStatusMsg + ")";
                }
                else
                {
                    presenceText = presenceText.Trim(); 
                }

                return presenceText;
            }
        }

        public directoryContact DirectoryContact
        {
            get { return _dirContact; }
            set { _dirContact = value; }
        }
        
        /// <summary>
        /// To support XMPP Contact presence, status message
        /// </summary>
        public XMPPPresenceState XMPPPresence
        {
            get
            {
                return _XMPPPresence;
            }
            set
            {
                _XMPPPresence = value;
                OnPropertyChanged("XMPPPresence");
            }
        }
        /// <summary>
        /// Reading this property never returns an empty value: with no message stored it returns
        /// the localized placeholder, so callers cannot tell the two cases apart by the text alone.
        /// </summary>
        public string XMPPStatusMsg
        {
            get
            {
                if (!string.IsNullOrEmpty(_XMPPStatusMsg))
                {
                    return _XMPPStatusMsg;
                }
                return UserControlMain.GetInstance().ResourceStrings["String_SetStatusMsg"].ToString();
            }
            set
            {
                _XMPPStatusMsg = value;
                OnPropertyChanged("XMPPStatusMsg");
            }
        }
        /// <summary>
        /// To support Telephony Contact presence, status message
        /// </summary>
        public TelehonyPresenceState TelephonyPresence
        {
            get
            {
                return _systemPresence;
            }
            set
            {
                _systemPresence = value;
                OnPropertyChanged("TelephonyPresence");
            }
        }


        /// <summary>
        /// The setter replaces the whole dictionary without raising PropertyChanged, and
        /// XMPPPresenceStates reads whatever dictionary is current.
        /// </summary>
        public Dictionary<string, XMPPPresenceState> XmppPresenceStates
        {
            get { return _xmppPresenceStates; }
            set { _xmppPresenceStates = value; }
        }

        public bool IsHidden
        {
            get { return _hidden; }
            set 
            {
                _hidden = value;
                OnPropertyChanged("IsHidden");
            }
        }

        public Uri AvatarURI
        {
            get { return _avatarURI; }
            set 
            { 
                _avatarURI = value;
                OnPropertyChanged("AvatarURI");
            }
        }

        #endregion Properties

        #region Property Changes
        /// <summary>
        /// Starting with an empty delegate lets OnPropertyChanged invoke the event without checking
        /// for null when there are no subscribers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private void OnPropertyChanged(string name)
        {
            if (initialized)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion Property Changes

        public bool IsEmailParticipant
        {
            get
            {
                return _isEmailParticipant;
            }
            set
            {
                _isEmailParticipant = value;
                OnPropertyChanged("IsEmailParticipant");
            }
        }

        /// <summary>
        /// Unlike the other settable properties, FullName does not raise PropertyChanged, so bound
        /// views are not told when it changes.
        /// </summary>
        public string FullName
        {
            get
            {
                return _fullName;
            }
            set
            {
                this._fullName = value;
            }
        }
    }
}
