/*
 * Creates two counters for the deferred data request processor: the time a request spends queued,
 * in ms, and the number of requests in the queue. Both use one constant context, also passed to
 * the base.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal sealed class DeferredDataRequestProcessorCounters : CountersBase, IDeferredDataRequestProcessorCounters
    {
        private const string Context = "DeferredDataRequestProcessor";

        public DeferredDataRequestProcessorCounters()
            : base(Context)
        {
            DeferredDataRequestTimeInQueue = CreateMetricsCounter("%DDRTIQ%", Context, int.MaxValue, "ms");
            // Has no unit, unlike the time-in-queue counter above.
            DeferredDataRequestsInQueue = CreateMetricsCounter("%DDRIQ%", Context, int.MaxValue);
            IsInitialized = true;
        }

        public IMetricsCounter2 DeferredDataRequestTimeInQueue { get; private set; }

        public IMetricsCounter2 DeferredDataRequestsInQueue { get; private set; }
    }
}
