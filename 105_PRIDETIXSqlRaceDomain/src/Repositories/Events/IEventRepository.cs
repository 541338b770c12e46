/*
 * Per-session event store with filestream counters attached. Events are added, removed and read by
 * time range. EventUpdateType has one member, Deletion, stored as a byte.
 */
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;

namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{

    internal enum EventUpdateType : byte
    {
        Deletion,
    }

    internal interface IEventRepository : ISessionSpecific, IDisposable
    {
        FilestreamCounters FilestreamCounters { get; set; }

        bool Add(Event item);

        void Remove(Event item);

        IList<Event> GetEvents(long startTime, long endTime, CancellationToken cancellationToken);
    }
}
