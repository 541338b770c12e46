/*
 * Creates six counters for the deferred data request time-range filter. They cover ranges held in
 * memory, filtering time in ticks, requests processed and ignored, ranges requested, and the time
 * span of requested ranges in ms. The caller supplies the context, so separate instances can keep
 * separate counters.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal sealed class DeferredDataRequestTimeRangeFilterCounters : CountersBase,
        IDeferredDataRequestTimeRangeFilterCounters
    {
        /// <summary>
        /// The same context string is passed to the base and to each counter.
        /// </summary>
        public DeferredDataRequestTimeRangeFilterCounters(string context)
            : base(context)
        {
            CurrentNumberOfTimeRangesInMemory = CreateMetricsCounter("%DDRTRFCNTRIM", context, int.MaxValue);
            // Filtering time is measured in "ticks", while the requested time span below uses
            // "ms".
            RequestFilteringTime = CreateMetricsCounter("%DDRTRFRFT", context, int.MaxValue, "ticks");
            TotalDataRequestsProcessed = CreateMetricsCounter("%DDRTRFTDRP", context, int.MaxValue);
            NumberOfRangesRequested = CreateMetricsCounter("%DDRTRFNORR", context, int.MaxValue);
            TimeRangeOfRangesRequested = CreateMetricsCounter("%DDRTRFTRORR", context, int.MaxValue, "ms");
            TotalDataRequestsIgnored = CreateMetricsCounter("%DDRTRFTDRI", context, int.MaxValue);
            IsInitialized = true;
        }

        public IMetricsCounter2 CurrentNumberOfTimeRangesInMemory { get; private set; }

        public IMetricsCounter2 NumberOfRangesRequested { get; private set; }

        public IMetricsCounter2 RequestFilteringTime { get; private set; }

        public IMetricsCounter2 TimeRangeOfRangesRequested { get; private set; }

        public IMetricsCounter2 TotalDataRequestsProcessed { get; private set; }
        public IMetricsCounter2 TotalDataRequestsIgnored { get; private set; }
    }
}
