using System.Globalization;
using System.Resources;

namespace ZenteRix.Api.Properties
{
    /// <summary>
    /// The API's shared strings, read from Resources.resx.
    /// </summary>
    public static class Resources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("ZenteRix.Api.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// The name of the circuit chosen automatically from the session.
        /// </summary>
        public static string CircuitNameAuto => ResourceManager.GetString("CircuitNameAuto", Culture);

        public static string DefaultColorBarName => ResourceManager.GetString("DefaultColorBarName", Culture);

        public static string FilterUnspecifiedItemValue => ResourceManager.GetString("FilterUnspecifiedItemValue", Culture);

        public static string SettingsSubCategoryRecorders => ResourceManager.GetString("SettingsSubCategoryRecorders", Culture);

        public static string SettingFolders => ResourceManager.GetString("SettingFolders", Culture);

        public static string RecordersConfigurationCategory => ResourceManager.GetString("RecordersConfigurationCategory", Culture);

        public static string RecordersConfigurationSubCategorySQLRace => ResourceManager.GetString("RecordersConfigurationSubCategorySQLRace", Culture);

        public static string RecordersConfigurationDbEngine => ResourceManager.GetString("RecordersConfigurationDbEngine", Culture);

        public static string RecordersConfigurationConnectionString => ResourceManager.GetString("RecordersConfigurationConnectionString", Culture);

        public static string SQLiteDbEngineIdentifier => ResourceManager.GetString("SQLiteDbEngineIdentifier", Culture);
    }
}
