/*
 * Reads and writes two plugin settings, the session details defaults string and the tooltip
 * property limit, under the Plugins/F1Timeline category of the configuration service, and raises
 * an event after each changed write. RegisterDefaults registers both defaults and sets
 * IsDefaultsRegistered. The limit is read once at construction into MaxSelectedProperties; later
 * writes do not update that property and only raise SessionDetailsLimitMaxChanged with the new
 * value.
 */
namespace ZenteRix.Plugins.F1Timeline.Interfaces
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Api.Configuration;
    using EventArguments;
    using Properties;

    internal class SessionDetailsDefaultsConfigurationService : ISessionDetailsDefaultsConfigurationService
    {
        private readonly IConfigurationService configurationService;

        public bool IsDefaultsRegistered { get; set; }

        public int MaxSelectedProperties { get; set; }

        public SessionDetailsDefaultsConfigurationService(IConfigurationService configurationservice)
        {
            this.configurationService = configurationservice;
            this.IsDefaultsRegistered = false;
            // Calls the configuration service from the constructor, so the service must be usable
            // at that point; a failed read yields 5.
            this.MaxSelectedProperties = this.GetSessionDetailsTooltipLimitSetting();
        }

        [ExcludeFromCodeCoverage]
        public string GetSessionDetailsDefaultsSetting()
        {
            this.configurationService.TryGetStringValue(Platform.Properties.PlatformResources.ConfigurationCategoryPlugins, Platform.Properties.PlatformResources.ConfigurationSubCategoryF1Timeline, Resources.ConfigurationSessionDetailsDefaults, out var defaultsSetting);
            return defaultsSetting;
        }

        [ExcludeFromCodeCoverage]
        public int GetSessionDetailsTooltipLimitSetting()
        {
            if (this.configurationService.TryGetInt32Value(Platform.Properties.PlatformResources.ConfigurationCategoryPlugins, Platform.Properties.PlatformResources.ConfigurationSubCategoryF1Timeline, Resources.SessionDetailsTooltipLimit, out var maxSelectedPropertiesSetting))
            {
                return maxSelectedPropertiesSetting;
            }

            // 5 matches the default that RegisterDefaults registers for this key.
            return 5;
        }

        [ExcludeFromCodeCoverage]
        public void RegisterDefaults()
        {
            this.configurationService.RegisterDefaultValue(Platform.Properties.PlatformResources.ConfigurationCategoryPlugins, Platform.Properties.PlatformResources.ConfigurationSubCategoryF1Timeline, Resources.ConfigurationSessionDetailsDefaults, Resources.ConfigurationSessionDetailsDefaultsValue, false);
            this.configurationService.RegisterDefaultValue(Platform.Properties.PlatformResources.ConfigurationCategoryPlugins, Platform.Properties.PlatformResources.ConfigurationSubCategoryF1Timeline, Resources.SessionDetailsTooltipLimit, 5, false);
            this.IsDefaultsRegistered = true;
        }

        [ExcludeFromCodeCoverage]
        public void WriteSessionDetailsSetting(string sessionDetailsDefaults)
        {
            // Writing the value already stored does nothing: no write and no event. The comparison
            // reads the setting afresh rather than using a cached copy.
            if (this.GetSessionDetailsDefaultsSetting() == sessionDetailsDefaults) return;

            this.configurationService.WriteValue(Platform.Properties.PlatformResources.ConfigurationCategoryPlugins, Platform.Properties.PlatformResources.ConfigurationSubCategoryF1Timeline, Resources.ConfigurationSessionDetailsDefaults, sessionDetailsDefaults, false);

            // Raised after the write, so handlers reading the configuration see the new value;
            // handlers run synchronously on the caller's thread.
            this.SessionDetailsDefaultsChanged?.Invoke(this, new SessionDetailsDefaultsEventArgs(sessionDetailsDefaults));
        }

        [ExcludeFromCodeCoverage]
        public void WriteMaxSelectedPropertiesSetting(int sessionDetailsLimitMax)
        {
            // Compares against the stored limit, which may differ from MaxSelectedProperties once
            // the setting has been written.
            if (this.GetSessionDetailsTooltipLimitSetting() == sessionDetailsLimitMax) return;

            this.configurationService.WriteValue(Platform.Properties.PlatformResources.ConfigurationCategoryPlugins, Platform.Properties.PlatformResources.ConfigurationSubCategoryF1Timeline, Resources.SessionDetailsTooltipLimit, sessionDetailsLimitMax, false);

            this.SessionDetailsLimitMaxChanged?.Invoke(this, new SessionMaxSelectedPropertiesEventArgs(sessionDetailsLimitMax));
        }

        [ExcludeFromCodeCoverage]
        public event EventHandler<SessionDetailsDefaultsEventArgs> SessionDetailsDefaultsChanged;

        [ExcludeFromCodeCoverage]
        public event EventHandler<SessionMaxSelectedPropertiesEventArgs> SessionDetailsLimitMaxChanged;
    }
}
