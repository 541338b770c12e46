/*
 * Declares a disposable cache that maps uint channel ids to IRowDataStore instances, with separate
 * lookups for writing and for reading. Definitions can be supplied as cache channels or as row
 * cells, store information can be listed whole or for a time range, and a Flush step is provided.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow
{
    internal interface IRowDataCache : System.IDisposable
    {
        void AddDefinition(IList<ICacheChannel> channels);

        IRowDataStore GetRowDataStoreToWrite(uint channelId);
        IRowDataStore GetRowDataStoreToRead(uint channelId);

        void SetRowData(IEnumerable<IRowDataStore> rowDatas);

        IEnumerable<RowStoreInformation> GetRowStoreInformationForTimeRange(TimeRange timeRange);
        IEnumerable<RowStoreInformation> GetRowStoreInformation();

        void AddDefinition(IList<RowDataCell> rowDataCells);

        void Flush();
    }
}
