/*
 * Processes a deferred result into a session, optionally for a single channel, and returns a bool.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface IDeferredDataResultProcessor
{
    bool Process(IDeferredDataResult result, ISession session);

    bool Process(IDeferredDataResult result, ISession session, IChannel channel);
}
