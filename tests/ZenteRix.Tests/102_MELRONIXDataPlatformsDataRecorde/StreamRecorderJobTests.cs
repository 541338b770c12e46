using System;
using System.IO;
using System.Linq;
using System.Threading;
using Google.Protobuf;
using MA.Streaming.Abstraction;
using MA.Streaming.Core.Configs;
using MA.Streaming.Core.InProcess;
using MA.Streaming.OpenData;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using SqlRaceConfiguration = MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.SqlRaceConfiguration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Configs;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule;
using PRIDETIX.SqlRace.Domain;
using Xunit;

namespace ZenteRix.Tests.P102
{
    /// <summary>
    /// The stream recorder hands the reader's converted packets to 101's pipeline recorder, which
    /// writes them into a SQLite session through its shared writing pipeline. No licence exists here,
    /// so, as in P101's recorder test, the session writes channel data through the real channel writer
    /// behind that check.
    /// </summary>
    public class StreamRecorderJobTests
    {
        private const string DataSource = "StreamRecorderTest";
        private static readonly ulong Start = (ulong)new DateTimeOffset(2024, 5, 1, 10, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds() * 1_000_000UL;
        private const long SqlRaceStart = 10L * 3600 * 1_000_000_000;

        [Fact]
        public void PacketsPublishedToTheBrokerAreWrittenIntoASession()
        {
            var folder = Directory.CreateTempSubdirectory("p102-").FullName;
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "stream.ssndb")};Pooling=False";
            Core.Initialize();
            var brokerUrl = "inproc-" + Guid.NewGuid();
            var logger = new TestLogger();
            var reader = new ReaderModuleFactory(logger, logger).Create(
                new StreamingApiConfiguration(StreamCreationStrategy.TopicBased, brokerUrl, Array.Empty<PartitionMapping>(), 13579, true, true, false, "", false, 3, 1, null),
                new PacketReadingConfiguration(DataSource, "*", ReadingType.Auto, null), new StreamReadingConfig());
            var recorder = new SqlRacePipelineRecorder(logger, reader, new SqlRaceConfiguration(connection), new WritingConfig(connection));
            var streamRecorder = new StreamRecorderFactory(logger).Create(reader, recorder);
            var broker = InProcessStreamBroker.For(brokerUrl);
            var identifier = "Run " + Guid.NewGuid().ToString("N");
            Session session = null;
            var started = new ManualResetEventSlim();
            var ended = new ManualResetEventSlim();
            recorder.SessionStarted += (_, _) =>
            {
                session = SessionManager.CreateSessionManager().GetActiveSessions(x => x.Identifier == identifier).Values.Single();
                P101.RecorderJobTests.UseLicensedWriter(session);
                started.Set();
            };
            recorder.SessionEnded += (_, _) => ended.Set();
            recorder.Initialise();
            recorder.Start();
            streamRecorder.Start();
            reader.Initialise();
            reader.Start();

            broker.StartSession(DataSource, "stream-1", identifier, "Session");
            Assert.True(started.Wait(10000), string.Join(Environment.NewLine, logger.Lines));
            Assert.Equal("stream-1", recorder.CurrentSessionKey);
            var periodic = new PeriodicDataPacket
            {
                DataFormat = new SampleDataFormat { ParameterIdentifiers = new ParameterList { ParameterIdentifiers = { "vCar:Chassis" } } },
                StartTime = Start,
                Interval = 10_000_000
            };
            var samples = new DoubleSampleList();
            samples.Samples.AddRange(Enumerable.Range(0, 5).Select(i => new DoubleSample { Value = i * 2.5, Status = MA.Streaming.OpenData.DataStatus.Valid }));
            periodic.Columns.Add(new SampleColumn { DoubleSamples = samples });
            // The samples come before their configuration: they wait for it.
            broker.Publish(DataSource, "stream-1", "Main", Wrap(periodic));
            broker.Publish(DataSource, "stream-1", "", Wrap(Configuration(), essential: true));
            broker.Publish(DataSource, "stream-1", "Main", Wrap(new EndOfSessionPacket { DataSource = DataSource, SessionKey = "stream-1" }));
            broker.EndSession(DataSource, "stream-1");

            Assert.True(ended.Wait(15000), string.Join(Environment.NewLine, logger.Lines));
            streamRecorder.Stop();
            recorder.Stop();
            reader.Stop();

            using var loaded = SessionManager.CreateSessionManager().Load(session.Key, connection);
            Assert.Equal(identifier, loaded.Session.Identifier);
            Assert.Equal(new[] { "Out Lap" }, loaded.Session.LapCollection.Select(x => x.Name));
            using var pda = loaded.Session.CreateParameterDataAccess("vCar:Chassis");
            pda.GoTo(SqlRaceStart);
            var values = pda.GetNextSamples(5);
            Assert.Equal(Enumerable.Range(0, 5).Select(i => i * 2.5), values.Data.Take(values.SampleCount));
        }

        private static ConfigurationPacket Configuration()
        {
            var configuration = new ConfigurationPacket { ConfigId = "config-" + Guid.NewGuid().ToString("N") };
            configuration.GroupDefinitions.Add(new MA.Streaming.OpenData.GroupDefinition { Identifier = "Chassis", Name = "Chassis", ApplicationName = "Chassis" });
            configuration.ParameterDefinitions.Add(new MA.Streaming.OpenData.ParameterDefinition
            {
                Identifier = "vCar:Chassis", Name = "vCar", ApplicationName = "Chassis", DataType = MA.Streaming.OpenData.DataType.Float,
                MaxValue = 400, Frequencies = { 100 }
            });
            return configuration;
        }

        private static Packet Wrap(IMessage message, bool essential = false) => new()
        {
            Type = message.Descriptor.Name.Replace("Packet", string.Empty),
            Content = message.ToByteString(),
            IsEssential = essential
        };
    }
}
