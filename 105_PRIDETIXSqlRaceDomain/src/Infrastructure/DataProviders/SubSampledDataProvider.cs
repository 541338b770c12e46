using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    /// <summary>
    /// Holds one sub-sampled channel per channel id for a single session, serves time spans with
    /// gaps padded by empty segments and writes changed time ranges and sample counts back through
    /// the metadata store. It works as the periodic data provider does, with minimum, maximum and
    /// mean values as samples.
    /// </summary>
    internal class SubSampledDataProvider : ISubSampledDataProvider
    {
        private readonly object locker = new object();
        private readonly IChannelDataStreamRepository channelDataStreamRepository;
        private readonly Session session;
        private readonly IChannelMetaDataDal channelMetaDataDal;
        private readonly IMemoryManager memoryManager;
        /// <summary>
        /// Keyed by channel id; each value pairs a sample count with that channel's stored time
        /// range. Dispose replaces it with an empty dictionary.
        /// </summary>
        private Dictionary<uint, KeyValuePair<long, TimeRange>> channelMetaDatas;
        private readonly ConcurrentDictionary<uint, ISubSampledChannel> channels;
        /// <summary>
        /// Read by every channel through the delegate handed over in AddChannel, so
        /// SetCoverageCursor affects all channels at once.
        /// </summary>
        private long coverageCursor;
        public event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;

        public SubSampledDataProvider(Session session, IChannelMetaDataDal channelMetaDataDal, IMemoryManager memoryManager, IChannelDataStreamRepository channelDataStreamRepository, Dictionary<uint, KeyValuePair<long, TimeRange>> channelMetaDatas)
        {
            this.channelDataStreamRepository = channelDataStreamRepository;
            this.session = session;
            this.channelMetaDataDal = channelMetaDataDal;
            this.memoryManager = memoryManager;
            this.channelMetaDatas = channelMetaDatas;
            this.channels = new ConcurrentDictionary<uint, ISubSampledChannel>();
        }

        /// <summary>
        /// Starts with no stored channel metadata, so channels added here begin without a time
        /// range.
        /// </summary>
        public SubSampledDataProvider(Session session, IChannelMetaDataDal channelMetaDataDal, IMemoryManager memoryManager, IChannelDataStreamRepository channelDataStreamRepository):
            this(session, channelMetaDataDal, memoryManager,channelDataStreamRepository, new Dictionary<uint, KeyValuePair<long, TimeRange>>())
        {
        }

        /// <summary>
        /// Always returns at least one segment. When the channel has no overlapping samples the
        /// whole request comes back as a single empty segment.
        /// </summary>
        public IList<DataSegmentBase> GetDataSegments(uint channelId, long startTimeStamp, long endTimeStamp)
        {
            var channel = GetSubSampledChannel(channelId);
            var sampleRequest = new SampleRequest(startTimeStamp, endTimeStamp, channel.Interval);

            if (AreSamplesAvailableInChannel(channel, sampleRequest))
            {
                var segments = channel.GetChannelData(sampleRequest);

                var result = new List<DataSegmentBase>();
                var x = startTimeStamp;

                //Fill in gaps between data segments and pad out segments to the start / end timestamp
                if (segments.Count > 0)
                {
                    foreach (var d in segments)
                    {
                        // A gap is filled only when it is wider than one interval. Example with
                        // interval 10: x = 0 and a segment starting at 5 gives 5 - 0 - 1 = 4, so
                        // no filler is added; a segment starting at 50 gives 49, so an empty
                        // segment from 0 to 49 is added.
                        if (d.StartTimeStamp - x - 1 > channel.Interval)
                        {
                            var emptyEnd = d.StartTimeStamp - 1;
                            result.Add(SubSampledDataSegment.ConstructEmptyDataSegment(channel.Interval, x, emptyEnd));
                        }
                        result.Add(d);
                        // Moves the cursor past the segment just added, so the next gap check and
                        // the trailing pad both start one tick after its end.
                        x = d.EndTimeStamp + 1;
                    }

                    // Unlike the gaps between segments, the trailing pad is added whenever any
                    // tick remains before the end timestamp, even if that is less than one
                    // interval.
                    if (endTimeStamp > x)
                    {
                        //last data segment
                        if (result.Count > 0)
                        {
                            x = result[result.Count - 1].EndTimeStamp + 1;
                            result.Add(SubSampledDataSegment.ConstructEmptyDataSegment(channel.Interval, x, endTimeStamp));
                        }
                    }
                }
                else
                {
                    //no data in the range
                    result.Add(SubSampledDataSegment.ConstructEmptyDataSegment(channel.Interval, x, endTimeStamp));
                }

                return result;
            }

            return new List<DataSegmentBase>() { SubSampledDataSegment.ConstructEmptyDataSegment(channel.Interval, startTimeStamp, endTimeStamp) };
        }

        public TimeRange? GetTimeRange(uint channelId)
        {
            return GetSubSampledChannel(channelId).GetChannelTimerange();
        }

        public void AddChannel(IChannel channel)
        {
            if (channel.DataSource != ChannelDataSourceType.SubSampledPeriodic)
            {
                throw new ArgumentException("Only channels of type ChannelDataSourceType.SubSampledPeriodic can be added to the SubSampledDataProvider", "channel");
            }

            if (ContainsChannel(channel.Id))
            {
                return;
            }

            var dataStreamInfosForChannel = channelDataStreamRepository.GetDataStreamInfosForChannel(channel.Id, ChannelDataSourceType.SubSampledPeriodic);
            var channelTimerange = channelMetaDatas.GetTimerangeForChannel(channel.Id);
            var subSampledDataStore = new SubSampledDataStore(session, channel, dataStreamInfosForChannel, memoryManager);
            // The channel gets the cursor as a delegate, not as a value, so it always sees the
            // latest value passed to SetCoverageCursor.
            var periodicChannel = new SubSampledChannel(subSampledDataStore, channel, session.SessionContext, GetCoverageCursor);

            if (channelTimerange != null)
            {
                // Seeds the channel with its stored time range. For a historical session that
                // range already matches storage, so the dirty flag is cleared and Flush will not
                // write it back.
                periodicChannel.UpdateChannelTimestamps(channelTimerange.Value.StartTime, channelTimerange.Value.EndTime);

                if (session.State == SessionState.Historical)
                {
                    periodicChannel.ClearDirty();
                }
            }
            // Assigned only after the channel is fully set up, so readers never see it half built.
            channels[channel.Id] = periodicChannel;
        }

        private long GetCoverageCursor()
        {
            return coverageCursor;
        }

        public void Flush()
        {
            // Filled while the lock is held but written out after it is released, so the metadata
            // write does not block other callers.
            var changedData = new Dictionary<uint, KeyValuePair<long, TimeRange>>(channels.Count);
            lock (locker)
            {
                foreach (var channel in channels)
                {
                    //If the channel is markes as IsDirty, it is modified since the last call to flush, so needs to be added to the changed data list
                    if (channel.Value.IsDirty)
                    {
                        // The flag is cleared before the range is read. A channel whose range is
                        // still null loses its dirty flag without being written.
                        channel.Value.ClearDirty();
                        var timeRange = channel.Value.GetChannelTimerange();
                        if (timeRange != null)
                        {
                            changedData.Add(channel.Key, new KeyValuePair<long, TimeRange>(channel.Value.GetSampleCount(), timeRange.Value));
                        }
                    }
                }
            }
            
            if (changedData.Count > 0)
            {
                channelMetaDataDal.WriteChannelTimeRanges(session.Id, changedData);
            }
        }

        public ICacheChannel GetChannel(uint channelId)
        {
            return GetSubSampledChannel(channelId);
        }

        public bool ContainsChannel(uint channelId)
        {
            return channels.ContainsKey(channelId);
        }

        public TimeRange GetExtendedRange(uint channelId, long startTimestamp, long endTimestamp)
        {
            var channel = GetSubSampledChannel(channelId);
            var timespan = channel.Interval;
            var channelTimerange = channel.GetChannelTimerange();

            if (channelTimerange == null)
            {
                // With no time range there is nothing to align to, so the range is widened by one
                // interval each way and the start is clamped at 0. Example with interval 10: 25 to
                // 40 becomes 15 to 50.
                return new TimeRange(Math.Max(0, startTimestamp - timespan), endTimestamp + timespan);
            }

            // Widens by one interval and snaps to the sample grid anchored at the channel's start
            // time. A start within one interval of zero goes straight to 0, which also keeps start
            // minus interval from going negative.
            startTimestamp = startTimestamp <= timespan ? 0 : Utilities.GetAccurateTimestampRoundDown(startTimestamp - timespan, channelTimerange.Value.StartTime, timespan);
            endTimestamp = Utilities.GetAccurateTimestampRoundUp(endTimestamp + timespan, channelTimerange.Value.StartTime, timespan);

            return new TimeRange(startTimestamp, endTimestamp);
        }

        public void SetCoverageCursor(long cursorValue)
        {
            coverageCursor = cursorValue;
        }

        /// <summary>
        /// Returns null for an unknown id. Callers that use the result directly will fail on a
        /// channel that was never added.
        /// </summary>
        public ISubSampledChannel GetSubSampledChannel(uint channelId)
        {
            ISubSampledChannel channel;
            channels.TryGetValue(channelId, out channel);
            return channel;
        }

        public bool TryAddChannelData(uint channelId, long sampleTimeStamp, int sampleCount, MinimumMaximumMeanFloat[] data, out ISubSampledChannel subSampledChannel)
        {
            var channel = GetSubSampledChannel(channelId);

            // An unknown channel is reported through the event rather than by throwing, and false
            // is returned with a null out value.
            if (channel == null)
            {
                OnAddChannelDataError.SafeInvoke(this, new AddChannelDataErrorEventArgs
                {
                    ChannelDataSource = ChannelDataSourceType.SubSampledPeriodic,
                    ChannelId = channelId,
                    SessionKey = session.Key,
                    Message = string.Format("Cannot add sub-sampled data to session [{0}] for channel id [{1}], Channel not found", session.Key, channelId)
                });
                subSampledChannel = null;
                return false;
            }
            
            channel.AddChannelData(sampleTimeStamp, sampleCount, data);
            subSampledChannel = channel;
            return true;

        }

        private bool AreSamplesAvailableInChannel(ISubSampledChannel channel, SampleRequest sampleRequest)
        {
            var channelTimerange = channel.GetChannelTimerange();
            // Both ends are rounded down to the interval grid before the overlap test.
            var roundedSampleTimeRange = new TimeRange(sampleRequest.StartTimestampRoundedDownToNearestInterval, sampleRequest.EndTimestampRoundedDownToNearestInterval);

            if (channelTimerange != null)
            {
                return channelTimerange.Value.Overlaps(roundedSampleTimeRange);
            }

            return false;
        }

        #region Dispose boilerplate code

        private bool disposed;

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose the managed objects held by the SubSampledDataProvider Class
        /// </summary>
        /// <param name="disposing">disposing will be false if the object has been closed via the GC rather than a an explicit call to Dispose </param>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
                if (disposing)
                {
                    // Replaces the dictionary with an empty one instead of clearing it, so a
                    // dictionary passed in by the caller is left unchanged.
                    channelMetaDatas = new Dictionary<uint, KeyValuePair<long, TimeRange>>();

                    if (channels != null)
                    {
                        foreach (var channel in channels)
                        {
                            channel.Value.SafeDispose();
                        }

                        channels.Clear();
                    }
                }
            }
        }

        #endregion Dispose boilerplate code
    }
}
