using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Periodic
{
    /// <summary>
    /// A periodic channel of a session: its samples live in the data store's slots, and a read
    /// returns one data segment for each run of samples the slots hold in the requested range.
    /// </summary>
    internal class PeriodicChannel : CacheChannelBase, IPeriodicChannel
    {
        private readonly IPeriodicDataStore dataStore;
        private readonly Func<long> getCoverageCursor;
        private bool disposed;

        public PeriodicChannel(IPeriodicDataStore dataStore, IChannel channel, ISessionContext context, IMemoryManager memoryManager, Func<long> getCoverageCursor)
            : base(channel, context)
        {
            this.dataStore = dataStore;
            this.getCoverageCursor = getCoverageCursor;
        }

        /// <summary>
        /// Read through the delegate on every access, so the value follows the owner's cursor
        /// rather than one taken at construction.
        /// </summary>
        public override long CoverageCursor => getCoverageCursor();

        public override long GetSampleCount()
        {
            // Counts over every part; a part whose count is unknown (null) adds 0.
            return dataStore.GetMatchingParts(part => true).Sum(part => part.SampleCount ?? 0);
        }

        public void AddChannelData(long startTimestamp, int sampleCount, byte[] data)
        {
            IncrementDataChangedCounter();
            dataStore.AddChannelData(startTimestamp, sampleCount, data);
            // The channel's time bounds grow to the last sample's timestamp, worked out from the
            // start, Interval and sampleCount.
            UpdateChannelTimestamps(startTimestamp, Utilities.CalculateLastTimestampOfSamples(startTimestamp, Interval, sampleCount));
        }

        /// <summary>
        /// The runs of samples inside the request, in time order. Slots that are in storage are read
        /// from it first.
        /// </summary>
        public IList<PeriodicDataSegment> GetChannelData(SampleRequest sampleRequest)
        {
            var startTime = sampleRequest.StartTimestamp;
            var endTime = sampleRequest.EndTimestamp;
            var result = new List<PeriodicDataSegment>();
            var interval = Interval;

            foreach (var part in dataStore.GetPartsOverlappingTimeRange(startTime, endTime))
            {
                var slot = part.SlotReaderWriter;
                foreach (var delta in slot.GetSampleDeltasForTimeRange(startTime, endTime))
                {
                    var firstTimestamp = Math.Max(startTime, delta.StartTimestamp);
                    // The first index rounds up and the last rounds down, so a segment holds only
                    // grid points inside the request. Example: a delta from 1000 at interval 100
                    // with a request of 1050–1420 gives indices 1 to 4, a segment of 1100–1400.
                    var firstIndex = (firstTimestamp - delta.StartTimestamp + interval - 1) / interval;
                    var lastIndex = (Math.Min(endTime, delta.EndTimestamp) - delta.StartTimestamp) / interval;
                    // A request that falls between two grid points (1050–1080 gives 1 > 0) yields
                    // no segment.
                    if (firstIndex > lastIndex)
                    {
                        continue;
                    }

                    var segmentStart = delta.StartTimestamp + firstIndex * interval;
                    var segmentEnd = delta.StartTimestamp + lastIndex * interval;
                    var data = slot.GetSamplesInTimerange(segmentStart, segmentEnd);
                    result.Add(new PeriodicDataSegment(this, segmentStart, segmentEnd, data));
                }
            }

            // Parts and deltas are read in store order. Sorting makes the list time-ordered, and
            // OrderBy keeps equal starts in read order.
            return result.OrderBy(segment => segment.StartTimeStamp).ToList();
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            // Set before the store is disposed, so a second Dispose returns at once and the store
            // is disposed only once.
            disposed = true;
            dataStore.SafeDispose();
        }
    }
}
