/*
 * Contract for saving and loading a list of Setting objects keyed by a configuration identifier,
 * with no encryption key, unlike ISettingsStore.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
	internal interface ISettingsRepository
    {
        void StoreConfiguration(string configurationIdentifier, List<Setting> settings);
        List<Setting> GetConfiguration(string configurationIdentifier);
    }
}
