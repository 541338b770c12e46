/*
 * Declares a page of events with a time range and a count. It copies the events within optional
 * time bounds into a collection and returns an int.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    public interface IMountedEventsPage
    {
        TimeRange TimeRange { get; }
        int Count { get; }

        int CopyTo(ICollection<Event> domainEvents, long? startTime, long? endTime);
    }
}
