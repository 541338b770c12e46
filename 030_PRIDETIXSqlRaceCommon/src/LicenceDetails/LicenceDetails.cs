/*
 * Reads the licence, team and, optionally, consortium values from a licencing subkey under the
 * current user's registry hive. Both GetLicence overloads open the key, read it through one shared
 * helper and dispose it afterwards. A missing key, a missing value or a failure while opening
 * yields empty strings rather than null or an exception.
 */
using Microsoft.Win32;
using System;

namespace PRIDETIX.SqlRace.Common.LicenceDetails
{
    internal class LicenceDetails
    {
        internal static void GetLicence(out string licenceKey, out string teamKey)
        {
            using (var licencingRegistryKey = GetLicencingRegistryKey())
            {
                GetLicenceFromRegistryKey(licencingRegistryKey, out licenceKey, out teamKey);
            }
        }

        internal static void GetLicence(out string licenceKey, out string teamKey, out string consortiumKey)
        {
            using (var licencingRegistryKey = GetLicencingRegistryKey())
            {
                GetLicenceFromRegistryKey(licencingRegistryKey, out licenceKey, out teamKey);
                // Read inside the using block, while the key is still open; a null key gives an
                // empty string, like the other two values.
                consortiumKey = licencingRegistryKey?.GetValue("Consortium")?.ToString() ?? string.Empty;
            }
        }

        private static void GetLicenceFromRegistryKey(RegistryKey licencingRegistryKey, out string licenceKey, out string teamKey)
        {
            licenceKey = licencingRegistryKey?.GetValue("Licence")?.ToString() ?? string.Empty;
            teamKey = licencingRegistryKey?.GetValue("Team")?.ToString() ?? string.Empty;
        }

        private static RegistryKey GetLicencingRegistryKey()
        {
            var subKey = @"SOFTWARE\Contoso Instruments" + @"\Licencing";

            try
            {
                // OpenSubKey returns null when the subkey is absent, and any exception is also
                // turned into null, so callers see empty values instead of a failure.
                return Registry.CurrentUser.OpenSubKey(subKey, RegistryKeyPermissionCheck.ReadSubTree);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
