/*
 * Exposes one application-scoped connection string through a single shared Settings instance. The
 * built-in default applies unless the configuration supplies a WpisyConnectionString value.
 */
using System.Configuration;

namespace Model.Properties
{
    /// <summary>
    /// The application settings; the front end's .config may override them.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that every caller of Default shares one thread-safe
        /// object.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [SpecialSetting(SpecialSetting.ConnectionString)]
        [DefaultSettingValue("Data Source=localhost;Initial Catalog=Wpisy;User ID=wpisy;Password=wpisy")]
        public string WpisyConnectionString
        {
            // The indexer key must match the property name, or the setting lookup fails.
            get { return (string)this["WpisyConnectionString"]; }
        }
    }
}
