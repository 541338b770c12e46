/*
 * Starts a task for an Action with a CancellationToken, with a separate entry point for
 * long-running work.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    internal interface ITaskFactory
    {
        Task StartLongRunningTask(Action action, CancellationToken cancellationToken);

        Task StartTask(Action action, CancellationToken cancellationToken);
    }
}
