using System.IO;

namespace PRIDETIX.SqlRace.Common
{
    /// <summary>
    /// The configuration, settings and log locations of SQL Race: the configuration folder and log
    /// folder of the environment, with a subfolder of each for a named instance, so that each
    /// instance reads its own settings.
    /// </summary>
    public class ConfigurationContainer : IConfigurationContainer
    {
        private const string DefaultConfigurationFileName = Globals.SqlRaceProgramName + ".config";
        private const string DefaultSettingsFileName = Globals.SqlRaceProgramName + "Settings.xml";

        public ConfigurationContainer()
            : this(string.Empty)
        {
        }

        public ConfigurationContainer(string instanceName)
        {
            var environment = SqlRaceEnvironmentInfoProvider.Instance;
            bool named = !string.IsNullOrEmpty(instanceName);
            ConfigurationDirectoryPath = named ? Path.Combine(environment.ConfigFolder, instanceName) : environment.ConfigFolder;
            DefaultLogDirectoryPath = named ? Path.Combine(environment.LogFolder, instanceName) : environment.LogFolder;
            DefaultLogFilePrefix = named ? instanceName : Globals.SqlRaceProgramName;
        }

        public string ConfigurationDirectoryPath { get; }

        public string ConfigurationFileName => DefaultConfigurationFileName;

        public string SettingsFileName => DefaultSettingsFileName;

        public string ConfigurationFileFullName => Path.Combine(ConfigurationDirectoryPath, ConfigurationFileName);

        public string SettingsFileFullName => Path.Combine(ConfigurationDirectoryPath, SettingsFileName);

        public string DefaultLogDirectoryPath { get; }

        public string DefaultLogFilePrefix { get; }
    }
}
