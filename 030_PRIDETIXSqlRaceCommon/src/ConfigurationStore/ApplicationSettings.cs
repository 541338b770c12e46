namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides shared general options settings.
    /// </summary>
    internal class ApplicationSettings
    {
        /// <summary>
        /// The encryption key..
        /// </summary>
        public const string EncryptionKey = "<application-settings-encryption-key>";

        /// <summary>
        /// The type name.
        /// </summary>
        public const string Name = "ApplicationOptions";

        /// <summary>
        /// Stored setting name; it is private, so it is reached only through Populate and
        /// GetSettings.
        /// </summary>
        private const string AutoRestartEnabled = "AutoRestartEnabled";

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationSettings"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public ApplicationSettings(List<Setting> settings)
        {
            this.Populate(settings);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationSettings"/> class.
        /// </summary>
        /// <param name="autoRestart">Auto restart.</param>
        public ApplicationSettings(bool autoRestart)
        {
            this.AutoRestart = autoRestart;
        }

        /// <summary>
        /// Gets a value indicating whether automatic restart is enabled.
        /// </summary>
        /// <value><c>true</c> if automatic restart is enabled; otherwise, <c>false</c>.</value>
        public bool AutoRestart { get; private set; }

        private void Populate(List<Setting> settings)
        {
            // Null input leaves AutoRestart at its default, false.
            if (settings == null)
            {
                return;
            }

            foreach (Setting setting in settings)
            {
                if (setting.Name == AutoRestartEnabled)
                {
                    // The stored value must already be a boxed bool; any other type throws an
                    // invalid cast here.
                    this.AutoRestart = (bool)setting.Value;
                }
            }
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <returns>List{Setting}.</returns>
        public List<Setting> GetSettings()
        {
            // A round trip with Populate gives back the same AutoRestart value.
            return new List<Setting>
                {
                    new Setting(AutoRestartEnabled, AutoRestartEnabled, this.AutoRestart, false)
                };
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return string.Format("AutoRestart: {0}", this.AutoRestart);
        }
    }
}
