using System;
using System.Reactive.Concurrency;
using System.Threading;

namespace PRIDETIX.SqlRace.Common
{
    /// <summary>
    /// The Rx schedulers of the process. Dispatcher schedules on the synchronization context of
    /// the thread that built the provider (a UI thread's dispatcher), and fails where that thread
    /// had none; BackgroundDispatcher runs its work in order on one background thread of its own.
    /// </summary>
    public class SchedulerProvider : ISchedulerProvider, IDisposable
    {
        private readonly SynchronizationContext dispatcherContext = SynchronizationContext.Current;
        private readonly Lazy<EventLoopScheduler> backgroundDispatcher =
            new Lazy<EventLoopScheduler>(() => new EventLoopScheduler(start => new Thread(start) { IsBackground = true, Name = "BackgroundDispatcher" }));

        public IScheduler CurrentThread => Scheduler.CurrentThread;

        public IScheduler Default => Scheduler.Default;

        public IScheduler Dispatcher => dispatcherContext != null
            ? new SynchronizationContextScheduler(dispatcherContext)
            : throw new InvalidOperationException("No dispatcher: the scheduler provider was not built on a thread with a synchronization context.");

        public IScheduler Immediate => Scheduler.Immediate;

        public IScheduler NewThread => NewThreadScheduler.Default;

        public IScheduler TaskPool => TaskPoolScheduler.Default;

        public IScheduler BackgroundDispatcher => backgroundDispatcher.Value;

        public void Dispose()
        {
            if (backgroundDispatcher.IsValueCreated)
            {
                backgroundDispatcher.Value.Dispose();
            }
        }
    }
}
