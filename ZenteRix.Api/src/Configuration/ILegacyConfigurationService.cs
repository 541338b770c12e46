using System.Collections.Generic;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// The settings that older versions kept in the registry, grouped by section.
    /// </summary>
    public interface ILegacyConfigurationService
    {
        IDictionary<string, IEnumerable<ILegacySetting>> GetAllSettings();

        void WriteValue(string subKey, string registryKey, string registryValue);

        /// <summary>
        /// The value that <see cref="WriteValue"/> stored under the sub-key and key; the empty string when there is none.
        /// </summary>
        void GetValue(string subKey, string registryKey, out string value);
    }
}
