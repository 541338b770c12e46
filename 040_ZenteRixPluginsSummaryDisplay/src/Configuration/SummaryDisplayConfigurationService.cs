/*
 * Reads and writes the summary display's snapshot folder setting through the shared configuration
 * service. Every call uses the same key: the "Plugins" section, the SummaryDisplay resource and
 * the snapshots-directory parameter resource. Initialise registers a default of a Snapshots folder
 * under the environment's My Documents root. GetSnapshotsDirectory reads the stored value, and
 * SetSnapshotsDirectory writes a new one.
 */
using System.IO;

using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Platform.Properties;

namespace ZenteRix.Plugins.SummaryDisplay.Configuration {
    internal sealed class SummaryDisplayConfigurationService : ISummaryDisplayConfigurationService {
        private readonly string defaultSnapshotsDirectory;
        private readonly IConfigurationService configurationService;

        public SummaryDisplayConfigurationService(IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IConfigurationService configurationService) {
            this.configurationService = configurationService;
            // Computed once per instance, so the registered default and the fallback in
            // GetSnapshotsDirectory are the same path.
            defaultSnapshotsDirectory = Path.Combine(atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder, "Snapshots");
        }

        public void Initialise() {
            configurationService.RegisterDefaultValue("Plugins", PlatformResources.SummaryDisplay, PlatformResources.ConfigurationSnapshotsDirectoryParameter, this.defaultSnapshotsDirectory, false);
        }

        public string GetSnapshotsDirectory() {
            string snapshotsDirectory;
            // When the lookup fails, the constructor's default path is returned instead of the out
            // value.
            if (!configurationService.TryGetStringValue("Plugins", PlatformResources.SummaryDisplay, PlatformResources.ConfigurationSnapshotsDirectoryParameter, out snapshotsDirectory)) {
                return this.defaultSnapshotsDirectory;
            }

            return snapshotsDirectory;
        }

        public void SetSnapshotsDirectory(string snapshotsDirectory) {
            configurationService.WriteValue("Plugins", PlatformResources.SummaryDisplay, PlatformResources.ConfigurationSnapshotsDirectoryParameter, snapshotsDirectory, true);
        }
    }
}
