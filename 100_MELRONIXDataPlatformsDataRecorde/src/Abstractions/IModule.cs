/*
 * Declares a module lifecycle: synchronous or cancellable asynchronous initialisation, then start
 * and stop. It exposes flags for the current state and an event for each transition, and each
 * event carries a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions
{
    public interface IModule
    {
        event EventHandler<DateTime> Initialised;
        event EventHandler<DateTime> Started;
        event EventHandler<DateTime> Stopped;
        bool IsInitialised { get; }
        bool IsStarted { get; }

        void Initialise();
        Task InitialiseAsync(CancellationToken cancellationToken);
        void Start();
        void Stop();
    }
}
