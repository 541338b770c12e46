/*
 * Exposes metrics counters for queued deferred data requests and their time spent waiting in the
 * queue.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal interface IDeferredDataRequestProcessorCounters
    {
        IMetricsCounter2 DeferredDataRequestTimeInQueue { get; }

        IMetricsCounter2 DeferredDataRequestsInQueue { get; }
    }
}
