using System;
using System.Reactive.Concurrency;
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

        /// <summary>
        /// As <see cref="AddSubscription{TSignal}(CompositeDisposable, ISignalBus, Action{TSignal})"/>, with the handler run
        /// on the scheduler.
        /// </summary>
        public static CompositeDisposable AddSubscription<TSignal>(this CompositeDisposable disposables, ISignalBus signalBus, Action<TSignal> handler, IScheduler scheduler)
        {
            disposables.Add(signalBus.Subscribe(handler, scheduler));
            return disposables;
        }

        /// <summary>
        /// As above, the handler getting only the signals that pass the filter.
        /// </summary>
        public static CompositeDisposable AddSubscription<TSignal>(this CompositeDisposable disposables, ISignalBus signalBus, Action<TSignal> handler,
            Func<TSignal, bool> filter, IScheduler scheduler)
        {
            disposables.Add(signalBus.Subscribe<TSignal>(signal =>
            {
                if (filter(signal))
                {
                    handler(signal);
                }
            }, scheduler));
            return disposables;
        }
    }
}
