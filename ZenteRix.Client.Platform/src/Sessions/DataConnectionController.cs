using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="IDataConnectionController"/>: one <see cref="DatabaseDataSource"/> for each of the user's database
    /// connections, made anew at each read (the session browser swaps the old ones out by key).
    /// </summary>
    public sealed class DataConnectionController : IDataConnectionController
    {
        private readonly IDatabaseConnectionConfigurationService databaseConnectionConfigurationService;
        private readonly object sync = new object();
        private IReadOnlyCollection<IDataSource> dataConnections = Array.Empty<IDataSource>();

        public DataConnectionController(IDatabaseConnectionConfigurationService databaseConnectionConfigurationService)
        {
            this.databaseConnectionConfigurationService = databaseConnectionConfigurationService;
        }

        public IReadOnlyCollection<IDataSource> DataConnections
        {
            get
            {
                lock (sync)
                {
                    return dataConnections;
                }
            }
        }

        /// <summary>
        /// Reads the connections a first time.
        /// </summary>
        public void Initialise()
        {
            Refresh();
        }

        public void Refresh()
        {
            var read = databaseConnectionConfigurationService.DatabaseConnections
                .Select(connection => (IDataSource)new DatabaseDataSource(connection))
                .ToList();
            lock (sync)
            {
                dataConnections = read;
            }
        }
    }
}
