/*
 * Creates nine process-wide counters for the slot cache under the shared "SQL Race Global
 * Counters" context and marks the instance initialized once all of them exist. Five counters get
 * 4294967295 as their numeric argument: four with the unit "bytes", and CacheAllocatedOverLimit
 * with an empty unit. The four slot totals omit the number and use the unit "slots".
 */
using PRIDETIX.SqlRace.Common.Performance;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class SlotCacheCounters : CountersBase
    {
        public SlotCacheCounters() : base("SQL Race Global Counters")
        {
            // Repeats the base constructor's context string, so the counters and the base share
            // one name.
            const string SqlRaceGlobalCounters = "SQL Race Global Counters";
            CacheAvailable = CreateMetricsCounter("%CA%", SqlRaceGlobalCounters, 4294967295, "bytes");
            CacheAllocatedOverLimit = CreateMetricsCounter("%CAO%", SqlRaceGlobalCounters, 4294967295, string.Empty);
            CacheUsed = CreateMetricsCounter("%CU%", SqlRaceGlobalCounters, 4294967295, "bytes");
            CacheConfiguredSize = CreateMetricsCounter("%CCS%", SqlRaceGlobalCounters, 4294967295, "bytes");
            CacheTotalAllocated = CreateMetricsCounter("%CTA%", SqlRaceGlobalCounters, 4294967295, "bytes");
            CacheTotalSlotsAllocated = CreateMetricsCounter("%CTSA%", SqlRaceGlobalCounters, "slots");
            CacheTotalSlotsReleased = CreateMetricsCounter("%CTSR%", SqlRaceGlobalCounters, "slots");
            CacheTotalSlotsReused = CreateMetricsCounter("%CTSRU%", SqlRaceGlobalCounters, "slots");
            CacheTotalSlotsDiscarded = CreateMetricsCounter("%CTSD%", SqlRaceGlobalCounters, "slots");

            IsInitialized = true;
        }

        /// <summary>
        /// No counter is given a starting value here; their values come only from code that holds
        /// this instance.
        /// </summary>
        public IMetricsCounter2 CacheAvailable { get; private set; }

        public IMetricsCounter2 CacheAllocatedOverLimit { get; private set; }

        public IMetricsCounter2 CacheUsed { get; private set; }

        public IMetricsCounter2 CacheConfiguredSize { get; private set; }

        public IMetricsCounter2 CacheTotalAllocated { get; private set; }

        public IMetricsCounter2 CacheTotalSlotsAllocated { get; private set; }

        public IMetricsCounter2 CacheTotalSlotsReleased { get; private set; }

        public IMetricsCounter2 CacheTotalSlotsReused { get; private set; }

        public IMetricsCounter2 CacheTotalSlotsDiscarded { get; private set; }
    }
}
