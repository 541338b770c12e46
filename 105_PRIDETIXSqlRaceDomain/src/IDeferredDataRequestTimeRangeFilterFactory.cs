/*
 * Creates a deferred data request time range filter from a counter identifier.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain
{
    internal interface IDeferredDataRequestTimeRangeFilterFactory
    {
        IDeferredDataRequestTimeRangeFilter Create(string counterId);
    }
}
