namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Enumerators;
    using Infrastructure.Interfaces;
    using Infrastructure.Mappers;
    using Infrastructure.Merge;
    using PRIDETIX.SqlRace.Enumerators;
    using IChannel = PRIDETIX.SqlRace.Domain.IChannel;

    /// <summary>
    /// A channel data reader that one or more session specific channel data readers and provides overall facilities and reconciles them
    /// </summary>
    internal class CombinedChannelDataReader : IMutableChannelDataReader
    {
        /// <summary>
        /// Readers are keyed by the session context key. This combined reader only routes each call
        /// to the matching per-session reader and does not merge their results.
        /// </summary>
        private bool disposed;
        private IDictionary<string, IChannelDataReader> channelDataReaders = new Dictionary<string, IChannelDataReader>();

        public void Add(ISessionContext sessionContext, IChannelDataReader channelDataReader)
        {
            // Adding with a key that already exists replaces the earlier reader without an error.
            this.channelDataReaders[sessionContext.GetContextKey()] = channelDataReader;
        }

        /// <summary>
        /// Get all the data for the specified channel (channel context) and UTC time range.
        /// </summary>
        /// <param name="sessionContext">the session context to use associated with the channel</param>
        /// <param name="channelId">The channel identifier to get the data for</param>
        /// <param name="channelType">Type of the channel database</param>
        /// <param name="startTimeStamp">The start UTC timestamp of data to retrieve (inclusive)</param>
        /// <param name="endTimeStamp">The end UTC timestamp of data to retrieve (exclusive)</param>
        /// <returns>The data for the channel in the specified timerange. If there is not data, a DataSegment representing the requested timestamps that contains no data</returns>
        public IList<DataSegmentBase> GetDataForChannel(ISessionContext sessionContext, uint channelId, ChannelDataSourceType channelType, long startTimeStamp, long endTimeStamp)
        {
            // An unknown session context throws an ArgumentException from GetChannelDataReader; no
            // empty result is returned.
            return this.GetChannelDataReader(sessionContext).GetDataForChannel(sessionContext, channelId, channelType, startTimeStamp, endTimeStamp);
        }

        /// <summary>
        /// Get all the data for the specified channel (channel context) and UTC time range.
        /// </summary>
        /// <param name="sessionContext">the session context to use associated with the channel</param>
        /// <param name="channelId">The channel identifier to get the data for</param>
        /// <param name="startTimeStamp">The start UTC timestamp of data to retrieve (inclusive)</param>
        /// <param name="endTimeStamp">The end UTC timestamp of data to retrieve (exclusive)</param>
        /// <returns>The data for the channel in the specified timerange. If there is not data, a DataSegment representing the requested timestamps that contains no data</returns>
        public IList<DataSegmentBase> GetDataForChannel(ISessionContext sessionContext, uint channelId, long startTimeStamp, long endTimeStamp)
        {
            return this.GetChannelDataReader(sessionContext).GetDataForChannel(sessionContext, channelId, startTimeStamp, endTimeStamp);
        }

        /// <summary>
        /// Gets the time range for the specified channel and channel type.
        /// </summary>
        /// <param name="sessionContext">The session context to use.</param>
        /// <param name="channelId">The channel ID to get the time range for.</param>
        /// <param name="channelType">The channel database to check against.</param>
        /// <returns>The session duration or null if the session has not yet started.</returns>
        public TimeRange? GetChannelTimeRange(ISessionContext sessionContext, uint channelId, ChannelDataSourceType channelType)
        {
            return this.GetChannelDataReader(sessionContext).GetChannelTimeRange(sessionContext, channelId, channelType);
        }

        /// <summary>
        /// Adds a channel for use with channel data retrieval methods.
        /// </summary>
        /// <param name="channel">The channel to use</param>
        public void AddChannel(IChannel channel)
        {
            // Channels belong to the per-session readers, so the combined reader does not accept
            // channels.
            throw new NotSupportedException("Adding channels to combined data reader is not supported. Channels are added to underlying session channel data readers");
        }

        /// <summary>
        /// Gets the ICacheChannel for the specified channelId and channelType.
        /// To get access to the underlying chanel (for getting timestamps, data, etc), cast the returned ICacheChannel object as follows: i.e. (PeriodicDataChannel)GetChannel..;
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="channelType"></param>
        /// <param name="sessionContext"></param>
        /// <returns></returns>
        public ICacheChannel GetChannel(ISessionContext sessionContext, uint channelId, ChannelDataSourceType channelType)
        {
            return this.GetChannelDataReader(sessionContext).GetChannel(sessionContext, channelId, channelType);
        }

        /// <summary>
        /// Gets the CacheChannels for the specified list of channels.
        /// Once done with the channels, return it to its pool by calling DisposeOfChannels.
        /// To get access to the underlying channel (for getting timestamps, data, etc), cast the returned CacheChannel object as follows: i.e. (PeriodicDataChannel)GetChannel..;
        /// </summary>
        public List<ICacheChannel> GetChannels(IEnumerable<IChannel> cacheChannels)
        {
            // There is no session context here to choose a reader, so this overload is not
            // supported.
            throw new NotSupportedException("Shouldn't get called for combined session");
        }

        /// <summary>
        /// Get the parameter data for a given channel and timestamp range. This method returns requested time and optionally more data (if available) 
        /// before/after requested start/end time
        /// </summary>
        /// <param name="sessionContext">session context</param>
        /// <param name="channelId">Channel to extract the data from</param>
        /// <param name="startTimestamp">The data start timestamp</param>
        /// <param name="endTimestamp">The data end timestamp</param>
        /// <param name="channelType">channel type</param>
        /// <returns>Returns an extended time range that may differ slightly from requested range due to time range optimizations</returns>
        public TimeRange GetExtendedRange(ISessionContext sessionContext, uint channelId, ChannelDataSourceType channelType, long startTimestamp, long endTimestamp)
        {
            return this.GetChannelDataReader(sessionContext).GetExtendedRange(sessionContext, channelId, channelType, startTimestamp, endTimestamp);
        }

        /// <summary>
        /// Sets the coverage cursor for MissingDataStatus responses for the calling context. Ignores subsequent calls in the same context.
        /// </summary>
        /// <param name="coverageCursor">The coverageCursor representing the time by which the request for missing ranges are being made</param>
        public void SetCoverageCursor(long coverageCursor)
        {
            throw new NotImplementedException("Not relevant to combined channel data reader");
        }

        /// <summary>
        /// Returns the mapper or null of no mapper exists
        /// </summary>
        /// <param name="mapperName">Name of the mapper being requested</param>
        /// <param name="parameterName">Name of the parameter being mapped</param>
        /// <returns>Returns a mapper object</returns>
        public IMapper GetMapper(string mapperName, string parameterName)
        {
            throw new NotImplementedException("Not currently supported for combined channel data reader");
        }

        /// <summary>
        /// Gets the mapper for the parameter and returns the mapped values
        /// </summary>
        /// <param name="mapperName">Name of the mapper</param>
        /// <param name="parameterName">Name of the parameter field to apply the mapper to</param>
        /// <param name="times">Timestamps for which values are to be returned</param>
        public double[] GetMappedValues(string mapperName, string parameterName, long[] times)
        {
            throw new NotImplementedException("Not currently supported for combined channel data reader");
        }

        /// <summary>
        /// Uses the inverse of the mapper and returns the timestamps for the values pass in
        /// </summary>
        /// <param name="mapperName">Name of the mapper to use to find timestamps</param>
        /// <param name="parameterName">Name of the parameter field</param>
        /// <param name="values"></param>
        /// <returns></returns>
        public long[] GetMappedTimestamps(string mapperName, string parameterName, double[] values)
        {
            throw new NotImplementedException("Not currently supported for combined channel data reader");
        }

        /// <summary>
        /// Returns the actual timerange of data extracting during a request call. Takes into account optimizations to extend start and end times
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public TimeRange GetRequestTimerange(IParameterData data)
        {
            // The range is taken from the data as it is, with no extension applied.
            return new TimeRange(data.StartTimestamp, data.EndTimestamp);
        }

        private IChannelDataReader GetChannelDataReader(ISessionContext sessionContext)
        {
            string contextKey = sessionContext.GetContextKey();
            if (this.channelDataReaders.TryGetValue(contextKey, out IChannelDataReader dataReader))
            {
                return dataReader;
            }
            else
            {
                // After Dispose the dictionary is null, so calls made after disposal fail with a
                // NullReferenceException rather than this message.
                throw new ArgumentException("Combined ChannelDataSelector does not have reference to IChannelDataReader with specified sessionId.");
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // The readers are only dropped from the dictionary; they are not disposed here, so
                // their owners stay responsible for them.
                this.channelDataReaders.Clear();
                this.channelDataReaders = null;
            }
            this.disposed = true;
        }
    }
}
