using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData
{
    /// <summary>
    /// The slots that hold one sub-sampled channel's values, keyed by their start time. Slots for
    /// stored blocks are built from their stream infos on first use; new values go to the slot
    /// covering their time or to a new slot starting on the interval grid.
    /// </summary>
    internal class SubSampledDataStore : System.IDisposable
    {
        private readonly object locker = new object();
        private readonly Session session;
        private readonly IChannel channel;
        private readonly Dictionary<long, ChannelDataStreamInfo> channelFilestreams;
        private readonly IMemoryManager memoryManager;
        private SortedList<long, ISubSampledSlotReaderWriter> parts;

        public SubSampledDataStore(Session session, IChannel channel, Dictionary<long, ChannelDataStreamInfo> channelFilestreams, IMemoryManager memoryManager)
        {
            this.session = session;
            this.channel = channel;
            // A null map means no stored blocks; slots then come only from new writes.
            this.channelFilestreams = channelFilestreams ?? new Dictionary<long, ChannelDataStreamInfo>();
            this.memoryManager = memoryManager;
        }

        public void AddChannelData(long startTime, int sampleCount, MinimumMaximumMeanFloat[] data)
        {
            var interval = channel.Interval;
            var position = 0;
            var timestamp = startTime;
            var remaining = sampleCount;

            lock (locker)
            {
                // Slots for stored blocks are built on first use under the lock, so they exist
                // before a write looks for a covering slot.
                CheckPartsAreConstructed();
                while (remaining > 0)
                {
                    var part = GetPartToWrite(timestamp);
                    var written = part.AddChannelData(timestamp, remaining, position, data);
                    // A slot that takes nothing ends the loop instead of spinning; any samples
                    // left are not written.
                    if (written <= 0)
                    {
                        break;
                    }

                    position += written;
                    // Example: with 10 samples from 1000 at interval 100, a slot taking 6 leaves 4
                    // to write from 1600 at position 6.
                    timestamp += written * interval;
                    remaining -= written;
                }
            }
        }

        /// <summary>
        /// The runs of values inside the request, in time order.
        /// </summary>
        public IList<SubSampledDataSegment> GetRawChannelData(SampleRequest sampleRequest)
        {
            var startTime = sampleRequest.StartTimestamp;
            var endTime = sampleRequest.EndTimestamp;
            var interval = channel.Interval;
            var result = new List<SubSampledDataSegment>();

            List<ISubSampledSlotReaderWriter> overlapping;
            lock (locker)
            {
                CheckPartsAreConstructed();
                // Only the slot list is taken under the lock; the slots are then read outside it.
                overlapping = parts.Values.Where(part => part.StartTime <= endTime && part.EndTime >= startTime).ToList();
            }

            foreach (var part in overlapping)
            {
                var slot = part.SlotReaderWriter;
                foreach (var delta in slot.GetSampleDeltasForTimeRange(startTime, endTime))
                {
                    var firstTimestamp = System.Math.Max(startTime, delta.StartTimestamp);
                    // Rounds up to the first grid point at or after the request start and down to
                    // the last at or before its end. A delta from 1000 at interval 100 with a
                    // request of 1050–1420 gives 1100–1400.
                    var firstIndex = (firstTimestamp - delta.StartTimestamp + interval - 1) / interval;
                    var lastIndex = (System.Math.Min(endTime, delta.EndTimestamp) - delta.StartTimestamp) / interval;
                    // A request between two grid points gives first > last and no segment.
                    if (firstIndex > lastIndex)
                    {
                        continue;
                    }

                    var segmentStart = delta.StartTimestamp + firstIndex * interval;
                    var segmentEnd = delta.StartTimestamp + lastIndex * interval;
                    result.Add(new SubSampledDataSegment(interval, segmentStart, segmentEnd, part.GetSamplesInTimerange(segmentStart, segmentEnd)));
                }
            }

            // Sorted by start so segments come in time order, whatever order the slots and deltas
            // came in.
            return result.OrderBy(segment => segment.StartTimeStamp).ToList();
        }

        public long GetSampleCount()
        {
            lock (locker)
            {
                CheckPartsAreConstructed();
                // A slot with an unknown (null) count adds 0.
                return parts.Values.Sum(part => part.SampleCount ?? 0);
            }
        }

        public void Dispose()
        {
            lock (locker)
            {
                // The slots were never built, so there is nothing to dispose.
                if (parts == null)
                {
                    return;
                }

                foreach (var part in parts.Values)
                {
                    part.SafeDispose();
                }

                parts.Clear();
            }
        }

        private void CheckPartsAreConstructed()
        {
            if (parts != null)
            {
                return;
            }

            parts = new SortedList<long, ISubSampledSlotReaderWriter>();
            foreach (var streamInfo in channelFilestreams)
            {
                parts[streamInfo.Key] = new SubSampledSlotReaderWriter(session, memoryManager, channel, streamInfo.Value, streamInfo.Value.StartTimestamp);
            }
        }

        private ISubSampledSlotReaderWriter GetPartToWrite(long timestamp)
        {
            // Searched from the latest start backwards, so the latest-starting slot that covers
            // the timestamp wins.
            for (var i = parts.Count - 1; i >= 0; i--)
            {
                var part = parts.Values[i];
                if (timestamp >= part.StartTime && timestamp <= part.EndTime)
                {
                    return part;
                }
            }

            // A new slot starts on the interval grid: timestamp 1234 at interval 100 starts at
            // 1200. The interval must not be zero.
            var slotStartTime = timestamp - (timestamp % channel.Interval);
            var newPart = new SubSampledSlotReaderWriter(session, memoryManager, channel, slotStartTime);
            // Storage is assigned before the slot is listed, so the slot is never visible without
            // it.
            memoryManager.AssignStorageForPart(newPart);
            parts[slotStartTime] = newPart;
            return newPart;
        }
    }
}
