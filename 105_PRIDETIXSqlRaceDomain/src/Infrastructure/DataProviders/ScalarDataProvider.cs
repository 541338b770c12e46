using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Domain.Infrastructure.ScalarData;
using PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    /// <summary>
    /// Holds the scalar channels of a session: one value per channel, with no time of its own. A
    /// read returns the value as a sample at the start of the requested range, and the value
    /// covers the whole session.
    /// </summary>
    internal class ScalarDataProvider : IScalarDataProvider
    {
        private readonly object locker = new object();
        private readonly Session session;
        private readonly IScalarDataCache scalarDataCache;
        private readonly Dictionary<uint, ICacheChannel> channels = new Dictionary<uint, ICacheChannel>();
        private long coverageCursor;
        /// <summary>
        /// Bumped on every stored value and every Flush; channels read it through
        /// GetDataChangedCounter.
        /// </summary>
        private int dataChangedCounter;
        private bool disposed;

        public ScalarDataProvider(IScalarDataCache scalarDataCache, Session session)
        {
            this.scalarDataCache = scalarDataCache;
            this.session = session;
        }

        public event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;

        public IScalarDataCache ScalarDataCache => scalarDataCache;

        public IList<DataSegmentBase> GetDataSegments(uint channelId, long startTimeStamp, long endTimeStamp)
        {
            var segments = new List<DataSegmentBase>();
            var store = scalarDataCache.GetScalarDataStoreToRead(channelId);
            var channel = GetChannel(channelId);
            if (store == null || channel == null)
            {
                return segments;
            }

            var value = store.GetChannelData(channelId);
            // An empty value still gives a segment, with no samples. Otherwise the one sample is
            // stamped at the start of whatever range is asked: 500 to 900 gives a sample at 500.
            segments.Add(value.Length > 0
                ? new RowDataSegment(channel, startTimeStamp, endTimeStamp, new List<KeyValuePair<long, byte[]>> { new KeyValuePair<long, byte[]>(startTimeStamp, value) })
                : new RowDataSegment(channel, startTimeStamp, endTimeStamp));
            return segments;
        }

        /// <summary>
        /// A channel with a value covers the session; one without has no time range.
        /// </summary>
        public TimeRange? GetTimeRange(uint channelId)
        {
            var store = scalarDataCache.GetScalarDataStoreToRead(channelId);
            if (store == null || store.GetChannelData(channelId).Length == 0)
            {
                return null;
            }

            // Read from the session on each call, so the range follows the session's current start
            // and end.
            return new TimeRange(session.StartTime, session.EndTime);
        }

        public void AddChannel(IChannel channel)
        {
            if (channel.DataSource != ChannelDataSourceType.ScalarData)
            {
                // Channels of any other type are logged and ignored rather than rejected with an
                // exception.
                Log.Debug((Guid)session.Key, "Only channels of type ChannelDataSourceType.ScalarData can be added to the ScalarDataProvider");
                return;
            }

            lock (locker)
            {
                if (!channels.ContainsKey(channel.Id))
                {
                    // Delegates rather than values, so the channel sees later sample counts,
                    // cursor moves and counter bumps.
                    channels[channel.Id] = new RowChannel(channel, session.SessionContext, GetSampleCount, GetCoverageCursor, GetDataChangedCounter);
                }
            }
        }

        /// <summary>
        /// The stores are written to storage by the memory manager; the provider holds nothing else.
        /// </summary>
        public void Flush()
        {
            lock (locker)
            {
                // Bumping the counter is all a flush does here; channels watching it see a change.
                dataChangedCounter++;
            }
        }

        public ICacheChannel GetChannel(uint channelId)
        {
            lock (locker)
            {
                channels.TryGetValue(channelId, out var channel);
                return channel;
            }
        }

        public TimeRange GetExtendedRange(uint channelId, long startTimestamp, long endTimestamp)
        {
            // A scalar has no neighbouring samples to extend to, so the range comes back as asked.
            return new TimeRange(startTimestamp, endTimestamp);
        }

        public void SetCoverageCursor(long cursorValue)
        {
            coverageCursor = cursorValue;
        }

        public bool ContainsChannel(uint channelId)
        {
            lock (locker)
            {
                return channels.ContainsKey(channelId);
            }
        }

        /// <summary>
        /// Stores the channel's value; a store for the channel alone is made on first use.
        /// </summary>
        public bool TryAddScalarData(uint channelId, byte[] data)
        {
            // The channel must have been added first; for an unknown channel an error is raised
            // and false returned.
            var store = scalarDataCache.GetScalarDataStoreToWrite(channelId);
            if (store == null)
            {
                var channel = GetChannel(channelId);
                if (channel == null)
                {
                    RaiseError(channelId, $"Cannot add scalar data to session [{session.Key}] for channel id [{channelId}], Channel not found");
                    return false;
                }

                // Defines a store for this one channel, then fetches it again to write.
                scalarDataCache.AddDefinition(new List<ICacheChannel> { channel });
                store = scalarDataCache.GetScalarDataStoreToWrite(channelId);
            }

            // The length must match the definition's ScalarSizeInBytes; on a mismatch nothing is
            // stored.
            if (!store.ValidateDataLength(0, data.Length))
            {
                RaiseError(channelId, $"Session {session.Key}, scalar data being added ({data.Length}) not of the expected size ({store.Definition.ScalarSizeInBytes}).");
                return false;
            }

            // A copy is stored, so later changes to the caller's array do not alter the value.
            var dataCopy = new byte[data.Length];
            Buffer.BlockCopy(data, 0, dataCopy, 0, data.Length);
            store.Add(channelId, dataCopy);
            lock (locker)
            {
                dataChangedCounter++;
            }

            return true;
        }

        public IEnumerable<ScalarDataStoreInformation> GetScalarStores()
        {
            return scalarDataCache.GetScalarDataStoreInformation();
        }

        public ScalarDataContainer GetScalarData(uint channelId)
        {
            var pairs = new List<KeyValuePair<uint, byte[]>>();
            var store = scalarDataCache.GetScalarDataStoreToRead(channelId);
            if (store != null)
            {
                var value = store.GetChannelData(channelId);
                // An empty value counts as none, and the container then holds no pair.
                if (value.Length > 0)
                {
                    pairs.Add(new KeyValuePair<uint, byte[]>(channelId, value));
                }
            }

            return new ScalarDataContainer(pairs);
        }

        public void AddScalarDefinition(ScalarDataCell[] scalarDataCells)
        {
            scalarDataCache.AddDefinition(scalarDataCells);
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            // The provider owns the cache and disposes it with itself.
            scalarDataCache.SafeDispose();
        }

        private long GetSampleCount(ICacheChannel channel)
        {
            var store = scalarDataCache.GetScalarDataStoreToRead(channel.Id);
            // A channel with no store counts as zero samples.
            return store?.GetSampleCount() ?? 0;
        }

        private long GetCoverageCursor()
        {
            return coverageCursor;
        }

        private int GetDataChangedCounter()
        {
            return dataChangedCounter;
        }

        private void RaiseError(uint channelId, string message)
        {
            OnAddChannelDataError.SafeInvoke(this, new AddChannelDataErrorEventArgs
            {
                ChannelDataSource = ChannelDataSourceType.ScalarData,
                ChannelId = channelId,
                SessionKey = session.Key,
                Message = message
            });
        }
    }
}
