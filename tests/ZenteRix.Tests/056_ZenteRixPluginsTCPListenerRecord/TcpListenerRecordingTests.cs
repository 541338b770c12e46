using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Concurrency;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Recorders;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Plugins.Recorders.Common.Configuration;
using ZenteRix.Plugins.Recorders.Common.Configuration.File;
using ZenteRix.Plugins.TCPListenerRecorder.Interfaces;
using ZenteRix.Plugins.TCPListenerRecorder.Messages;
using ZenteRix.Plugins.TCPListenerRecorder.Recorder;
using Xunit;
using DataType = ZenteRix.Plugins.Recorders.Common.Configuration.DataType;

namespace ZenteRix.Tests.P056
{
    /// <summary>
    /// A source connects to the TCP listener recorder on 127.0.0.1 and sends a config, a data and a
    /// lap message in the listener's binary protocol: the recorder opens a SQLite session on the
    /// connection, writes the configuration set named by the config message (found in the configured
    /// folders) and the lap, and closes the session when the source goes. No licence exists here, so
    /// the session refuses the channel data, which the processing of a received data message shows.
    /// </summary>
    public class TcpListenerRecordingTests
    {
        /// <summary>
        /// The config set is named Identifier_Version, "Car1_2". The vCar signal is a 16-bit Short
        /// starting at byte 8 and is stored as parameter "vCar:Chassis".
        /// </summary>
        private const string Json = @"{
  ""Configuration"": { ""Identifier"": ""Car1"", ""Version"": ""2"" },
  ""Conversions"": { ""speed"": { ""Type"": ""rational"", ""Coefficients"": [0, 1, 0, 0, 0, 1] } },
  ""ATLASParameters"": { ""Chassis"": { ""Parameters"": {
    ""vCar"": { ""Name"": ""vCar"", ""Description"": ""car speed"", ""Conversion"": ""speed"", ""Units"": ""kph"", ""Format"": ""%5.1f"",
      ""ByteOrder"": ""MsbLast"", ""PhysicalRange"": { ""Min"": 0, ""Max"": 400 }, ""WarningRange"": { ""Min"": 0, ""Max"": 350 },
      ""Signals"": [ { ""SignalName"": ""vCar"", ""DataSource"": ""Periodic"", ""DataType"": ""Short"", ""Frequency"": 100,
                      ""NumBits"": 16, ""StartByte"": 8, ""StartBit"": 0 } ] } } } }
}";

        private readonly ILogger logger = new Logger(nameof(TcpListenerRecordingTests));

        [Fact]
        public void TheRecorderWritesTheReceivedConfigAndLapIntoASqliteSession()
        {
            Core.Initialize();
            var folder = Directory.CreateTempSubdirectory("p056-").FullName;
            File.WriteAllText(Path.Combine(folder, "Car1.json"), Json);
            // 019's folder search joins folder and file with a backslash; on Linux that names a file
            // beside the folder.
            File.WriteAllText(folder + "\\Car1.json", Json);
            var database = Path.Combine(folder, "tcp.ssndb");
            var configuration = new ConfigurationService(Path.Combine(folder, "settings.xml"));
            // The recorder looks up the config message's file in this folder list.
            configuration.WriteValue(Api.Properties.Resources.SettingsSubCategoryRecorders, Api.Properties.Resources.SettingFolders,
                PresentationResources.ConfigurationFolders, folder);
            var dependencies = new RecorderBaseDependencies(new Schedulers(), new RecorderConfigurationService(), new SignalBus());
            using var recorder = new TCPListenerRecorder(logger, dependencies, new SystemEnvironmentInfoProvider(), configuration);
            var port = FreePort();
            recorder.Initialise();
            Assert.True(SpinWait.SpinUntil(() => recorder.IsInitialised, 10_000));

            recorder.SetSettings(new Dictionary<string, string>
            {
                ["Name"] = "TCP", ["DbEngine"] = "SQLite", ["DataSource"] = database,
                ["IPAddress"] = "127.0.0.1", ["Port"] = port.ToString(), ["AutoRecordEnabled"] = "true",
            });
            // Auto-record alone does not start recording; a source must connect first.
            Assert.Equal(RecorderState.Idle, recorder.RecorderState);

            using (var source = new TcpClient())
            {
                source.Connect(IPAddress.Loopback, port);
                // With AutoRecordEnabled, the connection itself starts the recording.
                Assert.True(SpinWait.SpinUntil(() => recorder.IsRecording, 10_000));
                SendConfigDataAndLap(source.GetStream());
                // The data goes to the processing task; the licence refusal ends that task.
                Thread.Sleep(500);
            }

            // The connection notices the closed source after its 5 s silence.
            Assert.True(SpinWait.SpinUntil(() => recorder.RecorderState == RecorderState.Idle, 20_000));
            // Pooling=False keeps no pooled connection holding the SQLite file after the load.
            using var loaded = SessionManager.CreateSessionManager().Load(recorder.SessionKey, $"DbEngine=SQLite;Data Source={database};Pooling=False");
            Assert.Equal("Out lap", Assert.Single(loaded.Session.LapCollection).Name);
            Assert.NotNull(loaded.Session.GetParameter("vCar:Chassis"));
            // SR_PendingPackets is one of the recorder's own status channels, written beside the
            // configured ones.
            Assert.NotNull(loaded.Session.GetParameter("SR_PendingPackets"));
            recorder.AutoRecordEnabled = false;
        }

        [Fact]
        public void WithoutALicenceTheReceivedDataIsRefused()
        {
            var handler = Receive();
            // Builds by hand the session and config set that the recorder builds on a connection.
            var (_, processData, layouts, _) = StartRecording(handler);
            processData.AddDataMessage(handler.Data.DataArray);
            // Recording is switched on only after the data is queued, so the processing task finds
            // it at once.
            processData.IsRecording = true;

            var processing = Task.Run(() => processData.AddDataToChannels(layouts, CancellationToken.None));

            // Task.Wait wraps the failure in an AggregateException; its inner exception must be
            // the licence refusal.
            Assert.IsType<AuthenticationException>(Assert.ThrowsAny<Exception>(() => processing.Wait(10_000)).InnerException);
        }

        [Fact]
        public void AfterAConnectionThatFailedToStartTheServerAcceptsTheNextSource()
        {
            var port = FreePort();
            using var server = new TCPListenerServer(new ServerProtocol(), new Collector(), IPAddress.Loopback, port, logger, new SignalBus());
            var connections = 0;
            // The first connection fails as the recorder's session start does when its database is unreachable.
            server.NewClientConnected += (s, e) =>
            {
                // The handler runs on the server's threads, so the count is incremented
                // atomically.
                if (Interlocked.Increment(ref connections) == 1)
                {
                    throw new InvalidOperationException("no session");
                }
            };

            using var first = new TcpClient();
            first.Connect(IPAddress.Loopback, port);
            Assert.True(SpinWait.SpinUntil(() => connections == 1, 10_000));
            using var second = new TcpClient();
            second.Connect(IPAddress.Loopback, port);

            // The second source still reaches the handler, so the exception from the first
            // connection did not end the accept loop.
            Assert.True(SpinWait.SpinUntil(() => connections == 2, 10_000));
        }

        private (string connection, ProcessData processData, List<ChannelDataInfo> layouts, string configSetName) StartRecording(Collector handler)
        {
            Core.Initialize();
            var folder = Directory.CreateTempSubdirectory("p056-").FullName;
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "tcp.ssndb")};Pooling=False";
            var processData = new ProcessData(logger);
            processData.CreateSession(connection, "TCP run");

            // The config message names the JSON file of the recorder's configuration folder.
            var file = Path.Combine(folder, handler.Config.ConfigIdentifier.Trim() + ".json");
            File.WriteAllText(file, Json);
            var configuration = new ConfigurationParser(logger).LoadConfiguration(file);
            var configSetName = configuration.Configuration.Identifier + "_" + configuration.Configuration.Version;
            var layouts = new List<ChannelDataInfo>();
            var process = new ConfigurationProcess(connection, configSetName, layouts, new List<string>());
            // The recorder's own status channels are added next to the configured parameters.
            process.AddConfigurationIntoDatabase(configuration, new[]
            {
                new ChannelDefinition("SR_PendingPackets", "PendingPackets", "Pending packets in queue", DataType.Int),
                new ChannelDefinition("SR_PeriodicTimestampErrorCount", "PeriodicTimestampErrorCount", "Periodic Timestamp Error Count", DataType.Int),
                new ChannelDefinition("SR_Timestamp", "Timestamp", "Timestamp of received data", DataType.LLong),
            });
            processData.UseConfigSet(configSetName);
            // Lets the data processing map each channel to the parameter ids written by the
            // configuration process.
            processData.ChannelToParamIdForSessionIdentifier = process.ChannelToParamIdForSessionIdentifier;
            return (connection, processData, layouts, configSetName);
        }

        private Collector Receive()
        {
            // Port 0 lets the system choose a free port, read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using var source = new TcpClient();
                source.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                // The connection already waits in the backlog, so the accept returns at once.
                using var accepted = listener.AcceptTcpClient();
                var handler = new Collector();
                using var connection = new ClientConnection(new ServerProtocol(), handler, accepted, logger);

                SendConfigDataAndLap(source.GetStream());
                // The lap is sent last, so once it is received the config and data messages have
                // already been handled.
                Assert.True(handler.LapReceived.Wait(10_000));
                return handler;
            }
            finally
            {
                listener.Stop();
            }
        }

        private static void SendConfigDataAndLap(Stream stream)
        {
            // Message type 150 is the config: an 8-byte double timestamp, then the name padded
            // with spaces and ended by a NUL.
            Send(stream, 150, Timestamp(1.0).Concat(Encoding.ASCII.GetBytes(" Car1 \0")).ToArray());
            // The 16-bit value follows the 8-byte timestamp, at byte 8 where the JSON's vCar
            // signal starts.
            Send(stream, 151, Timestamp(1.5).Concat(BitConverter.GetBytes((short)10)).ToArray());
            var lap = new MemoryStream();
            using (var writer = new BinaryWriter(lap))
            {
                // BinaryWriter writes byte arrays raw, without a length prefix, unlike
                // Write(string).
                writer.Write(Timestamp(1.5));
                writer.Write((short)1);
                writer.Write((byte)2);
                // 7 equals the byte count of "Out lap", which follows.
                writer.Write(7);
                writer.Write(Encoding.ASCII.GetBytes("Out lap"));
                writer.Write(true);
            }

            Send(stream, 152, lap.ToArray());
        }

        internal static int FreePort()
        {
            // The port is free only at the moment of the probe, so another process may take it
            // before the test binds it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static byte[] Timestamp(double seconds) => BitConverter.GetBytes(seconds);

        private static void Send(Stream stream, short type, byte[] body)
        {
            // The header is 2 + 2 + 4 = 8 bytes, and the length field counts it, so it is body +
            // 8. BitConverter uses the machine's byte order.
            var header = BitConverter.GetBytes(type).Concat(BitConverter.GetBytes((ushort)2)).Concat(BitConverter.GetBytes((uint)(body.Length + 8)));
            var message = header.Concat(body).ToArray();
            stream.Write(message, 0, message.Length);
        }

        internal sealed class Schedulers : ISchedulerProvider
        {
            /// <summary>
            /// No UI dispatcher runs in tests, so dispatcher work runs inline on the calling
            /// thread.
            /// </summary>
            public IScheduler Dispatcher => CurrentThreadScheduler.Instance;

            public IScheduler BackgroundDispatcher => TaskPoolScheduler.Default;

            public IScheduler NewThread => NewThreadScheduler.Default;

            public IScheduler TaskPool => TaskPoolScheduler.Default;

            public IScheduler Default => DefaultScheduler.Instance;
        }

        /// <summary>
        /// Keeps the last message of each kind. LapReceived is set on the lap, the last message
        /// sent.
        /// </summary>
        private sealed class Collector : IMessageHandler
        {
            public ManualResetEventSlim LapReceived { get; } = new ManualResetEventSlim();

            public ConfigMessage Config { get; private set; }

            public DataMessage Data { get; private set; }

            public LapMessage Lap { get; private set; }

            public void ProcessConfigMessage(ConfigMessage msg, EndPoint client) => Config = msg;

            public void ProcessDataMessage(DataMessage msg, EndPoint client) => Data = msg;

            public void ProcessLapMessage(LapMessage msg, EndPoint client)
            {
                Lap = msg;
                LapReceived.Set();
            }
        }
    }
}
