using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// Interface to any uptream provider or lease holder. If a local server holds the lease, then
    /// it simply forwards the request to client provider  
    /// </summary>
    internal interface IDistributionProvider : IDisposable
    {
        /// <summary>
        /// Returns the raw samples of one channel between the two timestamps.
        /// </summary>
        ChannelDataContainer GetRawChannelData(uint channelId, long startTimestamp, long endTimestamp);

        /// <summary>
        /// Gets the timerange(s) required to meet the request for data
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="startTimestamp"></param>
        /// <param name="endTimestamp"></param>
        /// <returns></returns>
        IEnumerable<TimeRange> GetMissingDataOnChannel(uint channelId, long startTimestamp, long endTimestamp);

        /// <summary>
        /// Add the data to the upstream repository. This may then be used by other layers
        /// to distribute to the clients
        /// </summary>
        /// <param name="channelDataContainer"></param>
        void AddRawChannelData(ChannelDataContainer channelDataContainer);

        /// <summary>
        /// Returns the row store definitions whose data falls within the time range.
        /// </summary>
        IEnumerable<RowStoreInformation> GetRowStoreInformationForTimeRange(TimeRange timeRange);

        /// <summary>
        /// Returns every row store definition that is held.
        /// </summary>
        IEnumerable<RowStoreInformation> GetRowStoresInformation();

        /// <summary>
        /// Gets the timestamp for the specified row from the row storage.
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        IEnumerable<long> GetTimestampsForRow(uint channelId, TimeRange range);

        /// <summary>
        /// Gets the missing row data
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="timestampsOnRequestor"></param>
        /// <param name="timeRange"></param>
        KeyValuePair<long, byte[]>[] GetMissingRowData(uint channelId, IEnumerable<long> timestampsOnRequestor,
            TimeRange timeRange);

        /// <summary>
        /// Gets the row data from the storage to the buffer.
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="timeRange"></param>
        RowDataContainer GetRowData(uint channelId, TimeRange timeRange);

        /// <summary>
        /// Adds the row data definition
        /// </summary>
        /// <param name="channelIds"></param>
        /// <param name="rowData"></param>
        void AddRowData(IEnumerable<uint> channelIds, IEnumerable<KeyValuePair<long, byte[]>> rowData);

        /// <summary>
        /// Adds the row defiinition to the storage
        /// </summary>
        /// <param name="rowStoreInformation"></param>
        void AddRowDefinition(RowStoreInformation rowStoreInformation);

        //Scalar methods
        IEnumerable<ScalarDataStoreInformation> GetScalarStoresInformation();

        /// <summary>
        /// Returns the timestamps at which scalar data is held for the channel.
        /// </summary>
        IEnumerable<long> GetTimestampsForScalarData(uint channelId);

        /// <summary>
        /// Returns all scalar data held for the channel; scalar lookups take no time range.
        /// </summary>
        ScalarDataContainer GetScalarData(uint channelId);

        /// <summary>
        /// Each pair holds a channel id and that channel's encoded scalar bytes.
        /// </summary>
        void AddScalarData(IEnumerable<KeyValuePair<uint, byte[]>> scalarData);

        /// <summary>
        /// Adds the scalar defiinition to the storage
        /// </summary>
        /// <param name="scalarStoreInformation"></param>
        void AddScalarDefinition(ScalarDataStoreInformation scalarStoreInformation);
    }
}
