/*
 * Stores and reads named groups of settings through a repository, using the group name encrypted
 * with the given key as the repository identifier. When an event aggregator was supplied, writes
 * publish the plain group name through GenericSettingsChangedEvent. The typed read and the
 * create-or-update helper both load the whole group with GetSettings. The helper then writes the
 * whole changed group back with StoreSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.Encryption;
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    internal class SettingsStore : ISettingsStore
    {
        private readonly ISettingsRepository settingsRepository;
        private readonly GenericSettingsChangedEvent changedEvent;

        /// <summary>
        /// Without an aggregator, changedEvent stays null and writes publish nothing.
        /// </summary>
        public SettingsStore(ISettingsRepository repository)
        {
            settingsRepository = repository;
        }

        public SettingsStore(ISettingsRepository repository, IEventAggregator eventAggregator)
        {
            settingsRepository = repository;
            changedEvent = eventAggregator.GetEvent<GenericSettingsChangedEvent>();
        }

        #region ISettingsStore Members

        public void StoreSettings(string configurationIdentifier, string encryptionKey, List<Setting> settings)
        {
            // Does nothing when no repository was given.
            if (settingsRepository != null)
            {
                // GetSettings finds this group only if encryption gives the same text for the same
                // identifier and key.
                string identifierEncrypted = configurationIdentifier.EncryptStringUsingKey(encryptionKey);
                settingsRepository.StoreConfiguration(identifierEncrypted, settings);
                if (changedEvent != null)
                {
                    // The plain identifier is published, not the encrypted one.
                    changedEvent.Publish(configurationIdentifier);
                }
            }
        }

        public List<Setting> GetSettings(string configurationIdentifier, string encryptionKey)
        {
            if (settingsRepository != null)
            {
                string identifierEncrypted = configurationIdentifier.EncryptStringUsingKey(encryptionKey);
                return settingsRepository.GetConfiguration(identifierEncrypted);
            }


            // No repository means an empty group rather than null.
            return new List<Setting>();
        }

        /// <summary>
        /// Returns false when the group is empty or holds no setting of that name. Also returns
        /// false if T does not match the stored type, e.g. asking for long when an
        /// int was stored.
        /// </summary>
        public bool TryGetSetting<T>(string configurationName, string encryptionKey, string settingName, out T value)
        {
            value = default(T);
            List<Setting> settings = GetSettings(configurationName, encryptionKey);
            if (settings == null || settings.Count == 0)
            {
                return false;
            }

            // When names repeat, the first match wins.
            Setting setting = settings.FirstOrDefault(x => x.Name == settingName);
            if (setting != null)
            {
                try
                {
                    value = (T)setting.Value;
                }
                catch (InvalidCastException)
                {
                    return false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// A missing group is created by writing the new setting into the empty list, while a null
        /// list aborts. On update, the stored setting's name, description and type are kept, so
        /// settingsType is ignored, and the read-only flag is reset to false. The replacement goes
        /// at the end of the list.
        /// </summary>
        public void CreateOrUpdateSetting(string configurationName, string encryptionKey, string settingName, object settingValue, SettingsType settingsType)
        {
            List<Setting> settings = GetSettings(configurationName, encryptionKey);
            if (settings == null)
            {
                return;
            }

            Setting existingSetting = settings.FirstOrDefault(x => x.Name == settingName);
            if (existingSetting != null)
            {
                // Like to use replace here but as its a custom class can't so remove and
                // add it back in with the new value.
                settings.Remove(existingSetting);
                var replaceSetting = new Setting(existingSetting.Name, existingSetting.Description, settingValue, existingSetting.SettingsType, false);
                StoreSettings(configurationName, encryptionKey, new List<Setting>(settings) { replaceSetting});
            }
            else
            {
                // New settings get an empty description and are created with the read-only flag
                // false.
                var newSetting = new Setting(settingName, string.Empty, settingValue, settingsType, false);
                StoreSettings(configurationName, encryptionKey, new List<Setting>(settings) { newSetting });
            }
        }
        #endregion
    }
}
