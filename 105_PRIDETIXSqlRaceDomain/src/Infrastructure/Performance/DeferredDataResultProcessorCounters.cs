/*
 * Creates a single counter, under a constant context shared with the base, for total data
 * processed by the deferred data result processor, with long.MaxValue as its extra argument and
 * "B" as its unit.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class DeferredDataResultProcessorCounters : CountersBase, IDeferredDataResultProcessorCounters
    {
        private const string Context = "DeferredDataResultProcessor";

        public DeferredDataResultProcessorCounters()
            : base(Context)
        {
            TotalDataProcessed = CreateMetricsCounter("%DDRPTDP", Context, long.MaxValue, "B");
            IsInitialized = true;
        }

        public IMetricsCounter2 TotalDataProcessed { get; private set; }
    }
}
