namespace ss_viewer_sharp.Properties
{
    /// <summary>
    /// The user settings of the viewer, kept by the .NET settings provider in the user's
    /// user.config.
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings default_instance = (Settings)System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return default_instance; }
        }

        /// <summary>
        /// How many pings are read into the bitmap at once.
        /// </summary>
        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("1000")]
        public int Display_Pings
        {
            get { return (int)this["Display_Pings"]; }
            set { this["Display_Pings"] = value; }
        }
    }
}
