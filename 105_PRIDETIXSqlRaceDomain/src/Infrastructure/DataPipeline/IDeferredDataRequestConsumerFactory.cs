/*
 * Creates a consumer bound to the given IDeferredDataRequestQueue.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface IDeferredDataRequestConsumerFactory
{
    IDeferredDataRequestConsumer Create(IDeferredDataRequestQueue queue);
}
