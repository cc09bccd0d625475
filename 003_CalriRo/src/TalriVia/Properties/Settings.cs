using System.Configuration;

namespace TalriVia.Properties
{
    /// <summary>
    /// The add-in user's saved settings, read by name and bound from the settings pages.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so the login thread and the UI thread can read and save
        /// it under a lock.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The settings instance the add-in reads and saves.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        #region Connection

        // Connection: server, port, secure mode, local port and the user's credentials (stored encrypted by Utility.EncryptText).
        [UserScopedSetting, DefaultSettingValue("")]
        public string ApplicationServerAddress { get { return (string)this["ApplicationServerAddress"]; } set { this["ApplicationServerAddress"] = value; } }
        /// <summary>
        /// The indexer key must equal the property name, or the lookup throws. Renaming a setting
        /// loses the value the user already saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string ApplicationServerPort { get { return (string)this["ApplicationServerPort"]; } set { this["ApplicationServerPort"] = value; } }
        /// <summary>
        /// Defaults are text that the settings system converts to the property type ("False" to
        /// bool, "12" to double).
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SecureMode { get { return (bool)this["SecureMode"]; } set { this["SecureMode"] = value; } }
        /// <summary>
        /// Kept as text and passed unchanged to the adapter's ClientConfig at login.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public string LocalPort { get { return (string)this["LocalPort"]; } set { this["LocalPort"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string Username { get { return (string)this["Username"]; } set { this["Username"] = value; } }
        /// <summary>
        /// Holds the encrypted text. Login decrypts it with Utility.DecryptText, and so does the
        /// user name.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string Password { get { return (string)this["Password"]; } set { this["Password"] = value; } }
        /// <summary>
        /// Auto-login also needs a stored user name; the password is not checked before trying.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoLogin { get { return (bool)this["AutoLogin"]; } set { this["AutoLogin"] = value; } }

        #endregion

        #region User

        // User page: own conference bridge, unread-IM sound and the IM font.
        [UserScopedSetting, DefaultSettingValue("")]
        public string BridgeNumber { get { return (string)this["BridgeNumber"]; } set { this["BridgeNumber"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool PlayUnreadIMNotification { get { return (bool)this["PlayUnreadIMNotification"]; } set { this["PlayUnreadIMNotification"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string IMNotificationFilePath { get { return (string)this["IMNotificationFilePath"]; } set { this["IMNotificationFilePath"] = value; } }
        [UserScopedSetting, DefaultSettingValue("Segoe UI")]
        public string IMFontFamily { get { return (string)this["IMFontFamily"]; } set { this["IMFontFamily"] = value; } }
        /// <summary>
        /// Stored as double, so fractional point sizes survive a save.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("12")]
        public double IMFontSize { get { return (double)this["IMFontSize"]; } set { this["IMFontSize"] = value; } }
        [UserScopedSetting, DefaultSettingValue("Normal")]
        public string IMFontStyle { get { return (string)this["IMFontStyle"]; } set { this["IMFontStyle"] = value; } }
        /// <summary>
        /// The default equals PluginConstants.IPOTaskpaneMinWidth (300); change the two together.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("300")]
        public int TaskPaneWidth { get { return (int)this["TaskPaneWidth"]; } set { this["TaskPaneWidth"] = value; } }

        #endregion

        #region Logging

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EnableLogging { get { return (bool)this["EnableLogging"]; } set { this["EnableLogging"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EnableEventLogging { get { return (bool)this["EnableEventLogging"]; } set { this["EnableEventLogging"] = value; } }
        [UserScopedSetting, DefaultSettingValue("5120")]
        public int MaxLogSize { get { return (int)this["MaxLogSize"]; } set { this["MaxLogSize"] = value; } }
        /// <summary>
        /// Kept as text; whatever value is saved here must be one the logging code accepts.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Week")]
        public string MaxLogDuration { get { return (string)this["MaxLogDuration"]; } set { this["MaxLogDuration"] = value; } }

        #endregion

        #region Outlook conferences

        // Bound by the Outlook settings page and read by the conference code.
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool LaunchWebConference { get { return (bool)this["LaunchWebConference"]; } set { this["LaunchWebConference"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool AddConferenceDetails { get { return (bool)this["AddConferenceDetails"]; } set { this["AddConferenceDetails"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool AddAudioConference { get { return (bool)this["AddAudioConference"]; } set { this["AddAudioConference"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool AddWebConference { get { return (bool)this["AddWebConference"]; } set { this["AddWebConference"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool DialAudioConference { get { return (bool)this["DialAudioConference"]; } set { this["DialAudioConference"] = value; } }

        #endregion

        #region Dialing rules

        // Dialing rules page: 0 none, 1 system, 2 custom, and the custom prefixes.
        [UserScopedSetting, DefaultSettingValue("0")]
        public int DialingRules { get { return (int)this["DialingRules"]; } set { this["DialingRules"] = value; } }
        /// <summary>
        /// The prefixes below are used only when DialingRules selects custom rules.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string OutsideLine { get { return (string)this["OutsideLine"]; } set { this["OutsideLine"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string CountryCode { get { return (string)this["CountryCode"]; } set { this["CountryCode"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string AreaCityCode { get { return (string)this["AreaCityCode"]; } set { this["AreaCityCode"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string PBXPrefix { get { return (string)this["PBXPrefix"]; } set { this["PBXPrefix"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string LongDistance { get { return (string)this["LongDistance"]; } set { this["LongDistance"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string International { get { return (string)this["International"]; } set { this["International"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string InternalExtensions { get { return (string)this["InternalExtensions"]; } set { this["InternalExtensions"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string NationalPhoneNumbers { get { return (string)this["NationalPhoneNumbers"]; } set { this["NationalPhoneNumbers"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool RemoveAreaCityCode { get { return (bool)this["RemoveAreaCityCode"]; } set { this["RemoveAreaCityCode"] = value; } }

        #endregion
    }
}
