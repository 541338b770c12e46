using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    /// <summary>
    /// The events of a session, in time slices (segments) whose slots the memory manager holds and
    /// flushes to the session's filestreams. Stored slices are found through the channel data stream
    /// repository and read when their events are asked for.
    /// </summary>
    internal sealed class EventDataStore : IEventRepository
    {
        /// <summary>
        /// The events of a session are stored as one entity.
        /// </summary>
        private const uint EventsEntityId = 0;

        /// <summary>
        /// Guards segments and disposed. GetEvents only takes the lock long enough to copy the
        /// overlapping slices, then reads them without it.
        /// </summary>
        private readonly object locker = new object();
        private readonly Session session;
        private readonly IMemoryManager memoryManager;
        private readonly IChannelDataStreamRepository channelDataStreamRepository;
        /// <summary>
        /// Keyed by start time, bumped by one when that key is taken. Null until the first call
        /// that needs it.
        /// </summary>
        private SortedList<long, EventDataStoreSegment> segments;
        private bool disposed;

        public EventDataStore(Session session, IMemoryManager memoryManager, IChannelDataStreamRepository channelDataStreamRepository)
        {
            this.session = session;
            this.memoryManager = memoryManager;
            this.channelDataStreamRepository = channelDataStreamRepository;
        }

        public FilestreamCounters FilestreamCounters { get; set; }

        public bool Add(Event item)
        {
            lock (locker)
            {
                // Stored slices are only listed on first use, so building the store does not touch
                // the channel data stream repository.
                CheckSegmentsAreConstructed();
                return GetSegmentToWrite(item.TimeStamp).Add(item);
            }
        }

        public void Remove(Event item)
        {
            lock (locker)
            {
                CheckSegmentsAreConstructed();
                // More than one slice can cover the time. The search stops at the first slice that
                // removes the event, so an equal event in another slice stays.
                foreach (var segment in segments.Values.Where(segment => segment.StartTime <= item.TimeStamp && segment.EndTime >= item.TimeStamp))
                {
                    if (segment.Remove(item))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The events between the times (both included), in time order.
        /// </summary>
        public IList<Event> GetEvents(long startTime, long endTime, CancellationToken cancellationToken)
        {
            List<EventDataStoreSegment> overlapping;
            lock (locker)
            {
                CheckSegmentsAreConstructed();
                // The list is copied under the lock, so later adds and new slices do not change
                // what this call reads.
                overlapping = segments.Values.Where(segment => segment.StartTime <= endTime && segment.EndTime >= startTime).ToList();
            }

            var result = new List<Event>();
            foreach (var segment in overlapping)
            {
                // Cancellation is checked between slices only. A slice that has started reading
                // runs to the end.
                cancellationToken.ThrowIfCancellationRequested();
                result.AddRange(segment.GetEvents(startTime, endTime));
            }

            // Slices can overlap in time, so their events are sorted again. OrderBy is stable:
            // events with equal times keep slice order.
            return result.OrderBy(item => item.TimeStamp).ToList();
        }

        public void Dispose()
        {
            lock (locker)
            {
                // A second Dispose does nothing.
                if (disposed)
                {
                    return;
                }

                disposed = true;
                // Null when the store was never used.
                if (segments != null)
                {
                    foreach (var segment in segments.Values)
                    {
                        segment.SafeDispose();
                    }

                    segments.Clear();
                }
            }
        }

        private void CheckSegmentsAreConstructed()
        {
            if (segments != null)
            {
                return;
            }

            segments = new SortedList<long, EventDataStoreSegment>();
            foreach (var streamInfo in channelDataStreamRepository.GetDataStreamInfosForChannel(EventsEntityId, ChannelDataSourceType.EventData))
            {
                segments[streamInfo.Key] = new EventDataStoreSegment(session, memoryManager, EventsEntityId, streamInfo.Value);
            }
        }

        /// <summary>
        /// The latest slice that starts at or before the time and is not full, or a new slice from the time.
        /// </summary>
        private EventDataStoreSegment GetSegmentToWrite(long timestamp)
        {
            // Walks from the latest start time back. An event goes to the newest non-full slice
            // starting at or before it. An event earlier than every slice, or one whose slices are
            // all full, opens a new slice.
            for (var i = segments.Count - 1; i >= 0; i--)
            {
                var segment = segments.Values[i];
                if (segments.Keys[i] <= timestamp && !segment.IsFull)
                {
                    return segment;
                }
            }

            var newSegment = new EventDataStoreSegment(session, memoryManager, EventsEntityId, timestamp);
            // Storage is assigned before the slice is listed, so other callers never see a listed
            // slice without a slot.
            memoryManager.AssignStorageForPart(newSegment);
            // A full slice can already hold this start time. Example: slice at 1000 is full and an
            // event comes at 1000, so the new slice is keyed 1001 while its StartTime stays 1000.
            var key = timestamp;
            while (segments.ContainsKey(key))
            {
                key++;
            }

            segments[key] = newSegment;
            return newSegment;
        }
    }
}
