using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.SignalSubscriptionExtensions
{
    public static class SignalBusSchedulerExtensions
    {
        /// <summary>
        /// Subscribes on <paramref name="subscribeScheduler"/> (off the caller's thread); the signals are then delivered
        /// to the handler through <paramref name="observeScheduler"/>. Disposing the result ends the subscription, also
        /// when it is not made yet.
        /// </summary>
        public static IDisposable Subscribe<TSignal>(this ISignalBus signalBus, Action<TSignal> handler, IScheduler observeScheduler,
            IScheduler subscribeScheduler)
        {
            var subscription = new SerialDisposable();
            subscribeScheduler.Schedule(() =>
            {
                if (!subscription.IsDisposed)
                {
                    subscription.Disposable = signalBus.Subscribe(handler, observeScheduler);
                }
            });
            return subscription;
        }
    }
}
