/*
 * Serves a session's channel data from memory by routing every request to one row-data provider.
 * Segment reads and extended-range queries first ask that provider whether it holds the channel.
 * If it does not, they log an error and return an empty list or the requested range instead of
 * failing. Lookups keyed by data-source type accept only RowData and throw NotSupportedException
 * for any other type. Disposal ends the session with the memory manager and drops the session
 * reference.
 */
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Mappers;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    internal sealed class InMemoryChannelDataReader : IMutableChannelDataReader
    {
        /// <summary>
        /// Captured at construction so Dispose can still hand it to the memory manager after the
        /// session field is cleared.
        /// </summary>
        private readonly ISessionContext sessionContext;
        /// <summary>
        /// Not readonly because Dispose sets it to null.
        /// </summary>
        private Session session;
        private readonly IRowDataProvider rowDataProvider;
        private readonly IMemoryManager memoryManager;
        
        public InMemoryChannelDataReader(Session session, IRowDataProvider rowDataProvider, IMemoryManager memoryManager)
        {
            this.sessionContext = session.SessionContext;
            this.session = session;
            this.rowDataProvider = rowDataProvider;
            this.memoryManager = memoryManager;
        }
        
        private bool Disposed { get; set; }
        
        /// <summary>
        /// The context and channel type are ignored; only the channel ID selects the provider. For
        /// a channel the row provider lacks, an error is logged and a new empty list is returned,
        /// so callers never get null from here.
        /// </summary>
        public IList<DataSegmentBase> GetDataForChannel(ISessionContext context, uint channelId, ChannelDataSourceType channelType, long startTimeStamp, long endTimeStamp)
        {
            var provider = GetProviderForChannel(channelId);
            
            if (provider != null)
            {
                return provider.GetDataSegments(channelId, startTimeStamp, endTimeStamp);
            }
            
            var result = new List<DataSegmentBase>();
            
            return result;
        }

        public IList<DataSegmentBase> GetDataForChannel(ISessionContext context, uint channelId, long startTimeStamp, long endTimeStamp)
        {
            var provider = GetProviderForChannel(channelId);
            
            if (provider != null)
            {
                return provider.GetDataSegments(channelId, startTimeStamp, endTimeStamp);
            }
            
            var result = new List<DataSegmentBase>();
            
            return result;
        }

        /// <summary>
        /// Returns null rather than throwing, so every caller checks the result. The log entry is
        /// tagged with the session key cast to a Guid.
        /// </summary>
        private IDataProvider GetProviderForChannel(uint channelId)
        {
            if (this.rowDataProvider.ContainsChannel(channelId))
            {
                return this.rowDataProvider;
            }

            Log.Error((Guid)this.session.Key, "No provider found for channel with ID of " + channelId);
            return null;
        }

        /// <summary>
        /// The result is not null-checked here, so a channel unknown to the provider yields
        /// whatever the provider's GetTimeRange returns.
        /// </summary>
        public TimeRange? GetChannelTimeRange(ISessionContext context, uint channelId, ChannelDataSourceType channelType)
        {
            return this.GetProvider(channelType).GetTimeRange(channelId);
        }

        public ICacheChannel GetChannel(ISessionContext context, uint channelId, ChannelDataSourceType channelType)
        {
            return this.GetProvider(channelType).GetChannel(channelId);
        }

        /// <summary>
        /// Channels whose lookup returns null are skipped, so the result can be shorter than the
        /// input. Each lookup uses this reader's own session context, not a caller-supplied one.
        /// </summary>
        public List<ICacheChannel> GetChannels(IEnumerable<IChannel> cacheChannels)
        {
            var results = new List<ICacheChannel>(4);

            foreach (var channel in cacheChannels)
            {
                var cacheChannel = this.GetChannel(this.session.SessionContext, channel.Id, channel.DataSource);

                if (cacheChannel != null)
                {
                    results.Add(cacheChannel);
                }
            }
            
            return results;
        }

        /// <summary>
        /// When no provider holds the channel, the request is returned unextended. For example,
        /// asking for 100 to 200 yields TimeRange(100, 200).
        /// </summary>
        public TimeRange GetExtendedRange(ISessionContext context, uint channelId, ChannelDataSourceType channelType, long startTimestamp, long endTimestamp)
        {
            var provider = this.GetProviderForChannel(channelId);

            if (provider != null)
            {
                return provider.GetExtendedRange(channelId, startTimestamp, endTimestamp);
            }

            return new TimeRange(startTimestamp, endTimestamp);
        }

        /// <summary>
        /// Only the row-data provider receives the cursor.
        /// </summary>
        public void SetCoverageCursor(long coverageCursor)
        {
            this.rowDataProvider.SetCoverageCursor(coverageCursor);
        }

        #region Mappers

        public IMapper GetMapper(string mapperName, string parameterName)
        {
            throw new NotSupportedException();
        }

        public double[] GetMappedValues(string mapperName, string parameterName, long[] times)
        {
            throw new NotSupportedException();
        }

        public long[] GetMappedTimestamps(string mapperName, string parameterName, double[] values)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only the exact, case-sensitive name "distance" is rejected. Any other mapper name,
        /// including null, returns the parameter's start and end timestamps unchanged.
        /// </summary>
        public TimeRange GetRequestTimerange(IParameterData data)
        {
            if (data.MapperName == "distance")
            {
                throw new NotSupportedException();
            }

            return new TimeRange(data.StartTimestamp, data.EndTimestamp);
        }

        #endregion

        public void AddChannel(IChannel channel)
        {
            this.GetProvider(channel.DataSource).AddChannel(channel);
        }

        /// <summary>
        /// RowData is the only source type with a provider; every other value throws.
        /// </summary>
        private IDataProvider GetProvider(ChannelDataSourceType type)
        {
            if (type == ChannelDataSourceType.RowData)
            {
                return this.rowDataProvider;
            }

            throw new NotSupportedException();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// The Disposed flag turns repeat calls into no-ops, so EndSession runs at most once per
        /// reader.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this.Disposed)
            {
                return;
            }
            if (disposing)
            {
                this.memoryManager.EndSession(this.sessionContext);
                this.session = null;
            }
            // Set even when disposing is false, so a later call with true would skip the cleanup.
            this.Disposed = true;
        }
    }
}
