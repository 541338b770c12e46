/*
 * Exposes a single metrics counter for the total data processed from deferred results.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal interface IDeferredDataResultProcessorCounters
    {
        IMetricsCounter2 TotalDataProcessed { get; }
    }
}
