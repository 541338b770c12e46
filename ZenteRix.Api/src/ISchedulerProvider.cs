using System.Reactive.Concurrency;

namespace ZenteRix.Api
{
    /// <summary>
    /// The schedulers the program's work runs on.
    /// </summary>
    public interface ISchedulerProvider
    {
        /// <summary>
        /// The UI thread.
        /// </summary>
        IScheduler Dispatcher { get; }

        /// <summary>
        /// The UI thread, at background priority.
        /// </summary>
        IScheduler BackgroundDispatcher { get; }

        IScheduler NewThread { get; }

        IScheduler TaskPool { get; }

        /// <summary>
        /// Rx's default scheduler.
        /// </summary>
        IScheduler Default { get; }
    }
}
