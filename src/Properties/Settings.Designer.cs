namespace ImageConverter.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        // File name of the last update package downloaded, deleted by UpdateChecker.DeleteOldUpdaterFiles.
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastUpdatePackage
        {
            get { return ((string)(this["LastUpdatePackage"])); }
            set { this["LastUpdatePackage"] = value; }
        }
    }
}
