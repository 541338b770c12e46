using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Google.Protobuf;
using MA.Streaming.Abstraction;
using MA.Streaming.Core.Configs;
using MA.Streaming.Core.InProcess;
using MA.Streaming.OpenData;
using MELRONIX.DataPlatforms.Core.Pipelining;
using MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Configs;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Pipelining;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule;
using Xunit;
using CoreDataStatus = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.DataStatus;

namespace ZenteRix.Tests.P102
{
    public class ReaderModuleTests
    {
        private const string DataSource = "TestDataSource";

        private static (IReaderModule module, InProcessStreamBroker broker, TestLogger logger) CreateReader(string pattern = "*")
        {
            var brokerUrl = "inproc-" + Guid.NewGuid();
            var logger = new TestLogger();
            var configuration = new StreamingApiConfiguration(StreamCreationStrategy.TopicBased, brokerUrl,
                Array.Empty<PartitionMapping>(), 13579, true, true, false, "", false, 3, 1, null);
            var module = new ReaderModuleFactory(logger, logger).Create(configuration,
                new PacketReadingConfiguration(DataSource, pattern, ReadingType.Auto, null), new StreamReadingConfig());
            return (module, InProcessStreamBroker.For(brokerUrl), logger);
        }

        private static Packet Wrap(IMessage message, bool essential = false) => new()
        {
            Type = message.Descriptor.Name.Replace("Packet", string.Empty),
            Content = message.ToByteString(),
            IsEssential = essential
        };

        private static SampleColumn DoubleColumn(params double[] values)
        {
            var list = new DoubleSampleList();
            list.Samples.AddRange(values.Select(x => new DoubleSample { Value = x, Status = MA.Streaming.OpenData.DataStatus.Valid }));
            return new SampleColumn { DoubleSamples = list };
        }

        [Fact]
        public void PacketsPublishedToTheBrokerReachTheFeedersHandlerDecoded()
        {
            var (module, broker, logger) = CreateReader();
            var handler = new CollectingHandler();
            module.SessionStateChangeNotifier.SessionStarted += (_, s) => module.DataFeeder.Start(s.DataSource, s.SessionKey, handler);
            module.Initialise();
            module.Start();

            broker.StartSession(DataSource, "key-1", "Run 1", "Session");

            var configuration = new ConfigurationPacket { ConfigId = "config-1" };
            configuration.ParameterDefinitions.Add(new MA.Streaming.OpenData.ParameterDefinition
            {
                Identifier = "vCar:Chassis", Name = "vCar", DataType = MA.Streaming.OpenData.DataType.Float, MaxValue = 400
            });
            broker.Publish(DataSource, "key-1", "", Wrap(configuration, essential: true));

            var periodic = new PeriodicDataPacket
            {
                DataFormat = new SampleDataFormat { ParameterIdentifiers = new ParameterList { ParameterIdentifiers = { "vCar:Chassis" } } },
                StartTime = 1000,
                Interval = 10
            };
            periodic.Columns.Add(DoubleColumn(1.5, 2.5, 3.5));
            broker.Publish(DataSource, "key-1", "Main", Wrap(periodic));

            var row = new RowDataPacket
            {
                DataFormat = new SampleDataFormat { ParameterIdentifiers = new ParameterList { ParameterIdentifiers = { "vCar:Chassis" } } },
                Timestamps = { 2000 }
            };
            row.Rows.Add(new SampleRow { DoubleSamples = new DoubleSampleList { Samples = { new DoubleSample { Value = 7, Status = MA.Streaming.OpenData.DataStatus.Suspect } } } });
            broker.Publish(DataSource, "key-1", "Main", Wrap(row));

            broker.Publish(DataSource, "key-1", "Main", Wrap(new EventPacket
            {
                DataFormat = new EventDataFormat { EventIdentifier = "Lap:Event" },
                Timestamp = 3000,
                RawValues = { 1, 2 }
            }));

            var containers = handler.WaitFor(5);
            module.Stop();

            Assert.True(containers.Count == 5, string.Join(Environment.NewLine, logger.Lines));
            Assert.IsType<SessionStartMessage>(containers[0]);
            Assert.Equal("key-1", containers[0].SessionKey);

            var config = Assert.Single(containers.OfType<IPacketContainer<ConfigurationData>>()).Packet;
            Assert.Equal("config-1", config.ConfigurationId);
            Assert.Equal(MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration.DataType.Float, config.Parameters.Single().DataType);

            var periodicData = Assert.Single(containers.OfType<IPacketContainer<PeriodicData>>());
            Assert.Equal("Main", periodicData.StreamName);
            Assert.Equal(1000UL, periodicData.Packet.StartTime);
            Assert.Equal(10U, periodicData.Packet.Interval);
            Assert.Equal(new[] { "vCar:Chassis" }, periodicData.Packet.ParameterIdentifiers);
            Assert.False(periodicData.Packet.HasDataFormatId);
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, periodicData.Packet.SampleColumns.Single().DoubleSamples.Select(x => x.Value));

            var rowData = Assert.Single(containers.OfType<IPacketContainer<RowData>>()).Packet;
            Assert.Equal(new[] { 2000UL }, rowData.Timestamps);
            Assert.Equal(CoreDataStatus.Suspect, rowData.SampleRows.Single().DoubleSamples.Single().Status);

            var eventData = Assert.Single(containers.OfType<IPacketContainer<EventData>>()).Packet;
            Assert.Equal("Lap:Event", eventData.EventIdentifier);
            Assert.Equal(new[] { 1.0, 2.0 }, eventData.RawValues);
        }

        [Fact]
        public void PacketsArrivingBeforeTheFeederStartsAreHeldAndDeliveredOnStart()
        {
            var (module, broker, logger) = CreateReader();
            module.Initialise();
            module.Start();
            broker.StartSession(DataSource, "key-2", "Run 2", "Session");
            var periodic = new PeriodicDataPacket
            {
                DataFormat = new SampleDataFormat { DataFormatIdentifier = 42 },
                StartTime = 5,
                Interval = 1
            };
            periodic.Columns.Add(DoubleColumn(9));
            broker.Publish(DataSource, "key-2", "Main", Wrap(periodic));
            broker.RegisterParameterFormat(DataSource, 42, new[] { "nEngine:Engine" });

            var handler = new CollectingHandler();
            module.DataFeeder.Start(DataSource, "key-2", handler);
            var containers = handler.WaitFor(2);

            var periodicData = Assert.Single(containers.OfType<IPacketContainer<PeriodicData>>()).Packet;
            Assert.True(periodicData.HasDataFormatId);
            Assert.Equal(42UL, periodicData.DataFormatId);
            Assert.Equal(new[] { "nEngine:Engine" }, module.DataFormatInfoProvider.GetParametersList(DataSource, 42));

            module.DataFeeder.Stop("key-2");
            module.Stop();
            Assert.True(handler.Disposed);
        }

        [Fact]
        public void SessionsWhoseIdentifierDoesNotMatchThePatternAreNotRead()
        {
            var (module, broker, _) = CreateReader("Race*");
            var started = new List<RecorderSessionInfo>();
            module.SessionStateChangeNotifier.SessionStarted += (_, s) => started.Add(s);
            module.Initialise();
            module.Start();

            broker.StartSession(DataSource, "key-3", "Practice 1", "Session");
            broker.StartSession(DataSource, "key-4", "race 1", "Session");
            module.Stop();

            Assert.Equal(new[] { "key-4" }, started.Select(x => x.SessionKey));
        }

        [Fact]
        public void EndOfSessionStopsTheReaderAndClosesTheStreams()
        {
            var (module, broker, _) = CreateReader();
            var handler = new CollectingHandler();
            var stopped = new ManualResetEventSlim();
            module.SessionStateChangeNotifier.SessionStarted += (_, s) => module.DataFeeder.Start(s.DataSource, s.SessionKey, handler);
            module.SessionStateChangeNotifier.SessionStopped += (_, _) => stopped.Set();
            module.Initialise();
            module.Start();

            broker.StartSession(DataSource, "key-5", "Run 5", "Session");
            broker.Publish(DataSource, "key-5", "Main", Wrap(new MarkerPacket { Timestamp = 10, Label = "Out lap" }, essential: true));
            broker.Publish(DataSource, "key-5", "Main", Wrap(new EndOfSessionPacket { DataSource = DataSource, SessionKey = "key-5" }));
            broker.EndSession(DataSource, "key-5");

            Assert.True(stopped.Wait(5000));
            var containers = handler.WaitFor(3);
            module.Stop();

            Assert.Equal("Out lap", Assert.Single(containers.OfType<IPacketContainer<MarkerData>>()).Packet.Label);
            Assert.Single(containers.OfType<SessionEndMessage>());
        }

        [Fact]
        public void StopDisposesTheHandlerTheFeederUsesAfterARepeatStart()
        {
            var (module, _, _) = CreateReader();
            var first = new CollectingHandler();
            module.DataFeeder.Start(DataSource, "key-6", first);
            module.DataFeeder.Start(DataSource, "key-6", new CollectingHandler());
            module.DataFeeder.Stop("key-6");

            Assert.True(first.Disposed);
        }

        [Fact]
        public void PacketsArrivingAfterTheirSessionStoppedGetNoBufferThatIsNeverRun()
        {
            var logger = new TestLogger();
            var leaf = PipelineFactory.CreateSync<IReadOnlyList<IPacketContainer>>("leaf", new MessageBus()).ThenLeaf(new IgnoringLeaf());
            var converter = new RaisingConverter();
            var runner = new StreamApiReaderModulePipelineRunner(leaf, converter, logger);
            runner.Run();

            leaf.Publish(new WritingSessionStarted("key-7"));
            leaf.Publish(new WritingSessionStopped("key-7"));
            converter.Raise(new SessionStartMessage(DataSource, "key-7", "Main"));
            runner.Stop();

            Assert.Single(logger.Lines, x => x.Contains("Created new session buffer for session key-7"));
        }

        private sealed class IgnoringLeaf() : SyncLeafNode<IReadOnlyList<IPacketContainer>>(null)
        {
            public override void Process(IReadOnlyList<IPacketContainer> input)
            {
            }
        }

        private sealed class RaisingConverter : IPacketContainerConverter
        {
            public event EventHandler<IReadOnlyList<IPacketContainer>> PacketContainerReady;

            public void Handle(MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions.IReceivedPacketDto obj)
            {
            }

            public void Raise(IPacketContainer container) => PacketContainerReady?.Invoke(this, new[] { container });
        }
    }
}
