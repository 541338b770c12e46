/*
 * Wraps the SQL Race ConfigurationSetManager, so callers can check for and create configuration
 * sets by identifier without handling the database connection themselves.
 */
using PRIDETIX.SqlRace.Domain;
using System.Diagnostics.CodeAnalysis;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor
{
    [ExcludeFromCodeCoverage]
    internal class ConfigurationSetManagerWrapper : IConfigurationSetManagerWrapper
    {
        private readonly ConfigurationSetManager configurationSetManager;
        private readonly DatabaseConnectionInformation databaseConnectionInformation;
        /// <summary>
        /// The connection information is built once from the connection string and reused by every
        /// Exists and Create call.
        /// </summary>
        public ConfigurationSetManagerWrapper(ConfigurationSetManager configurationSetManager, string connectionString)
        {
            this.configurationSetManager = configurationSetManager;
            databaseConnectionInformation = new DatabaseConnectionInformation(connectionString);
        }

        public bool ConfigurationExists(string identifier) => configurationSetManager.Exists(databaseConnectionInformation, identifier);

        public ConfigurationSet Create(string identifier) => configurationSetManager.Create(databaseConnectionInformation, identifier, true);
    }
}
