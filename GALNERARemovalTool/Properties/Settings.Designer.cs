namespace GALNERARemovalTool.Properties
{
    using System.Configuration;

    /// <summary>
    /// Application settings of Settings.settings.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>
        /// Names the user log file of each session.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("GALNERARemovalTool")]
        public string UserLogNamespace => (string)this["UserLogNamespace"];
    }
}
