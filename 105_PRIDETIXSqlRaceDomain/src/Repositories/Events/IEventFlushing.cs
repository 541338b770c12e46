/*
 * Declares flush, clear and automatic flush operations for pending event data and updates.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    internal interface IEventFlushing
    {
        void FlushData();
        void FlushUpdates();
        void Clear();
        void AutoFlush();
    }
}
