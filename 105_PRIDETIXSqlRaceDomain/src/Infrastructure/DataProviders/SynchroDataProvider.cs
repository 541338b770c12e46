/*
 * Holds the synchro channels of one session, keyed by channel id. Each channel is backed by a
 * SynchroDataStore built from the channel's synchro data streams. Incoming bursts are routed to
 * their channel, and a missing channel raises OnAddChannelDataError instead of throwing. Flush
 * writes the sample count and time range of each changed channel to the metadata store and then
 * marks it clean. Channels read the shared coverage cursor through a callback, and the channels
 * dictionary is guarded by one lock.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Domain.Infrastructure.Synchro;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Generic;
using System.Linq;
using CollectionExtensions = PRIDETIX.SqlRace.Domain.Extensions.CollectionExtensions;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    internal class SynchroDataProvider : ISynchroDataProvider
    {
        private readonly IChannelDataStreamRepository channelDataStreamRepository;
        private readonly IChannelMetaDataDal channelMetaDataDal;
        private readonly IMemoryManager memoryManager;
        private readonly Session session;
        /// <summary>
        /// Keyed by channel id; each value is a sample count paired with a time range, the same
        /// shape Flush writes. AddChannel uses it to seed a channel's known range.
        /// </summary>
        private readonly Dictionary<uint, KeyValuePair<long, TimeRange>> channelTimeRanges;
        private readonly Dictionary<uint, ISynchroChannel> channels;
        private readonly object locker = new object();
        /// <summary>
        /// Written by SetCoverageCursor and read by each channel through GetCoverageCursor, outside
        /// the lock.
        /// </summary>
        private long coverageCursor;
        private bool disposed;

        public SynchroDataProvider(Session session, IChannelMetaDataDal channelMetaDataDal, IMemoryManager memoryManager,
            IChannelDataStreamRepository channelDataStreamRepository)
            : this(session, channelMetaDataDal, memoryManager, channelDataStreamRepository, new Dictionary<uint, KeyValuePair<long, TimeRange>>())
        {
        }

        public SynchroDataProvider(Session session, IChannelMetaDataDal channelMetaDataDal, IMemoryManager memoryManager,
            IChannelDataStreamRepository channelDataStreamRepository, Dictionary<uint, KeyValuePair<long, TimeRange>> channelTimeRanges)
        {
            channels = new Dictionary<uint, ISynchroChannel>();
            this.session = session;
            this.channelMetaDataDal = channelMetaDataDal;
            this.memoryManager = memoryManager;
            this.channelDataStreamRepository = channelDataStreamRepository;
            this.channelTimeRanges = channelTimeRanges;
        }

        public event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;

        /// <summary>
        /// Uses the dictionary indexer, so an unknown id throws KeyNotFoundException, unlike
        /// GetChannel, which returns null.
        /// </summary>
        public IList<DataSegmentBase> GetDataSegments(uint channelId, long startTimeStamp, long endTimeStamp)
        {
            return channels[channelId].GetDataSegments(startTimeStamp, endTimeStamp);
        }

        public TimeRange? GetTimeRange(uint channelId)
        {
            var synchroChannel = GetSynchroChannel(channelId);
            return synchroChannel.GetChannelTimerange();
        }

        /// <summary>
        /// The store and channel are built outside the lock, and the key is checked again inside
        /// it, so when two calls race on the same id, the first one to insert is kept.
        /// </summary>
        public void AddChannel(IChannel channel)
        {
            if (ContainsChannel(channel.Id))
            {
                return;
            }

            var dataStreamInfos = channelDataStreamRepository.GetDataStreamInfosForChannel(channel.Id, ChannelDataSourceType.Synchro);

            var channelTimeRange = channelTimeRanges.GetTimerangeForChannel(channel.Id);

            var dataStore = new SynchroDataStore(session, channel, dataStreamInfos, memoryManager);

            // The cursor is passed as a delegate, so the channel sees later SetCoverageCursor
            // values rather than the value at creation time.
            var synchroChannel = new SynchroChannel(channel, dataStore, session.SessionContext, GetCoverageCursor);

            if (channelTimeRange.HasValue)
            {
                synchroChannel.UpdateChannelTimestamps(channelTimeRange.Value.StartTime, channelTimeRange.Value.EndTime);
                // For historical sessions, the seeded range is marked clean, so Flush, which
                // writes only dirty channels, does not write back a range that was loaded from
                // stored metadata.
                if (session.State == SessionState.Historical)
                {
                    synchroChannel.ClearDirty();
                }
            }

            lock (locker)
            {
                if (!channels.ContainsKey(channel.Id))
                {
                    channels[channel.Id] = synchroChannel;
                }
            }
        }
        
        private long GetCoverageCursor()
        {
            return coverageCursor;
        }

        /// <summary>
        /// The query is lazy and is enumerated twice inside the lock: first to build the
        /// dictionary, then to clear the dirty flags. This order matters, because clearing first
        /// would leave the query, and therefore the write, empty. The write to the metadata store
        /// happens after the lock is released.
        /// </summary>
        public void Flush()
        {
            Dictionary<uint, KeyValuePair<long, TimeRange>> updatedChanelTimeRanges;

            lock (locker)
            {
                // Channels that are dirty but have no first sample are skipped and stay dirty.
                var channelsWithSamples = channels.Values.Where(c => c.FirstSampleTimestamp.HasValue && c.IsDirty);

                updatedChanelTimeRanges = channelsWithSamples.ToDictionary(
                    x => ((ICacheChannel)x).Id,
                    y => new KeyValuePair<long, TimeRange>(y.GetSampleCount(), y.GetChannelTimerange().Value));

                channelsWithSamples.ForEach(x => x.ClearDirty());
            }

            if (updatedChanelTimeRanges.Count > 0)
            {
                channelMetaDataDal.WriteChannelTimeRanges(session.Id, updatedChanelTimeRanges);
            }
        }

        public ICacheChannel GetChannel(uint channelId)
        {
            return GetSynchroChannel(channelId);
        }

        public bool ContainsChannel(uint channelId)
        {
            lock (locker)
            {
                return channels.ContainsKey(channelId);
            }
        }

        /// <summary>
        /// Same as GetDataSegments: an unknown id throws KeyNotFoundException.
        /// </summary>
        public TimeRange GetExtendedRange(uint channelId, long startTimestamp, long endTimestamp)
        {
            return channels[channelId].ExtendRangeToEncompassingTimestamps(startTimestamp, endTimestamp);
        }

        public void SetCoverageCursor(long cursorValue)
        {
            coverageCursor = cursorValue;
        }

        /// <summary>
        /// Returns null for an unknown id; the add methods rely on this null to report the error.
        /// </summary>
        public ISynchroChannel GetSynchroChannel(uint channelId)
        {
            lock (locker)
            {
                channels.TryGetValue(channelId, out var synchroChannel);
                return synchroChannel;
            }
        }

        /// <summary>
        /// Copies the payload before wrapping it in a burst, so later changes to the caller's array
        /// do not reach the stored data. Returns true with the end timestamp from the channel, or
        /// false with endTimestamp 0 after raising the error event.
        /// </summary>
        public bool TryAddSynchroData(long startTimestamp, uint channelId, byte sequenceNumber, uint deltaScale, byte[] data, out long endTimestamp)
        {
            var synchroChannel = GetSynchroChannel(channelId);
            if (synchroChannel is not null)
            {
                var dataCopy = new byte[data.Length];
                Buffer.BlockCopy(data, 0, dataCopy, 0, data.Length);
                endTimestamp = synchroChannel.AddData(new SynchroDataBurst(startTimestamp, sequenceNumber, deltaScale, synchroChannel.DataType, dataCopy));

                return true;
            }

            OnAddChannelDataError.SafeInvoke(this, new AddChannelDataErrorEventArgs {
                ChannelDataSource = ChannelDataSourceType.Synchro,
                ChannelId = channelId, 
                SessionKey = session.Key, 
                Message = $"Cannot add Synchro data to session [{session.Key}] for channel id [{channelId}], Channel not found",
            });
            endTimestamp = 0;

            return false;
        }

        /// <summary>
        /// Unlike the overload above, the burst and its data are passed on as given, without a
        /// copy.
        /// </summary>
        public bool TryAddSynchroData(uint channelId, SynchroDataBurst synchroDataBurst, out long endTimestamp)
        {
            var synchroChannel = GetSynchroChannel(channelId);
            if (synchroChannel is not null)
            {
                endTimestamp = synchroChannel.AddData(synchroDataBurst);
                return true;
            }

            OnAddChannelDataError.SafeInvoke(this, new AddChannelDataErrorEventArgs
            {
                ChannelDataSource = ChannelDataSourceType.Synchro,
                ChannelId = channelId,
                SessionKey = session.Key,
                Message = $"Cannot add Synchro data to session [{session.Key}] for channel id [{channelId}], Channel not found",
            });
            endTimestamp = 0;

            return false;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clears both dictionaries. The time-range dictionary is the instance passed to the
        /// constructor, so the caller's dictionary is emptied too.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;

            if (disposing)
            {
                if (channelTimeRanges is not null)
                {
                    channelTimeRanges.Clear();
                }
                if (channels is not null)
                {
                    channels.Clear();
                }
            }
        }
    }
}
