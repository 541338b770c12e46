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
    }
}
