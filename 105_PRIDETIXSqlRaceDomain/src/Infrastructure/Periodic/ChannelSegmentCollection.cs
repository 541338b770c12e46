/*
 * Indexes one channel's storage segments by start timestamp and finds or creates the segment
 * covering a timestamp. Segment length comes from the memory manager's slot size: samples per slot
 * times the channel interval gives the time each segment spans. Lookups floor a timestamp to a
 * segment start and remember the last hit. GetChannelSegment, GetMatchingSlots and
 * GetSegmentsOverlappingTimeRange hold one lock while they read or insert into the sorted list.
 */
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Periodic
{
    /// <summary>
    /// A collection of ChannelSegments belonging to a particular channel
    /// </summary>
    internal class ChannelSegmentCollection : IChannelSegmentCollection
    {
        private readonly Session session;
        private readonly IChannel channel;
        private readonly SortedList<long, IChannelSegment> channelSegments;
        private readonly IMemoryManager memoryManager;
        private readonly object locker = new object();
        private readonly int sampleCapacity;
        private readonly long segmentTimeSpan;

        private IChannelSegment lastChannelSegment;

        /// <param name="channelSegments">segment timestamps in the sorted array are segment start times, sorted in ascending order</param>
        public ChannelSegmentCollection(Session session, IChannel channel, SortedList<long, IChannelSegment> channelSegments, IMemoryManager memoryManager)
        {
            this.session = session;
            this.channel = channel;
            this.channelSegments = channelSegments;
            this.memoryManager = memoryManager;
            var segmentSizeInBytes = memoryManager.GetSlotSizeForChannel(channel);
            // Integer division drops any remainder, e.g. a 4100-byte slot with 8-byte samples
            // gives 512.
            sampleCapacity = segmentSizeInBytes / channel.SampleSizeInBytes;
            // With interval 1000 and 512 samples, each segment covers 512000 timestamp units, the
            // step used when walking segment starts.
            segmentTimeSpan = channel.Interval * sampleCapacity;
        }

        private IEnumerable<KeyValuePair<long, IChannelSegment>> ChannelSegments
        {
            get { return channelSegments; }
        }

        public IChannelSegment GetChannelSegment(long timestamp, bool createIfNull)
        {
            lock (locker)
            {
                // A timestamp inside the last returned segment, with both bounds inclusive, skips
                // the floor calculation and the list lookup.
                if (lastChannelSegment != null && lastChannelSegment.SegmentStartTime <= timestamp && lastChannelSegment.SegmentEndTime >= timestamp)
                {
                    return lastChannelSegment;
                }

                // Keys added below come from this same call, so any timestamp in a segment maps to
                // the key the segment was stored under.
                var segmentStartTime = Utilities.FloorTimestamp(timestamp, channel.Interval, sampleCapacity);

                IChannelSegment channelSegment;
                if (channelSegments.TryGetValue(segmentStartTime, out channelSegment))
                {
                    lastChannelSegment = channelSegment;
                    return channelSegment;
                }

                if (createIfNull)
                {
                    // A new segment gets storage from the memory manager before it is added to the
                    // list and cached, all under the lock.
                    var newPeriodicSlotRW = new PeriodicSlotReaderWriter(session, memoryManager, channel, segmentStartTime);
                    memoryManager.AssignStorageForPart(newPeriodicSlotRW);
                    channelSegments.Add(segmentStartTime, newPeriodicSlotRW);
                    lastChannelSegment = newPeriodicSlotRW;
                    return newPeriodicSlotRW;
                }
            }
            // Reached only when no segment exists and createIfNull is false.
            return null;
        }

        public void Merge(ChannelSegmentCollection channelSegmentCollection)
        {
            foreach (var slots in channelSegmentCollection.ChannelSegments)
            {
                // SortedList.Add throws on a start time already present, so the two collections
                // must hold disjoint start times.
                channelSegments.Add(slots.Key, slots.Value);
            }
        }

        public IEnumerable<ISlotReaderWriter> GetMatchingSlots(System.Predicate<ISlotReaderWriter> func)
        {
            lock (locker)
            {
                var slotsCopy = channelSegments.Values;
                // ToList materialises the result inside the lock, so callers enumerate a copy
                // rather than the live Values view.
                return slotsCopy.Where(x => func(x.SlotReaderWriter)).Select(slot => slot.SlotReaderWriter).ToList(); // this makes it thread safe 
            }
        }

        public IEnumerable<IChannelSegment> GetSegmentsOverlappingTimeRange(long startTime, long endTime)
        {
            var matchingSegments = new List<IChannelSegment>();

            var firstSegmentTime = Utilities.FloorTimestamp(startTime, channel.Interval, sampleCapacity);

            // Walks each possible segment start from the floored start time up to endTime, one
            // span at a time. Start times with no segment add nothing, so gaps leave no entries.
            for (var segmentTimeStamp = firstSegmentTime; segmentTimeStamp <= endTime; segmentTimeStamp += segmentTimeSpan)
            {
                // The lock is taken per lookup, so a segment added during the walk may or may not
                // appear.
                lock (locker)
                {
                    IChannelSegment channelSegment;
                    if (channelSegments.TryGetValue(segmentTimeStamp, out channelSegment))
                    {
                        matchingSegments.Add(channelSegment);
                    }
                }
            }

            return matchingSegments;
        }
    }
}
