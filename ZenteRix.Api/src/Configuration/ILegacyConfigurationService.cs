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
    }
}
