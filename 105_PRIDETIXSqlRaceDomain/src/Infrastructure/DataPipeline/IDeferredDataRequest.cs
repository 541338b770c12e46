/*
 * A disposable deferred data request over a time range, from an input session to an output
 * session. It can be cloned with another range and raises ExecuteComplete.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface IDeferredDataRequest : IDisposable
{
    event EventHandler ExecuteComplete;

    ISession InputSession { get; }

    ISession OutputSession { get; }

    MutableTimeRange TimeRange { get; }

    IDeferredDataRequest CloneWithNewTimeRange(MutableTimeRange newTimeRange);

    IDeferredDataResult Execute(System.Threading.CancellationToken cancellationToken);
}
