// Stand-in for the telephony server's user data behind the maker's client adapter
// (DesktopIntegration.Adapter.OnexPAdapter): users, the system directory, personal contacts and groups,
// presence, voice messages and greetings, profiles, password rules and web-conference settings. They are
// read from AdapterData.xml (an embedded resource of this assembly) and change in memory as the client asks.
namespace DesktopIntegration.Adapter
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using InterfaceClassLibrary;

    public partial class OnexPAdapter
    {
        #region Fields

        /// <summary>Answer codes of ChangePassword (PasswordChangeInfo.code), in the order of the client's PASSWORDCODES.</summary>
        private enum PasswordCode
        {
            SUCCESS,
            INCORRECT_CURRENT_PWD,
            SAME_AS_OLD_PWD,
            REQ_COMPLEXITY_MISMATCH,
            EXCEED_MAX_LENGTH,
            REPEATED_CHARACTERS,
            CONTAINS_NAME_EXTN
        }

        /// <summary>The number of the voicemail server, which plays messages as calls.</summary>
        private const string VoicemailNumber = "#17";

        private readonly List<User> users = new List<User>();

        private User user;

        private string server;

        private string httpsPort;

        private string secondaryServer;

        private string webConferenceUrl;

        /// <summary>Seconds a user or contact of the data lets a call ring before answering it.</summary>
        private double answerAfter;

        private AVMVoicemailStatusEvent voicemailStatus;

        private IpoUserSecurity security;

        private string OwnName
        {
            get { return this.user == null ? string.Empty : (this.user.Contact.firstName + " " + this.user.Contact.lastName).Trim(); }
        }

        #endregion

        #region Directory

        /// <summary>
        /// The system users (the logged-in user's own entry as PRIMARY) and the logged-in user's personal contacts.
        /// </summary>
        public List<directoryContact> GetDirectory()
        {
            Logger.LogDebug("GetDirectory", "Started");
            lock (this.sync)
            {
                List<directoryContact> directory = this.users.Select(u => Copy(u.Contact)).ToList();
                if (this.user != null)
                {
                    directory.First(c => c.data == this.user.Name).contactType = ContactType.PRIMARY;
                    directory.AddRange(this.user.Contacts.Select(Copy));
                }

                return directory;
            }
        }

        /// <summary>
        /// The logged-in user's personal groups; the group without a name holds all personal contacts.
        /// </summary>
        public List<directoryContactGroup> GetContactGroups()
        {
            Logger.LogDebug("GetContactGroups", "Started");
            lock (this.sync)
            {
                return this.user == null ? new List<directoryContactGroup>() : this.user.Groups.Select(Copy).ToList();
            }
        }

        /// <summary>
        /// The photo of the user with this jid as base64 text, and its image type; null when there is none.
        /// </summary>
        public string GetContactPhoto(string jid, ref string imageType)
        {
            lock (this.sync)
            {
                User owner = this.users.FirstOrDefault(u => u.Contact.sysJID == jid);
                if (owner == null || string.IsNullOrEmpty(owner.Photo))
                {
                    return null;
                }

                imageType = "png";
                return owner.Photo;
            }
        }

        public void AddPersonalContact(personalDirectoryContact contact)
        {
            Logger.LogDebug("AddPersonalContact", "Started");
            lock (this.sync)
            {
                if (this.CheckContact(contact))
                {
                    directoryContact added = Copy(contact.contact);
                    added.id = this.user.Contacts.Select(c => c.id).DefaultIfEmpty(0).Max() + 1;
                    added.personalId = added.id;
                    added.contactType = ContactType.PERSONAL_CONTACT;
                    added.groups = added.groups ?? new directoryContactGroup[0];
                    this.user.Contacts.Add(added);
                    this.RaiseDirectory();
                }
            }
        }

        public void ModifyPersonalContact(personalDirectoryContact contact)
        {
            Logger.LogDebug("ModifyPersonalContact", "Started");
            lock (this.sync)
            {
                int index = this.CheckContact(contact) ? this.user.Contacts.FindIndex(c => c.id == contact.contact.id) : -1;
                if (index < 0)
                {
                    this.Error("ModifyPersonalContact: no such personal contact.");
                    return;
                }

                this.user.Contacts[index] = Copy(contact.contact);
                this.RaiseDirectory();
            }
        }

        public void DeletePersonalContact(directoryContact contact)
        {
            Logger.LogDebug("DeletePersonalContact", "Started");
            lock (this.sync)
            {
                directoryContact known = this.user == null || contact == null ? null : this.user.Contacts.FirstOrDefault(c => c.id == contact.id);
                if (known != null)
                {
                    this.user.Contacts.Remove(known);
                    this.RaiseDirectory();
                }
            }
        }

        /// <summary>
        /// Takes the contacts out of the group. Out of the all-contacts group (no name), or out of their last
        /// group, they are deleted.
        /// </summary>
        public void DeletePersonalContacts(List<directoryContact> contacts, int groupId)
        {
            Logger.LogDebug("DeletePersonalContacts", "Started");
            lock (this.sync)
            {
                directoryContactGroup group = this.user == null ? null : this.user.Groups.FirstOrDefault(g => g.groupID == groupId);
                foreach (directoryContact known in this.user == null || contacts == null ? new List<directoryContact>() : this.user.Contacts.Where(c => contacts.Any(d => d != null && d.id == c.id)).ToList())
                {
                    known.groups = (known.groups ?? new directoryContactGroup[0]).Where(g => g.groupID != groupId).ToArray();
                    if (group == null || string.IsNullOrEmpty(group.groupName) || known.groups.Length == 0)
                    {
                        this.user.Contacts.Remove(known);
                        this.RaiseDirectory();
                    }
                    else
                    {
                        this.RaiseDirectory();
                    }
                }
            }
        }

        public void AddPersonalContactGroup(personalDirectoryGroup group)
        {
            Logger.LogDebug("AddPersonalContactGroup", "Started");
            lock (this.sync)
            {
                if (this.CheckGroup(group))
                {
                    directoryContactGroup added = new directoryContactGroup() { groupName = group.group.groupName };
                    added.groupID = this.user.Groups.Select(g => g.groupID).DefaultIfEmpty(0).Max() + 1;
                    this.user.Groups.Add(added);
                    this.RaiseGroup(ChangeType.Add, added);
                }
            }
        }

        public void ModifyPersonalContactGroup(personalDirectoryGroup group)
        {
            Logger.LogDebug("ModifyPersonalContactGroup", "Started");
            lock (this.sync)
            {
                directoryContactGroup known = this.CheckGroup(group) ? this.user.Groups.FirstOrDefault(g => g.groupID == group.group.groupID) : null;
                if (known == null)
                {
                    this.Error("ModifyPersonalContactGroup: no such group.");
                    return;
                }

                known.groupName = group.group.groupName;
                this.RaiseGroup(ChangeType.Change, known);
            }
        }

        private bool CheckContact(personalDirectoryContact contact)
        {
            if (this.user == null || contact == null || contact.contact == null)
            {
                this.Error("Personal contacts: not logged in, or no contact given.");
                return false;
            }

            return true;
        }

        private bool CheckGroup(personalDirectoryGroup group)
        {
            if (this.user == null || group == null || group.group == null || string.IsNullOrEmpty(group.group.groupName))
            {
                this.Error("Personal groups: not logged in, or no group name given.");
                return false;
            }

            return true;
        }

        private void RaiseDirectory()
        {
            this.Raise(n => n.DirectoryUpdated(new directoryEvent()));
        }

        private void RaiseGroup(ChangeType change, directoryContactGroup group)
        {
            directoryGroupChangeEvent update = new directoryGroupChangeEvent() { groupTypeChanged = change, groups = new[] { Copy(group) } };
            this.Raise(n => n.DirectoryGroupChanged(update));
        }

        /// <summary>
        /// The name the directory gives a number, or the number's own text when nobody has it.
        /// </summary>
        private string NameOf(string number)
        {
            directoryContact contact = this.users.Select(u => u.Contact).Concat(this.user == null ? new List<directoryContact>() : this.user.Contacts)
                .FirstOrDefault(c => !string.IsNullOrEmpty(number) && new[] { c.workPhone, c.mobilePhone, c.homePhone, c.otherPhone }.Contains(number));
            return contact == null ? string.Empty : (contact.firstName + " " + contact.lastName).Trim();
        }

        #endregion

        #region Presence

        /// <summary>
        /// The instant-messaging presence of the users with these jids; an unknown jid is unavailable.
        /// </summary>
        public List<PresenceState> GetPresenceState(List<string> jids)
        {
            Logger.LogDebug("GetPresenceState", "Started");
            lock (this.sync)
            {
                return (jids ?? new List<string>()).Select(jid =>
                {
                    User owner = this.users.FirstOrDefault(u => u.Contact.sysJID == jid);
                    return owner == null ? new PresenceState() { jid = jid, type = PresenceType.UNAVAILABLE } : Copy(owner.Presence);
                }).ToList();
            }
        }

        /// <summary>
        /// Sets the logged-in user's instant-messaging presence; every session sees the change.
        /// </summary>
        public void SetPresenceState(PresenceState state)
        {
            Logger.LogDebug("SetPresenceState", "Started");
            lock (this.sync)
            {
                if (this.user != null && state != null)
                {
                    this.SetPresence(this.user, state.mode, state.type, state.status);
                }
            }
        }

        /// <summary>
        /// Sets the logged-in user's phone presence: do-not-disturb follows the DND mode.
        /// </summary>
        public void SetSystemPresenceState(PresenceState state)
        {
            Logger.LogDebug("SetSystemPresenceState", "Started");
            lock (this.sync)
            {
                bool dnd = state != null && state.mode == PresenceMode.DND;
                if (this.user != null && this.user.Contact.telephonyPresence.dndon != dnd)
                {
                    this.user.Contact.telephonyPresence.dndon = dnd;
                    this.Raise(n => n.DoNotDisturbSelfPresence(dnd));
                    this.RaiseTelephonyPresence();
                }
            }
        }

        private void SetPresence(User owner, PresenceMode mode, PresenceType type, string status)
        {
            owner.Presence.mode = mode;
            owner.Presence.type = type;
            owner.Presence.status = status;
            List<PresenceState> states = new List<PresenceState>() { Copy(owner.Presence) };
            this.Raise(n => n.ContactXMPPPresenceChange(states));
        }

        /// <summary>
        /// Reports the logged-in user's phone state: ringing, on or off hook.
        /// </summary>
        private void RaiseTelephonyPresence()
        {
            TelephonyPresence phone = this.user.Contact.telephonyPresence;
            phone.ringing = this.calls.Values.Any(c => c.State == CallState.Ringing);
            phone.onhook = !this.calls.Values.Any(c => c.State != CallState.Ringing);
            telephonyPresenceEvent update = new telephonyPresenceEvent() { telephonyPresence = Copy(phone) };
            this.Raise(n => n.ContactTelephonyPresenceChange(update));
        }

        #endregion

        #region Instant messages

        /// <summary>
        /// Sends an instant message to the user with that jid; the server reports it back through IMToSend.
        /// </summary>
        public void SendIM(string toJid, string fromUser, string message)
        {
            Logger.LogDebug("SendIM", "Started");
            lock (this.sync)
            {
                if (this.user == null || !this.users.Any(u => u.Contact.sysJID == toJid))
                {
                    this.Error("SendIM: no user " + toJid + ".");
                    return;
                }

                this.Raise(n => n.IMToSend(toJid, message, fromUser));
            }
        }

        /// <summary>
        /// Another user sends the logged-in user an instant message.
        /// </summary>
        private void ReceiveIM(string fromUserName, string message)
        {
            lock (this.sync)
            {
                User sender = this.FindUser(fromUserName);
                if (this.user != null && sender != null)
                {
                    this.Raise(n => n.IMReceived(message, sender.Contact.sysJID));
                }
            }
        }

        #endregion

        #region Voicemail

        /// <summary>
        /// Sends the logged-in user's greetings through GreetingsSnapshotReceived.
        /// </summary>
        public void GetGreetingSnapshot()
        {
            Logger.LogDebug("GetGreetingSnapshot", "Started");
            lock (this.sync)
            {
                if (this.user != null)
                {
                    List<AVMGreetingSnapshotData> greetings = this.user.Greetings.Select(Copy).ToList();
                    this.Raise(n => n.GreetingsSnapshotReceived(greetings));
                }
            }
        }

        /// <summary>
        /// Sends the logged-in user's voice messages through VoiceMessageSnapshotReceived.
        /// </summary>
        public void GetVoiceMessageSnapshot()
        {
            Logger.LogDebug("GetVoiceMessageSnapshot", "Started");
            lock (this.sync)
            {
                if (this.user != null)
                {
                    this.RaiseVoiceMessages();
                }
            }
        }

        /// <summary>
        /// Plays a voice message on the user's phone: a call to the voicemail server, answered at once.
        /// The message becomes read. Returns the call, or null for an unknown message.
        /// </summary>
        public ConnectionID PlayVoiceMail(long messageId)
        {
            Logger.LogDebug("PlayVoiceMail", "Started");
            lock (this.sync)
            {
                AVMsnapshotData message = this.user == null ? null : this.user.Messages.FirstOrDefault(m => m.messageId == messageId);
                Call call = message == null ? null : this.PlaceCall(VoicemailNumber);
                if (call == null)
                {
                    this.Error("PlayVoiceMail: no message " + messageId + ".");
                    return null;
                }

                call.Message = messageId;
                this.Connect(call);
                if (message.newState != voicemailStates.READ)
                {
                    message.newState = voicemailStates.READ;
                    this.Raise(n => n.VoiceMessageStateChanged(messageId, voicemailStates.READ));
                }

                return call.ConnectionID;
            }
        }

        public void PauseVoiceMail(ConnectionID id, long messageId)
        {
            this.Playback(id, messageId, call => this.Hold(call));
        }

        public void ResumeVoiceMail(ConnectionID id, long messageId)
        {
            this.Playback(id, messageId, call => this.Retrieve(call));
        }

        public void StopVoiceMail(ConnectionID id, long messageId)
        {
            this.Playback(id, messageId, call => this.Clear(call, callType.Outgoing, EventCause.NORMAL_CLEARING));
        }

        /// <summary>
        /// Moves the playback back (direction below 0) or forward by five seconds, within the message.
        /// </summary>
        public void RepositionVoiceMail(ConnectionID id, long messageId, int direction)
        {
            this.Playback(id, messageId, call =>
            {
                long length = this.user.Messages.Where(m => m.messageId == messageId).Select(m => m.length).FirstOrDefault();
                call.Position = Math.Max(0, Math.Min(length, call.Position + (direction < 0 ? -5 : 5)));
            });
        }

        public void DeleteVoiceMail(long messageId)
        {
            Logger.LogDebug("DeleteVoiceMail", "Started");
            lock (this.sync)
            {
                if (this.user != null && this.user.Messages.RemoveAll(m => m.messageId == messageId) > 0)
                {
                    this.RaiseVoiceMessages();
                }
            }
        }

        /// <summary>
        /// A caller leaves a voice message for the logged-in user.
        /// </summary>
        private void LeaveVoiceMessage(string number, int seconds)
        {
            lock (this.sync)
            {
                if (this.user == null)
                {
                    return;
                }

                AVMsnapshotData message = new AVMsnapshotData()
                {
                    messageId = this.user.Messages.Select(m => m.messageId).DefaultIfEmpty(0).Max() + 1,
                    newState = voicemailStates.UNREAD,
                    senderDevice = new SenderDevice() { Value = number },
                    senderName = this.NameOf(number),
                    dateTime = PackTime(DateTime.Now),
                    length = seconds
                };
                this.user.Messages.Add(message);
                this.RaiseVoiceMessages();
            }
        }

        /// <summary>
        /// Runs a playback control on the call that plays the message.
        /// </summary>
        private void Playback(ConnectionID id, long messageId, Action<Call> control)
        {
            Logger.LogDebug("Playback", "Started");
            lock (this.sync)
            {
                Call call = this.GetCall(id, null);
                if (call != null && call.Message == messageId)
                {
                    control(call);
                }
            }
        }

        private void RaiseVoiceMessages()
        {
            List<AVMsnapshotData> messages = this.user.Messages.Select(Copy).ToList();
            this.Raise(n => n.VoiceMessageSnapshotReceived(messages));
        }

        /// <summary>
        /// Time of a voice message as the server sends it: one byte each for year - 2000, month, day, hour, minute.
        /// </summary>
        private static long PackTime(DateTime time)
        {
            return ((long)(time.Year - 2000) << 32) | ((long)time.Month << 24) | ((long)time.Day << 16) | ((long)time.Hour << 8) | (long)time.Minute;
        }

        #endregion

        #region Profiles and settings

        public UserProfiles GetAllUserProfilesWithDetails()
        {
            Logger.LogDebug("GetAllUserProfilesWithDetails", "Started");
            lock (this.sync)
            {
                return new UserProfiles() { UserProfileSettings = this.user == null ? new UserProfileSettings[0] : this.user.Profiles.Select(Copy).ToArray() };
            }
        }

        public void CreateUserProfile(UserProfileSettings profile)
        {
            Logger.LogDebug("CreateUserProfile", "Started");
            lock (this.sync)
            {
                if (this.user == null || profile == null || string.IsNullOrEmpty(profile.profileName) || this.FindProfile(profile.profileName) != null)
                {
                    this.Error("CreateUserProfile: no name, or the profile exists.");
                    return;
                }

                this.user.Profiles.Add(Copy(profile));
                this.ProfilesChanged(profile.active ? profile.profileName : null);
            }
        }

        /// <summary>
        /// Stores the profile of that name as given.
        /// </summary>
        public void UpdateUserProfile(UserProfileSettings profile)
        {
            Logger.LogDebug("UpdateUserProfile", "Started");
            lock (this.sync)
            {
                UserProfileSettings known = profile == null ? null : this.FindProfile(profile.profileName);
                if (known == null)
                {
                    this.Error("UpdateUserProfile: no such profile.");
                    return;
                }

                this.user.Profiles[this.user.Profiles.IndexOf(known)] = Copy(profile);
                this.ProfilesChanged(profile.active && !known.active ? profile.profileName : null);
            }
        }

        public void DeleteUserProfile(string profileName)
        {
            Logger.LogDebug("DeleteUserProfile", "Started");
            lock (this.sync)
            {
                UserProfileSettings known = this.FindProfile(profileName);
                if (known != null)
                {
                    this.user.Profiles.Remove(known);
                    this.ProfilesChanged(null);
                }
            }
        }

        public void SetActiveUserProfile(string profileName)
        {
            Logger.LogDebug("SetActiveUserProfile", "Started");
            lock (this.sync)
            {
                if (this.FindProfile(profileName) != null)
                {
                    this.ProfilesChanged(profileName);
                }
            }
        }

        public UserConfigSettings GetUserConfigurationSettings()
        {
            lock (this.sync)
            {
                return new UserConfigSettings() { oneXTelecommuterEnabled = this.user != null && this.user.Telecommuter };
            }
        }

        public WebConferenceConfigurationSettings GetWebConfereceDetails()
        {
            lock (this.sync)
            {
                return new WebConferenceConfigurationSettings() { adminMeetingUrl = string.Format(CultureInfo.InvariantCulture, this.webConferenceUrl, this.server) };
            }
        }

        /// <summary>
        /// The password rules for the user; the same for every user of the system.
        /// </summary>
        public SecuritySettings GetUserSecuritySettings(string userName)
        {
            return new SecuritySettings() { IpoUser = Copy(this.security) };
        }

        /// <summary>
        /// Changes a user's password after checking the current one and the password rules.
        /// StatusCode is 0 on success and 1 otherwise; PasswordChangeInfo.code says why.
        /// </summary>
        public void ChangePassword(string userName, string currentPassword, string newPassword, out UserPasswordChangeResponse response)
        {
            Logger.LogDebug("ChangePassword", "Started");
            lock (this.sync)
            {
                User owner = this.FindUser(userName);
                newPassword = newPassword ?? string.Empty;
                int classes = new Func<char, bool>[] { char.IsLower, char.IsUpper, char.IsDigit, c => !char.IsLetterOrDigit(c) }.Count(test => newPassword.Any(test));
                PasswordCode code =
                    owner == null || owner.Password != currentPassword ? PasswordCode.INCORRECT_CURRENT_PWD
                    : newPassword == currentPassword ? PasswordCode.SAME_AS_OLD_PWD
                    : newPassword.Length > this.security.MaxPasswordLength ? PasswordCode.EXCEED_MAX_LENGTH
                    : newPassword.Length < this.security.MinPasswordLength || classes < this.security.MinPasswordComplexity ? PasswordCode.REQ_COMPLEXITY_MISMATCH
                    : Enumerable.Range(2, Math.Max(0, newPassword.Length - 2)).Any(i => newPassword[i] == newPassword[i - 1] && newPassword[i] == newPassword[i - 2]) ? PasswordCode.REPEATED_CHARACTERS
                    : newPassword.IndexOf(owner.Name, StringComparison.OrdinalIgnoreCase) >= 0 || newPassword.Contains(owner.Contact.workPhone) ? PasswordCode.CONTAINS_NAME_EXTN
                    : PasswordCode.SUCCESS;
                if (code == PasswordCode.SUCCESS)
                {
                    owner.Password = newPassword;
                    if (owner == this.user)
                    {
                        IPOConfigDataChangedEvent change = new IPOConfigDataChangedEvent() { IPOConfigDataChangeEntry = new[] { new IPOConfigDataChangeEntry() { ipoConfigurationDataType = IPOConfigurationDataType.IPO_Config_Data_Sip_Password } } };
                        this.Raise(n => n.IPOConfigDataChanged(change));
                    }
                }

                response = new UserPasswordChangeResponse() { StatusCode = code == PasswordCode.SUCCESS ? 0 : 1, PasswordChangeInfo = new PasswordChangeInfo() { code = (int)code } };
            }
        }

        private UserProfileSettings FindProfile(string profileName)
        {
            return this.user == null ? null : this.user.Profiles.FirstOrDefault(p => p.profileName == profileName);
        }

        /// <summary>
        /// Makes the named profile the only active one (if a name is given) and reports the change.
        /// </summary>
        private void ProfilesChanged(string activeProfile)
        {
            if (activeProfile != null)
            {
                foreach (UserProfileSettings profile in this.user.Profiles)
                {
                    profile.active = profile.profileName == activeProfile;
                }
            }

            IPOConfigDataChangedEvent change = new IPOConfigDataChangedEvent() { IPOConfigDataChangeEntry = new IPOConfigDataChangeEntry[0] };
            this.Raise(n => n.IPOConfigDataChanged(change));
        }

        #endregion

        #region Other parties

        /// <summary>
        /// Another user changes their instant-messaging presence.
        /// </summary>
        private void ContactPresenceChanged(string userName, PresenceMode mode, PresenceType type, string status)
        {
            lock (this.sync)
            {
                User owner = this.FindUser(userName);
                if (owner != null)
                {
                    this.SetPresence(owner, mode, type, status);
                }
            }
        }

        /// <summary>
        /// Plans what other parties do in this session: each entry of the user's afterLogin list in AdapterData.xml,
        /// after its delay in seconds.
        /// </summary>
        private void PlanOtherParties()
        {
            foreach (XElement planned in this.user.AfterLogin)
            {
                this.After((double)planned.Attribute("after"), () => this.OtherPartyActs(planned));
            }
        }

        /// <summary>
        /// One entry of an afterLogin list: its party (a number for a call or a voice message, a user name for an
        /// instant message or a presence change) acts, or the server ends the session.
        /// </summary>
        private void OtherPartyActs(XElement planned)
        {
            string party = (string)planned.Attribute("party");
            switch (planned.Name.LocalName)
            {
                case "incomingCall":
                    // The caller gives up when the call is not answered within ringFor seconds.
                    string callId = this.IncomingCallFrom(party);
                    this.After((double)planned.Attribute("ringFor"), () =>
                    {
                        if (this.InState(callId, CallState.Ringing))
                        {
                            this.FarEndClears(callId);
                        }
                    });
                    break;
                case "voiceMessage":
                    this.LeaveVoiceMessage(party, (int)planned.Attribute("seconds"));
                    break;
                case "im":
                    this.ReceiveIM(party, (string)planned.Attribute("text"));
                    break;
                case "presence":
                    PresenceState state = Fill(new PresenceState(), planned);
                    this.ContactPresenceChanged(party, state.mode, state.type, state.status);
                    break;
                case "logout":
                    this.ForceLogout((logoutEventReasonCode)Enum.Parse(typeof(logoutEventReasonCode), (string)planned.Attribute("reason")));
                    break;
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// After login: the server sends the session's first state.
        /// </summary>
        private void RaiseSnapshots()
        {
            foreach (User known in this.users)
            {
                known.Contact.sysJID = known.Name + "@" + this.server;
                known.Contact.xmppIds = new[] { known.Contact.sysJID };
                known.Presence.jid = known.Contact.sysJID;
            }

            AVMGetVoicemailConfigEvent voicemailConfig = new AVMGetVoicemailConfigEvent() { voicemailEmailMode = this.user.VoicemailEmailMode };
            AVMVoicemailStatusEvent status = Copy(this.voicemailStatus);
            List<CallLogEvent> missed = this.user.CallLog.Where(e => e.call_type == callType.Missed || e.call_type == callType.Unanswered)
                .Select(e => new CallLogEvent() { type = callLogEventType.System_Synchronization_Data, entry = Copy(e) }).ToList();
            List<PresenceState> presence = this.users.Select(u => Copy(u.Presence)).ToList();
            this.Raise(n => n.ConfigurationReceived());
            this.Raise(n => n.AVMVoicemailStatusChanged(status));
            this.Raise(n => n.VoicemailConfigReceived(voicemailConfig));
            this.RaiseVoiceMessages();
            missed.ForEach(e => this.Raise(n => n.ReceivedCallLog(e)));
            this.Raise(n => n.ContactXMPPPresenceChange(presence));
            this.RaiseTelephonyPresence();
        }

        private User FindUser(string userName)
        {
            return this.users.FirstOrDefault(u => string.Equals(u.Name, userName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reads the server state from the embedded AdapterData.xml.
        /// </summary>
        private void LoadData()
        {
            XElement root;
            using (var stream = typeof(OnexPAdapter).Assembly.GetManifestResourceStream("DesktopIntegration.Adapter.AdapterData.xml"))
            {
                root = XDocument.Load(stream).Root;
            }

            this.httpsPort = (string)root.Attribute("httpsPort");
            this.secondaryServer = (string)root.Attribute("secondaryServer");
            this.webConferenceUrl = (string)root.Attribute("webConferenceUrl");
            this.answerAfter = (double)root.Attribute("answerAfter");
            this.voicemailStatus = Fill(new AVMVoicemailStatusEvent(), root.Element("voicemail"));
            this.security = Fill(new IpoUserSecurity(), root.Element("security"));
            foreach (XElement element in root.Elements("user"))
            {
                User known = new User()
                {
                    Name = (string)element.Attribute("name"),
                    Password = (string)element.Attribute("password"),
                    Photo = (string)element.Attribute("photo"),
                    Telecommuter = (bool?)element.Attribute("telecommuter") ?? false,
                    VoicemailEmailMode = (VoicemailEmailModeType)Enum.Parse(typeof(VoicemailEmailModeType), (string)element.Attribute("voicemailEmailMode") ?? "NONE"),
                    Contact = Fill(new directoryContact() { contactType = ContactType.SYSTEM_CONTACT, groups = new directoryContactGroup[0] }, element.Element("contact")),
                    Presence = Fill(new PresenceState(), element.Element("presence")),
                    AfterLogin = element.Elements("afterLogin").Elements().ToList()
                };
                known.Contact.data = known.Name;
                known.Contact.primaryPhone = known.Contact.workPhone;
                known.Contact.telephonyPresence = new TelephonyPresence() { forDevice = known.Contact.workPhone, online = true, inservice = true, onhook = true };
                known.Groups.AddRange(element.Elements("group").Select(e => Fill(new directoryContactGroup(), e)));
                foreach (XElement contact in element.Elements("personalContact"))
                {
                    directoryContact personal = Fill(new directoryContact() { contactType = ContactType.PERSONAL_CONTACT }, contact);
                    personal.personalId = personal.id;
                    personal.groups = known.Groups.Where(g => ((string)contact.Attribute("groupIds") ?? string.Empty).Split(' ').Contains(g.groupID.ToString(CultureInfo.InvariantCulture))).ToArray();
                    known.Contacts.Add(personal);
                }

                foreach (XElement message in element.Elements("message"))
                {
                    AVMsnapshotData data = Fill(new AVMsnapshotData(), message);
                    data.senderDevice = new SenderDevice() { Value = (string)message.Attribute("number") };
                    data.dateTime = PackTime((DateTime)message.Attribute("date"));
                    known.Messages.Add(data);
                }

                known.Greetings.AddRange(element.Elements("greeting").Select(e => Fill(new AVMGreetingSnapshotData(), e)));
                known.Profiles.AddRange(element.Elements("profile").Select(e => Fill(new UserProfileSettings(), e)));
                known.CallLog.AddRange(element.Elements("call").Select(e => Fill(new callLogEntry(), e)).OrderByDescending(e => e.call_timestamp));
                this.nextId = Math.Max(this.nextId, (int)known.CallLog.Select(e => e.id).DefaultIfEmpty(0).Max());
                this.users.Add(known);
            }
        }

        /// <summary>
        /// Sets each property of the object that an attribute of the element names.
        /// </summary>
        private static T Fill<T>(T target, XElement element)
        {
            foreach (XAttribute attribute in element == null ? Enumerable.Empty<XAttribute>() : element.Attributes())
            {
                PropertyInfo property = typeof(T).GetProperty(attribute.Name.LocalName);
                if (property != null)
                {
                    Type type = property.PropertyType;
                    object value = type.IsEnum ? Enum.Parse(type, attribute.Value)
                        : type == typeof(DateTime) ? (object)(DateTime)attribute
                        : Convert.ChangeType(attribute.Value, type, CultureInfo.InvariantCulture);
                    property.SetValue(target, value, null);
                }
            }

            return target;
        }

        /// <summary>
        /// A shallow copy, so that what the client changes on its objects reaches the server only when it asks.
        /// </summary>
        private static T Copy<T>(T value)
        {
            return value == null ? value : (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
        }

        /// <summary>
        /// A user of the phone system and what the server keeps for them.
        /// </summary>
        private class User
        {
            public User()
            {
                this.Contacts = new List<directoryContact>();
                this.Groups = new List<directoryContactGroup>();
                this.Messages = new List<AVMsnapshotData>();
                this.Greetings = new List<AVMGreetingSnapshotData>();
                this.Profiles = new List<UserProfileSettings>();
                this.CallLog = new List<callLogEntry>();
            }

            public string Name { get; set; }

            public string Password { get; set; }

            public string Photo { get; set; }

            public bool Telecommuter { get; set; }

            public VoicemailEmailModeType VoicemailEmailMode { get; set; }

            public directoryContact Contact { get; set; }

            public PresenceState Presence { get; set; }

            /// <summary>What other parties do after this user logs in.</summary>
            public List<XElement> AfterLogin { get; set; }

            public List<directoryContact> Contacts { get; private set; }

            public List<directoryContactGroup> Groups { get; private set; }

            public List<AVMsnapshotData> Messages { get; private set; }

            public List<AVMGreetingSnapshotData> Greetings { get; private set; }

            public List<UserProfileSettings> Profiles { get; private set; }

            public List<callLogEntry> CallLog { get; private set; }
        }

        #endregion
    }
}
