using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows.Threading;

namespace ZenteRix.Client.Presentation.Threading
{
    /// <summary>
    /// An Rx scheduler that runs work on a WPF dispatcher at a given priority; delayed work waits on a
    /// dispatcher timer. Disposing the returned handle before the work runs cancels it.
    /// </summary>
    public sealed class WpfDispatcherScheduler : LocalScheduler
    {
        private readonly Dispatcher dispatcher;
        private readonly DispatcherPriority priority;

        public WpfDispatcherScheduler(Dispatcher dispatcher, DispatcherPriority priority)
        {
            this.dispatcher = dispatcher;
            this.priority = priority;
        }

        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var result = new SingleAssignmentDisposable();
            var cancelled = new BooleanDisposable();

            void Run()
            {
                if (!cancelled.IsDisposed)
                {
                    result.Disposable = action(this, state);
                }
            }

            var delay = Scheduler.Normalize(dueTime);
            if (delay == TimeSpan.Zero)
            {
                dispatcher.BeginInvoke(priority, Run);
                return new CompositeDisposable(cancelled, result);
            }

            var timer = new DispatcherTimer(priority, dispatcher) { Interval = delay };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                Run();
            };
            timer.Start();
            return new CompositeDisposable(cancelled, result, Disposable.Create(timer.Stop));
        }
    }
}
