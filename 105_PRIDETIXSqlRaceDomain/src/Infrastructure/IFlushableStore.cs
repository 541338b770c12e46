/*
 * Flush operations for a store: data, updates, and automatic flushing.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure;

internal interface IFlushableStore
{
    void FlushData();

    void FlushUpdates();

    void AutoFlush();
}
