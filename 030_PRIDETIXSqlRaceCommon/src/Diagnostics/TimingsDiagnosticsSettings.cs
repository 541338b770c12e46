/*
 * Reads the Enabled, BaseFileName and SampleTime options for one named diagnostics source from an
 * XML settings store in the config folder, seeding and saving defaults when the store holds none
 * for that identifier and key. Each property finds its setting by the name
 * "<diagnosticsName>.<Option>" on every read and falls back to a default when the setting is
 * absent or cannot be parsed.
 */
namespace PRIDETIX.SqlRace.Common.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIDETIX.SqlRace.Common.ConfigurationStore;

    internal class TimingsDiagnosticsSettings
    {
        private const string XMLConfigFile = "TimingsDiagnosticsSettingsStore.xml";

        private readonly string key;
        private readonly string identifier;
        private readonly string diagnosticsName;
        private readonly SettingsStore settingsStore;
        private readonly List<Setting> settings;
        private readonly object settingsLocker = new object();

        public TimingsDiagnosticsSettings(string key, string identifier, string diagnosticsName)
        {
            try
            {
                this.key = key;
                this.identifier = identifier;
                this.diagnosticsName = diagnosticsName;
                this.settingsStore = new SettingsStore(new XmlSettingsRepository(SqlRaceEnvironmentInfoProvider.Instance.ConfigFolder, XMLConfigFile));
                // The identifier and key select which group of settings is loaded from the store
                // file.
                this.settings = this.settingsStore.GetSettings(identifier, key);
                // Defaults are added and saved only when the store returned nothing; a partial set
                // is used as it stands.
                if (!this.settings.Any())
                {
                    this.settings.Add(new Setting(string.Format("{0}.Enabled", this.diagnosticsName), string.Format("{0}.Enabled", this.diagnosticsName), false, false));
                    this.settings.Add(new Setting(string.Format("{0}.BaseFileName", this.diagnosticsName), string.Format("{0}.Enabled", this.diagnosticsName), string.Format("SqlRace{0}Timings", this.diagnosticsName), false));
                    this.settings.Add(new Setting(string.Format("{0}.SampleTime", this.diagnosticsName), string.Format("{0}.SampleTime", this.diagnosticsName), 5000, false));
                    this.StoreSettings();
                }
            }
            catch (Exception ex)
            {
                // Any failure here is only logged; an empty settings list is used so the
                // property getters fall back to their defaults.
                Log.Error(ex);
                // A failure after loading keeps the settings already read; only a failure before
                // that leaves an empty list.
                if (this.settings == null)
                {
                    this.settings = new List<Setting>();
                }
            }
        }

        public bool Enabled
        {
            get
            {
                bool enabled = false;
                string settingName = string.Format("{0}.Enabled", this.diagnosticsName);
                var setting = this.settings.FirstOrDefault(x => x.Name == settingName);
                // A missing setting or a value that does not parse as a boolean both give false.
                if ((setting != null) && !bool.TryParse(setting.Value.ToString(), out enabled))
                {
                    enabled = false;
                }

                return enabled;
            }
        }

        public string BaseFileName
        {
            get
            {
                string settingName = string.Format("{0}.BaseFileName", this.diagnosticsName);
                // Default used when no setting exists, e.g. "RemotePdaDiagnostics" gives
                // "SqlRaceRemotePdaDiagnosticsTimings".
                string fileName = string.Format("SqlRace{0}Timings", this.diagnosticsName);
                var setting = this.settings.FirstOrDefault(x => x.Name == settingName);
                if (setting != null)
                {
                    fileName = setting.Value.ToString();
                }

                return fileName;
            }
        }

        public long SampleTime
        {
            get
            {
                string settingName = string.Format("{0}.SampleTime", this.diagnosticsName);
                long sampleTime = 0;
                var setting = this.settings.FirstOrDefault(x => x.Name == settingName);
                // A missing setting leaves the result at 0; only a present value that does not
                // parse falls back to 5000.
                if ((setting != null) && !long.TryParse(setting.Value.ToString(), out sampleTime))
                {
                    sampleTime = 5000;
                }

                return sampleTime;
            }
        }

        private void StoreSettings()
        {
            try
            {
                // Only one thread access this method at a time.
                lock (this.settingsLocker)
                {
                    this.settingsStore.StoreSettings(this.identifier, this.key, this.settings);
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Warning: {0}", ex.Message);
            }
        }
    }
}
