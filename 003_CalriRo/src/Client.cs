using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.DirectoryServices;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms;
using DesktopIntegration.Adapter;




namespace CalriRo
{
    /// <summary>
    /// ObservableCollection that can reorder its items in place, so bound views see Move
    /// notifications instead of a full reset.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// SortableObservableCollection constructor
        /// </summary>
        /// <param name="list"></param> list of items
        public SortableObservableCollection(List<T> list) : base(list) { }

        /// <summary>
        /// SortableObservableCollection constructor
        /// </summary>
        /// <param name="collection"></param> list of items
        public SortableObservableCollection(IEnumerable<T> collection) : base(collection) { }

        /// <summary>
        /// sort the items ascending/descending
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="keySelector"></param> sort based on the key to sort
        /// <param name="direction"></param> ascending/descending direction to sort 
        
        public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction)
        {
            // A direction value other than Ascending or Descending matches no case and leaves the
            // order unchanged.
            switch (direction)
            {
                case ListSortDirection.Ascending:
                    {
                        ApplySort(this.Items.OrderBy(keySelector));
                        break;
                    }
                case ListSortDirection.Descending:
                    {
                        ApplySort(this.Items.OrderByDescending(keySelector));
                        break;
                    }
            }
        }

        /// <summary>
        /// sort based on comparer function
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="keySelector"></param> sort based on the key to sort
        /// <param name="comparer"></param> comapre function to provied to sort items

        public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
        {
            ApplySort(this.Items.OrderBy(keySelector, comparer));
        }

        /// <summary>
        /// applies the sorting on the item collection.
        /// </summary>
        /// <param name="sortedItems"></param> Sorted items to move
        private void ApplySort(IEnumerable<T> sortedItems)
        {
            // The ordering is materialized first because the LINQ query reads Items lazily, and
            // Items changes on every Move.
            var sortedItemsList = sortedItems.ToList();

            foreach (var item in sortedItemsList)
            {
                // Each item is moved to its final index in turn. IndexOf finds the first equal
                // element, so with duplicate items equal to each other, later copies are placed
                // using the index of the first one. Example: sorted [a,b,c] over [c,a,b] moves c
                // from 0 to 2, giving [a,b,c].
                Move(IndexOf(item), sortedItemsList.IndexOf(item));
            }
        }
    }

    /// <summary>
    /// Adapter notification sink that forwards telephony, voicemail, presence and directory events
    /// to the main UI control singleton. Several events are accepted and deliberately left without
    /// any handling.
    /// </summary>
    public class ServiceClient : INotification
    {
        #region INotification Members

        private string _sessionID = string.Empty;
        private ClientConfig _config;
        private UserControlMain instance;

        /// <summary>
        /// service client constructor to initialize the fields
        /// </summary>
        /// <param name="config"></param> configuration of the adapter like outbound/inbound service dtmf etc

        public ServiceClient(ClientConfig config)
        {
            _config = config;
            // The main control singleton is captured once at construction, and every forward below
            // goes to this same instance.
            instance = UserControlMain.GetInstance();
        }

        /// <summary>
        /// notifies of the new session or service credentials updation
        /// </summary>
        /// <param name="sData"></param> session id or service creditials
        public void Notify(string sData)
        {
        }

        /// <summary>
        /// unused function for notification of outbound service credentials
        /// </summary>
        /// <param name="sTitle"></param> title of the credentials
        /// <param name="sData"></param> outbound service credentials
        public void Notify(string sTitle, string sData)
        {
        }

        /// <summary>
        /// Notification when the configuration is received. 
        /// </summary>
        public void ConfigurationReceived()
        {

        }

        /// <summary>
        /// gets called when the incoming call is received
        /// </summary>
        /// <param name="number"></param> number of the caller
        /// <param name="id"></param> unique id associated with the call
        /// <param name="mt"></param> voice/video call
        /// <param name="callingPartyName"></param> name of the caller
        /// <param name="servicesPermitted"></param> services permitted to the call 
        /// <param name="eventCause"></param> reason for the call state change

        public void IncomingCall(string number, ConnectionID id, MediaClassComponents mt, string callingPartyName, CallControlServices servicesPermitted, EventCause eventCause)
        {
            instance.IncomingCall(number, id, mt, callingPartyName, servicesPermitted,eventCause);
        }

        /// <summary>
        /// gets called when the call is connected
        /// </summary>
        /// <param name="calledNumber"></param> number of the called user
        /// <param name="connectedNumber"></param> number of the connected user
        /// <param name="callingNumber"></param> number of the calling user
        /// <param name="id"></param> unique id associated with the call
        /// <param name="mt"></param> voice/video call
        /// <param name="bHeld"></param> call outgoing to hold or is already held
        /// <param name="arServices"></param> additional service associated with the call like null/bridged etc
        /// <param name="connectedPartyName"></param> connected peer name
        /// <param name="callingPartyName"></param> calling party name
        /// <param name="servicesPermitted"></param> services permitted to the call 
        /// <param name="eventCause"></param> reason for the call state change
        public void ConnectedCall(string calledNumber, string connectedNumber, string callingNumber, ConnectionID id, MediaClassComponents mt, bool bHeld, AdditionalServiceType[] arServices, string connectedPartyName, string callingPartyName, CallControlServices servicesPermitted, EventCause eventCause)
        {
            // A connected number beginning with "#" is routed as a voicemail call and never
            // reaches the normal connected-call handling. A null connectedNumber throws here,
            // since nothing above checks it.
            if (connectedNumber.StartsWith("#"))
            {
                instance.ConnectedVoicemailCall(id, connectedNumber, servicesPermitted);
                return;
            }
            // The media type is always passed as audio; the mt argument is not used.
            instance.ConnectedCall(id, servicesPermitted, MediaType.audio, calledNumber, connectedPartyName, callingNumber, callingPartyName, arServices, eventCause);
        }

        /// <summary>
        /// gets called when the call is cleared
        /// </summary>
        /// <param name="id"></param> unque id of the call connectoin
        /// <param name="servicesPermitted"></param> services permitted to the call
        /// <param name="cause"></param> reason for the call clear

        public void ClearedCall(ConnectionID id, CallControlServices servicesPermitted, EventCause cause)
        {
            instance.ClearedCall(id, servicesPermitted);
        }
        public void ConferencedCall(DesktopIntegration.Adapter.Conferencce conference, CallControlServices servicesPermitted)
        {
            instance.ConferencedCall(conference, servicesPermitted);
        }

        /// <summary>
        /// call that was initialized is failed
        /// </summary>
        /// <param name="number"></param> number to which the call was initialized
        /// <param name="id"></param> associated unique call id
        /// <param name="failingPartyName"></param> party name where the call is failed
        /// <param name="servicesPermitted"></param> services permitted to the call

        public void FailedCall(string number, ConnectionID id, string failingPartyName, CallControlServices servicesPermitted)
        {
            // A failed call is shown through the outgoing-call path, with the localized failure
            // message in place of the party name and EV_WO_FAILED as the cause. failingPartyName
            // is not used.
            instance.OutgoingCall(number, id, MediaType.audio, instance.ResourceStrings["String_MessageCallFailed"].ToString(), servicesPermitted, EventCause.EV_WO_FAILED);
        }

        /// <summary>
        /// Gets called when the outbound call is pKed on hold
        /// </summary>
        /// <param name="id"></param> associated unique call id
        /// <param name="mt"></param> voice/video call
        /// <param name="servicesPermitted"></param> services permitted to the call
        public void HeldCall(ConnectionID id, MediaClassComponents mt, CallControlServices servicesPermitted)
        {
            instance.HeldCall(id, servicesPermitted);
        }

        /// <summary>
        /// gets called when the held outbound call is pKed off
        /// </summary>
        /// <param name="id"></param> associated unique call id
        /// <param name="mt"></param> voice/video call
        /// <param name="servicesPermitted"></param> services permitted to the call
        
        public void RetrievedCall(ConnectionID id, MediaClassComponents mt, CallControlServices servicesPermitted)
        {
            instance.UnheldCall(id, servicesPermitted);
        }

        /// <summary>
        /// Gets called when the parked call is resumed
        /// </summary>
        /// <param name="calledNumber"></param> number of the called user
        /// <param name="connectedNumber"></param> number of the connected user
        /// <param name="callingNumber"></param> number of the calling user
        /// <param name="id"></param> associated unique callId
        /// <param name="mt"></param> voice/video call
        /// <param name="bHeld"></param> call outgoing to hold or is already held
        /// <param name="arServices"></param> additional service associated with the call like null/bridged etc 
        /// <param name="connectedPartyName"></param> connected peer name
        /// <param name="callingPartyName"></param> calling party name
        /// <param name="operationsPermitted"></param> services permitted to the call 
        public void CallUnParked(string calledNumber, string connectedNumber, string callingNumber, ConnectionID id, MediaClassComponents mt, bool bHeld, AdditionalServiceType[] arServices, string connectedPartyName, string callingPartyName, CallControlServices operationsPermitted)
        {

        }

        /// <summary>
        /// Gets called when the call is parked
        /// </summary>
        /// <param name="connectionId"></param> associated unique callId
        /// <param name="parkedInSlot"></param> slot when the call is parked

        public void CallParked(string connectionId, int parkedInSlot)
        {
        }

        /// <summary>
        /// gets called when the new voicemessage is received
        /// </summary>
        /// <param name="messageId"></param> id of the voicemail message

        public void NewMessage(long messageId)
        {

        }

        /// <summary>
        /// gets called when the voice message is removed
        /// </summary>
        /// <param name="messageId"></param> id of the voicemail message

        public void RemoveMessage(long messageId)
        {
        }

        /// <summary>
        /// getter to retrieve sessionId of the client
        /// </summary>

        public string SessionId
        {
            get { return _sessionID; }
            set { _sessionID = value; }
        }

        /// <summary>
        /// getter to retrieve configuration of the client
        /// </summary>
        public ClientConfig Config
        {
            get { return _config; }
            set { _config = value; }
        }

        /// <summary>
        /// implemented for hookswitch manager interface
        /// </summary>
        public void DeviceOffHook()
        {
        }

        /// <summary>
        /// implemented for hookswitch manager interface
        /// </summary>
        public void DeviceOnKook()
        {
        }

        /// <summary>
        /// gets called when any integration error occurs
        /// </summary>
        /// <param name="error"></param> type of error that occured
        
        public void AdapterErrorOccured(AdapterError error)
        {

        }

        /// <summary>
        /// gets called when the call is transferred
        /// </summary>
        /// <param name="originalCallId"></param> associated unique call id to original call where the transfer is initiated
        /// <param name="consultedCallId"></param> associated unique call id to the call with which transfer is happening
        /// <param name="consulter"></param> the party that makes call and then talks to the destination
        /// <param name="consultee"></param> current conversation party before the party goes for transfer
        /// <param name="servicesPermitted"></param> services permitted to the call

        public void ConsultedCall(string originalCallId, string consultedCallId, string consulter, string consultee, CallControlServices servicesPermitted)
        {
            instance.ConsultedCall(originalCallId, consultedCallId, consulter, consultee, servicesPermitted);
        }

        /// <summary>
        /// Gets called when the outbound call is initiated
        /// </summary>
        /// <param name="calledNumber"></param> number of the called user
        /// <param name="alertingNumber"></param> number of the calling user
        /// <param name="id"></param> associated unique callId
        /// <param name="mt"></param> voice/video call
        /// <param name="calledPartyName"></param> name of the called party
        /// <param name="servicesPermitted"></param> services permitted to the call 
        /// <param name="eventCause"></param> reason for the call state change

        public void AlertingCall(string calledNumber, string alertingNumber, ConnectionID id, MediaClassComponents mt, string calledPartyName, CallControlServices servicesPermitted, EventCause eventCause)
        {
            instance.OutgoingCall(calledNumber, id, mt, calledPartyName, servicesPermitted,eventCause);
        }
        /// <summary>
        /// implemented for hookswitch manager interface
        /// </summary>
        public void DeviceOnHook()
        {
        }

        public void SystemOutOfService(EventCause cause)
        {
            try
            {
                // Logout is raised only while logged in, so repeated out-of-service events after
                // logout do nothing. Any exception is logged instead of being passed back to the
                // adapter.
                if (UserControlMain.isLoggedIn)
                {
                    instance.UserLoggedOut(logoutEventReasonCode.LOGOUT_EVENT_SYSTEM_OUT_OF_SERVICE);
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("SystemOutOfService", "Exception occured while notifying  system out of service event.", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }
        }

        public void VoiceMessageSnapshotReceived(List<AVMsnapshotData> avmList)
        {
            instance.ReceivedVoiceMessageSnapshot(avmList);
        }

        public void NewVoiceMessage(string fromContact, long messageId)
        {
            instance.ReceivedNewVoiceMessage(fromContact, messageId);
        }

        public void VoiceMessageStateChanged(long messageId, voicemailStates newState)
        {
            instance.VoiceMessageStateChanged(messageId, newState);
        }

        public void ReceivedCallLog(CallLogEvent eventEntry)
        {
            instance.ReceivedCallLog(eventEntry);
        }

        public void SystemBackInService(EventCause cause)
        {

        }

        public void SnapshotDataReceived(List<SnapshotDeviceResponseInfo> snapshots)
        {

        }

        public void CallInformationReceived(string calledNumber, string calledPartyName, string callingNumber, string callingPartyName, ConnectionID id, CallControlServices allowedServices, AdditionalServiceType[] arServices)
        {
            instance.CallInformationReceived(calledNumber, calledPartyName, callingNumber, callingPartyName, id, allowedServices,arServices);
        }

        public void CallMuted(string callId, bool isMuteOn)
        {
            //To handle UI operations from non main thread, called backs are added
            if (isMuteOn)
            {
                // Mute and unmute are handed to thread-pool callbacks with the call id as state,
                // so this method returns without waiting for the UI update.
                ThreadPool.QueueUserWorkItem(new WaitCallback(instance.CallMutedCallBack), callId);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(instance.CallUnMutedCallBack), callId);
            }
        }

        public void ConferenceParticipantMuted(DesktopIntegration.Adapter.Conferencce conference, bool isMuteOn)
        {
            instance.ConferenceParticipantMutedCallBack(conference, isMuteOn);
        }




        /// <summary>
        /// gets called when the user is logged out
        /// </summary>
        /// <param name="code"></param> reason code for the logout
        /// 
        public void UserLoggedOut(logoutEventReasonCode code)
        {
            instance.UserLoggedOut(code);
        }

        public void ConferenceLocked(DesktopIntegration.Adapter.Conferencce conference)
        {
            //To handle UI operations from non main thread, called backs are added
            if (conference.IsLocked)
            {
                // The conference's IsLocked value decides which callback runs; both callbacks
                // receive the conference object as state.
                ThreadPool.QueueUserWorkItem(new WaitCallback(ConferenceLockedCallBack), conference);

            }
            else
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(ConferenceUnLockedCallBack), conference);
            }
        }

        private void ConferenceLockedCallBack(object conference)
        {
            // to support conference lock
            if (conference is Conferencce)
            {
                // The lock state is applied to the active call control only when the conference's
                // primary call has an appearance that is tied to a conference. It is not applied
                // to the appearance that was looked up.
                UserControlCallAppearance _cApp = instance.GetCallAppearance(((Conferencce)conference).PrimaryCall);
                if (_cApp != null && _cApp.AssociatedConference != null && instance.activeCallControl != null)
                {
                    instance.activeCallControl.IsConferenceLocked = true;
                }
            }
        }
        private void ConferenceUnLockedCallBack(object conference)
        {
            // to support conference lock
            if (conference is Conferencce)
            {
                // Mirror of ConferenceLockedCallBack; it clears the lock flag under the same
                // conditions.
                UserControlCallAppearance _cApp = instance.GetCallAppearance(((Conferencce)conference).PrimaryCall);
                if (_cApp != null && _cApp.AssociatedConference != null && instance.activeCallControl != null)
                {
                    instance.activeCallControl.IsConferenceLocked = false;
                }
            }
        }

        /// <summary>
        /// gets called when the recording of a call is started
        /// </summary>
        /// <param name="callRecording"></param> contains information about call that being recorded

        public void CallRecordingStarted(ARSRecordCallStartedEvent callRecording)
        {
            // Work runs on a thread-pool thread, as in CallMuted and ConferenceLocked, so the
            // adapter's notifying thread is not held by UI work. The lambda reads the captured
            // callRecording, so the state argument passed after it goes unused.
            ThreadPool.QueueUserWorkItem((object callRecord) =>
            {
                try
                {
                    if (callRecording != null)
                    {
                        string callId = string.Empty;
                        // Only the first element of the recorded connection's Items is read; an
                        // empty Items array throws here and is caught below, so the event is
                        // logged and dropped.
                        callId = ((callRecording.recordedConnection.Items)[0]).ToString();
                        if (!string.IsNullOrEmpty(callId))
                        {
                            UserControlCallAppearance _cApp = instance.GetCallAppearance(callId);
                            if (_cApp != null)
                            {
                                CallSessionData csd = _cApp.GetCallData();
                                // The recording flag follows isManuallyRecorded rather than the
                                // event itself: a start event that is not manually recorded clears
                                // the flag on both the call data and the active call control.
                                if (!callRecording.isManuallyRecorded)
                                {
                                    csd.isCallBeingRecorded = false;
                                    // activeCallControl is not checked for null in this branch; a
                                    // null there throws after csd has already been updated, and
                                    // the catch below only logs it.
                                    instance.activeCallControl.IsCurrentCallBeingRecorded = false;
                                }
                                else
                                {
                                    csd.isCallBeingRecorded = true;
                                    instance.activeCallControl.IsCurrentCallBeingRecorded = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    UserControlMain.GetInstance().CalriRoLogger.LogError("CallRecordingStarted", "Exception occured notifying recording started event.", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.ToString());
                }
            }, callRecording);
        }
        /// <summary>
        /// gets called when the recording of a call is stopped
        /// </summary>
        /// <param name="callId"></param> id of the call for which recording has to be stopped
        public void CallRecordingStopped(string callId)
        {

            // Unlike CallRecordingStarted, this callback has no try/catch, so an exception thrown
            // inside it is raised on a thread-pool thread with nothing here to catch it.
            ThreadPool.QueueUserWorkItem((object call) =>
            {
                // The callId is passed as the work item state; a null callId fails this type test
                // and the event is ignored.
                if (call is string)
                {
                    UserControlCallAppearance _cApp = instance.GetCallAppearance((string)call);
                    if (_cApp != null)
                    {
                        CallSessionData csd = _cApp.GetCallData();
                        csd.isCallBeingRecorded = false;
                        // Recording state is cleared on the active call control even when the
                        // stopped call is not the one that control is showing.
                        var activeControl = instance.activeCallControl;
                        if (activeControl != null)
                        {
                            activeControl.IsCurrentCallBeingRecorded = false;
                        }
                    }
                }
            }, callId);
        }

        public void ConferenceParticipantHeld(DesktopIntegration.Adapter.Conferencce conference, bool isHeld)
        {
            instance.ConferenceParticipantHeldCallBack(conference, isHeld);
        }

        public void ConferenceActiveSpeaker(DesktopIntegration.Adapter.Conferencce conference)
        {
            instance.ConferenceActiveSpeakerCallBack(conference);
        }

        /// <summary>
        /// notifies of XMPP Presence Change
        /// </summary>
        /// <param name="states"></param> Data about the Contact's XMPP Presence
        public void ContactXMPPPresenceChange(List<PresenceState> states)
        {
            try
            {
                // Presence updates that arrive before the directory service exists are dropped
                // rather than queued.
                if (instance.DirectoryService != null)
                {
                    instance.DirectoryService.UpdateXMPPPresence(states);
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("ContactXMPPPresenceChange", "Exception occured while notifying  XMPP Presence Change.", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }

        }

        /// <summary>
        /// notifies of Telephony Presence Change
        /// </summary>
        /// <param name="presenceStateData"></param> Data about the Contact's Telephony Presence
        public void ContactTelephonyPresenceChange(telephonyPresenceEvent presenceStateData)
        {
            try
            {
                if (instance.DirectoryService != null)
                {
                    instance.DirectoryService.UpdateTelephonyPresence(presenceStateData);
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("ContactTelephonyPresenceChange", "Exception occured while notifying  Telephony Presence Change.", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }
        }

        public void DirectoryUpdated(directoryEvent updateData)
        {
            try
            {
                instance.UpdateDirectory(updateData);
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("DirectoryUpdated", "Exception occured while notifying  directory Change.", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }
        }

        public void DirectoryGroupChanged(directoryGroupChangeEvent groupData)
        {
           
            try
            {
                // Every group in the event is handled with the same groupTypeChanged, so one event
                // never mixes adds and deletes. An unknown change type falls through the switch
                // and leaves the list unchanged.
                foreach (var grp in groupData.groups)
                {
                    switch (groupData.groupTypeChanged)
                    {
                        case ChangeType.Add:
                            UserControlMain.GetInstance().DirectoryService.DirectoryGroups.Add(new ContactGroup(grp, UserControlMain.GetInstance().DirectoryService.PersonalContacts));
                            break;
                        case ChangeType.Delete:
                            var grpToDelete = UserControlMain.GetInstance().DirectoryService.DirectoryGroups
                                .FirstOrDefault(contactGrp => contactGrp.DirectoryGroup.groupID == grp.groupID);
                            // If no group with a matching groupID exists, FirstOrDefault yields
                            // null and Remove(null) removes nothing.
                            UserControlMain.GetInstance().DirectoryService.DirectoryGroups.Remove(grpToDelete);
                            break;
                        case ChangeType.Change:
                            var grpToChange = UserControlMain.GetInstance().DirectoryService.DirectoryGroups
                                .FirstOrDefault(contactGrp => contactGrp.DirectoryGroup.groupID == grp.groupID);
                            // A change is done as remove then add, so the updated group moves to
                            // the end of DirectoryGroups instead of keeping its position.
                            UserControlMain.GetInstance().DirectoryService.DirectoryGroups.Remove(grpToChange);
                            UserControlMain.GetInstance().DirectoryService.DirectoryGroups.Add(new ContactGroup(grp, UserControlMain.GetInstance().DirectoryService.PersonalContacts));
                            break;
                    }
                }
                // The groups list is refreshed once, after every group in the event has been
                // applied, not once per group.
                UserControlMain.GetInstance().UpdateGroupsList();
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("DirectoryGroupChanged", "Exception occured while notifying  directory group change.", "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }
        }


        public void ServerLinkDown()
        {
            if (UserControlMain.isLoggedIn)
            {
                // Same logged-in guard as SystemOutOfService; losing the server link always logs
                // the user out, with the HTTPS connection-lost reason code.
                instance.UserLoggedOut(logoutEventReasonCode.LOGOUT_EVENT_HTTPS_SERVER_CONNECTION_LOST);
            }
        }

        public void ServerLinkUp()
        {
        }

        public void IMReceived(string message, string fromUser)
        {
            UserControlMain.GetInstance().ShowIMMessage(message, fromUser);
        }
        public void IMToSend(string to, string strMessage, string from)
        {

        }

        public void PhotoChange(PhotoChangedEvent photoChanged)
        {
            // DirectoryService is not checked for null here, unlike the presence handlers, and no
            // exception is caught.
            UserControlMain.GetInstance().DirectoryService.UpdateAvatar(photoChanged.jid);
        }

        public void ServerRestart()
        {
        }

        public void DoNotDisturbSelfPresence(bool donotDisturb)
        {
            
        }

        public void UserConfigDataChanged(UserConfigDataChangedEvent userProfileData)
        {
            
        }

        public void GreetingsSnapshotReceived(List<AVMGreetingSnapshotData> greetings)
        {
            instance.ReceivedGreetingSnapshot(greetings);
        }

        public void VoicemailConfigReceived(AVMGetVoicemailConfigEvent voicemailConfig)
        {
            instance.ReceivedVoicemailConfig(voicemailConfig);
        }

        public void IPOConfigDataChanged(IPOConfigDataChangedEvent configData)
        {
            instance.ReceivedProfileUpdate();
        }

        public void AVMVoicemailStatusChanged(AVMVoicemailStatusEvent voicemailStatus)
        {
            instance.ReceivedVoicemailStatusChanged(voicemailStatus);
        }
        #endregion
    }

}
