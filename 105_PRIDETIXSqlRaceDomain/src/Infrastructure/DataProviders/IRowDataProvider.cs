/*
 * A row data provider. It adds row data either as one timestamp over many channels or as many
 * timestamps for one channel. It reads data back per channel and time range, and lists row stores.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

internal interface IRowDataProvider : IDataProvider, IDisposable
{
    bool TryAddRowData(long timestamp, IReadOnlyList<uint> channelIds, byte[] data);

    bool TryAddRowData(uint channelId, long[] timestamps, byte[] data, int channelSizeInBytes);

    IEnumerable<RowStoreInformation> GetRowStoreInformationForTimeRange(TimeRange timeRange);

    IEnumerable<long> GetTimestampsForRow(uint channelId, TimeRange timeRange);

    /// <summary>
    /// Takes the timestamps already held by the requester and returns timestamp and byte-array
    /// pairs for the given channel and range.
    /// </summary>
    KeyValuePair<long, byte[]>[] GetDifferenceRowData(uint channelId, IEnumerable<long> timestampsOnRequestor, TimeRange timeRange);

    PRIDETIX.SqlRace.Domain.Serialization.RowDataContainer GetRowData(uint channelId, TimeRange timeRange);

    IEnumerable<RowStoreInformation> GetRowStores();

    void AddRowDefinition(IList<RowDataCell> rowDataCells);

    Action<long, byte[]> GetRowDataSink(IReadOnlyList<uint> channelIds);

    void ResetRowData(uint channelId);
}
