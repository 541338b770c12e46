using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading.Tasks;

namespace ZenteRix.Api.Core.Signals
{
    /// <summary>
    /// The program's signal bus. A signal goes to every subscription whose signal type it is assignable
    /// to, in subscription order; a subscription made with a scheduler receives it on that scheduler.
    /// </summary>
    public sealed class SignalBus : ISignalBus
    {
        private readonly object gate = new object();
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        /// <summary>
        /// Routing uses the signal's runtime type. A derived signal reaches subscribers of its base
        /// types and interfaces, and Subscribe&lt;object&gt; receives everything.
        /// </summary>
        public void Send<TSignal>(TSignal signal)
        {
            if (signal == null)
            {
                throw new ArgumentNullException(nameof(signal));
            }

            Subscription[] receivers;
            lock (gate)
            {
                var signalType = signal.GetType();
                // Receivers are copied under the lock and delivered outside it. This lets handlers
                // subscribe, unsubscribe or send without deadlock. A subscription disposed after
                // the copy may still get this signal.
                receivers = subscriptions.Where(s => s.SignalType.IsAssignableFrom(signalType)).ToArray();
            }

            // Handlers without a scheduler run on the sender's thread, in order. A throwing
            // handler stops the remaining deliveries and the exception reaches the caller.
            foreach (var receiver in receivers)
            {
                receiver.Deliver(signal);
            }
        }

        public Task SendAsync<TSignal>(TSignal signal)
        {
            // Runs on the thread pool. A null signal faults the returned task instead of throwing
            // here.
            return Task.Run(() => Send(signal));
        }

        public IDisposable Subscribe<TSignal>(Action<TSignal> handler)
        {
            return Subscribe(handler, null);
        }

        public IDisposable Subscribe<TSignal>(Action<TSignal> handler, IScheduler scheduler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            // This cast cannot fail, because Send delivers only signals assignable to TSignal.
            var subscription = new Subscription(typeof(TSignal), s => handler((TSignal)s), scheduler);
            lock (gate)
            {
                subscriptions.Add(subscription);
            }

            // Disposing removes the subscription. Disposing again does nothing.
            return Disposable.Create(() =>
            {
                lock (gate)
                {
                    subscriptions.Remove(subscription);
                }
            });
        }

        private sealed class Subscription
        {
            private readonly Action<object> handler;
            private readonly IScheduler scheduler;

            public Subscription(Type signalType, Action<object> handler, IScheduler scheduler)
            {
                SignalType = signalType;
                this.handler = handler;
                this.scheduler = scheduler;
            }

            public Type SignalType { get; }

            public void Deliver(object signal)
            {
                if (scheduler == null)
                {
                    handler(signal);
                }
                else
                {
                    // A scheduled handler's exceptions surface on the scheduler, not in Send.
                    scheduler.Schedule(() => handler(signal));
                }
            }
        }
    }
}
