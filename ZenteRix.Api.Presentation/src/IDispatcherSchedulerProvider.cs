using System.Reactive.Concurrency;
using System.Threading;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// Schedulers for the UI thread (Dispatcher), for background work at low priority on the UI thread
    /// (BackgroundDispatcher), for the thread pool (TaskPool) and for a
    /// thread of its own (NewThread).
    /// </summary>
    public interface IDispatcherSchedulerProvider
    {
        IScheduler Dispatcher { get; }

        IScheduler BackgroundDispatcher { get; }

        IScheduler TaskPool { get; }

        IScheduler NewThread { get; }

        /// <summary>
        /// The UI thread's synchronisation context: Send runs a delegate on it and waits.
        /// </summary>
        SynchronizationContext ImmediateDispatcher { get; }
    }
}
