using System;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace ZenteRix.Api.Core.Signals
{
    /// <summary>
    /// Publishes signals to the subscribers of their type. Subscribers receive a signal in the order in
    /// which they subscribed; disposing the returned token ends a subscription.
    /// </summary>
    public interface ISignalBus
    {
        void Send<TSignal>(TSignal signal);

        Task SendAsync<TSignal>(TSignal signal);

        IDisposable Subscribe<TSignal>(Action<TSignal> handler);

        IDisposable Subscribe<TSignal>(Action<TSignal> handler, IScheduler scheduler);
    }
}
