/*
 * A disposable queue of deferred requests whose Take accepts a CancellationToken.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface IDeferredDataRequestQueue : IDisposable
{
    IDeferredDataRequest Take(CancellationToken token);
}
