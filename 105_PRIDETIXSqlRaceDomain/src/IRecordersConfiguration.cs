/*
 * Public registry of database configurations keyed by recorder Guid. Each configuration holds an
 * engine, data source, connection identifier and string, and a delete-on-close option.
 * GetAllConfigs returns a read-only list, and NewDatabaseAdded carries a DbConfiguration.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    public interface IRecordersConfiguration
    {
        event EventHandler<DbConfiguration> NewDatabaseAdded;

        void AddConfiguration(Guid recorderId,
                              string dbEngine,
                              string dataSource,
                              string connectionIdentifier,
                              string connectionString,
                              DeleteSessionOption deleteSessionOnClose);

        IReadOnlyList<DbConfiguration> GetAllConfigs();

        void RemoveConfiguration(Guid recorderId);
    }
}
