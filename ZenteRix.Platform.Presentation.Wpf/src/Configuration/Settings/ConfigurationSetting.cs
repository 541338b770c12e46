using ZenteRix.Api.Configuration;

namespace ZenteRix.Platform.Presentation.Wpf.Configuration.Settings
{
    /// <summary>
    /// A setting of an options page, kept in the user's configuration under its category, sub-category and name.
    /// </summary>
    public abstract class ConfigurationSetting
    {
        protected ConfigurationSetting(string category, string subCategory, string name)
        {
            Category = category;
            SubCategory = subCategory;
            Name = name;
        }

        public string Category { get; }

        public string SubCategory { get; }

        public string Name { get; }

        /// <summary>
        /// Reads the setting's value from the configuration; a value never written keeps the default.
        /// </summary>
        public abstract void Load(IConfigurationService configurationService);

        /// <summary>
        /// Writes the setting's value to the configuration and saves it.
        /// </summary>
        public abstract void Save(IConfigurationService configurationService);
    }
}
