/*
 * Reads application settings by key, with the receiver string as the key, and converts them to
 * bool, int or string.
 */
namespace PRIDETIX.SqlRace.Common.Extensions
{
    using System;
    using System.Configuration;

    internal static class ConfigurationManagerExtensions
    {
        /// <summary>
        /// Returns false when the setting is absent or empty, when it is not a valid boolean, or
        /// when reading the configuration throws; "True" or "true" give true, while "yes" gives
        /// false.
        /// </summary>
        internal static bool GetBooleanValue(this string configurationName)
        {
            var returnValue = false;

            try
            {
                string rawValue = ConfigurationManager.AppSettings[configurationName];

                if (!string.IsNullOrEmpty(rawValue))
                {
                    bool.TryParse(rawValue, out returnValue);
                }
            }
            catch (Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Yields 0 for a missing, non-numeric or out-of-range value, and when reading the
        /// configuration throws.
        /// </summary>
        internal static int GetIntegerValue(this string configurationName)
        {
            try
            {
                if (int.TryParse(ConfigurationManager.AppSettings[configurationName], out var ok))
                {
                    return ok;
                }
            }
            catch (Exception)
            {
                return 0;
            }

            return 0;
        }

        /// <summary>
        /// No conversion or error handling; a missing key gives null.
        /// </summary>
        internal static string GetStringValue(this string configurationName)
        {
            return ConfigurationManager.AppSettings[configurationName];
        }
    }
}
