using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.ConfigurationStore;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    internal class RdaSettings
    {
        public const string EncryptionKey = "<rda-settings-encryption-key>";
        public const string SubscriptionToken = "8F7563C6-3E41-43D3-B0CC-A980FA3F5605";
        public const string Name = "Rda2Options";
        const string UnlockListSearchPathName = "UnlockListSearchPath";

        public RdaSettings(IEnumerable<Setting> settings)
        {
            Populate(settings);
        }

        public RdaSettings(string path)
        {
            UnlockListSearchPath = path;
        }

        public string UnlockListSearchPath { get; set; }

        private void Populate(IEnumerable<Setting> settings)
        {
            if (settings == null)
            {
                return;
            }

            // If there are duplicate entries, the last one wins. If there is no entry, the path
            // stays null.
            foreach (var setting in from setting in settings
                                    where setting.Name == UnlockListSearchPathName
                                    select setting)
            {
                UnlockListSearchPath = (string)setting.Value;
            }
        }

        /// <summary>
        /// Gets a collection of key/value pairs representing the settings in the current Rda2Options object. used to populate the UI
        /// </summary>
        /// <returns>Returns the current settings as a list</returns>
        public List<Setting> GetSettings()
        {
            // A null path is written as an empty string.
            return new List<Setting>
                    {
                        new Setting(UnlockListSearchPathName, UnlockListSearchPathName, UnlockListSearchPath, false)
                    };
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return string.Format("UnlockListSearchPath: {0}", UnlockListSearchPath);
        }
    }
}
