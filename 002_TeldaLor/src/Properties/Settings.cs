/*
 * Declares the user-scoped settings of the tray application. Each setting is a typed property over
 * the ApplicationSettingsBase indexer, keyed by its own name, and its default comes from the
 * DefaultSettingValue text converted to the property type. MainWindow reads these settings as it
 * starts: the logging values set up its logger, the connection values become a ClientConfig in
 * CreateConfig, and the speech values go to the text-to-speech engine in ApplySpeechSettings. A
 * changed value stays in memory and is persisted only when ApplicationSettingsBase.Save is called.
 */
using System.Configuration;

namespace TeldaLor.Properties
{
    /// <summary>
    /// The user's saved settings, read by name and bound from the settings pages.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one instance so that reads and writes made from several threads
        /// are serialized.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The settings instance the application reads and saves.
        /// </summary>
        public static Settings Default
        {
            // Every caller shares this instance, so a value set from a settings page is the value
            // MainWindow reads next, with no second copy to keep in step.
            get { return defaultInstance; }
        }

        #region Connection

        // Connection: server, port, secure mode and the user's credentials (stored AES-encrypted, Base64).
        [UserScopedSetting, DefaultSettingValue("")]
        public string ApplicationServerAddress { get { return (string)this["ApplicationServerAddress"]; } set { this["ApplicationServerAddress"] = value; } }
        /// <summary>
        /// The base class keys each setting by its property name, so the indexer string must match
        /// the name exactly; a mismatch throws at the first read. The default "0" becomes ushort 0,
        /// and CreateConfig sends the port as text, so a saved 5060 reaches ClientConfig.port as
        /// "5060".
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public ushort ApplicationServerPort { get { return (ushort)this["ApplicationServerPort"]; } set { this["ApplicationServerPort"] = value; } }
        /// <summary>
        /// This is read only when CreateConfig builds a ClientConfig (as
        /// UseSecureModeforCommunication), so a change reaches the connection with the next config
        /// built, not the running session.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UseSecureMode { get { return (bool)this["UseSecureMode"]; } set { this["UseSecureMode"] = value; } }
        /// <summary>
        /// The setter stores exactly what it is given, and CreateConfig passes this value, like
        /// Password below, through ACAUtility.DecryptText, so code that sets it must store the
        /// encrypted form.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string Username { get { return (string)this["Username"]; } set { this["Username"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string Password { get { return (string)this["Password"]; } set { this["Password"] = value; } }
        /// <summary>
        /// Unlike the numeric port above, this is a string with the text default "0", and
        /// CreateConfig passes it to ClientConfig.localPort unchanged.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public string LocalPort { get { return (string)this["LocalPort"]; } set { this["LocalPort"] = value; } }

        #endregion

        #region Logging

        // Logging: flags, size and roll-over period of the application and speech loggers; the portal's debug console.
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool RobustLogging { get { return (bool)this["RobustLogging"]; } set { this["RobustLogging"] = value; } }
        /// <summary>
        /// RobustLogging above goes into ClientConfig.RobustLoggingEnabled. This flag and
        /// EnableEventLogging are copied to MainWindow's logger in its constructor, before its
        /// first LogDebug call.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EnableLogging { get { return (bool)this["EnableLogging"]; } set { this["EnableLogging"] = value; } }
        /// <summary>
        /// This sets EventLoggingEnabled on the same logger; the debug and event flags are assigned
        /// separately, so either can be on alone.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EnableEventLogging { get { return (bool)this["EnableEventLogging"]; } set { this["EnableEventLogging"] = value; } }
        /// <summary>
        /// ApplySpeechSettings copies this pair to the engine's GaldeviaTTSLogger. When
        /// ACAUtility.GaldeviaTTS is null, it skips them along with every other speech setting.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EnableLoggingTTS { get { return (bool)this["EnableLoggingTTS"]; } set { this["EnableLoggingTTS"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EnableEventLoggingTTS { get { return (bool)this["EnableEventLoggingTTS"]; } set { this["EnableEventLoggingTTS"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EnableOneXDebugGadget { get { return (bool)this["EnableOneXDebugGadget"]; } set { this["EnableOneXDebugGadget"] = value; } }
        /// <summary>
        /// One limit serves both loggers: MainWindow's constructor and ApplySpeechSettings each
        /// assign it, so the default 5120 applies to the application log and the speech log alike.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("5120")]
        public int MaxLogSize { get { return (int)this["MaxLogSize"]; } set { this["MaxLogSize"] = value; } }
        /// <summary>
        /// This text is passed as is to both loggers' MaxLogDuration and is not parsed here.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Week")]
        public string MaxLogDuration { get { return (string)this["MaxLogDuration"]; } set { this["MaxLogDuration"] = value; } }

        #endregion

        #region Screen popping

        // Screen popping: the master switch, the pop on incoming and outgoing calls, and the Outlook contact pop.
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ScreenPopBrowserEnabled { get { return (bool)this["ScreenPopBrowserEnabled"]; } set { this["ScreenPopBrowserEnabled"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool PoponCLI { get { return (bool)this["PoponCLI"]; } set { this["PoponCLI"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool PoponOutdial { get { return (bool)this["PoponOutdial"]; } set { this["PoponOutdial"] = value; } }
        /// <summary>
        /// MainWindow starts the Outlook contact scan at startup only when this is on and the
        /// Outlook.Application ProgID resolves. While the scan is off,
        /// NativeMethods.PAMapiPopOutlookContact does nothing.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ScreenPopOutlookEnabled { get { return (bool)this["ScreenPopOutlookEnabled"]; } set { this["ScreenPopOutlookEnabled"] = value; } }

        #endregion

        #region Dialing rules

        // Dialing rules: 0 none, 1 system, 2 custom, with the custom prefixes; the two lengths are comma-separated numbers.
        [UserScopedSetting, DefaultSettingValue("0")]
        public int DialingRules { get { return (int)this["DialingRules"]; } set { this["DialingRules"] = value; } }
        /// <summary>
        /// Every prefix in this group is kept as text, which keeps leading zeros such as "00" or
        /// "011" that an int would drop.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string DialingRulesNumberForOutsideLine { get { return (string)this["DialingRulesNumberForOutsideLine"]; } set { this["DialingRulesNumberForOutsideLine"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string DialingRulesCountryCode { get { return (string)this["DialingRulesCountryCode"]; } set { this["DialingRulesCountryCode"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string DialingRulesAreaCityCode { get { return (string)this["DialingRulesAreaCityCode"]; } set { this["DialingRulesAreaCityCode"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string DialingRulesPBXMainPrefix { get { return (string)this["DialingRulesPBXMainPrefix"]; } set { this["DialingRulesPBXMainPrefix"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string DialingRulesNumberForLongDistance { get { return (string)this["DialingRulesNumberForLongDistance"]; } set { this["DialingRulesNumberForLongDistance"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string DialingRulesNumberForInternational { get { return (string)this["DialingRulesNumberForInternational"]; } set { this["DialingRulesNumberForInternational"] = value; } }
        /// <summary>
        /// These two lengths are text rather than int, so a comma-separated list such as "4,5"
        /// fits. The defaults are a single length each: 4 for extensions and 10 for national
        /// numbers.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("4")]
        public string DialingRulesInternalExtensionsLength { get { return (string)this["DialingRulesInternalExtensionsLength"]; } set { this["DialingRulesInternalExtensionsLength"] = value; } }
        [UserScopedSetting, DefaultSettingValue("10")]
        public string DialingRulesNationalPhoneNumbersLength { get { return (string)this["DialingRulesNationalPhoneNumbersLength"]; } set { this["DialingRulesNationalPhoneNumbersLength"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DialingRulesRemoveAreaCityCode { get { return (bool)this["DialingRulesRemoveAreaCityCode"]; } set { this["DialingRulesRemoveAreaCityCode"] = value; } }

        #endregion

        #region Text to speech

        // Text to speech: on or off, the chosen voice (combo index and voice id), speed -10..10 and volume 0..100.
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool TTSEnabled { get { return (bool)this["TTSEnabled"]; } set { this["TTSEnabled"] = value; } }
        /// <summary>
        /// TTSEnabled above is applied last in ApplySpeechSettings, after speed, volume and voice.
        /// This combo index is not read there, because the voice is restored from CurrentVoice by
        /// its id.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int VoiceIndex { get { return (int)this["VoiceIndex"]; } set { this["VoiceIndex"] = value; } }
        /// <summary>
        /// Copied to tts.VoiceSpeed at startup; the default 0 is the middle of the -10..10 range.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int VoiceSpeed { get { return (int)this["VoiceSpeed"]; } set { this["VoiceSpeed"] = value; } }
        /// <summary>
        /// Copied to tts.VoiceVolume at startup; the default 50 is half of the 0..100 range.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("50")]
        public int VoiceVolume { get { return (int)this["VoiceVolume"]; } set { this["VoiceVolume"] = value; } }
        /// <summary>
        /// ApplySpeechSettings picks the first installed voice whose Id equals this value. When
        /// none matches, for example after that voice is removed, the engine's CurrentVoice is left
        /// unchanged.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string CurrentVoice { get { return (string)this["CurrentVoice"]; } set { this["CurrentVoice"] = value; } }

        #endregion

        #region Vocalization

        // Vocalization: one switch per kind of prompt; ACAUtility reads "Vocalize" + the prompt's tag.
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeSystemErrors { get { return (bool)this["VocalizeSystemErrors"]; } set { this["VocalizeSystemErrors"] = value; } }
        /// <summary>
        /// The prompt's tag picks the switch. MainWindow.Login reports a failed login with the tag
        /// "SystemErrors", which is read as VocalizeSystemErrors above.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeSystemNotifications { get { return (bool)this["VocalizeSystemNotifications"]; } set { this["VocalizeSystemNotifications"] = value; } }
        /// <summary>
        /// The lookup builds the setting name from text, so renaming one of these properties breaks
        /// the lookup for its tag even though the code still compiles.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeIncomingCall { get { return (bool)this["VocalizeIncomingCall"]; } set { this["VocalizeIncomingCall"] = value; } }
        /// <summary>
        /// Every switch in this group defaults to True, so with TTSEnabled also True by default,
        /// every kind of prompt is vocalized until the user turns it off.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeCallFrom { get { return (bool)this["VocalizeCallFrom"]; } set { this["VocalizeCallFrom"] = value; } }
        /// <summary>
        /// OnHold and OffHold are separate tags, so putting a call on hold and taking it off can be
        /// voiced independently.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeOnHold { get { return (bool)this["VocalizeOnHold"]; } set { this["VocalizeOnHold"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeOffHold { get { return (bool)this["VocalizeOffHold"]; } set { this["VocalizeOffHold"] = value; } }
        /// <summary>
        /// Answered and Hangup are also looked up by their own tags, so voicing one does not imply
        /// voicing the other.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeAnswered { get { return (bool)this["VocalizeAnswered"]; } set { this["VocalizeAnswered"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeHangup { get { return (bool)this["VocalizeHangup"]; } set { this["VocalizeHangup"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeOutgoing { get { return (bool)this["VocalizeOutgoing"]; } set { this["VocalizeOutgoing"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeIdle { get { return (bool)this["VocalizeIdle"]; } set { this["VocalizeIdle"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeCallTransferred { get { return (bool)this["VocalizeCallTransferred"]; } set { this["VocalizeCallTransferred"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeConference { get { return (bool)this["VocalizeConference"]; } set { this["VocalizeConference"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeCallStatus { get { return (bool)this["VocalizeCallStatus"]; } set { this["VocalizeCallStatus"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeScreenExit { get { return (bool)this["VocalizeScreenExit"]; } set { this["VocalizeScreenExit"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeCheckbox { get { return (bool)this["VocalizeCheckbox"]; } set { this["VocalizeCheckbox"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizePhoneExtension { get { return (bool)this["VocalizePhoneExtension"]; } set { this["VocalizePhoneExtension"] = value; } }
        /// <summary>
        /// Each forwarding case, on busy, on no answer, all calls and hunt-group calls, has its own
        /// tag. The forward number below is a separate switch again.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeForwardOnBusy { get { return (bool)this["VocalizeForwardOnBusy"]; } set { this["VocalizeForwardOnBusy"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeForwardOnNoAnswer { get { return (bool)this["VocalizeForwardOnNoAnswer"]; } set { this["VocalizeForwardOnNoAnswer"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeForwardAll { get { return (bool)this["VocalizeForwardAll"]; } set { this["VocalizeForwardAll"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeForwardHuntGroupCalls { get { return (bool)this["VocalizeForwardHuntGroupCalls"]; } set { this["VocalizeForwardHuntGroupCalls"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeForwardNumber { get { return (bool)this["VocalizeForwardNumber"]; } set { this["VocalizeForwardNumber"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeRedirectedNumber { get { return (bool)this["VocalizeRedirectedNumber"]; } set { this["VocalizeRedirectedNumber"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeDoNotDisturb { get { return (bool)this["VocalizeDoNotDisturb"]; } set { this["VocalizeDoNotDisturb"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeDoNotDisturbOverrides { get { return (bool)this["VocalizeDoNotDisturbOverrides"]; } set { this["VocalizeDoNotDisturbOverrides"] = value; } }
        /// <summary>
        /// The voicemail switches follow the same rule: tag "VoicemailEnabled" reads
        /// VocalizeVoicemailEnabled, and "VoicemailRingBackEnabled" reads the next one.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeVoicemailEnabled { get { return (bool)this["VocalizeVoicemailEnabled"]; } set { this["VocalizeVoicemailEnabled"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeVoicemailRingBackEnabled { get { return (bool)this["VocalizeVoicemailRingBackEnabled"]; } set { this["VocalizeVoicemailRingBackEnabled"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeUnreadMessages { get { return (bool)this["VocalizeUnreadMessages"]; } set { this["VocalizeUnreadMessages"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeExternalCallsProhibited { get { return (bool)this["VocalizeExternalCallsProhibited"]; } set { this["VocalizeExternalCallsProhibited"] = value; } }
        /// <summary>
        /// The three absent-message switches are separate tags, so the message id, whether it is
        /// displayed, and its text can each be voiced or not.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeAbsentMessageID { get { return (bool)this["VocalizeAbsentMessageID"]; } set { this["VocalizeAbsentMessageID"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeAbsentMessageDisplayed { get { return (bool)this["VocalizeAbsentMessageDisplayed"]; } set { this["VocalizeAbsentMessageDisplayed"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeAbsentText { get { return (bool)this["VocalizeAbsentText"]; } set { this["VocalizeAbsentText"] = value; } }
        /// <summary>
        /// Each default here is the text "True", which the base class converts to the bool true
        /// while no user value is saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeRingTimeBeforeNoAnswer { get { return (bool)this["VocalizeRingTimeBeforeNoAnswer"]; } set { this["VocalizeRingTimeBeforeNoAnswer"] = value; } }
        /// <summary>
        /// The tag for this switch is "LogInCodeConfigured": every tag is the property name without
        /// the "Vocalize" prefix, with the same letter case.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool VocalizeLogInCodeConfigured { get { return (bool)this["VocalizeLogInCodeConfigured"]; } set { this["VocalizeLogInCodeConfigured"] = value; } }

        #endregion
    }
}
