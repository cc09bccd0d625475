/*
 * Loads the directory contacts and groups from the adapter into separate system and personal
 * collections, then keeps presence, avatars and email flags on those Contact objects current.
 * GetDirectory must run first, because it creates the collections that the other methods
 * enumerate; the constructor only records the group ID used as the default for new personal
 * contacts. XMPP presence records are mapped per jid into each contact's XmppPresenceStates and
 * then folded by priority into one XMPPPresence. Telephony events become a bitmask that maps to a
 * TelehonyPresenceState. Avatars arrive as base64, are written to files under application data and
 * referenced by URI, and the write methods forward personal contact changes and the logged-in
 * user's presence to the adapter.
 */
using OnexPAdapter;
using System.Linq;
using System.Collections.Generic;
using System;
using System.IO;
using System.Threading;

namespace CalriRo
{    
    internal class DirectoryService 
    {
        /// <summary>
        /// Holds the ID of the adapter group with an empty name, found by the constructor.
        /// AddPersonalContact gives this group to new contacts that have none, and the value stays
        /// 0 if no such group exists.
        /// </summary>
        private long _allGroupID;
        /// <summary>
        /// Set and read only through IsLoaded; nothing in this class changes it, GetDirectory
        /// included.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Created fresh by GetDirectory and null until then; most methods enumerate it without a
        /// null check.
        /// </summary>
        private SortableObservableCollection<Contact> _systemContacts;
        private SortableObservableCollection<Contact> _personalContacts;
        /// <summary>
        /// Rebuilt by GetDirectory, with each group built from the personal contact collection.
        /// </summary>
        private List<ContactGroup> _directoryGroups;
        /// <summary>
        /// Backing list for ContactDirectory, refilled on every read.
        /// </summary>
        private List<Contact> _allContacts;
        /// <summary>
        /// Bit values combined by getStateBitMask. Each is a distinct power of two, so any mix of
        /// the four gives a value from 0 to 15.
        /// </summary>
        private static int OFFHOOK_FLAG = 0x1;
        private static int FWD_FLAG = 0x2;
        private static int DND_FLAG = 0x4;
        private static int IM_ONLINE_FLAG = 0x8;
        /// <summary>
        /// Content type that the adapter fills in through the ref argument of GetContactPhoto,
        /// later read by ConvertBytesToImage. GetAvatar, on its background thread, and UpdateAvatar
        /// both use it, and an empty value is taken to mean the contact has no photo.
        /// </summary>
        private string ImageType;
        
        #region Public Methods

        /// <summary>
        /// ORs in one bit per true flag: offhook with dnd gives 0x1 | 0x4 = 5, and all four give
        /// 15. SetContactTelephonyPresence passes !onhook as offhook.
        /// </summary>
        private int getStateBitMask(Boolean offhook, Boolean fwd, Boolean dnd, Boolean online)
        {
            int flags = 0;
            if (fwd)            
            {
                flags |= FWD_FLAG;                
            }
            if (dnd)
            {
                flags |= DND_FLAG;                
            }

            if (offhook)
            {
                flags |= OFFHOOK_FLAG;              
            }

            if (online)
            {
                flags |= IM_ONLINE_FLAG;               
            }

            return flags;           
        }

        /// <summary>
        /// Scans the adapter groups for one whose name is null or empty and keeps its ID; if
        /// several match, the last one wins. No contacts are loaded here.
        /// </summary>
        public DirectoryService()
        {
            List<directoryContactGroup> directoryGrps = UserControlMain.GetInstance().Adapter.GetContactGroups();
            foreach (directoryContactGroup grp in directoryGrps)
            {
                if (string.IsNullOrEmpty(grp.groupName))
                {
                    _allGroupID = grp.groupID;
                }
            }
        }

        public long AllGroupID
        {
            get { return _allGroupID; }
        }
        
        public bool IsLoaded
        {
            get { return _isLoaded; }
            set { _isLoaded = value; }
        }
        
        public SortableObservableCollection<Contact> SystemContacts
        {
            get { return _systemContacts; }
        }
        
        public SortableObservableCollection<Contact> PersonalContacts
        {
            get { return _personalContacts; }
        }
        
        public List<ContactGroup> DirectoryGroups
        {
            get { return _directoryGroups; }
            set { _directoryGroups = value; }
        }
        
        /// <summary>
        /// Concatenates system then personal contacts into the one cached list on every get.
        /// Because the same list instance is cleared and refilled, a list a caller received earlier
        /// changes as well. GetDirectory must have run first, since enumerating a null collection
        /// throws.
        /// </summary>
        public List<Contact> ContactDirectory
        {
           
            get
            {
                if (_allContacts == null)
                {
                    _allContacts = new List<Contact>();
                }
                else
                {
                    _allContacts.Clear();
                }
                foreach (Contact cnt in _systemContacts)
                {
                    _allContacts.Add(cnt);
                }
                foreach (Contact cnt in _personalContacts)
                {
                    _allContacts.Add(cnt);
                }
                return _allContacts;
            }
        }
        /// <summary>
        ///     Get contact directory information
        /// </summary>
        public void GetDirectory()
        {
            // Any exception is logged and swallowed, leaving the collections filled only as far as
            // they got.
            try
            {
                // All four collections are replaced rather than cleared, so anything still bound
                // to the old instances keeps the old contents.
                _allContacts = new List<Contact>();
                _systemContacts = new SortableObservableCollection<Contact>(new List<Contact>());
                _personalContacts = new SortableObservableCollection<Contact>(new List<Contact>());
                _directoryGroups = new List<ContactGroup>();
                
                List<directoryContact> contacts = UserControlMain.GetInstance().Adapter.GetDirectory();

                // A null result leaves both contact collections empty, but groups are still loaded
                // below.
                if (contacts != null)
                {
                    foreach (directoryContact contact in contacts)
                    {
                        // Contacts of any other type are dropped.
                        if (contact.contactType == ContactType.PERSONAL_CONTACT)
                        {
                            //Make sure we are not adding duplicate personal contacts
                            Contact dup = _personalContacts.FirstOrDefault(con => con.DirectoryContact.id == contact.id);
                            // Duplicates are detected by id within the same type only. The first
                            // occurrence wins, and the same id can still appear once in each
                            // collection.
                            if (dup == null)
                            {
                                _personalContacts.Add(new Contact(contact, true, false));
                            }
                        }
                        else if (contact.contactType == ContactType.SYSTEM_CONTACT)
                        {
                            //Make sure we are not adding duplicate system contacts
                            Contact dup = _systemContacts.FirstOrDefault(con => con.DirectoryContact.id == contact.id);
                            if (dup == null)
                            {
                                _systemContacts.Add(new Contact(contact, true, false));
                            }
                        }
                    }
                }

                // Groups are fetched from the adapter again here, and each one is given the
                // personal contact collection, not the system one.
                List<directoryContactGroup> groups = UserControlMain.GetInstance().Adapter.GetContactGroups();
                foreach (directoryContactGroup grp in groups)
                {
                    _directoryGroups.Add(new ContactGroup(grp, _personalContacts));
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("GetDirectory", "Error while getting directory", new object[] { "EXCEPTION:" + ex.ToString() });
            }
        }
        
        /// <summary>
        /// Presence for both collections is fetched synchronously before the avatar thread starts,
        /// so avatars are loaded in the background after presence is in place.
        /// </summary>
        public void GetXMPPPresence()
        {
            GetXMPPPresence(_systemContacts);
            GetXMPPPresence(_personalContacts);

            //Get Avatar on a separate thread
            Thread avatarThread = new Thread(new ThreadStart(GetAvatar));
            // The thread is not joined; GetAvatar handles its own exceptions.
            avatarThread.Start();
        }
        
        /// <summary>
        /// Wraps a single contact in a temporary collection, so the private loader resets and fills
        /// only that contact's XmppPresenceStates and XMPPPresence. The contact does not have to be
        /// in either directory collection.
        /// </summary>
        public void GetPresenceForNewContact(Contact _contact)
        {
            List<Contact> cont = new List<Contact>();
            cont.Add(_contact);
            GetXMPPPresence(new SortableObservableCollection<Contact>(cont));
        }

        /// <summary>
        /// For each system contact, asks the adapter for a base64 photo, saves it to a file and
        /// sets AvatarURI from the file path. Personal contacts with the same sysJID get the same
        /// URI, and contacts without a photo get the generic packaged image.
        /// </summary>
        public void GetAvatar()
        {
            try
            {
                string imageByte = string.Empty;
                ImageCreatedEventArgs imageCreatedEventArg;
                List<Contact> cntList = null;
                // The try encloses the whole loop, so an exception for one contact, such as
                // invalid base64, ends processing for all the contacts after it.
                foreach (Contact cnt in _systemContacts)
                {
                    //System Contacts
                    imageByte = UserControlMain.GetInstance().Adapter.GetContactPhoto(cnt.DirectoryContact.sysJID, ref ImageType);
                    // Whether a photo exists is decided by the content type, not by the returned
                    // data.
                    if (!string.IsNullOrEmpty(ImageType))
                    {
                        ConvertBytesToImage(cnt.DirectoryContact.sysJID, imageByte, out imageCreatedEventArg);
                        // CreateImage clears ImageName when the file path would fall outside the
                        // avatar folder; the generic image is then used instead.
                        if (imageCreatedEventArg.ImageName != null)
                        {
                            cnt.AvatarURI = ImagePath(imageCreatedEventArg.ImagePath);
                            try
                            {
                                // Matching is by sysJID. An exception here is logged and the
                                // system contact loop carries on.
                                cntList = _personalContacts.Where(con => con.DirectoryContact.sysJID == cnt.DirectoryContact.sysJID).ToList();
                                if (cntList != null)
                                {
                                    foreach (Contact con in cntList)
                                    {
                                        con.AvatarURI = cnt.AvatarURI;
                                    }
                                }
                            }
                            catch (Exception err)
                            {
                                UserControlMain.GetInstance().CalriRoLogger.LogError("GetAvatar",
                                    "Error while setting avatar for personal contact", new object[] { "EXCEPTION:" + err.ToString() });
                            }
                        }
                        else
                        {
                            //avatar_generic  is set for other contacts who do not have avatar
                            string genericImagePath = "pack://application:,,,/CalriRo;component/Images/avatar_generic.png";
                            cnt.AvatarURI = new Uri(genericImagePath);
                        }
                    }
                    else
                    {
                        // With no content type, only contacts that have a sysJID get the generic
                        // image; the others keep their current AvatarURI.
                        if (cnt.DirectoryContact.sysJID != null)
                        {
                            //avatar_generic  is set for other contacts who do not have avatar
                            string genericImagePath = "pack://application:,,,/CalriRo;component/Images/avatar_generic.png";
                            cnt.AvatarURI = new Uri(genericImagePath);                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("GetAvatar", "Error while setting avatar for system directory contacts",
                    new object[] { "EXCEPTION:" + ex.ToString() });
            }
        }
        
        /// <summary>
        /// Runs the same steps as GetAvatar, but only for the first system contact whose sysJID
        /// equals jid. Here personal contacts receive whatever URI was set, generic or not, and
        /// nothing happens when no system contact matches.
        /// </summary>
        public void UpdateAvatar(string jid)
        {
            try
            {
                string imageByte = string.Empty;
                ImageCreatedEventArgs imageCreatedEventArg;
                IEnumerable<Contact> cntList = null;
                
                foreach (Contact cnt in _systemContacts)
                {
                    if (cnt.DirectoryContact.sysJID == jid)
                    {
                        //System Contacts
                        imageByte = UserControlMain.GetInstance().Adapter.GetContactPhoto(cnt.DirectoryContact.sysJID, ref ImageType);
                        if (!string.IsNullOrEmpty(ImageType))
                        {
                            ConvertBytesToImage(cnt.DirectoryContact.sysJID, imageByte, out imageCreatedEventArg);
                            if (imageCreatedEventArg.ImageName != null)
                            {
                                cnt.AvatarURI = ImagePath(imageCreatedEventArg.ImagePath);
                            }
                            else
                            {
                                //avatar_generic  is set for other contacts who do not have avatar
                                string genericImagePath = "pack://application:,,,/CalriRo;component/Images/avatar_generic.png";
                                cnt.AvatarURI = new Uri(genericImagePath);
                            }
                        }
                        else
                        {
                            //avatar_generic  is set for other contacts who do not have avatar
                            string genericImagePath = "pack://application:,,,/CalriRo;component/Images/avatar_generic.png";
                            cnt.AvatarURI = new Uri(genericImagePath);
                        }

                        try
                        {
                            // A deferred query, enumerated by the loop below; it only reads the
                            // collection.
                            cntList = _personalContacts.Where(con => con.DirectoryContact.sysJID == cnt.DirectoryContact.sysJID);
                            if (cntList != null)
                            {
                                foreach (Contact con in cntList)
                                {
                                    con.AvatarURI = cnt.AvatarURI;
                                }
                            }
                        }
                        catch (Exception err)
                        {
                            UserControlMain.GetInstance().CalriRoLogger.LogError("UpdateAvatar",
                                "Error while setting avatar for personal contact", new object[] { "EXCEPTION:" + err.ToString() });
                        }
                        
                        //break the loop once you update avatar for one contact
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UpdateAvatar", "Error while setting avatar for system directory contacts",
                    new object[] { "EXCEPTION:" + ex.ToString() });
            }
        }

        /// <summary>
        /// Returns null for null or empty input, otherwise a Uri; an absolute file path such as the
        /// one CreateImage produces becomes a file URI. The Uri constructor throws on a relative
        /// path.
        /// </summary>
        public Uri ImagePath(string imagePath)
        {
            if (!string.IsNullOrEmpty(imagePath))
            {
                return new Uri(imagePath);
            }
            return null;
        }
        
        /// <summary>
        /// Decodes the base64 text, which throws FormatException on invalid input, and wraps the
        /// bytes with the current ImageType and the jid as the file name. CreateImage then writes
        /// the file and either fills ImagePath or clears ImageName.
        /// </summary>
        private void ConvertBytesToImage(string jabberId, string imageByteData, out ImageCreatedEventArgs imageCreatedEventArg)
        {
            byte[] imageBytes = Convert.FromBase64String(imageByteData);
            imageCreatedEventArg = new ImageCreatedEventArgs();
            imageCreatedEventArg.ImageByte = imageBytes;
            imageCreatedEventArg.ImageType = ImageType;
            imageCreatedEventArg.ImageName = jabberId;
            CreateImage(imageCreatedEventArg);
        }

        private void CreateImage(ImageCreatedEventArgs e)
        {
            // A fixed folder under the roaming application data folder; the avatars go into an
            // Avatars folder below it.
            string dirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Galdevia" + @"\" + @"IP Office" + @"\" + @"Galdevia IP Office Plug-In");
            string[] imageType = e.ImageType.Split('/');
            string pathDir = dirPath + "\\" + @"Avatars" + "\\";
            string filePath = pathDir + e.ImageName + "." + imageType[1];
            string fullDir = Path.GetFullPath(pathDir);
            string fullPath = Path.GetFullPath(filePath);
            // The jid becomes part of the file name, so both paths are normalized and the file
            // must lie inside the avatar folder without being the folder itself. If not, name and
            // path are cleared so that callers fall back to the generic image.
            if (!fullPath.StartsWith(fullDir, StringComparison.OrdinalIgnoreCase) || fullPath.Length == fullDir.Length)
            {
                e.ImageName = null;
                e.ImagePath = null;
                return;
            }
            filePath = fullPath;
            // The folder is created on first use; CreateDirectory also creates any missing parent
            // folders.
            if (!Directory.Exists(pathDir))
            {
                Directory.CreateDirectory(pathDir);
            }
            
            // FileMode.Create truncates an existing file, so both branches overwrite any earlier
            // avatar for the same jid with the new bytes.
            if (!File.Exists(filePath))
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    fs.Write(e.ImageByte, 0, e.ImageByte.Length);
                    fs.Close();
                }
            }
            else if (File.Exists(filePath))
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    fs.Write(e.ImageByte, 0, e.ImageByte.Length);
                    fs.Close();
                }
            }
            // Set only after a successful write; this normalized path is what ImagePath turns into
            // a Uri.
            e.ImagePath = filePath;
        }

        /// <summary>
        /// Builds one adapter request from every xmpp id of the given contacts, maps each returned
        /// state to an XMPPPresenceState stored per jid, then folds each contact's states into
        /// XMPPPresence. An error is logged and stops all remaining work.
        /// </summary>
        private void GetXMPPPresence(SortableObservableCollection<Contact> contactList)
        {
            try
            {
                List<string> jabberidList = new List<string>();
                foreach (Contact cnt in contactList)
                {
                    //Initialize all contacts first
                    if (cnt.DirectoryContact.xmppIds != null)
                    {
                        //Need to add all jabber ids for each of the contacts.
                        //and will use in get presencestate status.
                        foreach (string xmppid in cnt.DirectoryContact.xmppIds)
                        {
                            jabberidList.Add(xmppid);
                        }
                    }

                    //Initialize presencestates before fetching presencestate for each jid
                    cnt.XmppPresenceStates = new Dictionary<string, XMPPPresenceState>();
                }

                // With no ids at all the adapter is not called, so XMPPPresence keeps its old
                // value even though every dictionary was emptied above.
                if (jabberidList.Count > 0)
                {
                    List<PresenceState> presenceStates = new List<PresenceState>();
                    bool ignorePresenceState = false;
                    // The list created on the line above is replaced by this result.
                    presenceStates = UserControlMain.GetInstance().Adapter.GetPresenceState(jabberidList);
                    foreach (PresenceState presence in presenceStates)
                    {
                        ignorePresenceState = false;
                        
                        //Please note if your jid - is not shared then we will not get
                        //your presencestate for another jid. You will be ignored.
                        //Only problem when, we have profile api. Then logged in user
                        //jid is not shared will be ignored as well. 
                        //So we need to filter logged-in user presencestate.
                        if (presence.jid == UserControlMain.GetInstance().Me.DirectoryContact.sysJID
                            && (!presence.sharedPresence))
                        {
                            // This check needs Me to be set; a null Me throws, and the catch below
                            // logs it.
                            ignorePresenceState = true;
                        }

                        if (!ignorePresenceState)
                        {
                            // The order of the tests matters. Mode UNDEFINED or INVISIBLE with
                            // type NONE means AVAILABLE; otherwise type UNAVAILABLE or UNINIT wins
                            // over the mode; only then are AWAY, DND or INVISIBLE modes used. So
                            // mode AWAY with type UNAVAILABLE gives OFFLINE, and a mode matching
                            // none of the tests stays UNKNOWN.
                            XMPPPresenceState state = XMPPPresenceState.UNKNOWN;
                            if ((presence.mode == PresenceMode.UNDEFINED || presence.mode == PresenceMode.INVISIBLE) && presence.type == PresenceType.NONE)
                            {
                                state = XMPPPresenceState.AVAILABLE;
                            }
                            else if (presence.type == PresenceType.UNAVAILABLE)
                            {
                                state = XMPPPresenceState.OFFLINE;
                            }
                            else if (presence.type == PresenceType.UNINIT)
                            {
                                state = XMPPPresenceState.UNKNOWN;
                            }
                            else if (presence.mode == PresenceMode.AWAY)
                            {
                                state = XMPPPresenceState.AWAY;
                            }
                            else if (presence.mode == PresenceMode.DND)
                            {
                                state = XMPPPresenceState.DND;
                            }
                            else if (presence.mode == PresenceMode.INVISIBLE)
                            {
                                state = XMPPPresenceState.UNKNOWN;
                            }

                            // The state goes to every contact that lists this jid, so contacts
                            // that share an id all receive it.
                            foreach (Contact cnt in contactList)
                            {
                                if (cnt.DirectoryContact.xmppIds != null)
                                {
                                    foreach (string xmppId in cnt.DirectoryContact.xmppIds)
                                    {
                                        if (xmppId == presence.jid)
                                        {
                                            // Dictionary.Add throws ArgumentException if the
                                            // response holds the same jid twice for one contact;
                                            // the outer catch then ends the update.
                                            cnt.XmppPresenceStates.Add(presence.jid, state);
                                            // Only the contact's own sysJID supplies its status
                                            // message; its other ids contribute state only.
                                            if (cnt.DirectoryContact.sysJID == presence.jid)
                                            {
                                                cnt.XMPPStatusMsg = presence.status;
                                            }
                                            // Stops at the first matching id of this contact, so a
                                            // contact gets at most one entry per reported jid.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            UserControlMain.GetInstance().CalriRoLogger.LogDebug("GetXMPPPresence", "Ignoring the presence state change as this is not a shared presence.");
                        }
                    }

                    // The merge compares each state with the contact's current XMPPPresence and
                    // keeps the higher one, as UpdateXMPPPresence does: DND, then AVAILABLE, AWAY,
                    // OFFLINE and UNKNOWN.
                    foreach (Contact cnt in contactList)
                    {
                        //OE, less than one contact id might be present in which case
                        //we need not overwrite first contact id's presence state.
                        foreach (string xmppId in cnt.XmppPresenceStates.Keys)
                        {
                            // Per key, DND always replaces the current value and AVAILABLE
                            // replaces anything but DND. AWAY replaces anything below AVAILABLE,
                            // OFFLINE replaces only UNKNOWN or NOTAVAILABLE, and UNKNOWN replaces
                            // only NOTAVAILABLE. NOTAVAILABLE replaces anything but UNKNOWN. The
                            // starting point is the contact's previous XMPPPresence, not a reset
                            // value: starting from UNKNOWN, OFFLINE then AWAY gives OFFLINE and
                            // then AWAY.
                            XMPPPresenceState current = XMPPPresenceState.UNKNOWN;
                            // The key comes from the dictionary's own key set, so the lookup
                            // always finds it.
                            cnt.XmppPresenceStates.TryGetValue(xmppId, out current);
                            if (current == XMPPPresenceState.DND)
                            {
                                cnt.XMPPPresence = XMPPPresenceState.DND;
                            }
                            else if (current == XMPPPresenceState.AVAILABLE)
                            {
                                if (cnt.XMPPPresence != XMPPPresenceState.DND)
                                {
                                    cnt.XMPPPresence = XMPPPresenceState.AVAILABLE;
                                }
                            }
                            else if (current == XMPPPresenceState.AWAY)
                            {
                                if (cnt.XMPPPresence != XMPPPresenceState.AVAILABLE && cnt.XMPPPresence != XMPPPresenceState.DND)
                                {
                                    cnt.XMPPPresence = XMPPPresenceState.AWAY;
                                }
                            }
                            else if (current == XMPPPresenceState.OFFLINE)
                            {
                                if (cnt.XMPPPresence != XMPPPresenceState.AWAY && cnt.XMPPPresence != XMPPPresenceState.AVAILABLE && cnt.XMPPPresence != XMPPPresenceState.DND)
                                {
                                    cnt.XMPPPresence = XMPPPresenceState.OFFLINE;
                                }
                            }
                            else if (current == XMPPPresenceState.UNKNOWN)
                            {
                                if (cnt.XMPPPresence != XMPPPresenceState.OFFLINE && cnt.XMPPPresence != XMPPPresenceState.AWAY && cnt.XMPPPresence != XMPPPresenceState.AVAILABLE && cnt.XMPPPresence != XMPPPresenceState.DND)
                                {
                                    cnt.XMPPPresence = XMPPPresenceState.UNKNOWN;
                                }
                            }
                            else if (current == XMPPPresenceState.NOTAVAILABLE)
                            {
                                if (cnt.XMPPPresence != XMPPPresenceState.UNKNOWN)
                                {
                                    cnt.XMPPPresence = XMPPPresenceState.NOTAVAILABLE;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("GetXMPPPresence", "Error while getting XMPP Presence",
                    new object[] { "EXCEPTION:" + ex.ToString() });
            }
        }

        /// <summary>
        /// Applies each state in list order to both collections and forwards it to the IM contact
        /// list. There is no catch here, so an exception stops the states that remain.
        /// </summary>
        public void UpdateXMPPPresence(List<PresenceState> states)
        {
            foreach (PresenceState pres in states)
            {
                //Update system contacts
                UpdateXMPPPresence(_systemContacts, pres);

                //Update personal contacts
                UpdateXMPPPresence(_personalContacts, pres);

                //Update IM
                UserControlMain.GetInstance().UpdateIMContactXMPPPresence(pres);
            }
        }

        /// <summary>
        /// For each contact, overwrites the stored state for the jid if it is already a key, then
        /// recomputes XMPPPresence from all stored states. Jids that are not already keys are never
        /// added, so the contacts must first have been loaded by GetXMPPPresence.
        /// </summary>
        private void UpdateXMPPPresence(SortableObservableCollection<Contact> contacts, PresenceState state)
        {
            foreach (Contact cnt in contacts)
            {
                //Update presence for the matching contact base on key
                foreach (string key in cnt.XmppPresenceStates.Keys)
                {
                    if (key == state.jid)
                    {
                        bool ignorePresenceState = false;

                        //Please note if your jid is not shared then we will not get
                        //your presencestate for another jid. You will be ignored.
                        if (state.jid == UserControlMain.GetInstance().Me.DirectoryContact.sysJID
                            && (!state.sharedPresence))
                        {
                            ignorePresenceState = true;
                        }

                        if (!ignorePresenceState)
                        {
                            // Uses the same mapping order as GetXMPPPresence, written through the
                            // indexer because the key is known to exist. A mode that matches no
                            // branch leaves the old value.
                            if ((state.mode == PresenceMode.UNDEFINED || state.mode == PresenceMode.INVISIBLE) && state.type == PresenceType.NONE)
                            {
                                cnt.XmppPresenceStates[key] = XMPPPresenceState.AVAILABLE;
                            }
                            else if (state.type == PresenceType.UNAVAILABLE)
                            {
                                cnt.XmppPresenceStates[key] = XMPPPresenceState.OFFLINE;
                            }
                            else if (state.type == PresenceType.UNINIT)
                            {
                                cnt.XmppPresenceStates[key] = XMPPPresenceState.UNKNOWN;
                            }
                            else if (state.mode == PresenceMode.AWAY)
                            {
                                cnt.XmppPresenceStates[key] = XMPPPresenceState.AWAY;
                            }
                            else if (state.mode == PresenceMode.DND)
                            {
                                cnt.XmppPresenceStates[key] = XMPPPresenceState.DND;
                            }
                            else if (state.mode == PresenceMode.INVISIBLE)
                            {
                                cnt.XmppPresenceStates[key] = XMPPPresenceState.UNKNOWN;
                            }

                            //Update the contat presence message
                            if (cnt.DirectoryContact.sysJID == key)
                            {
                                cnt.XMPPStatusMsg = state.status;
                            }
                            // Leaving the key loop right after the indexer write means the
                            // enumerator is never advanced over a changed dictionary.
                            break;
                        }
                        else
                        {
                            // The skip is logged and the key loop goes on, but dictionary keys are
                            // unique, so no later key can match the jid.
                            UserControlMain.GetInstance().CalriRoLogger.LogDebug("UpdateXMPPPresence", "Ignoring the presence state change as this is not a shared presence.");
                        }
                    }
                }

                //Multiple contact points update
                // avaliable and dnd get the hights proirity
                //if they are multiple contact id and only one contact pint is not available
                //still consider the contact will be available.
                XMPPPresenceState multipleState = XMPPPresenceState.UNKNOWN;
                // Five passes over the keys pick the highest state present, in the order DND,
                // AVAILABLE, AWAY, OFFLINE, UNKNOWN, starting from UNKNOWN every time. This runs
                // for every contact, not only the one that changed. For {a: OFFLINE, b: AWAY} the
                // first two passes find nothing and the third stops at AWAY; an empty dictionary,
                // or one holding only NOTAVAILABLE, gives UNKNOWN.
                foreach (string key in cnt.XmppPresenceStates.Keys)
                {
                    XMPPPresenceState current = XMPPPresenceState.UNKNOWN;
                    cnt.XmppPresenceStates.TryGetValue(key, out current);
                    if (current == XMPPPresenceState.DND)
                    {
                        multipleState = XMPPPresenceState.DND;
                        break;
                    }
                }

                if (multipleState != XMPPPresenceState.DND)
                {
                    foreach (string key in cnt.XmppPresenceStates.Keys)
                    {
                        XMPPPresenceState current = XMPPPresenceState.UNKNOWN;
                        cnt.XmppPresenceStates.TryGetValue(key, out current);
                        if (current == XMPPPresenceState.AVAILABLE)
                        {
                            multipleState = XMPPPresenceState.AVAILABLE;
                            break;
                        }
                    }
                }

                if (multipleState != XMPPPresenceState.AVAILABLE && multipleState != XMPPPresenceState.DND)
                {
                    foreach (string key in cnt.XmppPresenceStates.Keys)
                    {
                        XMPPPresenceState current = XMPPPresenceState.UNKNOWN;
                        cnt.XmppPresenceStates.TryGetValue(key, out current);
                        if (current == XMPPPresenceState.AWAY)
                        {
                            multipleState = XMPPPresenceState.AWAY;
                            break;
                        }
                    }
                }

                if ((multipleState != XMPPPresenceState.AWAY)
                    && (multipleState != XMPPPresenceState.AVAILABLE)
                    && (multipleState != XMPPPresenceState.DND))
                {
                    foreach (string key in cnt.XmppPresenceStates.Keys)
                    {
                        XMPPPresenceState current = XMPPPresenceState.UNKNOWN;
                        cnt.XmppPresenceStates.TryGetValue(key, out current);
                        if (current == XMPPPresenceState.OFFLINE)
                        {
                            multipleState = XMPPPresenceState.OFFLINE;
                            break;
                        }
                    }
                }

                if ((multipleState != XMPPPresenceState.OFFLINE) &&
                    (multipleState != XMPPPresenceState.AWAY) &&
                    (multipleState != XMPPPresenceState.AVAILABLE) &&
                    (multipleState != XMPPPresenceState.DND))
                {
                    foreach (string key in cnt.XmppPresenceStates.Keys)
                    {
                        XMPPPresenceState current = XMPPPresenceState.UNKNOWN;
                        cnt.XmppPresenceStates.TryGetValue(key, out current);
                        if (current == XMPPPresenceState.UNKNOWN)
                        {
                            multipleState = XMPPPresenceState.UNKNOWN;
                            break;
                        }
                    }
                }
                //Update multiple contact point presence
                cnt.XMPPPresence = multipleState;
            }
        }

        /// <summary>
        /// Update contact presence
        /// </summary>
        public void UpdateTelephonyPresence(telephonyPresenceEvent presence)
        {
            // An exception in the system contact pass skips the personal contact and IM updates.
            try
            {
                //Update system contacts
                UpdateTelephonyPresence(presence, _systemContacts);

                //Update personal contacts
                UpdateTelephonyPresence(presence, _personalContacts);

                //Update IM contacts members
                UserControlMain.GetInstance().UpdateIMContactTelephonyPresence(presence);
                
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UpdateTelephonyPresence", "Error while updating telephony presence",
                    new object[] { "EXCEPTION:" + ex.ToString() });
            }
        }
        
        /// <summary>
        /// Hides every personal contact that is not in group grpID and shows the rest; system
        /// contacts are not touched. A contact in several groups is shown if any of them matches.
        /// </summary>
        public void FilterPersonalDirectory(long grpID)
        {
            bool inGroup;
            foreach (Contact con in _personalContacts)
            {
                inGroup = false;
                foreach (directoryContactGroup grp in con.DirectoryContact.groups)
                {
                    if(grp.groupID==grpID)
                    {
                        inGroup = true;
                        break;
                    }
                }
                if(!inGroup)
                {
                    con.IsHidden = true;
                }
                else
                {
                    con.IsHidden = false;
                }
            }
        }

        /// <summary>
        /// Only contacts whose non-empty workPhone equals the event's device are changed; all
        /// others keep their state.
        /// </summary>
        private void UpdateTelephonyPresence(telephonyPresenceEvent presence, SortableObservableCollection<Contact> contacts)
        {
            foreach (Contact cnt in contacts)
            {
                if (cnt.DirectoryContact != null)
                {
                    if (!string.IsNullOrEmpty(cnt.DirectoryContact.workPhone) && cnt.DirectoryContact.workPhone == presence.telephonyPresence.forDevice)
                    {
                        // TelephonyStatus becomes a suffix starting with ", ". It names the
                        // forward target in parentheses when one is given and is cleared when
                        // forwarding is off.
                        cnt.TelephonyPresence = SetContactTelephonyPresence(presence.telephonyPresence);
                        if (presence.telephonyPresence.fwdon)
                        {
                            if (!string.IsNullOrEmpty(presence.telephonyPresence.fwdTo))
                            {
                                cnt.TelephonyStatus = ", " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyForwarded"].ToString() + " (" + presence.telephonyPresence.fwdTo + ")";
                            }
                            else
                            {
                                cnt.TelephonyStatus = ", " + UserControlMain.GetInstance().ResourceStrings["String_TelephonyForwarded"].ToString();
                            }
                        }
                        else
                        {
                            cnt.TelephonyStatus = string.Empty;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds a 4-bit mask from off hook, forward, DND and online, then overrides it with 254
        /// for ringing, or with 255 or 256 for an out-of-service phone that is on hook. The result
        /// is mapped through the switch.
        /// </summary>
        public TelehonyPresenceState SetContactTelephonyPresence(TelephonyPresence presence)
        {            
            // Non-empty only when forwarding is on and a target is given; it is used just to
            // choose between the two logged-off codes.
            string newFwdto = "";
            if (presence.fwdon)
            {
                if (!string.IsNullOrEmpty(presence.fwdTo))
                {
                    newFwdto = presence.fwdTo;
                }
            }

            int calculatedState = 0;

            calculatedState = getStateBitMask(!presence.onhook, presence.fwdon, presence.dndon, presence.online);
            
            //if inservice is false
            if (!presence.inservice && presence.onhook)
            {
                // Reached only for a phone that is not in service and is on hook. This test comes
                // before ringing, so such a phone reports logged off even while ringing, and 255
                // and 256 both map to LOGGEDOFF.
                if (((newFwdto != null) && (newFwdto.Length > 0)))
                {
                    calculatedState = 256;
                }
                else
                {
                    calculatedState = 255;
                }
            }
            else if (presence.ringing)
            {
                // Ringing replaces the mask only when the logged-off case above does not apply.
                calculatedState = 254;
            }
           
            // Off hook (bit 1) gives BUSY whatever else is set. DND without off hook (4, 6, 12 or
            // 14) gives OFFLINE, and forward alone (2) or online alone (8) gives AVAILABLE. For
            // example, on hook, forwarded and online is 2 | 8 = 10, which gives AVAILABLE.
            switch (calculatedState)
            {
                case (0x0000):
                    //Y | N | N | N
                    return TelehonyPresenceState.AVAILABLE;                    
                case (0x0001):
                    //Y | Y | N | N
                    return TelehonyPresenceState.BUSY;                    
                case (0x0002):
                    //Y | N | Y | N
                    return TelehonyPresenceState.AVAILABLE;
                case (0x0003):
                    //Y | Y | Y | N
                    return TelehonyPresenceState.BUSY;
                case (0x0004):
                    //Y | N | N | Y
                    return TelehonyPresenceState.OFFLINE;
                case (0x0005):
                    //Y | Y | N | Y
                    return TelehonyPresenceState.BUSY;
                case (0x0006):
                    //Y | N | Y | Y
                    return TelehonyPresenceState.OFFLINE;
                case (0x0007):
                    //Y | Y | Y | Y
                    return TelehonyPresenceState.BUSY;
                
                case (0x0008):
                    //N | N | N | N
                    return TelehonyPresenceState.AVAILABLE;
                case (0x0009):
                    //N | Y | N | N
                    return TelehonyPresenceState.BUSY;
                case (0x000A):
                    //N | N | Y | N
                    return TelehonyPresenceState.AVAILABLE;
                case (0x000B):
                    //N | Y | Y | N
                    return TelehonyPresenceState.BUSY;
                case (0x000C):
                    //N | N | N | Y
                    return TelehonyPresenceState.OFFLINE;
                case (0x000D):
                    //N | Y | N | Y
                    return TelehonyPresenceState.BUSY;
                case (0x000E):
                    //N | N | Y | Y
                    return TelehonyPresenceState.OFFLINE;
                case (0x000F):
                    //N | Y | Y | Y
                    return TelehonyPresenceState.BUSY;
                // for ringing state return TELEPHONY_PRESENCE_STATE_RINGING
                case (254):
                    return TelehonyPresenceState.RINGING;
                // extension loggedoff return TELEPHONY_PRESENCE_STATE_LOGGEDOFF
                case (0x00FF):
                    return TelehonyPresenceState.LOGGEDOFF;

                case (0x0100):
                    return TelehonyPresenceState.LOGGEDOFF;

                default:
                    return TelehonyPresenceState.UNKNOWN;
            }
        }

        /// <summary>
        /// Copies FullName into firstName on the underlying record before sending, so the adapter
        /// stores the display name as the first name. The local collections are not changed.
        /// </summary>
        public void UpdatePersonalContact(Contact contact)
        {
            personalDirectoryContact pDContact = new personalDirectoryContact();
            contact.DirectoryContact.firstName = contact.FullName;
            pDContact.contact = contact.DirectoryContact;
            UserControlMain.GetInstance().Adapter.ModifyPersonalContact(pDContact);
        }
        
        /// <summary>
        /// Calls the adapter directly; the contact is not removed from PersonalContacts here.
        /// </summary>
        public void DeletePersonalContact(Contact contact)
        {
            UserControlMain.GetInstance().Adapter.DeletePersonalContact(contact.DirectoryContact);
        }
        
        /// <summary>
        /// Goes through the list overload, so single and bulk removal from a group use the same
        /// adapter call.
        /// </summary>
        public void DeletePersonalContact(Contact contact, int grpID)
        {
            DeletePersonalContacts(new List<Contact>() { contact }, grpID);
        }
        
        public void DeletePersonalContacts(List<Contact> contacts, int grpID)
        {
            List<directoryContact> directoryContactsList = new List<directoryContact>();
            foreach (Contact cont in contacts)
            {
                directoryContactsList.Add(cont.DirectoryContact);
            }
            // An empty input list sends nothing to the adapter.
            if (directoryContactsList.Count > 0)
            {
                UserControlMain.GetInstance().Adapter.DeletePersonalContacts(directoryContactsList, grpID);
            }
        }
        
        /// <summary>
        /// Prepares the underlying record for creation and sends it; the local collections are not
        /// updated here.
        /// </summary>
        public void AddPersonalContact(Contact contact)
        {
            contact.DirectoryContact.firstName = contact.FullName;
            //In C# zero(0) is not considered as null
            //Corrected the values for the following two as the addresspicker limits the entries to 999
            contact.DirectoryContact.id = 0;
            // A personalId of -1 is sent as 0; any other value passes through unchanged.
            if (contact.DirectoryContact.personalId == -1)
            {
                contact.DirectoryContact.personalId = 0;
            }
            
            contact.DirectoryContact.contactType = ContactType.PERSONAL_CONTACT;
            // A contact with no groups is placed in the group found by the constructor, whose ID
            // is 0 if none was found.
            if (contact.DirectoryContact.groups.Length == 0)
            {
                directoryContactGroup dirGroup = new directoryContactGroup();
                dirGroup.groupID = AllGroupID;
                directoryContactGroup[] dirGroups = { dirGroup };
                contact.DirectoryContact.groups = dirGroups;
            }
            personalDirectoryContact pDContact = new personalDirectoryContact();
            pDContact.contact = contact.DirectoryContact;
            UserControlMain.GetInstance().Adapter.AddPersonalContact(pDContact);
        }

        /// <summary>
        /// Maps the requested state back to a mode and type pair that the readers above decode into
        /// the same state. For example, OFFLINE becomes INVISIBLE with type UNAVAILABLE, which
        /// decodes as OFFLINE because the type is tested first. Other states leave mode and type at
        /// their defaults.
        /// </summary>
        public void SetLoggedInUserPresence(XMPPPresenceState state)
        {
            PresenceState presenceToBeSet = new PresenceState();
            // The jid is built from the adapter configuration as user name, "@" and server, not
            // taken from Me.
            presenceToBeSet.jid = UserControlMain.GetInstance().Adapter.ClientApplication.Config.uName + "@" + UserControlMain.GetInstance().Adapter.ClientApplication.Config.server;
            if (state == XMPPPresenceState.AVAILABLE)
            {
                presenceToBeSet.mode = PresenceMode.UNDEFINED;
                presenceToBeSet.type = PresenceType.NONE;
            }
            else if (state == XMPPPresenceState.AWAY)
            {
                presenceToBeSet.mode = PresenceMode.AWAY;
                presenceToBeSet.type = PresenceType.NONE;
            }
            else if (state == XMPPPresenceState.OFFLINE)
            {
                presenceToBeSet.mode = PresenceMode.INVISIBLE;
                presenceToBeSet.type = PresenceType.UNAVAILABLE;
            }
            else if (state == XMPPPresenceState.DND)
            {
                presenceToBeSet.mode = PresenceMode.DND;
                presenceToBeSet.type = PresenceType.NONE;
            }

            //Before Set presence "DEFAULT STRING" is set to sharedPresence and adapter expect 
            //empty string only. So we will reset it to blank string.
            if(UserControlMain.GetInstance().Me != null)
            {
                // The placeholder resource text is never sent as a status; any other message, null
                // included, is passed through. With Me null, the status keeps its default.
                if (UserControlMain.GetInstance().Me.XMPPStatusMsg == UserControlMain.GetInstance().ResourceStrings["String_SetStatusMsg"].ToString())
                {
                    presenceToBeSet.status = string.Empty;
                }
                else
                {
                    presenceToBeSet.status = UserControlMain.GetInstance().Me.XMPPStatusMsg;
                }
            }

            // The same record goes to both adapter calls, system presence first.
            UserControlMain.GetInstance().Adapter.SetSystemPresenceState(presenceToBeSet);
            UserControlMain.GetInstance().Adapter.SetPresenceState(presenceToBeSet);
        }

        /// <summary>
        /// Uses the same state mapping as SetLoggedInUserPresence but sends the given message
        /// unchanged, and only to SetPresenceState.
        /// </summary>
        public void SetLoggedInUserStatusMsg(XMPPPresenceState state, string msg)
        {
            PresenceState presenceToBeSet = new PresenceState();
            presenceToBeSet.jid = UserControlMain.GetInstance().Adapter.ClientApplication.Config.uName + "@" + UserControlMain.GetInstance().Adapter.ClientApplication.Config.server;
            if (state == XMPPPresenceState.AVAILABLE)
            {
                presenceToBeSet.mode = PresenceMode.UNDEFINED;
                presenceToBeSet.type = PresenceType.NONE;
            }
            else if (state == XMPPPresenceState.AWAY)
            {
                presenceToBeSet.mode = PresenceMode.AWAY;
                presenceToBeSet.type = PresenceType.NONE;
            }
            else if (state == XMPPPresenceState.OFFLINE)
            {
                presenceToBeSet.mode = PresenceMode.INVISIBLE;
                presenceToBeSet.type = PresenceType.UNAVAILABLE;
            }
            else if (state == XMPPPresenceState.DND)
            {
                presenceToBeSet.mode = PresenceMode.DND;
                presenceToBeSet.type = PresenceType.NONE;
            }
            presenceToBeSet.status = msg;
            UserControlMain.GetInstance().Adapter.SetPresenceState(presenceToBeSet);
        }

        /// <summary>
        /// Sets IsEmailParticipant on every contact in both collections. Errors per contact are
        /// caught by the overload below, so this catch only sees errors such as a null collection.
        /// </summary>
        public void UpdateEmailParticipantList(List<string> ids)
        {
            try
            {
                foreach (Contact cnt in _systemContacts)
                {
                    UpdateEmailParticipantList(ids, cnt);
                }
                foreach (Contact cnt in _personalContacts)
                {
                    UpdateEmailParticipantList(ids, cnt);
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UpdateEmailParticipantList",
                    "Exception while UpdateEmailParticipantList in directoty service", new object[] { "EXCEPTION : " + ex.ToString(), "STACKTRACE : " + ex.StackTrace });
            }
        }

        /// <summary>
        /// Compares case-insensitively by lower-casing the ids and checking work, personal and
        /// other email in that order; the first hit sets the flag. A null email or id throws in
        /// ToLower, the catch logs it, and the flag keeps its old value. The id list is lower-cased
        /// again for each contact.
        /// </summary>
        private void UpdateEmailParticipantList(List<string> ids, Contact contact)
        {
            try
            {
                //Convert all the strings to lower case.
                List<string> lowerCaseEmailIds = new List<string>();
                foreach (string id in ids)
                {
                    lowerCaseEmailIds.Add(id.ToLower());
                }

                if (lowerCaseEmailIds.Contains(contact.DirectoryContact.workEmail.ToLower()))
                {
                    contact.IsEmailParticipant = true;
                }
                else if (lowerCaseEmailIds.Contains(contact.DirectoryContact.personalEmail.ToLower()))
                {
                    contact.IsEmailParticipant = true;
                }
                else if (lowerCaseEmailIds.Contains(contact.DirectoryContact.otherEmail.ToLower()))
                {
                    contact.IsEmailParticipant = true;
                }
                else
                {
                    contact.IsEmailParticipant = false;
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UpdateEmailParticipantList", "Exception while UpdateEmailParticipantList with contact in directoty service",
                    new object[] { "EXCEPTION : " + ex.ToString(), "STACKTRACE : " + ex.StackTrace });
            }
        }
        #endregion
    }
}
