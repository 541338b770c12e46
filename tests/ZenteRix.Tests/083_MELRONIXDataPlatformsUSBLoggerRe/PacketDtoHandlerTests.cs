using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Handlers;
using Xunit;
using TestLogger = ZenteRix.Tests.P102.TestLogger;

namespace ZenteRix.Tests.P083
{
    /// <summary>
    /// Each processing buffer (two here) sends its own end packet for a session. A session whose end waits for its
    /// configuration keeps waiting while another session ends, and each session stops once all of its own end packets
    /// are in.
    /// </summary>
    public class PacketDtoHandlerTests
    {
        private sealed class Writers : IPacketDtoConsumerFactory, IBufferConsumer<IReadOnlyList<IPacketDto>>, IConfigurationProcessor
        {
            public event EventHandler<IPacketContainer> ConfigProcessed;

            public ConcurrentQueue<IPacketDto> Written { get; } = new();

            public IBufferConsumer<IReadOnlyList<IPacketDto>> Create() => this;

            public Task Consume(IReadOnlyList<IPacketDto> item)
            {
                foreach (var packet in item)
                {
                    Written.Enqueue(packet);
                }

                return Task.CompletedTask;
            }

            public void Configure(string sessionKey) =>
                ConfigProcessed?.Invoke(this, new PacketContainer<object>("usb", sessionKey, "ConfigurationData", null, "USBLogger"));
        }

        [Fact]
        public void EachSessionStopsAfterItsOwnEndPacketsAndItsConfiguration()
        {
            var writers = new Writers();
            var handler = new PacketDtoHandler(new TestLogger(), 1, writers, 2, writers);
            var stopped = new List<string>();
            handler.AllProcessingUnitOfSessionStopped += (_, e) => stopped.Add(e.SessionKey);

            handler.Handle([new SessionStartDto("usb", "A"), new SessionStartDto("usb", "A")]);
            handler.Handle([new SessionStartDto("usb", "B"), new SessionStartDto("usb", "B")]);
            handler.Handle([new PeriodicDataPacketDto("usb", "A", null, 0, 0, null)]);
            writers.Configure("B");
            // A has data but no configuration yet, so its end waits.
            handler.Handle([new SessionEndDto("usb", "A"), new SessionEndDto("usb", "A")]);
            handler.Handle([new SessionEndDto("usb", "B")]);
            Assert.Empty(stopped);

            handler.Handle([new SessionEndDto("usb", "B")]);
            writers.Configure("A");
            Assert.Equal(["B", "A"], stopped);
        }

        /// <summary>
        /// A batch holding a session's last data and its end, as a conversion worker hands on, is
        /// written with the data ahead of the end.
        /// </summary>
        [Fact]
        public void DataBatchedWithTheSessionEndIsWrittenBeforeTheEnd()
        {
            var writers = new Writers();
            var handler = new PacketDtoHandler(new TestLogger(), 1, writers, 1, writers);
            writers.Configure("C");

            handler.Handle([new SessionStartDto("usb", "C"), new PeriodicDataPacketDto("usb", "C", null, 0, 0, null), new SessionEndDto("usb", "C")]);

            Assert.True(SpinWait.SpinUntil(() => writers.Written.Count == 2, 30000));
            Assert.IsType<SessionEndDto>(writers.Written.Last());
        }
    }
}
