using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Threading;

namespace ZenteRix.Api.Core.Signals
{
    public static class UiSignalSubscriptionExtensions
    {
        /// <summary>
        /// Subscribes the handler to the signal, run on the UI thread, and keeps the subscription with the others;
        /// returns the same collection, so calls chain.
        /// </summary>
        public static CompositeDisposable AddSubscriptionOnUiThread<TSignal>(this CompositeDisposable disposables, ISignalBus signalBus, Action<TSignal> handler)
        {
            var uiScheduler = new SynchronizationContextScheduler(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
            disposables.Add(signalBus.Subscribe(handler, uiScheduler));
            return disposables;
        }
    }
}
