/*
 * A WPF settings panel that lists the user's call profiles in a grid and shows the selected
 * profile's call pickup, mobility, forwarding, twinning, telecommuter and voicemail options in an
 * edit area, with every server call going through the shared UserControlMain instance.
 * LoadUserProfiles fetches the profiles and runs IsMatchFoundForDetectedProfile to decide which
 * single profile is active. It then wraps each settings object in a Profile through
 * UpdateProfileDisplayDetails and binds the list to the grid. The option handlers write straight
 * into selectedUserProfile.Settings, so PopulateProfileSettings has to run whenever that field
 * changes, or the controls and the object being edited drift apart. New profiles are created on
 * Save and deleted ones are removed at once, while Update later sends profiles marked "edit" and
 * the active choice. Reloads triggered by the main control's update event are skipped while
 * isDirty is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Interop;
using System.Windows.Forms.Integration;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlSettingsProfiles.xaml
    /// </summary>
    public partial class UserControlSettingsProfiles : UserControl
    {
        #region Variables
        /// <summary>
        /// Text of the header of the column the user last sorted by, taken from the header's
        /// TextBlock in DataGridProfiles_Sorting.
        /// </summary>
        private string sortHeader;
        private string prevSortHeader;
        /// <summary>
        /// Direction that DataGridProfiles_Sorting works out as following the column's current one,
        /// paired with the header text.
        /// </summary>
        private SortDescription prevSortDescription;
        /// <summary>
        /// Raw settings array from the last reload. IsMatchFoundForDetectedProfile rewrites the
        /// active flags on these same objects, and the Profile wrappers point at them through
        /// Settings, so a change made through either one is seen by both.
        /// </summary>
        private UserProfileSettings[] settings = null;
        /// <summary>
        /// Configuration from the main control. When it is null, PopulateProfileSettings leaves the
        /// twinning and telecommuter controls with whatever visibility the previous profile gave
        /// them.
        /// </summary>
        private UserConfigSettings userConfigSettings = null;
        /// <summary>
        /// The profile that every option handler writes into. It is set by grid selection, the
        /// radio buttons, Add, Discard and Delete, and must point at the profile the controls show.
        /// </summary>
        private Profile selectedUserProfile;
        /// <summary>
        /// Number of settings named Home, Office, Mobile or Detected, counted before Detected may
        /// be left out of the list. The add link hides when the list holds this count plus 4. With
        /// all four defaults present and Detected inactive, the count is 4 but only 3 are listed,
        /// so the link hides once 5 custom profiles exist (8 listed).
        /// </summary>
        private int defaultProfileCount = 0;
        /// <summary>
        /// Profile that was active when the radio handler last ran or the list was last loaded.
        /// rdbSelect_Checked compares against it to tell whether the active choice really changed.
        /// </summary>
        private Profile prevActiveProfile = null;
        private List<SortDescription> prevSortInfo = new List<SortDescription>();
        private List<DataGridColumn> prevColumnInfo = new List<DataGridColumn>();
        /// <summary>
        /// Items bound to the grid. It holds a Detected entry only when that profile is active, and
        /// new profiles join it only after Save.
        /// </summary>
        private List<Profile> userProfiles = new List<Profile>();
        /// <summary>
        /// Current edit mode: "add", "edit", "delete" or empty. Only "add" makes the name box
        /// editable, and only "edit" keeps the edit area enabled across a grid selection change.
        /// </summary>
        private string operation = string.Empty;
        /// <summary>
        /// Error code from the last failed validation inside Update, kept so the caller can run the
        /// public ApplyFocusOnErrors after Update returns false.
        /// </summary>
        private int validationErrorCode =0; 
        /// <summary>
        /// Set once the user changes the active profile or starts an edit. While it is true,
        /// LoadUserProfiles does nothing, so an update event cannot overwrite choices that have not
        /// been sent yet.
        /// </summary>
        public bool isDirty = false;
        /// <summary>
        /// Panel that last subscribed to the shared main control's profile update event.
        /// </summary>
        private static UserControlSettingsProfiles currentInstance = null;
        #endregion

        /// <summary>
        /// Builds the controls, fills the mobility list and moves the shared update-event
        /// subscription from any earlier panel to this one.
        /// </summary>
        public UserControlSettingsProfiles()
        {
            InitializeComponent();
            // The order of these two entries is a contract: index 0 is read as FIXED and any other
            // index as GALDEVIA_VOIP, both here in the combo handler and in
            // PopulateProfileSettings.
            this.cmbMobilityMode.Items.Clear();
            this.cmbMobilityMode.Items.Add(UserControlMain.GetInstance().ResourceStrings["String_UseDefaultDeskphone"].ToString());
            this.cmbMobilityMode.Items.Add(UserControlMain.GetInstance().ResourceStrings["String_FwdMobTwinTelecomm"].ToString());
            // Greeting entries depend on the greetings known to the main control, so they are
            // filled for each profile in PopulateProfileSettings rather than here.
            this.cmbActiveGreeting.Items.Clear();
            // The main control is a single shared instance that outlives this panel. The handler
            // of the previously created panel is removed before this one is added, so a re-created
            // panel does not leave the old one subscribed and reloading on every update.
            if (currentInstance != null)
            {
                UserControlMain.GetInstance().ProfileUpdateEvent -= new UserControlMain.ProfileUpdateEventHandler(currentInstance.UserControlSettingsProfiles_ProfileUpdateEvent);
            }
            currentInstance = this;
            // Removing this instance's own handler before adding it keeps the handler from being
            // attached twice. Removing a delegate that was never added has no effect, so the first
            // call is harmless.
            UserControlMain.GetInstance().ProfileUpdateEvent -= new UserControlMain.ProfileUpdateEventHandler(UserControlSettingsProfiles_ProfileUpdateEvent);
            UserControlMain.GetInstance().ProfileUpdateEvent += new UserControlMain.ProfileUpdateEventHandler(UserControlSettingsProfiles_ProfileUpdateEvent);

        }

        #region Public Method Update
        /// <summary>
        /// Sends pending changes. Each profile's Active flag is copied into its settings. Profiles
        /// with status "edit" are validated and sent with UpdateUserProfile, and
        /// SetActiveUserProfile is called for the active one. On the first invalid profile the
        /// method selects it, shows it for editing, stores the code in validationErrorCode and
        /// returns false. Profiles earlier in the list have already been sent by then; later ones
        /// are not touched.
        /// </summary>
        public bool Update()
        {
            foreach (Profile p in userProfiles)
            {
                // The grid and radio buttons change Profile.Active, so the settings object is
                // brought in line before anything is sent. The Specified flag marks active as set
                // together with its value.
                p.Settings.active = p.Active;
                p.Settings.activeSpecified = true;
                if (p.Status == "edit")
                {
                    // A failed check has already shown its warning box inside ValidateProfile, so
                    // only the selection and focus state is handled here.
                    if (this.ValidateProfile(p, out validationErrorCode))
                    {
                        UserControlMain.GetInstance().UpdateUserProfile(p.Settings);
                    }
                    else
                    {
                        // Reset the Selected profile details and enable the profile settings for further edit operation
                        this.DataGridProfiles.SelectedItem = p;
                        this.PopulateProfileSettings(p);
                        this.EnableProfileSettings(true);
                        return false;
                    }
                }
                // rdbSelect_Checked and the reload leave a single active profile, so in normal use
                // this call is made once.
                if (p.Settings.active)
                {
                    UserControlMain.GetInstance().SetActiveUserProfile(p.Settings.profileName);
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Rebuilds userProfiles from the server unless isDirty is set. Settings and user
        /// configuration are fetched and the active profile is resolved against Detected. Every
        /// setting is then wrapped for display, and the grid, selection and add link are refreshed.
        /// </summary>
        public void LoadUserProfiles()
        {
            if (isDirty == false)
            {
                // The configuration is fetched even when profiles is null, so later populate calls
                // use the newest configuration either way.
                UserProfiles profiles = UserControlMain.GetInstance().GetAllUserProfilesWithDetails();
                userConfigSettings = UserControlMain.GetInstance().GetUserConfigurationSettings();
                if (profiles != null)
                {
                    settings = profiles.UserProfileSettings;
                    if (settings != null)
                    {
                        // The list and the default count are reused across reloads, so both are
                        // reset before being built again.
                        userProfiles.Clear();
                        defaultProfileCount = 0;
                        // First only the profiles that are already active are compared with
                        // Detected, then every profile. Example: if Detected's options equal the
                        // active Office profile, Office stays active. If they match no active
                        // profile but equal Home, Home becomes active. If nothing matches,
                        // Detected is left as the only active profile. Any exception is swallowed
                        // so the list is still built.
                        try
                        {
                            bool matchFound = IsMatchFoundForDetectedProfile(true);
                            if (!matchFound)
                            {
                                matchFound = IsMatchFoundForDetectedProfile(false);
                            }
                        }
                        catch
                        { }
                        foreach (UserProfileSettings setting in settings)
                        {
                            Profile profile = new Profile();
                            // IsMatchFoundForDetectedProfile normalizes -1 only when a Detected
                            // entry exists, so the same mapping to 0 is repeated here for every
                            // profile.
                            if (setting.activeGreetingId == -1)
                            {
                                setting.activeGreetingId = 0;
                            }
                            // The active flags set by the match step are read here, so the Profile
                            // wrappers reflect the resolved active profile.
                            profile = UpdateProfileDisplayDetails(profile, setting);
                            // When several profiles are active the last one wins. When none is
                            // active, selectedUserProfile keeps its value from before the reload.
                            if (profile.Active)
                            {
                                selectedUserProfile = profile;
                                prevActiveProfile = profile;
                            }
                            if (setting.profileName == "Home" || setting.profileName == "Office" || setting.profileName == "Mobile" || setting.profileName == "Detected")
                            {
                                defaultProfileCount++;
                            }
                            // Detected is listed only while it is the active profile. Every other
                            // profile is always listed.
                            if (setting.profileName != "Detected" || setting.active == true)
                            {
                                userProfiles.Add(profile);
                            }
                        }
                        // List<T> raises no change notifications, so the source is cleared and set
                        // again to make the grid read the rebuilt list.
                        DataGridProfiles.ItemsSource = null;
                        DataGridProfiles.ItemsSource = userProfiles;
                        DataGridProfiles.SelectedItem = selectedUserProfile;
                        // Same formula as after Save and Delete: the link hides once the list
                        // reaches the default count plus 4 entries.
                        lnkAddProfile.Visibility = userProfiles.Count == defaultProfileCount + 4 ? Visibility.Hidden : Visibility.Visible;
                    }
                }
                // Re-enables the profile list, which AddProfile disables while a new profile is
                // being entered.
                gbProfileSelection.IsEnabled = true;
            }
        }

        /// <summary>
        /// Finds the first settings entry named "Detected" and compares each other profile with it.
        /// With activeProfileOnly true, only profiles already active are compared. On the first
        /// match, that profile becomes the only active one and true is returned. With no match,
        /// Detected becomes the only active one and false is returned. So whenever a Detected entry
        /// exists, the active flags of every entry are rewritten. When settings is null or has no
        /// Detected entry, nothing changes and false is returned.
        /// </summary>
        private bool IsMatchFoundForDetectedProfile(bool activeProfileOnly)
        {
            UserProfileSettings detectedSetting = null;
            bool matchFound = false;
            if (settings != null)
            {
                foreach (UserProfileSettings setting in settings)
                {
                    if (setting.profileName == "Detected")
                    {
                        detectedSetting = setting;
                        break;
                    }
                }
                if (detectedSetting != null)
                {
                    foreach (UserProfileSettings setting in settings)
                    {
                        // Greeting ids of -1 are stored as 0 before any comparison, so both values
                        // compare as the same greeting.
                        if (setting.activeGreetingId == -1)
                        {
                            setting.activeGreetingId = 0;
                        }
                        if (setting.profileName != "Detected")
                        {
                            if ((activeProfileOnly == true && setting.active == true) || activeProfileOnly == false)
                            {
                                // Call pickup and mobility mode must match in every mode. The
                                // nested checks below add the mode-specific fields.
                                if (setting.callPickupEnabled == detectedSetting.callPickupEnabled &&
                                     setting.mobilityMode == detectedSetting.mobilityMode)
                                {
                                    // Forwarding, twinning and telecommuter fields matter only in
                                    // the GALDEVIA_VOIP mode; for other modes these checks pass by
                                    // default.
                                    if (setting.mobilityMode != UserProfileSettingsMobilityMode.GALDEVIA_VOIP ||
                                        setting.forwardingEnabled == detectedSetting.forwardingEnabled)
                                    {
                                        // Number fields are compared only when their feature is
                                        // on. Two profiles with forwarding off match even if their
                                        // stored numbers differ.
                                        if (setting.mobilityMode != UserProfileSettingsMobilityMode.GALDEVIA_VOIP ||
                                            !setting.forwardingEnabled ||
                                            setting.forwardingNumber == detectedSetting.forwardingNumber)
                                        {
                                            if (setting.mobilityMode != UserProfileSettingsMobilityMode.GALDEVIA_VOIP ||
                                                setting.forwardingType == detectedSetting.forwardingType)
                                            {
                                                if (setting.mobilityMode != UserProfileSettingsMobilityMode.GALDEVIA_VOIP ||
                                                    setting.mobileTwinningEnabled == detectedSetting.mobileTwinningEnabled)
                                                {
                                                    if (setting.mobilityMode != UserProfileSettingsMobilityMode.GALDEVIA_VOIP ||
                                                        !setting.mobileTwinningEnabled ||
                                                        setting.mobileTwinningNumber == detectedSetting.mobileTwinningNumber)
                                                    {
                                                        if (setting.mobilityMode != UserProfileSettingsMobilityMode.GALDEVIA_VOIP ||
                                                            setting.telecommuterContinuous == detectedSetting.telecommuterContinuous)
                                                        {
                                                            if (setting.mobilityMode != UserProfileSettingsMobilityMode.GALDEVIA_VOIP ||
                                                                setting.telecommuterEnabled == detectedSetting.telecommuterEnabled)
                                                            {
                                                                if (setting.mobilityMode != UserProfileSettingsMobilityMode.GALDEVIA_VOIP ||
                                                                    !setting.telecommuterEnabled ||
                                                                    setting.telecommuterNumber == detectedSetting.telecommuterNumber)
                                                                {

                                                                    // Greeting, call-me-back and e-mail switches must
                                                                    // match whatever the mobility mode is.
                                                                    if (setting.activeGreetingId == detectedSetting.activeGreetingId &&
                                                                        setting.voicemailCallMeBackOn == detectedSetting.voicemailCallMeBackOn &&
                                                                        setting.voicemailEmailOn == detectedSetting.voicemailEmailOn)
                                                                    {
                                                                        // The e-mail mode is compared only when e-mail is
                                                                        // on, because it has no effect otherwise.
                                                                        if (!setting.voicemailEmailOn ||
                                                                            setting.voicemailEmailMode == detectedSetting.voicemailEmailMode)
                                                                        {
                                                                            if (setting.voiceMailOnPhone == detectedSetting.voiceMailOnPhone
                                                                                && setting.voicemailOutcallingEnabled == detectedSetting.voicemailOutcallingEnabled)
                                                                            {
                                                                                // The outcalling number counts only when outcalling
                                                                                // is enabled, as with the forwarding numbers above.
                                                                                if (!setting.voicemailOutcallingEnabled ||
                                                                                    setting.voicemailOutcallingNumber == detectedSetting.voicemailOutcallingNumber)
                                                                                {

                                                                                    if (setting.voicemailRingbackOn == detectedSetting.voicemailRingbackOn)
                                                                                    {
                                                                                        // The first match wins and the loop stops, so
                                                                                        // settings order decides between equal profiles.
                                                                                        // All other profiles are made inactive.
                                                                                        foreach (UserProfileSettings other in settings)
                                                                                        {
                                                                                            // The Detected entry itself becomes inactive here as
                                                                                            // well. Only the matched entry gets its Specified
                                                                                            // flag set.
                                                                                            other.active = other == setting;
                                                                                        }
                                                                                        setting.activeSpecified = true;
                                                                                        matchFound = true;
                                                                                        // Ends the outer loop, so no later profile is
                                                                                        // compared once one has matched.
                                                                                        break;
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Detected becomes the only active profile so that it is listed and shown as
                    // the current profile.
                    if (!matchFound)
                    {
                        foreach (UserProfileSettings other in settings)
                        {
                            other.active = other == detectedSetting;
                        }
                    }
                }
            }
            return matchFound;
        }

        #region Populate Profile Settings
        /// <summary>
        /// Copies one profile's settings into the edit controls and sets which controls show.
        /// Visibility depends on the profile's flags, on userConfigSettings, and on the main
        /// control's greetings, voicemail status and voicemail settings. Callers set
        /// selectedUserProfile before calling, so that the handlers fired by these control changes
        /// and later user edits apply to the profile shown.
        /// </summary>
        private void PopulateProfileSettings(Profile profile)
        {
            // The four default names are shown in their localized form, and custom names are shown
            // exactly as stored.
            txtName.Text = profile.Settings.profileName == "Home" || profile.Settings.profileName == "Office" || profile.Settings.profileName == "Mobile" || profile.Settings.profileName == "Detected" ? profile.LocalizedName : profile.Settings.profileName;
            chkEnableCallPickup.IsChecked = profile.Settings.callPickupEnabled;
            // Any mode other than FIXED selects index 1, the GALDEVIA_VOIP entry.
            cmbMobilityMode.SelectedIndex = profile.Settings.mobilityMode == UserProfileSettingsMobilityMode.FIXED ? 0 : 1;
            // At most one forwarding box ends up checked: the one whose type matches
            // forwardingType, and only while forwarding is enabled. With forwarding off, both are
            // cleared.
            chkFwdUnconditional.IsChecked = profile.Settings.forwardingType == UserProfileSettingsForwardingType.UNCONDITIONAL && profile.Settings.forwardingEnabled == true;
            chkFwdOnNoAnswer.IsChecked = profile.Settings.forwardingType == UserProfileSettingsForwardingType.BUSYOREXTERNALNOANSWER && profile.Settings.forwardingEnabled == true;
            txtFwdNumber.Text = profile.Settings.forwardingNumber;
            tblFwdNumber.Visibility = profile.Settings.forwardingEnabled ? Visibility.Visible : Visibility.Collapsed;
            txtFwdNumber.Visibility = profile.Settings.forwardingEnabled ? Visibility.Visible : Visibility.Collapsed;
            chkEnableMobileTwinning.IsChecked = profile.Settings.mobileTwinningEnabled;
            txtTwinningNumber.Text = profile.Settings.mobileTwinningNumber;
            chkEnableTelecommuter.IsChecked = profile.Settings.telecommuterEnabled;
            txtTelecommuterNumber.Text = profile.Settings.telecommuterNumber;
            // The two telecommuter sub-options are written only when telecommuter is on. Otherwise
            // they keep whatever state the previously shown profile left.
            if (profile.Settings.telecommuterEnabled == true)
            {
                chkMakeTestCall.IsChecked = !profile.Settings.telecommuterContinuous;
                chkHoldLine.IsChecked = profile.Settings.telecommuterContinuous;
            }
            // Without configuration the visibility of these controls is left unchanged. With it,
            // twinning is always offered, while telecommuter controls need
            // oneXTelecommuterEnabled.
            if (userConfigSettings != null)
            {
                this.tblEnableMobTwin.Visibility = Visibility.Visible;
                this.chkEnableMobileTwinning.Visibility = Visibility.Visible;
                this.tblTwinningNumber.Visibility = profile.Settings.mobileTwinningEnabled == true ? Visibility.Visible : Visibility.Collapsed;
                this.txtTwinningNumber.Visibility = profile.Settings.mobileTwinningEnabled == true ? Visibility.Visible : Visibility.Collapsed;
                this.tblEnableTelecomm.Visibility = userConfigSettings.oneXTelecommuterEnabled == true ? Visibility.Visible : Visibility.Collapsed;
                this.chkEnableTelecommuter.Visibility = userConfigSettings.oneXTelecommuterEnabled == true ? Visibility.Visible : Visibility.Collapsed;
                this.tblTelecommuterNumber.Visibility = userConfigSettings.oneXTelecommuterEnabled == true && profile.Settings.telecommuterEnabled == true ? Visibility.Visible : Visibility.Collapsed;
                this.txtTelecommuterNumber.Visibility = userConfigSettings.oneXTelecommuterEnabled == true && profile.Settings.telecommuterEnabled == true ? Visibility.Visible : Visibility.Collapsed;
                this.tblMkTestCall.Visibility = userConfigSettings.oneXTelecommuterEnabled == true && profile.Settings.telecommuterEnabled == true ? Visibility.Visible : Visibility.Collapsed;
                this.chkMakeTestCall.Visibility = userConfigSettings.oneXTelecommuterEnabled == true && profile.Settings.telecommuterEnabled == true ? Visibility.Visible : Visibility.Collapsed;
                this.tblHoldLine.Visibility = userConfigSettings.oneXTelecommuterEnabled == true && profile.Settings.telecommuterEnabled == true ? Visibility.Visible : Visibility.Collapsed;
                this.chkHoldLine.Visibility = userConfigSettings.oneXTelecommuterEnabled == true && profile.Settings.telecommuterEnabled == true ? Visibility.Visible : Visibility.Collapsed;
            }
            // Populate Active Greetings
            cmbActiveGreeting.Items.Clear();
            // The list holds only the system greeting when the main control has no greetings, an
            // empty list, or a single entry whose id is "unassigned".
            if (UserControlMain.GetInstance().greetings == null || (UserControlMain.GetInstance().greetings.Count == 1 && UserControlMain.GetInstance().greetings[0].greetingId == "unassigned") || UserControlMain.GetInstance().greetings.Count == 0)
            {
                this.cmbActiveGreeting.Items.Add(UserControlMain.GetInstance().ResourceStrings["String_SystemGreeting"].ToString());
            }
            else if (UserControlMain.GetInstance().greetings != null)
            {
                // The system greeting is always at index 0 and is followed by every greeting name
                // in order. Index 0 is the fallback used further down.
                this.cmbActiveGreeting.Items.Add(UserControlMain.GetInstance().ResourceStrings["String_SystemGreeting"].ToString());
                foreach (AVMGreetingSnapshotData greeting in UserControlMain.GetInstance().greetings)
                {
                    this.cmbActiveGreeting.Items.Add(greeting.greetingName);
                }
            }

            // Picks the greeting whose id string equals the profile's numeric id. For example,
            // activeGreetingId 3 selects the greeting with id "3". An id with no matching
            // greeting, such as 0, leaves nothing selected, and the check below then falls back to
            // index 0.
            if (cmbActiveGreeting.Items.Count > 1)
            {
                cmbActiveGreeting.IsEnabled = true;
                foreach (AVMGreetingSnapshotData greeting in UserControlMain.GetInstance().greetings)
                {
                    if (greeting.greetingId == profile.Settings.activeGreetingId.ToString())
                    {
                        cmbActiveGreeting.SelectedItem = greeting.greetingName;
                        break;
                    }
                }
            }
            else
            {
                // With only the system greeting available, the box is fixed on that entry and
                // disabled.
                cmbActiveGreeting.SelectedIndex = 0;
                cmbActiveGreeting.IsEnabled = false;
            }
            if (cmbActiveGreeting.SelectedItem == null)
            {
                cmbActiveGreeting.SelectedIndex = 0;
            }
            chkVoicemail.IsChecked = profile.Settings.voicemailOn;
            chkVoicemailRingback.IsChecked = profile.Settings.voicemailRingbackOn;
            chkVoicemailOutcalling.IsChecked = profile.Settings.voicemailOutcallingEnabled;
            // Outcalling can be toggled only when the voicemail status is known, ONLINE and not in
            // embedded mode. The number fields below follow the same rule and also need outcalling
            // to be enabled in the profile.
            chkVoicemailOutcalling.IsEnabled = (UserControlMain.GetInstance().voicemailStatus != null &&
                                               UserControlMain.GetInstance().voicemailStatus.voicemailStatus == voicemailStatus.ONLINE &&
                                               UserControlMain.GetInstance().voicemailStatus.embaddedVMMode == false);
            txtOutcallingNumber.Text = profile.Settings.voicemailOutcallingNumber;
            tblOutcallingNumber.Visibility = UserControlMain.GetInstance().voicemailStatus != null && UserControlMain.GetInstance().voicemailStatus.voicemailStatus == voicemailStatus.ONLINE &&
                                                UserControlMain.GetInstance().voicemailStatus.embaddedVMMode == false &&
                                                profile.Settings.voicemailOutcallingEnabled == true ? Visibility.Visible : Visibility.Collapsed;
            txtOutcallingNumber.Visibility = UserControlMain.GetInstance().voicemailStatus != null && UserControlMain.GetInstance().voicemailStatus.voicemailStatus == voicemailStatus.ONLINE &&
                                             UserControlMain.GetInstance().voicemailStatus.embaddedVMMode == false &&
                                             profile.Settings.voicemailOutcallingEnabled == true ? Visibility.Visible : Visibility.Collapsed;
            chkVoicemailEmail.IsChecked = profile.Settings.voicemailEmailOn;
            // E-mail mode options show only when the profile has e-mail on, voicemail is ONLINE
            // and the voicemail settings' e-mail mode is something other than NONE. The label and
            // check box need the last two conditions.
            spVoicemailEmail.Visibility = profile.Settings.voicemailEmailOn &&
                                          UserControlMain.GetInstance().voicemailStatus != null &&
                                          UserControlMain.GetInstance().voicemailStatus.voicemailStatus == voicemailStatus.ONLINE &&
                                          UserControlMain.GetInstance().voicemailSettings != null &&
                                          UserControlMain.GetInstance().voicemailSettings.voicemailEmailMode != VoicemailEmailModeType.NONE ? Visibility.Visible : Visibility.Collapsed;
            tblVoicemailEmail.Visibility = UserControlMain.GetInstance().voicemailStatus != null && UserControlMain.GetInstance().voicemailStatus.voicemailStatus == voicemailStatus.ONLINE &&
                         UserControlMain.GetInstance().voicemailSettings != null &&
                           UserControlMain.GetInstance().voicemailSettings.voicemailEmailMode != VoicemailEmailModeType.NONE ? Visibility.Visible : Visibility.Collapsed;
            chkVoicemailEmail.Visibility = UserControlMain.GetInstance().voicemailStatus != null && UserControlMain.GetInstance().voicemailStatus.voicemailStatus == voicemailStatus.ONLINE &&
                         UserControlMain.GetInstance().voicemailSettings != null &&
                            UserControlMain.GetInstance().voicemailSettings.voicemailEmailMode != VoicemailEmailModeType.NONE ? Visibility.Visible : Visibility.Collapsed;
            // FORWARD and COPY get their own buttons, and every other mode checks Alert. When
            // e-mail is off, the buttons keep their previous state.
            if (profile.Settings.voicemailEmailOn)
            {
                if (profile.Settings.voicemailEmailMode == UserProfileSettingsVoicemailEmailMode.FORWARD)
                {
                    rdbForward.IsChecked = true;
                }
                else if (profile.Settings.voicemailEmailMode == UserProfileSettingsVoicemailEmailMode.COPY)
                {
                    rdbCopy.IsChecked = true;
                }
                else
                {
                    rdbAlert.IsChecked = true;
                }
            }
            // The two buttons are opposites, so exactly one of browser or phone playback is
            // checked.
            rdbBrowser.IsChecked = !profile.Settings.voiceMailOnPhone;
            rdbPhone.IsChecked = profile.Settings.voiceMailOnPhone;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Fills a Profile from settings: the internal and display names, the active flag, a
        /// summary line built from resource format strings, and edit and delete permissions. The
        /// settings object itself is linked, not copied. The same Profile is returned, so callers
        /// may use the result or the argument.
        /// </summary>
        private Profile UpdateProfileDisplayDetails(Profile pfl, UserProfileSettings s)
        {
            pfl.Name = s.profileName;
            // Only the four default names are localized. Any other name is shown as the user typed
            // it.
            if (s.profileName == "Detected")
            {
                pfl.LocalizedName = UserControlMain.GetInstance().ResourceStrings["String_LabelDetected"].ToString();
            }
            else if (s.profileName == "Home")
            {
                pfl.LocalizedName = UserControlMain.GetInstance().ResourceStrings["String_LabelHome"].ToString();
            }
            else if (s.profileName == "Office")
            {
                pfl.LocalizedName = UserControlMain.GetInstance().ResourceStrings["String_LabelOffice"].ToString();
            }
            else if (s.profileName == "Mobile")
            {
                pfl.LocalizedName = UserControlMain.GetInstance().ResourceStrings["String_LabelMobile"].ToString();
            }
            else
            {
                pfl.LocalizedName = s.profileName;
            }
            pfl.Active = s.active;
            // The summary starts empty and each resource format string appends one part.
            // Forwarding, twinning and telecommuter parts appear only outside FIXED mode, and each
            // only when that feature is on.
            pfl.Description = "";
            pfl.Description += string.Format(UserControlMain.GetInstance().ResourceStrings["String_CallPickup"].ToString(), (s.callPickupEnabled ? UserControlMain.GetInstance().ResourceStrings["String_On"].ToString() : UserControlMain.GetInstance().ResourceStrings["String_Off"].ToString()));
            if (s.mobilityMode == UserProfileSettingsMobilityMode.FIXED)
            {
                pfl.Description += UserControlMain.GetInstance().ResourceStrings["String_AtDeskphone"].ToString();
            }
            else
            {
                if (s.forwardingEnabled)
                {
                    pfl.Description += string.Format(UserControlMain.GetInstance().ResourceStrings["String_FwdTo"].ToString(), s.forwardingNumber);
                }
                if (s.mobileTwinningEnabled)
                {
                    pfl.Description += string.Format(UserControlMain.GetInstance().ResourceStrings["String_MobileTwinTo"].ToString(), s.mobileTwinningNumber);
                }
                if (s.telecommuterEnabled)
                {
                    pfl.Description += string.Format(UserControlMain.GetInstance().ResourceStrings["String_TelecommTo"].ToString(), s.telecommuterNumber);
                }
            }
            pfl.Description += string.Format(UserControlMain.GetInstance().ResourceStrings["String_VM"].ToString(), s.voicemailOn ? UserControlMain.GetInstance().ResourceStrings["String_On"].ToString() : UserControlMain.GetInstance().ResourceStrings["String_Off"].ToString());
            pfl.Description += string.Format(UserControlMain.GetInstance().ResourceStrings["String_Ringback"].ToString(), s.voicemailRingbackOn ? UserControlMain.GetInstance().ResourceStrings["String_On"].ToString() : UserControlMain.GetInstance().ResourceStrings["String_Off"].ToString());
            // E-mail text: Off when e-mail is off, otherwise Alert or Forward by mode. Any other
            // mode while on, including COPY and NONE, shows the copy text.
            pfl.Description += string.Format(UserControlMain.GetInstance().ResourceStrings["String_Email"].ToString(), s.voicemailEmailOn ? s.voicemailEmailMode == UserProfileSettingsVoicemailEmailMode.ALERT ? UserControlMain.GetInstance().ResourceStrings["String_VoicemailEmailAlert"].ToString() : s.voicemailEmailMode == UserProfileSettingsVoicemailEmailMode.FORWARD ? UserControlMain.GetInstance().ResourceStrings["String_VoicemailEmailForward"].ToString() : UserControlMain.GetInstance().ResourceStrings["String_VoicemailEmailCopy"].ToString() : UserControlMain.GetInstance().ResourceStrings["String_Off"].ToString());
            // Detected cannot be edited, and its status is blanked so Update never treats it as an
            // edit to send.
            pfl.IsEditAllowed = s.profileName == "Detected" ? false : true;
            if (!pfl.IsEditAllowed)
            {
                pfl.Status = "";
            }
            // The four default profiles cannot be deleted, and custom profiles can.
            pfl.IsDeleteAllowed = s.profileName == "Home" || s.profileName == "Office" || s.profileName == "Mobile" || s.profileName == "Detected"? false : true;
            pfl.Settings = s;
            return pfl;
        }

        /// <summary>
        /// Enables or disables the edit area. The name box is editable only while adding a new
        /// profile, whatever the argument, so existing profiles cannot be renamed through it.
        /// </summary>
        private void EnableProfileSettings(bool enable)
        {
            gdEditViewProfile.IsEnabled = enable;
            txtName.IsEnabled = operation == "add" ? true : false;
        }
        #endregion

        #region Validation
        /// <summary>
        /// Shows a warning and returns false on the first failed rule. errorCode gets a code from 1 to
        /// 7 that ApplyFocusOnErrors maps to a control; 0 means the profile passed.
        /// </summary>
        private bool ValidateProfile(Profile profile, out int errorCode)
        {
            // Counts at most one match, because the loop stops at the first profile with the same
            // name.
            int duplicateCount = 0;
            errorCode = 0;
            // Checks run in a fixed order and stop at the first failure, so errorCode always names
            // the earliest rule broken.
            if (profile.Name == string.Empty)
            {
                System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_ProfileNameEmpty"].ToString(), UserControlMain.GetInstance().ResourceStrings["String_ProgramName"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                errorCode = 1;
                return false;
            }
            // An existing profile is already in userProfiles and so matches itself. That is why a
            // duplicate is rejected only for status "new", since a new profile joins the list only
            // after Save. Names are compared case-sensitively, so "home" does not clash with
            // "Home".
            foreach (Profile p in userProfiles)
            {
                if (p.Name == profile.Name)
                {
                    duplicateCount++;
                    break;
                }
            }
            if (duplicateCount > 0 && profile.Status == "new")
            {
                System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_DuplicateProfileName"].ToString(), UserControlMain.GetInstance().ResourceStrings["String_ProgramName"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                errorCode = 2;
                return false;
            }
            // Each enabled feature needs a non-empty number. The enable handlers for twinning,
            // telecommuter and outcalling clear the number when switched off, so turning one back
            // on means entering the number again.
            if (profile.Settings.forwardingEnabled && profile.Settings.forwardingNumber == string.Empty)
            {
                System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_InvalidFwdNo"].ToString(), UserControlMain.GetInstance().ResourceStrings["String_ProgramName"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                errorCode = 3;
                return false;
            }
            if (profile.Settings.mobileTwinningEnabled && profile.Settings.mobileTwinningNumber == string.Empty)
            {
                System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_InvalidTwinNo"].ToString(), UserControlMain.GetInstance().ResourceStrings["String_ProgramName"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                errorCode = 4;
                return false;
            }
            if (profile.Settings.telecommuterEnabled && profile.Settings.telecommuterNumber == string.Empty)
            {
                System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_InvalidTelecommNo"].ToString(), UserControlMain.GetInstance().ResourceStrings["String_ProgramName"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                errorCode = 5;
                return false;
            }
            if (profile.Settings.voicemailOutcallingEnabled && profile.Settings.voicemailOutcallingNumber == string.Empty)
            {
                System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_InvalidOutcallingNo"].ToString(), UserControlMain.GetInstance().ResourceStrings["String_ProgramName"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                errorCode = 6;
                return false;
            }
            // The GALDEVIA_VOIP mode needs at least one of forwarding, twinning or telecommuter
            // turned on.
            if (profile.Settings.mobilityMode == UserProfileSettingsMobilityMode.GALDEVIA_VOIP &&
                profile.Settings.forwardingEnabled == false &&
                profile.Settings.mobileTwinningEnabled == false &&
                profile.Settings.telecommuterEnabled == false)
            {
                System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_NoMobilityData"].ToString(), UserControlMain.GetInstance().ResourceStrings["String_ProgramName"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                errorCode = 7;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Public entry used after Update returns false. It moves focus for the stored code, then
        /// resets the code to 0 so a repeated call does nothing.
        /// </summary>
        public void ApplyFocusOnErrors()
        {
            ApplyFocusOnErrors(validationErrorCode);
            validationErrorCode = 0;
        }

        /// <summary>
        /// Maps each validation code to the control to fix. Code 0 and unknown codes move no focus.
        /// </summary>
        private void ApplyFocusOnErrors(int errorCode)
        {
            if (errorCode == 1 || errorCode == 2)
            {
                txtName.Focus();
                if (errorCode == 2)
                {
                    // For a duplicate name the text is also selected, so typing replaces it
                    // straight away.
                    txtName.SelectAll();
                }
            }
            else if (errorCode == 3)
            {
                txtFwdNumber.Focus();
            }
            else if (errorCode == 4)
            {
                txtTwinningNumber.Focus();
            }
            else if (errorCode == 5)
            {
                txtTelecommuterNumber.Focus();
            }
            else if (errorCode == 6)
            {
                txtOutcallingNumber.Focus();
            }
            else if (errorCode == 7)
            {
                // A mobility mode with no option on has no single bad field, so focus goes to the
                // first forwarding box.
                chkFwdUnconditional.Focus();
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// The radio's Tag carries the settings of the chosen row. Every listed profile is marked
        /// active or inactive by name, in both the Profile and its settings. The grid is redrawn
        /// and isDirty set only when the active profile really changed. If no row matches the name,
        /// selectedUserProfile keeps its earlier value.
        /// </summary>
        private void rdbSelect_Checked(object sender, RoutedEventArgs e)
        {
            UserProfileSettings selectedProfile = (UserProfileSettings)((RadioButton)sender).Tag;
            foreach (Profile p in DataGridProfiles.Items)
            {
                p.Settings.active = p.Name == selectedProfile.profileName ? true : false;
                p.Active = p.Name == selectedProfile.profileName ? true : false;
                if (p.Active)
                {
                    selectedUserProfile = p;
                }
            }
            // Setting isDirty stops a reload from undoing the choice before Update sends it.
            if (prevActiveProfile != selectedUserProfile)
            {
                DataGridProfiles.Items.Refresh();
                isDirty = true;
            }
            PopulateProfileSettings(selectedUserProfile);
            prevActiveProfile = selectedUserProfile;
        }

        /// <summary>
        /// Reads the box's current state, so this one method serves both checking and unchecking.
        /// </summary>
        private void chkEnableCallPickup_Checked(object sender, RoutedEventArgs e)
        {
            selectedUserProfile.Settings.callPickupEnabled = ((CheckBox)sender).IsChecked.Value;
            selectedUserProfile.Settings.callPickupEnabledSpecified = true;
        }

        /// <summary>
        /// Index 0 is FIXED and hides the mobility grid; any other index selects GALDEVIA_VOIP and
        /// shows it.
        /// </summary>
        private void cmbMobilityMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Uses the same index contract as the constructor: 0 is FIXED and hides the mobility
            // options, any other index is GALDEVIA_VOIP.
            if (cmbMobilityMode.SelectedIndex == 0)
            {
                selectedUserProfile.Settings.mobilityMode = UserProfileSettingsMobilityMode.FIXED;
                gdMode.Visibility = Visibility.Hidden;
            }
            else
            {
                selectedUserProfile.Settings.mobilityMode = UserProfileSettingsMobilityMode.GALDEVIA_VOIP;
                gdMode.Visibility = Visibility.Visible;
            }
            selectedUserProfile.Settings.mobilityModeSpecified = true;
        }

        /// <summary>
        /// The two forwarding boxes act as a pair with one shared forwardingEnabled flag.
        /// Unchecking the other box would run its handler through Unchecked and set
        /// forwardingEnabled to false, so that handler is detached while the box is cleared.
        /// Example: going from no-answer to unconditional leaves forwardingEnabled true with type
        /// UNCONDITIONAL.
        /// </summary>
        private void chkFwdUnconditional_Checked(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked.Value)
            {
                this.chkFwdOnNoAnswer.Unchecked -= new RoutedEventHandler(chkFwdOnNoAnswer_Checked);
                this.chkFwdOnNoAnswer.IsChecked = false;
                this.chkFwdOnNoAnswer.Unchecked += new RoutedEventHandler(chkFwdOnNoAnswer_Checked);
                selectedUserProfile.Settings.forwardingEnabled = true;
                selectedUserProfile.Settings.forwardingType = UserProfileSettingsForwardingType.UNCONDITIONAL;
                selectedUserProfile.Settings.forwardingTypeSpecified = true;
                this.tblFwdNumber.Visibility = Visibility.Visible;
                this.txtFwdNumber.Visibility = Visibility.Visible;
                txtFwdNumber.Focus();
            }
            else
            {
                // Turning forwarding off keeps the stored type and number. Only the enabled flag
                // and the visibility of the number field change.
                selectedUserProfile.Settings.forwardingEnabled = false;
                this.tblFwdNumber.Visibility = Visibility.Collapsed;
                this.txtFwdNumber.Visibility = Visibility.Collapsed;
            }
            selectedUserProfile.Settings.forwardingEnabledSpecified = true;
        }

        /// <summary>
        /// Mirror of chkFwdUnconditional_Checked for the no-answer type, with the same
        /// detach-clear-reattach step on the other box.
        /// </summary>
        private void chkFwdOnNoAnswer_Checked(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked.Value)
            {
                this.chkFwdUnconditional.Unchecked -= new RoutedEventHandler(chkFwdUnconditional_Checked);
                this.chkFwdUnconditional.IsChecked = false;
                this.chkFwdUnconditional.Unchecked += new RoutedEventHandler(chkFwdUnconditional_Checked);
                selectedUserProfile.Settings.forwardingEnabled = true;
                selectedUserProfile.Settings.forwardingType = UserProfileSettingsForwardingType.BUSYOREXTERNALNOANSWER;
                selectedUserProfile.Settings.forwardingTypeSpecified = true;
                this.tblFwdNumber.Visibility = Visibility.Visible;
                this.txtFwdNumber.Visibility = Visibility.Visible;
                txtFwdNumber.Focus();
            }
            else
            {
                selectedUserProfile.Settings.forwardingEnabled = false;
                this.tblFwdNumber.Visibility = Visibility.Collapsed;
                this.txtFwdNumber.Visibility = Visibility.Collapsed;
            }
            selectedUserProfile.Settings.forwardingEnabledSpecified = true;
        }

        /// <summary>
        /// Shows or hides the twinning number and focuses it when enabled. Turning twinning off
        /// also clears the stored number.
        /// </summary>
        private void chkEnableMobileTwinning_Checked(object sender, RoutedEventArgs e)
        {
            selectedUserProfile.Settings.mobileTwinningEnabled = ((CheckBox)sender).IsChecked.Value;
            this.tblTwinningNumber.Visibility = ((CheckBox)sender).IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            this.txtTwinningNumber.Visibility = ((CheckBox)sender).IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            if (((CheckBox)sender).IsChecked.Value)
            {
                txtTwinningNumber.Focus();
            }
            else
            {
                selectedUserProfile.Settings.mobileTwinningNumber = string.Empty;
            }
            selectedUserProfile.Settings.mobileTwinningEnabledSpecified = true;
        }

        /// <summary>
        /// Telecommuter on or off shows or hides the number and both sub-options together. Turning
        /// it off also clears the stored number.
        /// </summary>
        private void chkEnableTelecommuter_Checked(object sender, RoutedEventArgs e)
        {
            selectedUserProfile.Settings.telecommuterEnabled = ((CheckBox)sender).IsChecked.Value;
            this.tblTelecommuterNumber.Visibility = ((CheckBox)sender).IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            this.txtTelecommuterNumber.Visibility = ((CheckBox)sender).IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            this.tblMkTestCall.Visibility = ((CheckBox)sender).IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            this.chkMakeTestCall.Visibility = ((CheckBox)sender).IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            this.tblHoldLine.Visibility = ((CheckBox)sender).IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            this.chkHoldLine.Visibility = ((CheckBox)sender).IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            if (((CheckBox)sender).IsChecked.Value)
            {
                txtTelecommuterNumber.Focus();
            }
            else
            {
                selectedUserProfile.Settings.telecommuterNumber = string.Empty;
            }
            selectedUserProfile.Settings.telecommuterEnabledSpecified = true;
        }

        /// <summary>
        /// The box's Tag picks the field: F forwarding, M twinning, T telecommuter, O outcalling.
        /// Trimmed text is stored only when the box is not empty, so clearing a box leaves the
        /// earlier number in the settings.
        /// </summary>
        private void Number_LostFocus(object sender, RoutedEventArgs e)
        {
            if (((TextBox)sender).Text != string.Empty)
            {
                if (((TextBox)sender).Tag.ToString() == "F")
                {
                    selectedUserProfile.Settings.forwardingNumber = ((TextBox)sender).Text.Trim();
                }
                if (((TextBox)sender).Tag.ToString() == "M")
                {
                    selectedUserProfile.Settings.mobileTwinningNumber = ((TextBox)sender).Text.Trim();
                }
                if (((TextBox)sender).Tag.ToString() == "T")
                {
                    selectedUserProfile.Settings.telecommuterNumber = ((TextBox)sender).Text.Trim();
                }
                if (((TextBox)sender).Tag.ToString() == "O")
                {
                    selectedUserProfile.Settings.voicemailOutcallingNumber = ((TextBox)sender).Text.Trim();
                }
            }
        }

        /// <summary>
        /// Test call and hold line are opposite views of telecommuterContinuous: test call means
        /// false and hold line means true. Checking either one clears the other.
        /// </summary>
        private void chkMakeTestCall_Checked(object sender, RoutedEventArgs e)
        {
            selectedUserProfile.Settings.telecommuterContinuous = !((CheckBox)sender).IsChecked.Value;
            if (((CheckBox)sender).IsChecked.Value)
            {
                this.chkHoldLine.IsChecked = false;
            }
            selectedUserProfile.Settings.telecommuterContinuousSpecified = true;
        }

        private void chkHoldLine_Checked(object sender, RoutedEventArgs e)
        {
            selectedUserProfile.Settings.telecommuterContinuous = ((CheckBox)sender).IsChecked.Value;
            if (((CheckBox)sender).IsChecked.Value)
            {
                this.chkMakeTestCall.IsChecked = false;
            }
            selectedUserProfile.Settings.telecommuterContinuousSpecified = true;
        }

        private void chkVoicemail_Checked(object sender, RoutedEventArgs e)
        {
            selectedUserProfile.Settings.voicemailOn = ((CheckBox)sender).IsChecked.Value;
        }

        /// <summary>
        /// Maps the chosen name back to a greeting id, taking the first greeting with that name.
        /// The system greeting entry matches no greeting and so stores 0. The chosen id string is
        /// converted with Convert.ToInt32.
        /// </summary>
        private void cmbActiveGreeting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).SelectedItem == null)
            {
                return;
            }
            bool greetingFound = false;
            if (UserControlMain.GetInstance().greetings != null)
            {
                foreach (AVMGreetingSnapshotData greeting in UserControlMain.GetInstance().greetings)
                {
                    if (greeting.greetingName == ((ComboBox)sender).SelectedItem.ToString())
                    {
                        selectedUserProfile.Settings.activeGreetingId = Convert.ToInt32(greeting.greetingId);
                        selectedUserProfile.Settings.activeGreetingIdSpecified = true;
                        greetingFound = true;
                        break;
                    }
                }
            }
            if (greetingFound == false)
            {
                selectedUserProfile.Settings.activeGreetingId = 0;
                selectedUserProfile.Settings.activeGreetingIdSpecified = true;
            }
        }

        private void chkVoicemailRingback_Checked(object sender, RoutedEventArgs e)
        {
            selectedUserProfile.Settings.voicemailRingbackOn = ((CheckBox)sender).IsChecked.Value;
            selectedUserProfile.Settings.voicemailRingbackOnSpecified = true;
        }

        /// <summary>
        /// Shows or hides the outcalling number and focuses it when enabled. Turning outcalling off
        /// also clears the stored number.
        /// </summary>
        private void chkVoicemailOutcalling_Checked(object sender, RoutedEventArgs e)
        {
            selectedUserProfile.Settings.voicemailOutcallingEnabled = ((CheckBox)sender).IsChecked.Value;
            this.tblOutcallingNumber.Visibility = ((CheckBox)sender).IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            this.txtOutcallingNumber.Visibility = ((CheckBox)sender).IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            if (((CheckBox)sender).IsChecked.Value)
            {
                txtOutcallingNumber.Focus();
            }
            else
            {
                selectedUserProfile.Settings.voicemailOutcallingNumber = string.Empty;
            }
            selectedUserProfile.Settings.voicemailOutcallingEnabledSpecified = true;
        }

        /// <summary>
        /// Checking e-mail picks Alert as the starting option, and unchecking stores mode NONE.
        /// </summary>
        private void chkVoicemailEmail_Checked(object sender, RoutedEventArgs e)
        {
            selectedUserProfile.Settings.voicemailEmailOn = ((CheckBox)sender).IsChecked.Value;
            this.spVoicemailEmail.Visibility = ((CheckBox)sender).IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            if (((CheckBox)sender).IsChecked.Value)
            {
                rdbAlert.IsChecked = true;
            }
            else
            {
                selectedUserProfile.Settings.voicemailEmailMode = UserProfileSettingsVoicemailEmailMode.NONE;
            }
            selectedUserProfile.Settings.voicemailEmailOnSpecified = true;
        }

        /// <summary>
        /// The button's Tag picks the mode: A alert, F forward, C copy. Any other tag leaves the
        /// mode unchanged but still marks it as set.
        /// </summary>
        private void VMEmailMode_Checked(object sender, RoutedEventArgs e)
        {
            if (((RadioButton)sender).Tag.ToString() == "A")
            {
                selectedUserProfile.Settings.voicemailEmailMode = UserProfileSettingsVoicemailEmailMode.ALERT;
            }
            else if (((RadioButton)sender).Tag.ToString() == "F")
            {
                selectedUserProfile.Settings.voicemailEmailMode = UserProfileSettingsVoicemailEmailMode.FORWARD;
            }
            else if (((RadioButton)sender).Tag.ToString() == "C")
            {
                selectedUserProfile.Settings.voicemailEmailMode = UserProfileSettingsVoicemailEmailMode.COPY;
            }
            selectedUserProfile.Settings.voicemailEmailModeSpecified = true;
        }

        /// <summary>
        /// Tag B plays messages in the browser and P on the phone, which sets voiceMailOnPhone
        /// false or true.
        /// </summary>
        private void ListenMsgMode_Checked(object sender, RoutedEventArgs e)
        {
            if (((RadioButton)sender).Tag.ToString() == "B")
            {
                selectedUserProfile.Settings.voiceMailOnPhone = false;
            }
            else if (((RadioButton)sender).Tag.ToString() == "P")
            {
                selectedUserProfile.Settings.voiceMailOnPhone = true;
            }
            selectedUserProfile.Settings.voiceMailOnPhoneSpecified = true;
        }

        /// <summary>
        /// Hover styling for clickable labels, undone in Label_MouseLeave.
        /// </summary>
        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            ((Label)sender).Foreground = new SolidColorBrush(Colors.Blue);
            ((Label)sender).FontWeight = FontWeights.Medium;
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            ((Label)sender).Foreground = new SolidColorBrush(Colors.Black);
            ((Label)sender).FontWeight = FontWeights.Normal;
        }

        /// <summary>
        /// The name goes into both fields, because ValidateProfile and the delete lookup compare
        /// Profile.Name while the server receives settings.profileName.
        /// </summary>
        private void txtName_LostFocus(object sender, RoutedEventArgs e)
        {
            selectedUserProfile.Name = ((TextBox)sender).Text;
            selectedUserProfile.Settings.profileName = ((TextBox)sender).Text;
        }

        /// <summary>
        /// Starts a new profile in FIXED mode with empty number strings, so the string.Empty checks
        /// in ValidateProfile apply to it. Status "new" makes Save create it and turns on the
        /// duplicate check. The profile list is disabled until Save or Discard, and the profile is
        /// not in userProfiles until saved.
        /// </summary>
        private void AddProfile_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            tbEditProfileHeader.Text = UserControlMain.GetInstance().ResourceStrings["String_AddProfile"].ToString();
            UserProfileSettings setting = new UserProfileSettings();
            setting.mobilityMode = UserProfileSettingsMobilityMode.FIXED;
            setting.forwardingNumber = "";
            setting.telecommuterNumber = "";
            setting.voicemailOutcallingNumber = "";
            setting.mobileTwinningNumber = "";
            Profile profile = new Profile();
            profile.Status = "new";
            profile.Name = "";
            profile.Active = false;
            profile.Settings = setting;
            operation = "add";
            selectedUserProfile = profile;
            PopulateProfileSettings(profile);
            EnableProfileSettings(true);
            spSaveDiscard.Visibility = Visibility.Visible;
            gbProfileSelection.IsEnabled = false;
            txtName.Focus();
        }

        /// <summary>
        /// Validates the selected profile. A new one is created on the server right away, gets its
        /// display text and joins the list. An existing one is only redrawn here and is sent later
        /// by Update. On failure, focus moves to the failing field.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            int errorCode = 0;
            if (ValidateProfile(selectedUserProfile, out errorCode))
            {
                if (selectedUserProfile.Status == "new")
                {
                    UserControlMain.GetInstance().CreateUserProfile(selectedUserProfile.Settings);
                    selectedUserProfile.Status = "";
                    selectedUserProfile = UpdateProfileDisplayDetails(selectedUserProfile, selectedUserProfile.Settings);
                    userProfiles.Add(selectedUserProfile);
                }
                DataGridProfiles.ItemsSource = null;
                DataGridProfiles.ItemsSource = userProfiles;
                // SelectionChanged is detached while the item is selected, so the handler does not
                // run again and reset operation. The controls are repopulated explicitly just
                // below.
                DataGridProfiles.SelectionChanged -= new SelectionChangedEventHandler(DataGridProfiles_SelectionChanged);
                DataGridProfiles.SelectedItem = selectedUserProfile;
                DataGridProfiles.SelectionChanged += new SelectionChangedEventHandler(DataGridProfiles_SelectionChanged);
                PopulateProfileSettings(selectedUserProfile);
                EnableProfileSettings(false);
                operation = "";
                spSaveDiscard.Visibility = Visibility.Hidden;
                // Saving may have added a profile, so the add link is checked again against the
                // default count plus 4.
                lnkAddProfile.Visibility = userProfiles.Count == defaultProfileCount + 4 ? Visibility.Hidden : Visibility.Visible;
                tbEditProfileHeader.Text = UserControlMain.GetInstance().ResourceStrings["String_EditViewProfile"].ToString();
                gbProfileSelection.IsEnabled = true;
            }
            else
            {
                this.ApplyFocusOnErrors(errorCode);
            }
        }

        /// <summary>
        /// Leaves add or edit mode and reselects the first profile whose settings are active. A
        /// new, unsaved profile is simply dropped, since it never joined userProfiles. Changes
        /// already written into an existing profile's settings stay in that object; only the
        /// controls are refilled.
        /// </summary>
        private void btnDiscard_Click(object sender, RoutedEventArgs e)
        {
            operation = "";
            spSaveDiscard.Visibility = Visibility.Hidden;
            tbEditProfileHeader.Text = UserControlMain.GetInstance().ResourceStrings["String_EditViewProfile"].ToString();
            foreach (Profile p in userProfiles)
            {
                if (p.Settings.active)
                {
                    selectedUserProfile = p;
                    break;
                }
            }
            this.DataGridProfiles.SelectedItem = selectedUserProfile;
            PopulateProfileSettings(selectedUserProfile);
            EnableProfileSettings(false);
            gbProfileSelection.IsEnabled = true;
        }

        /// <summary>
        /// Keeps only digits and control characters. For example, "55-12 a" becomes "5512". The
        /// caret goes back to its old position, capped at the new length. Assigning Text raises
        /// this event again, but that second pass finds nothing to remove.
        /// </summary>
        private void txtNumber_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                int iSelectionStart = txt.SelectionStart;
                int selectionLength = txt.SelectionLength;
                string digits = string.Empty;
                foreach (char c in txt.Text.ToCharArray())
                {
                    if (char.IsDigit(c) || char.IsControl(c))
                    {
                        digits += c;
                    }
                }
                txt.Text = digits;
                txt.SelectionStart = iSelectionStart <= txt.Text.Length ? iSelectionStart : txt.Text.Length;
            }
        }

        /// <summary>
        /// Makes the newly selected row the profile being edited and shows it. The edit area stays
        /// enabled only when the change came from an edit click. operation is cleared afterwards,
        /// so edit mode lasts for one selection change.
        /// </summary>
        private void DataGridProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                selectedUserProfile = (Profile)e.AddedItems[0];
                if (operation != "edit")
                {
                    EnableProfileSettings(false);
                }
                PopulateProfileSettings(selectedUserProfile);
                operation = "";
            }
        }

        /// <summary>
        /// Records the sort that this click will apply: no direction or descending becomes
        /// ascending, and ascending becomes descending. The column header must be a TextBlock for
        /// the cast to work.
        /// </summary>
        private void DataGridProfiles_Sorting(object sender, DataGridSortingEventArgs e)
        {
            sortHeader = ((TextBlock)e.Column.Header).Text;
            if (!e.Column.SortDirection.HasValue || e.Column.SortDirection == ListSortDirection.Descending)
            {
                prevSortDescription = new SortDescription(sortHeader, ListSortDirection.Ascending);
            }
            else
            {
                prevSortDescription = new SortDescription(sortHeader, ListSortDirection.Descending);
            }
            prevSortHeader = sortHeader;
        }

        /// <summary>
        /// Enables editing of the selected profile and sets isDirty, so reloads from update events
        /// are skipped while the edit is open.
        /// </summary>
        private void DataGridEditColumn_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            operation = "edit";
            EnableProfileSettings(true);
            isDirty = true;
        }

        /// <summary>
        /// The label's Tag holds the profile name. After a Yes, the profile is deleted on the
        /// server, removed from the local list by name, and the grid rebinds and selects its first
        /// row. The wait cursor is disposed in finally, so it is released even if the server call
        /// throws.
        /// </summary>
        private void DataGridDeleteColumn_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            operation = "delete";
            if (System.Windows.Forms.MessageBox.Show(UserControlMain.GetInstance().ResourceStrings["String_DeleteProfile"].ToString(), UserControlMain.GetInstance().ResourceStrings["String_ProgramName"].ToString(), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                WaitCursor wait = new WaitCursor();
                try
                {
                    string profileName = ((Label)sender).Tag.ToString();
                    UserControlMain.GetInstance().DeleteUserProfile(profileName);
                    foreach (Profile p in userProfiles)
                    {
                        if (p.Name == profileName)
                        {
                            selectedUserProfile = p;
                            break;
                        }
                    }
                    userProfiles.Remove(selectedUserProfile);
                    DataGridProfiles.ItemsSource = null;
                    DataGridProfiles.ItemsSource = userProfiles;
                    DataGridProfiles.SelectedIndex = 0;
                    PopulateProfileSettings(selectedUserProfile);
                    EnableProfileSettings(false);
                    operation = "";
                    lnkAddProfile.Visibility = userProfiles.Count == defaultProfileCount + 4 ? Visibility.Hidden : Visibility.Visible;
                    tbEditProfileHeader.Text = UserControlMain.GetInstance().ResourceStrings["String_EditViewProfile"].ToString(); 
                }
                finally
                {
                    if (wait != null)
                    {
                        wait.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the list whenever the main control reports a profile update. Failures are logged
        /// with the inner exception and stack trace and are not rethrown, so they do not reach the
        /// code raising the event.
        /// </summary>
        private void UserControlSettingsProfiles_ProfileUpdateEvent(object sender)
        {
            try
            {
                LoadUserProfiles();
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlSettingsProfiles_ProfileUpdateEvent", "Exception occured in reload profiles",
                  "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace);
            }
        }
        #endregion
    }
}
