using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Periodic
{
    /// <summary>
    /// The slots that hold one periodic channel's samples, keyed by their start time. Slots for
    /// stored blocks are built from their stream infos on first use and read from storage when
    /// their samples are needed; new samples go to the slot covering their time or to a new slot
    /// starting on the interval grid.
    /// </summary>
    internal class PeriodicDataStore : IPeriodicDataStore
    {
        private readonly object locker = new object();
        private readonly Session session;
        private readonly IChannel channel;
        private readonly Dictionary<long, ChannelDataStreamInfo> channelFilestreams;
        private readonly IMemoryManager memoryManager;
        private SortedList<long, IPeriodicSlotReaderWriter> parts;

        public PeriodicDataStore(Session session, IChannel channel, Dictionary<long, ChannelDataStreamInfo> channelFilestreams, IMemoryManager memoryManager)
        {
            this.session = session;
            this.channel = channel;
            this.channelFilestreams = channelFilestreams ?? new Dictionary<long, ChannelDataStreamInfo>();
            this.memoryManager = memoryManager;
        }

        /// <summary>
        /// Writes sampleCount samples that start at startTime, splitting them over slots where one
        /// slot cannot take them all.
        /// </summary>
        public void AddChannelData(long startTime, int sampleCount, byte[] data)
        {
            var interval = channel.Interval;
            var position = 0;
            var timestamp = startTime;
            var remaining = sampleCount;

            lock (locker)
            {
                CheckPartsAreConstructed();

                while (remaining > 0)
                {
                    var part = GetPartToWrite(timestamp);
                    var written = part.AddChannelData(data, position, remaining, timestamp);
                    if (written <= 0)
                    {
                        break;
                    }

                    position += written;
                    timestamp += written * interval;
                    remaining -= written;
                }
            }
        }

        public IReadOnlyList<IPartBase> GetMatchingParts(Predicate<IPartBase> func)
        {
            lock (locker)
            {
                CheckPartsAreConstructed();
                return parts.Values.Where(part => func(part)).Cast<IPartBase>().ToList();
            }
        }

        /// <summary>
        /// Slots whose time span overlaps the inclusive range, in time order.
        /// </summary>
        public IReadOnlyList<IPeriodicSlotReaderWriter> GetPartsOverlappingTimeRange(long startTime, long endTime)
        {
            lock (locker)
            {
                CheckPartsAreConstructed();
                return parts.Values.Where(part => part.StartTime <= endTime && part.EndTime >= startTime).ToList();
            }
        }

        public void Dispose()
        {
            lock (locker)
            {
                if (parts != null)
                {
                    foreach (var part in parts.Values)
                    {
                        part.SafeDispose();
                    }

                    parts.Clear();
                }
            }
        }

        private void CheckPartsAreConstructed()
        {
            if (parts != null)
            {
                return;
            }

            parts = new SortedList<long, IPeriodicSlotReaderWriter>();
            foreach (var streamInfo in channelFilestreams)
            {
                parts[streamInfo.Key] = new PeriodicSlotReaderWriter(session, memoryManager, channel, streamInfo.Value, streamInfo.Value.StartTimestamp);
            }
        }

        private IPeriodicSlotReaderWriter GetPartToWrite(long timestamp)
        {
            for (var i = parts.Count - 1; i >= 0; i--)
            {
                var part = parts.Values[i];
                if (timestamp >= part.StartTime && timestamp <= part.EndTime)
                {
                    return part;
                }
            }

            var slotStartTime = timestamp - (timestamp % channel.Interval);
            var newPart = new PeriodicSlotReaderWriter(session, memoryManager, channel, slotStartTime);
            memoryManager.AssignStorageForPart(newPart);
            parts[slotStartTime] = newPart;
            return newPart;
        }
    }
}
