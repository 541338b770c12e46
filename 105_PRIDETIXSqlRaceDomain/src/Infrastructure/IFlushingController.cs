/*
 * Session-bound contract: event caches register through RegisterEventCache, and Flush and Close
 * then take no arguments.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Repositories.Events;

namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    internal interface IFlushingController : PRIDETIX.SqlRace.Domain.Interfaces.ISessionSpecific
    {
        void RegisterEventCache(IEventFlushing eventCache);
        void Flush();
        void Close();
    }
}
