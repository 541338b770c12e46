/*
 * Exposes metrics counters for executing deferred data requests: total duration, samples generated
 * and average duration per sample.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal interface IDeferredDataRequestConsumerCounters
    {
        IMetricsCounter2 DeferredDataRequestAverageExecutionDurationPerSample { get; }

        IMetricsCounter2 DeferredDataRequestExecutionDuration { get; }

        IMetricsCounter2 SamplesGeneratedFromDeferredDataRequest { get; }
    }
}
