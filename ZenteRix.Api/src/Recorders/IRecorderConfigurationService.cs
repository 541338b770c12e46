using System;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// Where the recorders write their sessions.
    /// </summary>
    public interface IRecorderConfigurationService
    {
        void AddConfiguration(Guid instanceIdentifier, string dbEngine, string dataSource, string connectionIdentifier,
            string sqlRaceConnectionString, bool deleteSessionOnClose);

        /// <summary>
        /// A database was added to those the recorders write to.
        /// </summary>
        event EventHandler<IDbConfiguration> NewDatabaseAdded;
    }
}
