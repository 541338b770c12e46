/*
 * Builds an IDeferredDataRequest from a session loader, the requested parameter and channel ids, a
 * time range, and an output session and parameter.
 */
using PRIDETIX.SqlRace.Domain.FileSession;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface IDataRequestFactory
{
    IDeferredDataRequest Create(ISessionLoader sessionLoader, string requestedParameterId, IReadOnlyList<uint> requestedChannelIds, MutableTimeRange deferredDemandTimeRange, ISession outputSession, ChannelBasedParameter outputParameter);
}
