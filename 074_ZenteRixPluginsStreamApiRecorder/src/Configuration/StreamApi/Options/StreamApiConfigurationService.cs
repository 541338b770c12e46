/*
 * Registers the plugin's configuration folder setting with the platform configuration service and
 * makes sure the configuration store has a file path when no configuration file exists yet.
 * RegisterDefaults first registers a default folder under MyDocumentsAtlasRootFolder.
 * InitializeConfigFile then resolves the folder from the stored setting, falling back to that same
 * default path, and joins it with the file name. When no file exists there, the persistence
 * service is pointed at the path and handed an empty list.
 */
using System.Collections.Generic;
using System.IO;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;
using ZenteRix.Plugins.StreamApiRecorder.Properties;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options
{
    internal sealed class StreamApiConfigurationService : IStreamApiConfigurationService
    {
        private readonly IConfigurationService configurationService;
        private readonly IAtlasEnvironmentInfoProvider environmentInfoProvider;
        private readonly IStreamApiConfigurationPersistenceService configurationPersistenceService;
        private readonly IFileSystemProvider fileSystemProvider;

        /// <summary>
        /// File name and extension come from separate resources and are joined by plain
        /// concatenation, with no separator added between them.
        /// </summary>
        private readonly string streamApiConfigFileName =
            Resources.StreamApiConfigurationFileName + Resources.StreamApiConfigurationFileExtension;

        public StreamApiConfigurationService(
            IConfigurationService configurationService,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            IStreamApiConfigurationPersistenceService streamApiConfigurationPersistenceService,
            IFileSystemProvider fileSystemProvider)
        {
            configurationPersistenceService = streamApiConfigurationPersistenceService;
            this.configurationService = configurationService;
            environmentInfoProvider = atlasEnvironmentInfoProvider;
            this.fileSystemProvider = fileSystemProvider;
        }

        /// <summary>
        /// Category and subcategory are the keys under which every setting of this service is
        /// registered and looked up.
        /// </summary>
        public string ConfigCategory => Resources.ConfigCategory;
        public string ConfigSubCategory => Resources.RecorderName;

        public void RegisterDefaults()
        {
            RegisterDefaultValue(
                Resources.StreamApiConfigurationFolderSetting,
                Path.Combine(environmentInfoProvider.MyDocumentsAtlasRootFolder,
                    Resources.StreamApiConfigurationFolderName));

            InitializeConfigFile();
        }

        private string GetStreamApiConfigurationFolder()
        {
            // If the setting cannot be read, the same path used as the registered default is
            // returned.
            if (!configurationService.TryGetStringValue(
                    ConfigCategory,
                    ConfigSubCategory,
                    Resources.StreamApiConfigurationFolderSetting,
                    out var streamApiConfigurationFolder))
            {
                return Path.Combine(
                    environmentInfoProvider.MyDocumentsAtlasRootFolder,
                    Resources.StreamApiConfigurationFolderName);
            }

            return streamApiConfigurationFolder;
        }

        private void RegisterDefaultValue(string settingName, string value)
        {
            configurationService.RegisterDefaultValue(ConfigCategory, ConfigSubCategory, settingName, value, true);
        }

        private void InitializeConfigFile()
        {
            var streamApiConfigurationFilePath = Path.Combine(GetStreamApiConfigurationFolder(),
                streamApiConfigFileName);

            // An existing file is left alone, and in that case this method does not set the
            // store's FilePath.
            if (fileSystemProvider.FileExists(streamApiConfigurationFilePath))
            {
                return;
            }

            // The path is set before AddRange, so the store already has this file path when it
            // receives the empty list.
            configurationPersistenceService.UpdateFilePath(streamApiConfigurationFilePath);
            configurationPersistenceService.AddRange(new List<IStreamApiConfiguration>());
        }
    }
}
