using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.TelraVex;
using ZenteRix.Plugins.TelraVex.Configuration;
using ZenteRix.Plugins.TelraVex.Properties;
using ZenteRix.Plugins.TelraVex.Recorder;
using ZenteRix.Plugins.TelraVex.Server;
using Xunit;

namespace ZenteRix.Tests.P035
{
    /// <summary>
    /// The "File Telemetry" server replays a historic folder of JSON message files: each file is an
    /// array of messages, those of the recorded car are queued, and the ELBETIA session writes them
    /// into a SQLite session: the first telemetric message opens the out lap, start/finish and pit
    /// crossings add laps, and values land in the channels of the base configuration file and of
    /// the session and heartbeat groups. No licence exists here, so the test gives the session a
    /// writer that takes channel data.
    /// </summary>
    public class HistoricFolderRecordingTests
    {
        private const string BaseConfiguration = @"{
  ""Configuration"": { ""Identifier"": ""ELBETIA"", ""Version"": ""1"" },
  ""Conversions"": { ""speed"": { ""Type"": ""rational"", ""Coefficients"": [0, 1, 0, 0, 0, 1] } },
  ""ATLASParameters"": { ""Car"": { ""Parameters"": {
    ""Speed"": { ""Name"": ""Speed"", ""Description"": ""car speed"", ""Conversion"": ""speed"", ""Units"": ""mph"", ""Format"": ""%5.1f"",
      ""ByteOrder"": ""MsbFirst"", ""PhysicalRange"": { ""Min"": 0, ""Max"": 250 }, ""WarningRange"": { ""Min"": 0, ""Max"": 250 },
      ""Signals"": [ { ""SignalName"": ""Speed"", ""DataSource"": ""Periodic"", ""DataType"": ""Double"", ""Frequency"": 1,
                      ""NumBits"": 64, ""StartByte"": 0, ""StartBit"": 0 } ] } } } }
}";

        // 10:00:00 and 10:01:30 in nanoseconds since midnight; the line crossings give their time of day.
        private const string Messages = @"[
  { ""msgType_t"": ""telemetric"", ""carId_t"": 7, ""time_t"": 36000000000000, ""name_t"": ""Speed"",
    ""info_t"": { ""seriesId_t"": 1, ""runType_t"": 3, ""raceId_t"": 12, ""runId_t"": 2 }, ""value_t"": { ""type_t"": ""Value"", ""value"": 150.5 } },
  { ""msgType_t"": ""telemetric"", ""carId_t"": 9, ""time_t"": 36000000000000, ""name_t"": ""Speed"",
    ""info_t"": { ""seriesId_t"": 1, ""runType_t"": 3, ""raceId_t"": 12, ""runId_t"": 2 }, ""value_t"": { ""type_t"": ""Value"", ""value"": 99 } },
  { ""msgType_t"": ""timing"", ""name_t"": ""linecrossing"", ""carId_t"": 7,
    ""info_t"": { ""seriesId_t"": 1, ""runType_t"": 3, ""raceId_t"": 12, ""runId_t"": 2 },
    ""value_t"": { ""lap"": 1, ""leaderLap"": 1, ""flag"": 1, ""timeOfDay"": ""2026-05-01 10:01:00.500"", ""loop"": { ""startFinish"": true } } },
  { ""msgType_t"": ""telemetric"", ""carId_t"": 7, ""time_t"": 36090000000000, ""name_t"": ""Speed"",
    ""info_t"": { ""seriesId_t"": 1, ""runType_t"": 3, ""raceId_t"": 12, ""runId_t"": 2 }, ""value_t"": { ""type_t"": ""Value"", ""value"": 160 } },
  { ""msgType_t"": ""timing"", ""name_t"": ""linecrossing"", ""carId_t"": 7,
    ""info_t"": { ""seriesId_t"": 1, ""runType_t"": 3, ""raceId_t"": 12, ""runId_t"": 2 },
    ""value_t"": { ""lap"": 2, ""leaderLap"": 2, ""flag"": 1, ""timeOfDay"": ""2026-05-01 10:02:00"", ""loop"": { ""pitFirst"": true } } }
]";

        [Fact]
        public void AHistoricFolderOfJsonMessagesBecomesLapsAndChannelData()
        {
            Core.Initialize();
            var logger = new Logger(nameof(HistoricFolderRecordingTests));
            var folder = Directory.CreateTempSubdirectory("p035-").FullName;
            var raceData = Directory.CreateDirectory(Path.Combine(folder, "race_data")).FullName;
            File.WriteAllText(Path.Combine(raceData, "car7.json"), Messages);
            // The base configuration is looked for at "<current folder>\RecorderConfiguration\ELBETIA_Cfg.json";
            // on Linux that names a file beside the current folder.
            File.WriteAllText(Directory.GetCurrentDirectory() + "\\RecorderConfiguration\\ELBETIA_Cfg.json", BaseConfiguration);
            var configuration = new ConfigurationService(Path.Combine(folder, "settings.xml"));
            configuration.WriteValue(Resources.RecordersConfigurationCategory, Resources.RecorderName, Resources.SessionCloseTimeoutSetting, 60);
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "elbetia.ssndb")};Pooling=False";
            var schedulers = new P056.TcpListenerRecordingTests.Schedulers();

            var queue = new RecorderQueue(7);
            var session = new ElbetiaSession(logger, schedulers, configuration);
            session.CreateSession(queue, connection, "Replay");
            var recorderSession = typeof(ElbetiaSession).GetField("recorderSession", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(session);
            var clientSession = (IClientSession)recorderSession.GetType().GetField("clientSession", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(recorderSession);
            P101.RecorderJobTests.UseLicensedWriter(clientSession.Session);
            session.CreateConfiguration();
            Assert.True(session.ConfigurationProcessed);

            var server = new ServerConnection(logger, 1, schedulers, raceData);
            server.Connect();
            Assert.True(server.Connected);
            server.Subscribe(queue);
            Assert.True(SpinWait.SpinUntil(() => clientSession.Session.LapCollection.Count == 3, 10_000));
            server.Unsubscribe(queue.SessionKey);
            session.CloseSession();

            using var loaded = SessionManager.CreateSessionManager().Load(queue.SessionKey, connection);
            // Entering the pits makes the lap begun at the start/finish line the in lap.
            Assert.Equal(new[] { "Out Lap", "In Lap", "Pit Lane" }, loaded.Session.LapCollection.Select(x => x.Name));
            Assert.Equal(new[] { 36000L, 36060L, 36120L }, loaded.Session.LapCollection.Select(x => x.StartTime / 1_000_000_000));
            using var speed = loaded.Session.CreateParameterDataAccess("Speed:Car");
            speed.GoTo(36000L * 1_000_000_000);
            var samples = speed.GetNextSamples(2);
            Assert.Equal(new[] { 150.5, 160 }, samples.Data.Take(samples.SampleCount));
        }

        [Fact]
        public void AutoRecordStateChangesCarryTheStateTheyLeave()
        {
            var folder = Directory.CreateTempSubdirectory("p035-").FullName;
            var bus = new SignalBus();
            var changes = new List<(RecorderState, RecorderState)>();
            bus.Subscribe<RecorderStateChanged>(s => changes.Add((s.PreviousRecorderState, s.RecorderState)));
            var store = new ELBETIAServerConnectionStore(null, P027.FunctionEditorControllerTests.Fake<IAtlasEnvironmentInfoProvider>.Create(("MyDocumentsAtlasRootFolder", folder)));
            var recorder = new TelraVex(new Logger(nameof(HistoricFolderRecordingTests)), new ELBETIAConnectionPersistenceService(store),
                new RecorderBaseDependencies(new P056.TcpListenerRecordingTests.Schedulers(), null, bus), new ConfigurationService(Path.Combine(folder, "settings.xml")));

            recorder.Server = "Track";
            recorder.AutoRecordEnabled = true;
            recorder.AutoRecordEnabled = false;

            Assert.Equal(new[] { (RecorderState.NotInitialised, RecorderState.RecordingDisconnected), (RecorderState.RecordingDisconnected, RecorderState.Idle) }, changes);
        }
    }
}
