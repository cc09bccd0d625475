using System.Configuration;

namespace CalriVan.Properties
{
    /// <summary>
    /// The user's saved window size; 0 in either dimension means none is saved and the window opens maximized.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The settings instance the window reads and saves.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Saved window width.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int Width
        {
            get { return (int)this["Width"]; }
            set { this["Width"] = value; }
        }

        /// <summary>
        /// Saved window height.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int Height
        {
            get { return (int)this["Height"]; }
            set { this["Height"] = value; }
        }
    }
}
