/*
 * Receives deferred data requests through AddDataRequest and returns nothing.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface IDeferredDataRequestTimeRangeFilter
{
    void AddDataRequest(IDeferredDataRequest dataRequest);
}
