/*
 * Creates three counters for the deferred data request consumer: total execution duration in ms,
 * average execution duration per sample in µs, and samples generated, the last created with 100000
 * as its extra argument. One private constant supplies both the base context and every counter's
 * context.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
   internal sealed class DeferredDataRequestConsumerCounters : CountersBase, IDeferredDataRequestConsumerCounters
    {
        /// <summary>
        /// Shared by the base constructor and every counter so the two cannot drift apart.
        /// </summary>
        private const string Context = "DeferredDataRequestConsumer";

        public DeferredDataRequestConsumerCounters()
                : base(Context)
        {
            DeferredDataRequestExecutionDuration = CreateMetricsCounter("%DDRED%", Context, int.MaxValue, "ms");
            DeferredDataRequestAverageExecutionDurationPerSample = CreateMetricsCounter("%DDRAEDPS%", Context, int.MaxValue, "µs");
            // Unlike the two duration counters, this one passes 100000 instead of int.MaxValue and
            // has no unit.
            SamplesGeneratedFromDeferredDataRequest = CreateMetricsCounter("%SGFDDR%", Context, 100000);
            IsInitialized = true;
        }

        public IMetricsCounter2 DeferredDataRequestAverageExecutionDurationPerSample { get; private set; }

        public IMetricsCounter2 DeferredDataRequestExecutionDuration { get; private set; }

        public IMetricsCounter2 SamplesGeneratedFromDeferredDataRequest { get; private set; }
    }
}
