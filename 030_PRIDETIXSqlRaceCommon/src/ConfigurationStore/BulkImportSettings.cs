namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides shared bulk import settings.
    /// </summary>
    internal class BulkImportSettings
    {
        /// <summary>
        /// The encryption key.
        /// </summary>
        public const string EncryptionKey = "<bulk-import-settings-encryption-key>";

        /// <summary>
        /// The type name.
        /// </summary>
        public const string Name = "BulkImportOptions";

        private const string ValidationThreadsName = "ValidationThreads";
        private const string ImportThreadsName = "ImportThreads";
        private const string ShareConfigName = "ShareConfig";
        /// <summary>
        /// Defaults apply when a setting is absent from the stored list.
        /// </summary>
        private const int DefaultValidationThreads = 5;
        private const int DefaultImportThreads = 6;
        private const bool DefaultShareConfig = true;

        /// <summary>
        /// Gets the ImportThreads to be used for an import.
        /// </summary>
        public int ImportThreads { get; private set; } = DefaultImportThreads;

        /// <summary>
        /// Gets the ValidationThreads to be used for an import.
        /// </summary>
        public int ValidationThreads { get; private set; } = DefaultValidationThreads;

        /// <summary>
        /// Gets a value indicating whether [Share Config] is enabled.
        /// </summary>
        public bool ShareConfig { get; private set; } = DefaultShareConfig;

        /// <summary>
        /// Initializes a new instance of the <see cref="BulkImportSettings"/> class.
        /// </summary>
        public BulkImportSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BulkImportSettings"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public BulkImportSettings(IEnumerable<Setting> settings) : this()
        {
            // Starts from the defaults; only the recognized names found in the list overwrite
            // them, so a partial list keeps the other defaults.
            this.Populate(settings);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BulkImportSettings"/> class.
        /// </summary>
        /// <param name="validationThreads">The number of validation threads.</param>
        /// <param name="importThreads">The number of import threads.</param>
        /// <param name="shareConfig">Share the config between imports.</param>
        public BulkImportSettings(int validationThreads, int importThreads, bool shareConfig) : this()
        {
            // Values are taken as given, with no range check; zero or negative counts pass
            // through.
            this.ValidationThreads = validationThreads;
            this.ImportThreads = importThreads;
            this.ShareConfig = shareConfig;
        }

        /// <summary>
        /// Gets the log location.
        /// </summary>
        /// <value>The log location.</value>
        public string LogLocation { get; private set; }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <returns>A list of <see cref="Setting"/> objects</returns>
        public List<Setting> GetSettings()
        {
            // LogLocation is not included, so only the three thread and sharing values are stored.
            return new List<Setting>
                {
                    new Setting(ValidationThreadsName, ValidationThreadsName, this.ValidationThreads, false), 
                    new Setting(ImportThreadsName, ImportThreadsName, this.ImportThreads, false), 
                    new Setting(ShareConfigName, ShareConfigName, this.ShareConfig, false)
                };
        }

        private void Populate(IEnumerable<Setting> settings)
        {
            if (settings == null)
            {
                return;
            }

            foreach (Setting setting in settings)
            {
                if (setting.Name == ValidationThreadsName)
                {
                    // Convert accepts numeric strings or numbers; a non-numeric value throws and
                    // aborts populating the rest.
                    this.ValidationThreads = Convert.ToInt32(setting.Value);
                }

                if (setting.Name == ImportThreadsName)
                {
                    this.ImportThreads = Convert.ToInt32(setting.Value);
                }

                if (setting.Name == ShareConfigName)
                {
                    // Accepts "True"/"False" strings or booleans; a duplicate name makes the later
                    // entry win.
                    this.ShareConfig = Convert.ToBoolean(setting.Value);
                }
            }
        }
    }
}
