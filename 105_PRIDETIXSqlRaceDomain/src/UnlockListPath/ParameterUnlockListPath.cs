/*
 * Reads unlock-list folder paths from a settings store, and licence and team keys from the current
 * user's registry. The constructor fills PulFileFolderPaths once by splitting each stored setting
 * value on semicolons; the static key lookup needs no instance.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using Microsoft.Win32;

namespace PRIDETIX.SqlRace.Domain.UnlockListPath
{
    [SuppressMessage("ReSharper", "StringLiteralTypo")]
    internal class ParameterUnlockListPath
    {
        private const char SemicolonChar = ';';
        private const string LicencePath = @"SOFTWARE\Contoso Instruments\Licencing";

        public ParameterUnlockListPath( ISettingsStore settingsStore)
        {
            PulFileFolderPaths = GetUnlockListPath(settingsStore);
        }

        public List<string> PulFileFolderPaths { get; }

        /// <summary>
        /// If the licensing subkey is missing, both outputs are null; a missing value name gives
        /// null for that key alone, because GetValue returns null and ?. skips ToString.
        /// </summary>
        public static void GetLicenceAndTeamKey(out string licenceKey, out string teamKey)
        {
            using var registryKey = Registry.CurrentUser.OpenSubKey(LicencePath);

            if (registryKey == null)
            {
                licenceKey = null;
                teamKey = null;
                return;
            }

            licenceKey = registryKey.GetValue("Licence")?.ToString();
            teamKey = registryKey.GetValue("Team")?.ToString();
        }
        

        public List<string> GetUnlockListPath(ISettingsStore settingsStore)
        {
            var settings = settingsStore.GetSettings("Rda2Options", "d70229e6-f306-42bc-8f88-53a74d9ea090");

            // One setting value may hold several paths joined by ';', and empty segments are
            // dropped, so "C:\a;;C:\b;" gives two paths. With no settings an empty list is
            // returned.
            return settings.Any()
                ? settings.SelectMany(s => s.Value.ToString()
                    .Split(new[] {SemicolonChar}, System.StringSplitOptions.RemoveEmptyEntries)).ToList()
                : new List<string>();
        }
    }
}
