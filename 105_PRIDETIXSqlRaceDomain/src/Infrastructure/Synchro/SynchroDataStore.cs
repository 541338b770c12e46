/*
 * Keeps a channel's synchro segments in a list sorted by start time and routes bursts to them.
 * Segments are either built lazily from stored stream infos or taken as given. AddData sends a
 * burst to the latest segment if the burst starts within it and that segment has room; otherwise
 * it goes to the latest segment starting at or before the burst. When no segment fits, AddData
 * creates and registers a new one. Reads merge bursts from overlapping segments, and range
 * extension widens a window to neighbouring sample timestamps.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Synchro
{
    internal class SynchroDataStore : ISynchroDataStore
    {
        private readonly object locker = new object();

        private readonly IMemoryManager memoryManager;
        private readonly Session session;
        private readonly Dictionary<long, ChannelDataStreamInfo> channelFilestreams;
        private readonly IChannel channel;

        /// <summary>
        /// Keyed by segment start time; stays null until CheckSegmentsAreConstructed runs when the
        /// store was built from filestream infos.
        /// </summary>
        private SortedList<long, ISynchroSlotReaderWriter> channelSegments;

        public SynchroDataStore(Session session, IChannel channel, Dictionary<long, ChannelDataStreamInfo> channelFilestreams, IMemoryManager memoryManager)
        {
            this.session = session;
            this.channel = channel;
            this.channelFilestreams = channelFilestreams;
            this.memoryManager = memoryManager;
        }

        public SynchroDataStore(Session session, IChannel channel, SortedList<long, ISynchroSlotReaderWriter> channelSegments, IMemoryManager memoryManager)
        {
            this.channel = channel;
            this.session = session;
            this.channelSegments = channelSegments;
            this.memoryManager = memoryManager;
        }

        private void CheckSegmentsAreConstructed()
        {
            if (channelSegments == null)
            {
                // Built at most once; afterwards the filestream dictionary is no longer consulted.
                channelSegments = BuildChannelSegments(channelFilestreams);
            }
        }
        private SortedList<long, ISynchroSlotReaderWriter> BuildChannelSegments(Dictionary<long, ChannelDataStreamInfo> dataStreamInfos)
        {
            var channelSegments = new SortedList<long, ISynchroSlotReaderWriter>();
            foreach (var channelStreamInfo in dataStreamInfos)
            {
                var segment = new SynchroDataStoreSegment(session, memoryManager, channel, channelStreamInfo.Value);
                channelSegments.Add(channelStreamInfo.Key, segment);
            }

            return channelSegments;
        }

        public void AddData(SynchroDataBurst data)
        {
            var slotWriter = GetExistingSlotToWrite(data);

            if (slotWriter == null)
            {
                // No appropriate slot was found, so create a new one and create the first block of data associated with it
                slotWriter = new SynchroDataStoreSegment(session, memoryManager, channel, data.StartTimestamp);
                // The memory manager supplies the segment's storage before the segment is
                // registered and before the first burst is written to it.
                memoryManager.AssignStorageForPart(slotWriter);
                lock (locker)
                {
                    // Keyed by the burst's start, so later bursts at or after this time find this
                    // segment first.
                    channelSegments.Add(data.StartTimestamp, slotWriter);
                }
            }

            // Add the data to the block
            slotWriter.AddData(data);
        }

        /// <summary>
        /// Checks whether any part of the new burst will be in existing blocks.
        /// </summary>
        /// <param name="data">The synchro data burst</param>
        /// <returns>The synchro segment which will store the written data</returns>
        private ISynchroSlotReaderWriter GetExistingSlotToWrite(SynchroDataBurst data)
        {
            CheckSegmentsAreConstructed();

            if (channelSegments.Count == 0)
            {
                return null;
            }

            // See if this is part of the last segment. We check this explicitly because we
            // definitely want adding synchro data to be a fast operation
            ISynchroSlotReaderWriter lastSegment = channelSegments.Values[channelSegments.Count - 1];

            // Fast path taken without the lock: a burst starting at or after the latest segment's
            // start either goes there or, if that segment reports full, gets a new segment.
            if (data.StartTimestamp >= lastSegment.StartTime)
            {
                if (!lastSegment.HasSpaceForBurst(data))
                {
                    return null;
                }
                return lastSegment;
            }

            // This burst does not fit into the last segment so we need to check all segments
            lock (locker)
            {
                // Iterate backwards as an optimisation 
                // (although normally there will not be many segments the foreach loop is slow)
                for (int i = channelSegments.Count - 1; i >= 0; i--)
                {
                    if (data.StartTimestamp >= channelSegments.Values[i].StartTime)
                    {
                        return channelSegments.Values[i];
                    }
                }
            }

            // Reached when the burst starts before every segment, which leads AddData to create a
            // segment keyed at the burst's start.
            return null;
        }

        public IList<SynchroDataBurst> GetData(TimeRange timeRange)
        {
            CheckSegmentsAreConstructed();

            // Keeps segments overlapping the window at either end inclusively: a segment's start
            // is not after the window end and its end is not before the window start.
            var slots = channelSegments.Values.Where(slot => slot.StartTime <= timeRange.EndTime && !(slot.EndTime < timeRange.StartTime));

            var sortedList = new SortedList<long, SynchroDataBurst>();

            lock (locker)
            {
                foreach (var slot in slots)
                {
                    foreach (var burst in slot.GetData(timeRange))
                    {
                        // Keying by start timestamp sorts bursts across segments; a burst with the
                        // same start as one already collected replaces it.
                        sortedList[burst.StartTimestamp] = burst;
                    }
                }
            }

            return sortedList.Values;
        }

        public TimeRange ExtendRangeToEncompassingTimestamps(long startTimestamp, long endTimestamp)
        {
            CheckSegmentsAreConstructed();

            ISynchroSlotReaderWriter nextLowerKeySlot = null;
            ISynchroSlotReaderWriter nextHigherKeySlot = null;

            lock (locker)
            {
                // find closest lower or equal key to starttimecoordinate
                var lowerOrEqualIndex = channelSegments.Keys.BinarySearch(startTimestamp);
                // A negative result is complemented to the insertion point under the usual
                // BinarySearch convention; e.g. keys 0, 1000, 2000 and start 1500 give index 2.
                if (lowerOrEqualIndex < 0) lowerOrEqualIndex = ~lowerOrEqualIndex;

                // Clamped for starts beyond the last key; the scan then moves down to the first
                // key strictly below startTimestamp, so in the example the segment at 1000 is
                // chosen, while a start of exactly 1000 would choose the one at 0.
                var i = Math.Min(lowerOrEqualIndex, channelSegments.Keys.Count - 1);
                for (; i >= 0; i--)
                {
                    var key = channelSegments.Keys[i];
                    if (key < startTimestamp)
                    {
                        nextLowerKeySlot = channelSegments[key];
                        break;
                    }
                }

                // find first higher key than endtimecoordinate
                i = Math.Max(0, i - 1);
                for (; i < channelSegments.Keys.Count; i++)
                {
                    var key = channelSegments.Keys[i];
                    if (channelSegments[key].EndTime > endTimestamp)
                    {
                        nextHigherKeySlot = channelSegments[key];
                        break;
                    }
                }
            }

            // Where no neighbouring segment was found on a side, that bound stays unchanged, so an
            // empty store returns the range as given.
            var extendedStartTimestamp = nextLowerKeySlot == null ? startTimestamp : nextLowerKeySlot.GetNextLowerTimestamp(startTimestamp);
            var extendedEndTimestamp = nextHigherKeySlot == null ? endTimestamp : nextHigherKeySlot.GetNextHigherTimestamp(endTimestamp);

            return new TimeRange(extendedStartTimestamp, extendedEndTimestamp);
        }

        public long GetSampleCount()
        {
            lock (locker)
            {
                CheckSegmentsAreConstructed();
                // Segments with an unknown sample count contribute zero.
                return channelSegments.Values.Sum(x => x.SampleCount ?? 0);
            }
        }
    }
}
