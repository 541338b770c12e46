using System;
using System.Globalization;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// Typed access to the legacy settings, which are kept as text (a flag as True/False, or 1/0 as the
    /// registry kept it).
    /// </summary>
    public static class LegacyConfigurationServiceExtensions
    {
        /// <summary>
        /// The value under the sub-key and key, and true; when there is none (or it does not read as the
        /// type) the result is false and the value is the given default for a flag, else the type's default
        /// (no text, 0).
        /// </summary>
        public static bool GetValue<T>(this ILegacyConfigurationService service, string subKey, string registryKey, out T value, bool defaultValue)
        {
            service.GetValue(subKey, registryKey, out string text);
            if (!string.IsNullOrEmpty(text) && TryParse(text, out value))
            {
                return true;
            }

            value = typeof(T) == typeof(bool) ? (T)(object)defaultValue : default;
            return false;
        }

        public static void WriteValue<T>(this ILegacyConfigurationService service, string subKey, string registryKey, T value)
        {
            service.WriteValue(subKey, registryKey, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the value when the sub-key holds none under the key yet; a stored value is kept.
        /// </summary>
        public static void SetDefaultValue<T>(this ILegacyConfigurationService service, string subKey, string registryKey, T value)
        {
            service.GetValue(subKey, registryKey, out string text);
            if (string.IsNullOrEmpty(text))
            {
                service.WriteValue(subKey, registryKey, value);
            }
        }

        private static bool TryParse<T>(string text, out T value)
        {
            value = default;
            if (typeof(T) == typeof(bool))
            {
                if (!bool.TryParse(text, out var flag))
                {
                    if (text != "0" && text != "1")
                    {
                        return false;
                    }

                    flag = text == "1";
                }

                value = (T)(object)flag;
                return true;
            }

            try
            {
                value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return false;
            }
        }
    }
}
