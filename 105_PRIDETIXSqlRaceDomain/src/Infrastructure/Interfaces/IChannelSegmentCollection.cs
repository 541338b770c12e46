/*
 * Channel segments that can be looked up by timestamp (optionally creating a missing one), merged
 * with another collection, filtered by a slot predicate, or scanned for overlap with a time range.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Periodic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface IChannelSegmentCollection
    {
        IChannelSegment GetChannelSegment(long timestamp, bool createIfNull);
        void Merge(ChannelSegmentCollection channelSegmentCollection);
        IEnumerable<ISlotReaderWriter> GetMatchingSlots(System.Predicate<ISlotReaderWriter> func);
        IEnumerable<IChannelSegment> GetSegmentsOverlappingTimeRange(long startTime, long endTime);
    }
}
