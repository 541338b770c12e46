using System;
using System.Reactive.Disposables;

namespace ZenteRix.Api.Core.Signals
{
    public static class SignalSubscriptionExtensions
    {
        /// <summary>
        /// Subscribes the handler to the signal on the bus and keeps the subscription with the others, so that it
        /// ends when they are disposed; returns the same collection, so calls chain.
        /// </summary>
        public static CompositeDisposable AddSubscription<TSignal>(this CompositeDisposable disposables, ISignalBus signalBus, Action<TSignal> handler)
        {
            disposables.Add(signalBus.Subscribe(handler));
            return disposables;
        }
    }
}
