using System.Reactive.Concurrency;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ZenteRix.Api;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Client.Presentation.Threading
{
    /// <summary>
    /// <see cref="IDispatcherSchedulerProvider"/> (and the UI-free <see cref="ISchedulerProvider"/>): the application's dispatcher at normal and at background
    /// priority, and the task pool.
    /// </summary>
    public sealed class DispatcherSchedulerProvider : IDispatcherSchedulerProvider, ISchedulerProvider
    {
        /// <summary>
        /// This reads Application.Current, so it must be constructed after the WPF Application
        /// exists. Otherwise the constructor throws.
        /// </summary>
        public DispatcherSchedulerProvider()
        {
            var dispatcher = Application.Current.Dispatcher;
            Dispatcher = new WpfDispatcherScheduler(dispatcher, DispatcherPriority.Normal);
            BackgroundDispatcher = new WpfDispatcherScheduler(dispatcher, DispatcherPriority.Background);
            // The same dispatcher is exposed as a SynchronizationContext for code that posts
            // callbacks instead of using schedulers.
            ImmediateDispatcher = new DispatcherSynchronizationContext(dispatcher);
        }

        public SynchronizationContext ImmediateDispatcher { get; }

        public IScheduler Dispatcher { get; }

        public IScheduler BackgroundDispatcher { get; }

        public IScheduler TaskPool => TaskPoolScheduler.Default;

        public IScheduler Default => DefaultScheduler.Instance;

        public IScheduler NewThread => NewThreadScheduler.Default;
    }
}
