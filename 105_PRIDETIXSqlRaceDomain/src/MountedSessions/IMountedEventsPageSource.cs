/*
 * Declares a source with an epoch that yields event pages in a direction, optionally bounded by
 * start and end times.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.MountedSessions;

namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    public interface IMountedEventsPageSource
    {
        long Epoch { get; }
        IEnumerable<IMountedEventsPage> ReadPagedEvents(ReadDirection pagingDirection, long? startTime, long? endTime);
    }
}
