/*
 * A disposable sink that accepts IDeferredDataRequest instances through QueueRequest.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface IDeferredDataRequestProcessor : IDisposable
{
    void QueueRequest(IDeferredDataRequest request);
}
