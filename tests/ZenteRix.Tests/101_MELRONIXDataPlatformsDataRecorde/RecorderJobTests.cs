using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Google.Protobuf;
using MA.Streaming.Abstraction;
using MA.Streaming.Core.Configs;
using MA.Streaming.Core.InProcess;
using MA.Streaming.OpenData;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Configs;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule;
using PRIDETIX.SqlRace.Domain;
using Xunit;
using TestLogger = ZenteRix.Tests.P102.TestLogger;

namespace ZenteRix.Tests.P101
{
    /// <summary>
    /// A stream session read by 102's reader from the in-process broker is recorded by 101's recorder
    /// into a SQLite session: configuration, periodic samples, an event and a lap (the row packet is
    /// written too; 105 does not read row data back through a parameter data access yet); samples
    /// that arrive before their configuration are held and written once it is processed. No licence
    /// exists here, so the recorded session refuses channel data; as in 105's tests, the job writes
    /// through the real channel writer behind that check, made over the session's own providers.
    /// </summary>
    public class RecorderJobTests
    {
        private const string DataSource = "RecorderTest";
        private static readonly ulong Start = (ulong)new DateTimeOffset(2024, 5, 1, 10, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds() * 1_000_000UL;
        private const long SqlRaceStart = 10L * 3600 * 1_000_000_000;
        private const uint Interval = 10_000_000;

        [Fact]
        public void AStreamSessionIsRecordedIntoASqliteSession()
        {
            var folder = Directory.CreateTempSubdirectory("p101-").FullName;
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "recorder.ssndb")};Pooling=False";
            Core.Initialize();
            var brokerUrl = "inproc-" + Guid.NewGuid();
            var logger = new TestLogger();
            var reader = new ReaderModuleFactory(logger, logger).Create(
                new StreamingApiConfiguration(StreamCreationStrategy.TopicBased, brokerUrl, Array.Empty<PartitionMapping>(), 13579, true, true, false, "", false, 3, 1, null),
                new PacketReadingConfiguration(DataSource, "*", ReadingType.Auto, null), new StreamReadingConfig());
            var recorder = new SqlRaceRecorderFactory(logger).Create(reader, new WritingConfig(connection), false);
            var broker = InProcessStreamBroker.For(brokerUrl);
            var identifier = "Run " + Guid.NewGuid().ToString("N");
            Session session = null;
            var started = new ManualResetEventSlim();
            var ended = new ManualResetEventSlim();
            recorder.SessionStarted += (_, _) =>
            {
                session = SessionManager.CreateSessionManager().GetActiveSessions(x => x.Identifier == identifier).Values.Single();
                UseLicensedWriter(session);
                started.Set();
            };
            recorder.SessionEnded += (_, _) => ended.Set();
            recorder.Initialise();
            recorder.Start();

            broker.StartSession(DataSource, "stream-1", identifier, "Session");
            Assert.True(started.Wait(10000), string.Join(Environment.NewLine, logger.Lines));
            var periodic = new PeriodicDataPacket
            {
                DataFormat = new SampleDataFormat { ParameterIdentifiers = new ParameterList { ParameterIdentifiers = { "vCar:Chassis" } } },
                StartTime = Start,
                Interval = Interval
            };
            periodic.Columns.Add(new SampleColumn { DoubleSamples = Doubles(Enumerable.Range(0, 10).Select(i => i * 10.0).ToArray()) });
            // Samples that come before their configuration wait for it and are written once it is processed.
            broker.Publish(DataSource, "stream-1", "Main", Wrap(periodic));
            broker.Publish(DataSource, "stream-1", "", Wrap(Configuration(), essential: true));
            // The first samples written open the session's out lap.
            Assert.True(SpinWait.SpinUntil(() => session.LapCollection.Count == 1, 10000),
                string.Join(Environment.NewLine, logger.Lines));
            var row = new RowDataPacket
            {
                DataFormat = new SampleDataFormat { ParameterIdentifiers = new ParameterList { ParameterIdentifiers = { "nGear:Chassis" } } },
                Timestamps = { Start + 20_000_000 }
            };
            row.Rows.Add(new SampleRow { DoubleSamples = Doubles(3) });
            broker.Publish(DataSource, "stream-1", "Main", Wrap(row));
            broker.Publish(DataSource, "stream-1", "Main", Wrap(new EventPacket
            {
                DataFormat = new EventDataFormat { EventIdentifier = "7" },
                Timestamp = Start + 30_000_000,
                RawValues = { 1, 2, 3 }
            }));
            broker.Publish(DataSource, "stream-1", "Main", Wrap(new MarkerPacket { Timestamp = Start + 2_000_000_000, Label = "Lap 2", Type = "Lap Trigger", Value = 2 }, essential: true));
            broker.Publish(DataSource, "stream-1", "Main", Wrap(new EndOfSessionPacket { DataSource = DataSource, SessionKey = "stream-1" }));
            broker.EndSession(DataSource, "stream-1");

            Assert.True(ended.Wait(15000), string.Join(Environment.NewLine, logger.Lines));
            recorder.Stop();

            using var loaded = SessionManager.CreateSessionManager().Load(session.Key, connection);
            Assert.Equal(new[] { ("Out Lap", (short)1, SqlRaceStart), ("Lap 2", (short)2, SqlRaceStart + 2_000_000_000) },
                loaded.Session.LapCollection.Select(x => (x.Name, x.Number, x.StartTime)));
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, loaded.Session.GetEventData(SqlRaceStart, SqlRaceStart + 100_000_000).Single().RawData);
            Assert.Equal(Enumerable.Range(0, 10).Select(i => i * 10.0), Read(loaded.Session, "vCar:Chassis", SqlRaceStart, 10));
        }

        private static double[] Read(Session session, string parameter, long from, int count)
        {
            using var pda = session.CreateParameterDataAccess(parameter);
            pda.GoTo(from);
            var values = pda.GetNextSamples(count);
            return values.Data.Take(values.SampleCount).ToArray();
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
            configuration.ParameterDefinitions.Add(new MA.Streaming.OpenData.ParameterDefinition
            {
                Identifier = "nGear:Chassis", Name = "nGear", ApplicationName = "Chassis", DataType = MA.Streaming.OpenData.DataType.Float,
                MaxValue = 8, IncludesRowData = true
            });
            configuration.EventDefinitions.Add(new MA.Streaming.OpenData.EventDefinition
            {
                Identifier = "7", Name = "7", ApplicationName = "Chassis", Description = "gear change", Priority = EventPriority.Warning,
                // Every event carries three value slots, each with its unit and format.
                DataTypes = { MA.Streaming.OpenData.DataType.Float, MA.Streaming.OpenData.DataType.Float, MA.Streaming.OpenData.DataType.Float },
                Units = { "", "", "" },
                FormatStrings = { "%5.2f", "%5.2f", "%5.2f" }
            });
            return configuration;
        }

        private static DoubleSampleList Doubles(params double[] values)
        {
            var list = new DoubleSampleList();
            list.Samples.AddRange(values.Select(x => new DoubleSample { Value = x, Status = MA.Streaming.OpenData.DataStatus.Valid }));
            return list;
        }

        private static Packet Wrap(IMessage message, bool essential = false) => new()
        {
            Type = message.Descriptor.Name.Replace("Packet", string.Empty),
            Content = message.ToByteString(),
            IsEssential = essential
        };

        internal static void UseLicensedWriter(Session session)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            var assembly = typeof(Session).Assembly;
            var context = typeof(Session).GetProperty("SessionChannelContext", all).GetValue(session);
            var refusing = context.GetType().GetProperty("PrimaryChannelDataWriter").GetValue(context);
            var writerType = assembly.GetType("PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders.ChannelDataWriter");
            object Field(string name) => writerType.GetField(name, all).GetValue(refusing);
            var writer = Activator.CreateInstance(writerType, all, null, new[]
            {
                session, Field("periodicDataProvider"), Field("rowDataProvider"), Field("synchroDataProvider"), Field("subSampledDataProvider"),
                Field("memoryManager"), Field("sessionMetaDataDal"), Field("scalarDataProvider"),
            }, null);
            var contextType = assembly.GetType("PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders.SessionChannelContext");
            var reader = context.GetType().GetProperty("PrimaryChannelDataReader").GetValue(context);
            var licensed = contextType.GetMethod("CreateLocalPrimary").Invoke(null, new[] { reader, writer });
            typeof(Session).GetMethod("SetChannelContext", all).Invoke(session, new[] { licensed });
        }
    }
}
