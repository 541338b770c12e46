/*
 * Exposes metrics counters for filtering deferred data requests by time range: ranges held and
 * requested, filtering time, and requests processed or ignored.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal interface IDeferredDataRequestTimeRangeFilterCounters
    {
        IMetricsCounter2 CurrentNumberOfTimeRangesInMemory { get; }

        IMetricsCounter2 NumberOfRangesRequested { get; }

        IMetricsCounter2 RequestFilteringTime { get; }

        IMetricsCounter2 TimeRangeOfRangesRequested { get; }

        IMetricsCounter2 TotalDataRequestsProcessed { get; }

        IMetricsCounter2 TotalDataRequestsIgnored { get; }
    }
}
