using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Autofac;
using PRIDETIX.SqlRace.Domain;
using Xunit;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Platform.Properties;
using ZenteRix.Plugins.TCPListenerRecorder.Recorder;
using ZenteRix.Tests.ClientPlatform;

namespace ZenteRix.Tests.P056
{
    /// <summary>
    /// A TCP listener recorder records while a source is connected; on a disk below the low-space threshold the
    /// program asks whether to stop, and Yes (the question's action) ends the recording.
    /// </summary>
    public class TcpListenerLowDiskSpaceTests
    {
        [Fact]
        public void YesToTheLowDiskSpaceQuestionStopsTheRecording()
        {
            Core.Initialize();
            var folder = Directory.CreateTempSubdirectory("p056-").FullName;
            using var container = RecordersServiceTests.BuildContainer(Path.Combine(folder, "user.config"));
            var configuration = container.Resolve<IConfigurationService>();
            // A threshold of int.MaxValue makes any disk count as low, so the question comes on
            // the first poll.
            configuration.WriteValue(PlatformResources.SettingsCategoryRecorders, PlatformResources.SettingsSubCategoryRecording, PlatformResources.RecorderConfigLowDiskSpaceThresholdSettingName, int.MaxValue);
            // Polling frequency 1 keeps the wait for the first low-space signal short.
            configuration.WriteValue(PlatformResources.SettingsCategoryRecorders, PlatformResources.SettingsSubCategoryRecording, PlatformResources.RecorderConfigLowDiskSpacePollingFrequencySettingName, 1);
            var recordersService = container.Resolve<IRecordersService>();
            recordersService.Register<TCPListenerRecorder>(TCPListenerRecorder.UniqueId, "TCP");
            var asked = new List<RecorderLowDiskSpaceData>();
            // The signal arrives on another thread, so the list is locked on both sides.
            container.Resolve<ISignalBus>().Subscribe<RecorderLowDiskSpace>(s => { lock (asked) asked.Add(s.Data); });
            var port = TcpListenerRecordingTests.FreePort();
            using var recorder = (TCPListenerRecorder)recordersService.CreateRecorder(TCPListenerRecorder.UniqueId);
            recorder.Initialise();
            Assert.True(SpinWait.SpinUntil(() => recorder.IsInitialised, 10_000));
            recorder.SetSettings(new Dictionary<string, string>
            {
                ["Name"] = "TCP", ["DbEngine"] = "SQLite", ["DataSource"] = Path.Combine(folder, "tcp.ssndb"),
                ["IPAddress"] = "127.0.0.1", ["Port"] = port.ToString(), ["AutoRecordEnabled"] = "true",
            });

            using var source = new TcpClient();
            source.Connect(IPAddress.Loopback, port);
            Assert.True(SpinWait.SpinUntil(() => recorder.IsRecording, 10_000));
            // Exactly one question must be asked while the recording runs.
            Assert.True(SpinWait.SpinUntil(() => { lock (asked) return asked.Count == 1; }, 10_000));

            // Invoking the question's action is the Yes answer.
            asked[0].LowDiskSpaceAction();

            // Checked at once, with no waiting, so the action must stop the recording before it
            // returns.
            Assert.False(recorder.IsRecording);
        }
    }
}
