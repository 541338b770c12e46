/*
 * Exposes a single metrics counter for the execution duration of function data requests.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal interface IFunctionDataRequestCounters
    {
        IMetricsCounter2 FunctionExecutionDuration { get; }
    }
}
