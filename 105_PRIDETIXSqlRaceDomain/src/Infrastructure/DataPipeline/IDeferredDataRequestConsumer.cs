/*
 * A disposable worker started by Run; its factory binds it to an IDeferredDataRequestQueue.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface IDeferredDataRequestConsumer : IDisposable
{
    void Run();
}
