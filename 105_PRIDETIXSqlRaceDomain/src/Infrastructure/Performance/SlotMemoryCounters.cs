/*
 * Creates six process-wide counters for slot memory under the shared "SQL Race Global Counters"
 * context, then marks the instance initialized. The units differ: "slots" for SlotsFlushed and
 * SlotCount, "bytes" for SlotDataFlushed, "ticks" for SystemTime, none for SlotFlushingCount, and
 * an empty string for SlotsRepopulatedCount. SlotsRepopulatedCount gets 65535 as its numeric
 * argument, and SystemTime and SlotCount get 4294967295.
 */
using PRIDETIX.SqlRace.Common.Performance;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class SlotMemoryCounters : CountersBase, ISlotMemoryCounters
    {
        public SlotMemoryCounters() : base("SQL Race Global Counters")
        {
            const string SqlRaceGlobalCounters = "SQL Race Global Counters";
            SlotsFlushed = CreateMetricsCounter("%SF%", SqlRaceGlobalCounters, "slots");
            SlotFlushingCount = CreateMetricsCounter("%SWC%", SqlRaceGlobalCounters);
            SlotDataFlushed = CreateMetricsCounter("%SDF%", SqlRaceGlobalCounters, "bytes");
            SlotsRepopulatedCount = CreateMetricsCounter("%SRPC%", SqlRaceGlobalCounters, 65535, string.Empty);
            SystemTime = CreateMetricsCounter("%ST%", SqlRaceGlobalCounters, 4294967295, "ticks");
            SlotCount = CreateMetricsCounter("%CSC%", SqlRaceGlobalCounters, 4294967295, "slots");

            IsInitialized = true;
        }

        public IMetricsCounter2 SystemTime { get; private set; }

        public IMetricsCounter2 SlotCount { get; private set; }

        public IMetricsCounter2 SlotsFlushed { get; private set; }

        public IMetricsCounter2 SlotDataFlushed { get; private set; }

        public IMetricsCounter2 SlotFlushingCount { get; private set; }

        public IMetricsCounter2 SlotsRepopulatedCount { get; private set; }


    }
}
