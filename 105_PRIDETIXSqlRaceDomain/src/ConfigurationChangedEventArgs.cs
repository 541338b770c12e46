/*
 * Event data pairing a configuration change type with the affected configuration, both set only in
 * the constructor.
 */
using System;

namespace PRIDETIX.SqlRace.Domain
{
    internal class ConfigurationChangedEventArgs : System.EventArgs
    {
        public ConfigurationChangedEventArgs(ConfigurationChangeType configurationChangeType,
            ISqlRaceConfiguration configuration)
        {
            ConfigurationChangeType = configurationChangeType;
            Configuration = configuration;
        }

        public ConfigurationChangeType ConfigurationChangeType { get; private set; }

        public ISqlRaceConfiguration Configuration { get; private set; }

        public override string ToString()
        {
            // Interpolation uses the configuration's own ToString, and a null configuration prints
            // as empty text.
            return $"ConfigurationChangeType {ConfigurationChangeType}, Configuration {Configuration}";
        }
    }
}
