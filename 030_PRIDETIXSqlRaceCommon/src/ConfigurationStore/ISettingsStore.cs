/*
 * Public contract for settings storage keyed by configuration name, with an encryption key passed
 * on every call; whole lists can be stored or read, and single settings read or written by name.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
	public interface ISettingsStore
    {
        void StoreSettings(string configurationIdentifier, string encryptionKey, List<Setting> settings);
        List<Setting> GetSettings(string configurationIdentifier, string encryptionKey);
        /// <summary>
        /// Follows the Try pattern: success comes back as the bool result and the typed value
        /// through the out parameter.
        /// </summary>
        bool TryGetSetting<T>(string configurationName, string encryptionKey, string settingName, out T value);
        void CreateOrUpdateSetting(string configurationName, string encryptionKey, string settingName, object settingValue, SettingsType settingsType);
    }
}
