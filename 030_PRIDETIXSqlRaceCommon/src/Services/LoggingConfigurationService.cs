/*
 * Loads and saves logging settings in the settings store under one fixed category and key. When
 * loading, any gaps are filled from the configuration container's defaults.
 */
namespace PRIDETIX.SqlRace.Common.Services
{
using ConfigurationStore;

    using System.ComponentModel.Composition;
    using System.IO;

    internal class LoggingConfigurationService : ILoggingConfigurationService
    {
        private readonly IConfigurationContainer configurationContainer;
        private readonly ISettingsStore settingsStore;

        [ImportingConstructor]
        public LoggingConfigurationService([Import("ConfigurationContainer")] IConfigurationContainer configurationContainer, ISettingsStore settingsStore)
        {
            this.configurationContainer = configurationContainer;
            this.settingsStore = settingsStore;
        }

        public LoggingSettings GetLogFileSettings()
        {
            var saveddataSettings = new LoggingSettings(settingsStore.GetSettings("LoggingOptions", "1DE3B59E-83DD-41AF-B11B-DC8316625EC1"));

            // A stored path that is empty or no longer exists is replaced by the default log
            // directory; the stored level and prefix are kept.
            if (string.IsNullOrEmpty(saveddataSettings.LogFilePath) || !Directory.Exists(saveddataSettings.LogFilePath))
            {
                saveddataSettings = new LoggingSettings(saveddataSettings.LogLevel, configurationContainer.DefaultLogDirectoryPath, saveddataSettings.LogFilePrefix);
            }

            // Runs after the path check, so a record missing both values gets the default
            // directory and the default prefix.
            if (string.IsNullOrEmpty(saveddataSettings.LogFilePrefix))
            {
                saveddataSettings = new LoggingSettings(saveddataSettings.LogLevel, saveddataSettings.LogFilePath, configurationContainer.DefaultLogFilePrefix);
            }

            return saveddataSettings;
        }

        public void SaveLogFileSettings(LoggingSettings loggingSettings)
        {
            // Uses the same category and key as GetLogFileSettings, so the next load reads back
            // what is saved here; no defaults are applied on save.
            settingsStore.StoreSettings("LoggingOptions", "1DE3B59E-83DD-41AF-B11B-DC8316625EC1", loggingSettings.GetSettings());
        }
    }
}
