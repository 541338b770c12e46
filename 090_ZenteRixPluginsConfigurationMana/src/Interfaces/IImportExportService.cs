/*
 * Declares import and export operations on configuration packages. Export writes a named profile
 * to a file, with flags choosing functions, constants, circuits, PCU dash, bit configuration and
 * alarms content, plus setting names to leave out. Import is spread across calls that extract a
 * package, list and look up its profiles, and apply the chosen categories with a
 * DuplicateFileAction. RegisterSettingsAgent adds ISettingsAgent instances to the service.
 */
using ZenteRix.Api;
using System.Collections.Generic;

namespace ZenteRix.Plugins.ConfigurationManagement.Interfaces
{
    public interface IImportExportService
    {
        bool ExportConfiguration(string exportFileName, string exportProfileName, bool copyFunctions, bool copyConstants, bool copyCircuits, bool copyPcuDash, bool copyBitConfig, bool copyAlarms, bool replaceProfile, IReadOnlyList<string> settingsToExclude);
        void ImportCompleteBundle(string bundlePath, string profileName);
        string ExtractConfigurationPackage(string importFileBundleName, bool isTemp);
        string GetConfigurationForProfile(string selectedProfileToImport);
        IReadOnlyList<string> GetProfilesIncludedInPackage(string existingConfigurationPath);
        void ImportConfiguration(string selectedProfileToImport, bool isFunctionsImportChecked, bool isConstantsImportChecked, bool isCircuitsImportChecked, bool isPcuDashImportChecked, bool isBitConfigImportChecked, bool isAlarmsImportChecked, IReadOnlyList<string> settingsToExclude, DuplicateFileAction duplicateFileAction);
        bool IsSourceFileIncluded(string configPackageLocation, string profileName, string sourceFile);
        bool ProfileExists(string existingConfigurationFile, string profileName, out IReadOnlyList<string> existingProfiles);
        void RegisterSettingsAgent(ISettingsAgent agentToRegister);
    }
}
