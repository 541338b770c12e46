/*
 * Contract for registering, reading and writing the summary display's snapshot folder setting.
 */
namespace ZenteRix.Plugins.SummaryDisplay.Configuration {
    internal interface ISummaryDisplayConfigurationService {
        void Initialise();
        string GetSnapshotsDirectory();
        void SetSnapshotsDirectory(string snapshotsDirectory);
    }
}
