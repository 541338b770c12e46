using System;
using System.Collections.Concurrent;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// <see cref="IRecorderConfigurationService"/>: the latest configuration of each recorder.
    /// </summary>
    public sealed class RecorderConfigurationService : IRecorderConfigurationService
    {
        private readonly ConcurrentDictionary<Guid, RecorderConfiguration> configurations = new ConcurrentDictionary<Guid, RecorderConfiguration>();

        public void AddConfiguration(Guid instanceIdentifier, string dbEngine, string dataSource, string connectionIdentifier,
            string sqlRaceConnectionString, bool deleteSessionOnClose)
        {
            configurations[instanceIdentifier] = new RecorderConfiguration(dbEngine, dataSource, connectionIdentifier, sqlRaceConnectionString,
                deleteSessionOnClose);
        }
    }
}
