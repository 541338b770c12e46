using System.Collections.Generic;
using Xunit;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Tests.ZenteRixApi
{
    public class SignalBusTests
    {
        private sealed class Ping : SignalBase
        {
        }

        private sealed class Pong : SignalBase
        {
        }

        [Fact]
        public void Send_DeliversToTheSignalsSubscribersInSubscriptionOrder()
        {
            var bus = new SignalBus();
            var received = new List<string>();
            bus.Subscribe<Ping>(_ => received.Add("first"));
            var second = bus.Subscribe<Ping>(_ => received.Add("second"));
            // An ISignal subscriber receives every signal, in its own place in subscription order.
            // The Pong subscriber never runs for a Ping.
            bus.Subscribe<ISignal>(_ => received.Add("any"));
            bus.Subscribe<Pong>(_ => received.Add("pong"));
            bus.Subscribe<Ping>(_ => received.Add("third"));

            bus.Send(new Ping());
            // Disposing one subscription removes only that handler. The others keep their order.
            second.Dispose();
            bus.Send(new Ping());

            Assert.Equal(new[] { "first", "second", "any", "third", "first", "any", "third" }, received);
        }
    }
}
