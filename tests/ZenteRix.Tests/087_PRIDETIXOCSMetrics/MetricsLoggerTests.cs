using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIDETIX.OCS.Metrics;
using Xunit;

namespace ZenteRix.Tests.P087
{
    public class MetricsLoggerTests
    {
        [Fact]
        public void LoggedDataAndEvent_ReachListenerOnLoopback()
        {
            int port;
            // Binding to port 0 gets a free loopback port. The probe is closed to release it, then
            // the listener binds to it.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
            var endPoint = new IPEndPoint(IPAddress.Loopback, port);

            var data = new List<string>();
            var events = new List<string>();
            // This counts down once for the data callback and once for the event callback.
            var bothSeen = new CountdownEvent(2);
            MetricsListener.StartListening(endPoint,
                (time, name, description, groups, units, value) =>
                {
                    lock (data) data.Add($"{time}|{name}|{description}|{string.Join(";", groups)}|{units}|{value}");
                    bothSeen.Signal();
                },
                (time, eventType, text, description, v1, v2, v3) =>
                {
                    lock (events) events.Add($"{time}|{eventType}|{text}|{description}|{v1}|{v2}|{v3}");
                    bothSeen.Signal();
                });
            try
            {
                MetricsLogger.Initialize(endPoint);
                MetricsLogger.LogData(1000L, "vCar", "Car speed", "Chassis", "km/h", 12.5);
                MetricsLogger.LogEvent(2000L, "Overheat", "Engine hot", MetricEventType.High, 1.0, 2.0);
                MetricsLogger.Flush();

                // Both callbacks must arrive within 10 s.
                Assert.True(bothSeen.Wait(10000), "listener did not receive both metrics");
                Assert.Equal(new[] { "1000|vCar|Car speed|Chassis|km/h|12.5" }, data);
                // An event line puts the type before the name. The third value, which was never
                // passed, arrives as 0.
                Assert.Equal(new[] { "2000|High|Overheat|Engine hot|1|2|0" }, events);
            }
            finally
            {
                // The logger stops before the listener that receives from it.
                MetricsLogger.StopLogging();
                MetricsListener.StopListening();
            }
        }
    }
}
