namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.Extensions;
    using Domain.Extensions;
    using Domain.Serialization;
    using Interfaces;
    using Merge;

    /// <summary>
    /// The real-time distribution module.
    /// </summary>
    /// <remarks>
    /// It works complementaryly to the ChannelDataSelector.
    /// </remarks>
    internal class DistributionProvider : IDistributionProvider
    {
        private readonly ISessionContext sessionContext;

        private IChannelDataReader channelDataReader;
        private IChannelDataWriter channelDataWriter;
        private IRowDataProvider rowDataProvider;
        private IScalarDataProvider scalarDataProvider;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="DistributionProvider"/> class.
        /// </summary>
        /// <param name="sessionContext">The session context containing the session to distribute data to.</param>
        /// <param name="channelDataReader">The channel data reader.</param>
        /// <param name="channelDataWriter">The channel data writer.</param>
        /// <param name="rowDataProvider">The row data provider.</param>
        /// <param name="scalarDataProvider">The scalar data provider</param>
        public DistributionProvider(ISessionContext sessionContext, IChannelDataReader channelDataReader, IChannelDataWriter channelDataWriter, IRowDataProvider rowDataProvider, IScalarDataProvider scalarDataProvider)
        {
            this.sessionContext = sessionContext;
            this.channelDataReader = channelDataReader;
            this.channelDataWriter = channelDataWriter;
            this.rowDataProvider = rowDataProvider;
            this.scalarDataProvider = scalarDataProvider;
        }

        /// <summary>
        /// Gets the missing data time ranges, when compared to the input timestamp range.
        /// </summary>
        /// <remarks>
        /// Some parameters are spread across multiple numbers of mini-channels or chunks.
        /// If a mini-channel or a chunk runs out of space to store data, a new chunk is created with more capacity.
        /// This overflow causes the system to start the new (bigger) chunk from the next time stamp at which data is available.
        /// This could lead to a gap spanning from the last data written in an old chunk and the first data in the new chunk.
        ///
        /// This gap could cause some of the replicas to commit the full data upto the last recorded sample in the last chunk,
        /// even though not all samples are written. This is a mis-commit.
        /// Without a mitigating strategy, this situation may so occur that the replica becomes permanently unusable - as its end-time between samples is
        /// much smaller.
        ///
        /// Example:
        ///    On the source, say, last time that sample with timestamp t1 was written, caused the channel-chunk to be full.
        ///    The next sample is now written with a t2 timestamp, though t1 + <sample_interval> was available for writing.
        ///    This gap will be later identified as a missing data range, and can be requested by a replica.
        ///
        /// Minimum distribution package should have this information too.
        /// </remarks>
        public IEnumerable<TimeRange> GetMissingDataOnChannel(uint channelId, long startTimestamp, long endTimestamp)
        {
            // Both bounds are checked. Equal start and end is rejected here, but GetRawChannelData
            // accepts it.
            if (startTimestamp < 0)
            {
                throw new ArgumentException("startTimestamp parameter must be greater than or equal to zero", nameof(startTimestamp));
            }

            if (endTimestamp <= startTimestamp)
            {
                throw new ArgumentException("endTimestamp parameter must be greater than startTimestamp", nameof(endTimestamp));
            }

            // For periodic, synchro and scalar data, getting all data from persistence will be sufficiently performant given the low volume of data.
            // Row data however can be large so should be fetched from persistence as needed to keep the memory footprint low.
            return
                channelDataReader.GetDataForChannel(sessionContext, channelId, startTimestamp, endTimestamp)
                    .Where(x => !x.ContainsData)
                    .Select(x => new TimeRange(x.StartTimeStamp, x.EndTimeStamp))
                    .ToList();
        }

        /// <summary>
        /// Add raw channel data to the target session
        /// </summary>
        /// <param name="channelDataContainer">Channel data container object with channel ID and channel data blocks</param>
        /// <exception cref="ArgumentNullException">channelDataContainer is null</exception>
        public void AddRawChannelData(ChannelDataContainer channelDataContainer)
        {
            if (channelDataContainer == null)
            {
                throw new ArgumentNullException(nameof(channelDataContainer));
            }

            // Each block goes through the writer, so replicated data also extends the target
            // session's start and end times.
            foreach (ChannelDataBlock channelDataBlock in channelDataContainer.Blocks)
            {
                channelDataWriter.AddChannelData(channelDataContainer.ChannelId, channelDataBlock);
            }
        }

        /// <summary>
        /// Get the raw data container for a given channel and timestamp range
        /// </summary>
        /// <param name="channelId">Channel ID</param>
        /// <param name="startTimestamp">The start timestamp</param>
        /// <param name="endTimestamp">The end timestamp</param>
        /// <returns>The channel's data container. This container may contain data spanning more data than requested</returns>
        public ChannelDataContainer GetRawChannelData(uint channelId, long startTimestamp, long endTimestamp)
        {
            if (startTimestamp < 0)
            {
                throw new ArgumentException("startTimestamp parameter must be greater than or equal to zero", nameof(startTimestamp));
            }

            // Unlike GetMissingDataOnChannel, an empty range where end equals start is allowed
            // here.
            if (endTimestamp < startTimestamp)
            {
                throw new ArgumentException("endTimestamp parameter must be greater than startTimestamp", nameof(endTimestamp));
            }

            // For periodic, synchro and scalar data, getting all data from persistence will be sufficiently performant given the low volume of data.
            // Row data however can be large so should be fetched from persistence as needed to keep the memory footprint low.
            IList<DataSegmentBase> dataSegments = channelDataReader.GetDataForChannel(this.sessionContext, channelId, startTimestamp, endTimestamp);
            // The result may cover more than the requested range, because whole segments are
            // returned.
            return this.ConstructChannelDataBlocks(channelId, dataSegments);
        }

        /// <summary>
        /// Gets the row store information for the time range
        /// </summary>
        /// <param name="timeRange">The time range to query for</param>
        /// <returns>A list of row store information for the time range</returns>
        public IEnumerable<RowStoreInformation> GetRowStoreInformationForTimeRange(TimeRange timeRange)
        {
            return rowDataProvider.GetRowStoreInformationForTimeRange(timeRange);
        }

        /// <summary>
        /// Gets row store information for all time ranges
        /// </summary>
        /// <returns>A list of row store information</returns>
        public IEnumerable<RowStoreInformation> GetRowStoresInformation()
        {
            return rowDataProvider.GetRowStores();
        }

        /// <summary>
        /// Gets a list of timestamps for requested channelId and timerange. 
        /// </summary>
        /// <param name="channelId">The channel ID to get the timestamps for</param>
        /// <param name="timeRange">The time range to get the timestamps for</param>
        public IEnumerable<long> GetTimestampsForRow(uint channelId, TimeRange timeRange)
        {
            return rowDataProvider.GetTimestampsForRow(channelId, timeRange);
        }

        /// <summary>
        /// Gets missing row data for a request based on timestamps received from a dependent
        /// </summary>
        /// <param name="channelId">Channel ID to get missing row data for</param>
        /// <param name="timestampsOnRequestor">Timestamps received from dependent</param>
        /// <param name="timeRange">The time range to fetch missing row data for</param>
        /// <returns>Tuple of missing row data values and the index</returns>
        public KeyValuePair<long, byte[]>[] GetMissingRowData(uint channelId, IEnumerable<long> timestampsOnRequestor, TimeRange timeRange)
        {
            return rowDataProvider.GetDifferenceRowData(channelId, timestampsOnRequestor, timeRange);
        }

        /// <summary>
        /// Gets the row data for the given channel ID and time range
        /// </summary>
        /// <param name="channelId">The channel id to get row data for</param>
        /// <param name="timeRange">The time range to get row data for</param>
        public RowDataContainer GetRowData(uint channelId, TimeRange timeRange)
        {
            return rowDataProvider.GetRowData(channelId, timeRange);
        }

        /// <summary>
        /// Adds the row data to the replica
        /// </summary>
        /// <param name="channelIds">A list of channel IDs to add row data for. Could be multiple for COL fields</param>
        /// <param name="rowData">The row data to be added</param>
        public void AddRowData(IEnumerable<uint> channelIds, IEnumerable<KeyValuePair<long, byte[]>> rowData)
        {
            foreach (var rowKeyValue in rowData)
            {
                // The channel list is copied once per row; every row is written for the same
                // channel set. notifyClient is false for replicated rows.
                channelDataWriter.AddRowData(rowKeyValue.Key, channelIds.ToList(), rowKeyValue.Value, false);
            }
        }

        /// <summary>
        /// Adds a row store definition
        /// </summary>
        /// <param name="rowStoreInformation">The RowStoreInformation used to add the row definition</param>
        public void AddRowDefinition(RowStoreInformation rowStoreInformation)
        {
            rowDataProvider.AddRowDefinition(rowStoreInformation.RowDataCells);
        }

        /// <summary>
        /// Gets scalar store information
        /// </summary>
        /// <returns>A list of scalar store information</returns>
        public IEnumerable<ScalarDataStoreInformation> GetScalarStoresInformation()
        {
            return scalarDataProvider.GetScalarStores();
        }

        /// <summary>
        /// Gets timestamps for missing scalar data
        /// </summary>
        /// <param name="channelId">Channel ID to get the timestamp for</param>
        /// <returns>The timestamps for the channel</returns>
        public IEnumerable<long> GetTimestampsForScalarData (uint channelId)
        {
            TimeRange? timeRange = scalarDataProvider.GetTimeRange(channelId);
            if (!timeRange.HasValue)
            {
                // No stored range gives an empty list. Otherwise exactly two values are returned:
                // the start and the end.
                return new List<long>();
            }

            return new List<long> { timeRange.Value.StartTime, timeRange.Value.EndTime };
        }

        /// <summary>
        /// Gets scalar data
        /// </summary>
        /// <param name="channelId">The channel ID to get the missing scalar data for</param>
        /// <returns>The scalar data container object</returns>
        public ScalarDataContainer GetScalarData(uint channelId)
        {
            return scalarDataProvider.GetScalarData(channelId);
        }

        /// <summary>
        /// Add the requested scalar data
        /// </summary>
        /// <param name="scalarData"></param>
        public void AddScalarData (IEnumerable<KeyValuePair<uint, byte[]>> scalarData)
        {
            scalarData.ForEach(sd =>
            {
                // Scalar data is added directly to the provider, bypassing the writer, so session
                // times are not touched; the result of each add is ignored.
                this.scalarDataProvider.TryAddScalarData(sd.Key, sd.Value);
            });
        }
         
        /// <summary>
        /// Adds a scalar store definition
        /// </summary>
        /// <param name="scalarStoreInformation">The ScalarStoreInformation used to add the scalar definition</param>
        public void AddScalarDefinition(ScalarDataStoreInformation scalarStoreInformation)
        {
            scalarDataProvider.AddScalarDefinition(scalarStoreInformation.ScalarDataCells);
        }

        internal ChannelDataContainer ConstructChannelDataBlocks(uint channelId, IList<DataSegmentBase> dataSegments)
        {
            var channelDataContainer = new ChannelDataContainer { ChannelId = channelId };

            // Empty segments are skipped, so the container holds only blocks that carry data, and
            // it can have no blocks at all.
            foreach (DataSegmentBase dataSegment in dataSegments)
            {
                if (dataSegment.ContainsData)
                {
                    channelDataContainer.Blocks.Add(dataSegment.CreateChannelDataBlock());
                }
            }

            return channelDataContainer;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;

            if (disposing)
            {
                // The reader is not disposed here. The writer and providers are nulled afterwards,
                // so any later call fails.
                this.scalarDataProvider.SafeDispose();
                this.rowDataProvider.SafeDispose();
                this.channelDataWriter.SafeDispose();

                // Set to null so that it cannot be used
                this.scalarDataProvider = null;
                this.rowDataProvider = null;
                this.channelDataWriter = null;
            }
        }
    }
}
