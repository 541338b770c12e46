using System.Collections.Generic;
using PRIDETIX.SqlRace.Common.ConfigurationStore;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    /// <summary>
    /// Represents the configurable settings for function folder watching and file extensions 
    /// </summary>
    internal class FunctionWatcherSettings
    {
        public const string EncryptionKey = "<function-watcher-settings-encryption-key>";
        public const string Name = "FunctionWatcherOptions";
        const string FunctionSearchPathListName = "FunctionSearchPathListName";
        const string FunctionExtensionListName = "FunctionExtensionListName";

        public FunctionWatcherSettings(IEnumerable<Setting> settings)
        {
            Populate(settings);
        }

        public FunctionWatcherSettings(string path, string extension)
        {
            FunctionSearchPathList = path;
            FunctionExtensionList = extension;
        }

        public string FunctionSearchPathList { get; private set; }
        public string FunctionExtensionList { get; private set; }

        /// <summary>
        /// Names that are not in the list leave their property null, because this constructor sets
        /// no defaults.
        /// </summary>
        private void Populate(IEnumerable<Setting> settings)
        {
            // When the list is null, both properties stay null.
            if (settings == null)
            {
                return;
            }

            foreach (var setting in settings)
            {
                switch (setting.Name)
                {
                    case FunctionSearchPathListName: FunctionSearchPathList = (string)setting.Value;
                        break;
                    case FunctionExtensionListName: FunctionExtensionList = (string)setting.Value;
                        break;
                    default:
                        break;

                }
            }
        }

        /// <summary>
        /// Gets a collection of key/value pairs representing the settings in the current functions object. used to populate the UI
        /// </summary>
        /// <returns></returns>
        public List<Setting> GetSettings()
        {
            // A null or empty property is written as an empty string by the string overload of
            // Setting.
            return new List<Setting>
                    {
                        new Setting(FunctionSearchPathListName, FunctionSearchPathListName, FunctionSearchPathList, false),
                        new Setting(FunctionExtensionListName, FunctionExtensionListName, FunctionExtensionList, false)
                    };

        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("FunctionSearchPathList: {0}, FunctionExtensionList: {1}", FunctionSearchPathList, FunctionExtensionList);
        }
    }
}
