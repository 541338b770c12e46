using System;
using System.Collections.Concurrent;
using System.Linq;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// <see cref="IRecorderConfigurationService"/>: the latest configuration of each recorder.
    /// </summary>
    public sealed class RecorderConfigurationService : IRecorderConfigurationService
    {
        private readonly ConcurrentDictionary<Guid, RecorderConfiguration> configurations = new ConcurrentDictionary<Guid, RecorderConfiguration>();

        public event EventHandler<IDbConfiguration> NewDatabaseAdded;

        /// <summary>
        /// Keeps the recorder's configuration; a database that no recorder wrote to before (by its SQL Race connection) is
        /// announced through <see cref="NewDatabaseAdded"/>.
        /// </summary>
        public void AddConfiguration(Guid instanceIdentifier, string dbEngine, string dataSource, string connectionIdentifier,
            string sqlRaceConnectionString, bool deleteSessionOnClose)
        {
            var isNewDatabase = !configurations.Values.Any(c => string.Equals(c.SqlRaceConnectionString, sqlRaceConnectionString, StringComparison.OrdinalIgnoreCase));
            var configuration = new RecorderConfiguration(dbEngine, dataSource, connectionIdentifier, sqlRaceConnectionString,
                deleteSessionOnClose);
            configurations[instanceIdentifier] = configuration;
            if (isNewDatabase)
            {
                NewDatabaseAdded?.Invoke(this, configuration);
            }
        }
    }
}
