using System;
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
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
            var endPoint = new IPEndPoint(IPAddress.Loopback, port);

            var data = new List<string>();
            var events = new List<string>();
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

                Assert.True(bothSeen.Wait(10000), "listener did not receive both metrics");
                Assert.Equal(new[] { "1000|vCar|Car speed|Chassis|km/h|12.5" }, data);
                Assert.Equal(new[] { "2000|High|Overheat|Engine hot|1|2|0" }, events);
            }
            finally
            {
                MetricsLogger.StopLogging();
                MetricsListener.StopListening();
            }
        }

        [Fact]
        public void MergedMetrics_PacketCountMatchesRecordsWritten()
        {
            using var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            receiver.Client.ReceiveTimeout = 10000;
            var endPoint = (IPEndPoint)receiver.Client.LocalEndPoint;

            MetricsLogger.Initialize(endPoint);
            try
            {
                // the same name and group, so one packet holds them merged into one record
                for (var i = 0; i < 5; i++)
                {
                    MetricsLogger.LogData(1000L + i, "vCar", "Car speed", "Chassis", "km/h", i);
                }
                MetricsLogger.Flush();

                // packet: type byte, Int32 record count, then length-prefixed records whose
                // second field is the time stamp count
                var stamps = 0;
                while (stamps < 5)
                {
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    var packet = receiver.Receive(ref remote);
                    var count = BitConverter.ToInt32(packet, 1);
                    var records = 0;
                    for (var position = 5; position < packet.Length; records++)
                    {
                        var length = BitConverter.ToInt32(packet, position);
                        stamps += BitConverter.ToInt32(packet, position + 5);
                        position += 4 + length;
                    }
                    Assert.Equal(records, count);
                }
                Assert.Equal(5, stamps);
            }
            finally
            {
                MetricsLogger.StopLogging();
            }
        }
    }
}
