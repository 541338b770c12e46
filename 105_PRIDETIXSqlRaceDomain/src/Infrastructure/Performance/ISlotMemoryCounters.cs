/*
 * Exposes metrics counters for cache slots: slots and slot data flushed, flushing count, slots
 * repopulated, system time and slot count.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal interface ISlotMemoryCounters
    {
        IMetricsCounter2 SlotsFlushed { get; }

        IMetricsCounter2 SlotDataFlushed { get; }

        IMetricsCounter2 SlotFlushingCount { get; }

        IMetricsCounter2 SlotsRepopulatedCount { get; }

        IMetricsCounter2 SystemTime { get; }

        IMetricsCounter2 SlotCount { get; }
    }
}
