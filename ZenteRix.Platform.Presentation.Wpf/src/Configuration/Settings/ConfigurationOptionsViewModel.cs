using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Platform.Presentation.Wpf.Configuration.Settings
{
    /// <summary>
    /// Base of an options page's view model: its settings are read from the configuration when it is made, and a setting
    /// is written back (and saved) whenever one of the page's properties changes.
    /// </summary>
    public abstract class ConfigurationOptionsViewModel : BindableBase
    {
        private readonly IConfigurationService configurationService;
        private readonly ILogger logger;
        private readonly List<ConfigurationSetting> settings;

        protected ConfigurationOptionsViewModel(IConfigurationService configurationService, ILogger logger)
        {
            this.configurationService = configurationService;
            this.logger = logger;
            settings = CreateConfigurationSetting().ToList();
            foreach (var setting in settings)
            {
                setting.Load(configurationService);
            }

            PropertyChanged += (_, _) => SaveSettings();
        }

        /// <summary>
        /// The page's name, as its messages give it.
        /// </summary>
        protected abstract string ConfigurationName { get; }

        /// <summary>
        /// The settings the page loads and saves.
        /// </summary>
        protected abstract IEnumerable<ConfigurationSetting> CreateConfigurationSetting();

        private void SaveSettings()
        {
            foreach (var setting in settings)
            {
                try
                {
                    setting.Save(configurationService);
                }
                catch (Exception ex)
                {
                    logger.Error($"Cannot save the {ConfigurationName} setting {setting.Name}", ex);
                }
            }
        }
    }
}
