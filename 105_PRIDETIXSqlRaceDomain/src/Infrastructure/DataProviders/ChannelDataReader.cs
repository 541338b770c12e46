/*
 * Reads channel data for a local session by sending each request to one of five data providers:
 * periodic, row, synchro, sub-sampled and scalar. Segment and extended-range requests find the
 * provider by asking each one whether it holds the channel id. Time-range, channel and add
 * requests pick the provider from the channel's data source type instead. Mappers convert between
 * timestamps and mapped values such as distance, and they are cached per mapper and parameter
 * name. Dispose ends the session in the memory manager and drops the session reference, after
 * which GetChannels returns nothing.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Mappers;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.CAN;
using PRIDETIX.SqlRace.Domain.Repositories.Events;
using PRIDETIX.SqlRace.Domain.Repositories.Errors;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    internal class ChannelDataReader : IMutableChannelDataReader
    {
        private readonly ISessionContext sessionContext;

        private Session session;

        private readonly IPeriodicDataProvider periodicDataProvider;
        private readonly IRowDataProvider rowDataProvider;
        private readonly ISynchroDataProvider synchroDataProvider;
        private readonly IMemoryManager memoryManager;
        private readonly ISubSampledDataProvider subSampledDataProvider;
        private readonly IScalarDataProvider scalarDataProvider;

        /// <summary>
        /// Cache of mappers keyed by (mapper name, parameter name). Only non-null mappers are
        /// stored, so a name the builder cannot resolve is tried again on every call.
        /// </summary>
        private readonly Dictionary<KeyValuePair<string, string>, IMapper> registeredMappers;

        public ChannelDataReader(Session session, IPeriodicDataProvider periodicDataProvider, IRowDataProvider rowDataProvider, ISynchroDataProvider synchroDataProvider, ISubSampledDataProvider subSampledDataProvider, IMemoryManager memoryManager, IScalarDataProvider scalarDataProvider)
        {
            sessionContext = session.SessionContext;
            this.session = session;
            this.subSampledDataProvider = subSampledDataProvider;
            this.periodicDataProvider = periodicDataProvider;
            this.rowDataProvider = rowDataProvider;
            this.synchroDataProvider = synchroDataProvider;
            this.scalarDataProvider = scalarDataProvider;
            this.memoryManager = memoryManager;

            registeredMappers = new Dictionary<KeyValuePair<string, string>, IMapper>();
        }

        /// <summary>
        /// Ignores context and channelType: the provider comes from the channel id alone. An id no
        /// provider holds gives an empty list rather than null.
        /// </summary>
        public IList<DataSegmentBase> GetDataForChannel(ISessionContext context, uint channelId, ChannelDataSourceType channelType, long startTimeStamp, long endTimeStamp)
        {
            IDataProvider provider = GetProviderForChannel(channelId);

            if (provider != null)
            {
                return provider.GetDataSegments(channelId, startTimeStamp, endTimeStamp);
            }
            else
            {
                return new List<DataSegmentBase>();
            }
        }

        public IList<DataSegmentBase> GetDataForChannel(ISessionContext context, uint channelId, long startTimeStamp, long endTimeStamp)
        {
            IDataProvider provider = GetProviderForChannel(channelId);

            if (provider != null)
            {
                return provider.GetDataSegments(channelId, startTimeStamp, endTimeStamp);
            }
            else
            {
                return new List<DataSegmentBase>();
            }
        }

        /// <summary>
        /// Asks the providers in a fixed order and returns the first one that holds the id:
        /// periodic, then row, synchro, sub-sampled and scalar. An id held by none is logged as an
        /// error against the session key and yields null.
        /// </summary>
        private IDataProvider GetProviderForChannel(uint channelId)
        {
            if (this.periodicDataProvider.ContainsChannel(channelId))
            {
                return periodicDataProvider;
            }

            if (this.rowDataProvider.ContainsChannel(channelId))
            {
                return rowDataProvider;
            }

            if (this.synchroDataProvider.ContainsChannel(channelId))
            {
                return synchroDataProvider;
            }

            if (this.subSampledDataProvider.ContainsChannel(channelId))
            {
                return subSampledDataProvider;
            }

            if (this.scalarDataProvider.ContainsChannel(channelId))
            {
                return scalarDataProvider;
            }

            Log.Error(this.session.Key, "No provider found for channel with ID of " + channelId);

            return null;
        }

        /// <summary>
        /// Chooses the provider by data source type, not by id. A type outside the five mapped in
        /// GetProvider yields a null provider here.
        /// </summary>
        public TimeRange? GetChannelTimeRange(ISessionContext context, uint channelId, ChannelDataSourceType channelType)
        {
            return GetProvider(channelType).GetTimeRange(channelId);
        }

        public ICacheChannel GetChannel(ISessionContext context, uint channelId, ChannelDataSourceType channelType)
        {
            return GetProvider(channelType).GetChannel(channelId);
        }

        public List<ICacheChannel> GetChannels(IEnumerable<IChannel> channels)
        {
            List<ICacheChannel> result = new List<ICacheChannel>(4);

            foreach (IChannel channel in channels)
            {
                // Dispose sets the session to null. After disposal the loop stops at once and
                // returns whatever it has collected, which may be empty.
                if (this.session == null)
                {
                    break;
                }

                ICacheChannel cacheChannel = this.GetChannel(this.session.SessionContext, channel.Id, channel.DataSource);

                // Channels the provider does not return are left out, so the result can be shorter
                // than the input.
                if (cacheChannel != null)
                {
                    result.Add(cacheChannel);
                }
            }

            return result;
        }

        public TimeRange GetExtendedRange(ISessionContext context, uint channelId, ChannelDataSourceType channelType, long startTimestamp, long endTimestamp)
        {
            IDataProvider provider = GetProviderForChannel(channelId);

            if (provider != null)
            {
                return provider.GetExtendedRange(channelId, startTimestamp, endTimestamp);
            }

            // With no provider for the id, the requested range comes back unchanged.
            return new TimeRange(startTimestamp, endTimestamp);
        }

        /// <summary>
        /// Pushes the same cursor to all five providers.
        /// </summary>
        public void SetCoverageCursor(long coverageCursor)
        {
            periodicDataProvider.SetCoverageCursor(coverageCursor);
            synchroDataProvider.SetCoverageCursor(coverageCursor);
            rowDataProvider.SetCoverageCursor(coverageCursor);
            subSampledDataProvider.SetCoverageCursor(coverageCursor);
            scalarDataProvider.SetCoverageCursor(coverageCursor);
        }

        /// <summary>
        /// Returns null for a distance mapper when no parameter name is given.
        /// </summary>
        public IMapper GetMapper(string mapperName, string parameterName)
        {
            if (mapperName == "distance" && string.IsNullOrEmpty(parameterName)) return null;

            // A cache hit returns the stored mapper without starting another distance controller.
            IMapper mapper;
            if (registeredMappers.TryGetValue(new KeyValuePair<string, string>(mapperName, parameterName), out mapper))
            {
                return mapper;
            }

            mapper = MapperBuilder.Instance.GetMapper(mapperName, session);

            if (mapper != null)
            {
                // Only the first successful build for a name pair caches the mapper and starts a
                // distance controller on the session with the given parameter name.
                registeredMappers[new KeyValuePair<string, string>(mapperName, parameterName)] = mapper;

                session.StartDistanceController(mapper, parameterName);
            }

            return mapper;
        }

        public double[] GetMappedValues(string mapperName, string parameterName, long[] times)
        {
            IMapper mapper = GetMapper(mapperName, parameterName);
            // Without a mapper, each timestamp is passed through as a double; for example, 1500
            // becomes 1500.0.
            return mapper != null ? times.Select(mapper.GetValue).ToArray() : times.Select(Convert.ToDouble).ToArray();
        }

        public long[] GetMappedTimestamps(string mapperName, string parameterName, double[] values)
        {
            IMapper mapper = GetMapper(mapperName, parameterName);
            // Without a mapper, each value is converted with Convert.ToInt64, which rounds to the
            // nearest integer with ties to even; for example, 2.5 becomes 2 and 3.5 becomes 4.
            return mapper != null ? values.Select(mapper.GetTimestamp).ToArray() : values.Select(Convert.ToInt64).ToArray();
        }

        public TimeRange GetRequestTimerange(IParameterData data)
        {
            // For the distance mapper, the start and end positions are turned into timestamps
            // through the mapper. If DistanceMapperParameter is null or empty, GetMapper returns
            // null and the positions are converted to timestamps directly.
            if (data.MapperName == "distance")
            {
                long[] timeRange = GetMappedTimestamps(data.MapperName, data.DistanceMapperParameter, new[] { data.StartPosition.DoubleValue, data.EndPosition.DoubleValue });
                return new TimeRange(timeRange[0], timeRange[1]);
            }

            return new TimeRange(data.StartTimestamp, data.EndTimestamp);
        }

        public void AddChannel(IChannel channel)
        {
            GetProvider(channel.DataSource).AddChannel(channel);
        }

        /// <summary>
        /// Maps the five known source types to their providers; any other value gives null.
        /// </summary>
        private IDataProvider GetProvider(ChannelDataSourceType type)
        {
            switch (type)
            {
                case ChannelDataSourceType.Periodic:
                    return periodicDataProvider;
                case ChannelDataSourceType.SubSampledPeriodic:
                    return subSampledDataProvider;
                case ChannelDataSourceType.RowData:
                    return rowDataProvider;
                case ChannelDataSourceType.Synchro:
                    return synchroDataProvider;
                case ChannelDataSourceType.ScalarData:
                    return scalarDataProvider;
                default:
                    return null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool Disposed { get; set; }

        /// <summary>
        /// The Disposed flag makes repeat calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (Disposed)
            {
                return;
            }

            if (disposing)
            {
                // Uses the context captured in the constructor, so this call does not depend on
                // the session field cleared on the next line.
                memoryManager.EndSession(sessionContext);
                session = null;
            }

            Disposed = true;
        }
    }
}
