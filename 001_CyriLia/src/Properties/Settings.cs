namespace CyriLia.Properties
{
    /// <summary>
    /// The application settings from the program's .config file: whether the cultures below
    /// replace the thread's own.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool UseAppCultureInfo => (bool)this["UseAppCultureInfo"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string AppCulture => (string)this["AppCulture"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string AppUICulture => (string)this["AppUICulture"];
    }
}
