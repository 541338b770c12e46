/*
 * Resolves directory lists for CFG, PGV and PUL files. Values in the passed config win; when they
 * are null or empty, a string is read from one preferences registry key and split on semicolons.
 * The CFG and PGV lookups throw BusinessException when both sources come up empty, while the PUL
 * lookup returns an empty array.
 */
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Configs;
using System;
using System.Linq;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Utilities
{
    public class ConfigUtilities : IConfigUtilities
    {
        private const string RegistryPreferencesPath = "SOFTWARE\\DorroTor Electronic Systems\\ATLAS\\9.0\\Preferences";
        private const string PulFileDirectoryRegistryKey = "ParameterUnlockListDir";
        private const string PgvDirectoryRegistryKey = "SystemMonitor7BaseFolder";
        private const string CfgDirectoryRegistryKey = "ConfigFolder";

        private readonly IRegistryUtilities registryUtilities;
        private readonly ArrayFunctions<string> arrayFunctions = new();

        public ConfigUtilities(IRegistryUtilities registryUtilities)
        {
            this.registryUtilities = registryUtilities;
        }

        public string[] GetCfgDirectoryPaths(EssentialsConfig essentialsConfig)
        {
            return GetEssentialsDirectoryPaths(essentialsConfig, true);
        }

        public string[] GetPgvDirectoryPaths(EssentialsConfig essentialsConfig)
        {
            return GetEssentialsDirectoryPaths(essentialsConfig, false);
        }

        public string[] GetPulFilesSearchPaths(RdaConfig rdaConfig)
        {
            // A null rdaConfig or an empty list both fall through to the registry.
            var pulFilesSearchPaths = rdaConfig?.PulFilesSearchPaths;
            if (!arrayFunctions.IsNullOrEmpty(pulFilesSearchPaths))
            {
                return !arrayFunctions.IsNullOrEmpty(pulFilesSearchPaths)
                    ? pulFilesSearchPaths
                    : [];
            }

            // A missing registry value becomes an empty string, which SplitStringPaths turns into
            // an empty array.
            pulFilesSearchPaths = SplitStringPaths(registryUtilities.GetRegistryValueAsString(RegistryPreferencesPath, PulFileDirectoryRegistryKey) ?? string.Empty);
            if (!arrayFunctions.IsNullOrEmpty(pulFilesSearchPaths))
            {
                return !arrayFunctions.IsNullOrEmpty(pulFilesSearchPaths)
                    ? pulFilesSearchPaths
                    : [];
            }

            return [];
        }

        /// <summary>
        /// isCfg selects both the config property and the registry value name, so the CFG and PGV
        /// lookups share one fallback and one error.
        /// </summary>
        private string[] GetEssentialsDirectoryPaths(EssentialsConfig essentialsConfig, bool isCfg)
        {
            var directoryPaths = isCfg
                ? essentialsConfig?.CfgDirectoryPaths
                : essentialsConfig?.PgvDirectoryPaths;

            if (arrayFunctions.IsNullOrEmpty(directoryPaths))
            {
                var registryKey = isCfg
                    ? CfgDirectoryRegistryKey
                    : PgvDirectoryRegistryKey;

                directoryPaths = SplitStringPaths(registryUtilities.GetRegistryValueAsString(RegistryPreferencesPath, registryKey) ?? string.Empty);
            }

            if (arrayFunctions.IsNullOrEmpty(directoryPaths))
            {
                throw new BusinessException("DirectoryPaths needs to be specified in EssentialsConfig");
            }

            return directoryPaths;
        }

        /// <summary>
        /// Splits on ';' and trims each part, so " a ; b" becomes ["a", "b"], while "a;;b" keeps an
        /// empty middle entry.
        /// </summary>
        private static string[] SplitStringPaths(string paths)
        {
            return string.IsNullOrEmpty(paths)
                ? []
                : [.. paths.Split(';').Select(x => x.Trim())];
        }
    }
}
