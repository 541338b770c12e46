using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace;
using MELRONIX.DataPlatforms.USB.Logger.Recorder;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.Common.Helpers;
using UsbLoggerRecorder = ZenteRix.Plugins.USBLoggerRecorder.Recorder.UsbLoggerRecorder;
using Xunit;
using Resources = ZenteRix.Plugins.USBLoggerRecorder.Properties.Resources;

namespace ZenteRix.Tests.P005
{
    /// <summary>
    /// The plug-in's recorder lists the .BIN files of its folder and records the ticked one through
    /// 083's recorder module into a SQLite session named after the file, then goes idle.
    /// </summary>
    public class UsbLoggerRecordingTests
    {
        [Fact]
        public void TheSelectedBinFileIsRecordedIntoASessionOfItsName()
        {
            Core.Initialize();
            var folder = Directory.CreateTempSubdirectory("p005-").FullName;
            var database = Path.Combine(folder, "usb.ssndb");
            // One frame (version 1) of one empty quad: the session holds no data.
            File.WriteAllBytes(Path.Combine(folder, "log1.BIN"), [0, 1, 0, 0, 0, 1, .. new byte[142]]);
            var logger = new SecuILoggerToAtlasILogger(new Logger(nameof(UsbLoggerRecordingTests)));
            var dependencies = new RecorderBaseDependencies(new P056.TcpListenerRecordingTests.Schedulers(), new RecorderConfigurationService(), new SignalBus());
            var factory = new UsbLoggerRecorderFactory(logger, new SqlRaceRecorderFactory(logger), new ProcessingServiceBuilder(), new ProgressUpdater(logger));
            using var recorder = new UsbLoggerRecorder(logger, dependencies, factory, new P056.TcpListenerRecordingTests.Schedulers(), new LegacySettings(folder),
                new FileSystemProvider(), null, null);
            recorder.Initialise();
            // Initialisation completes asynchronously. The settings are applied only after it has
            // finished, with up to 10 s allowed.
            Assert.True(SpinWait.SpinUntil(() => recorder.IsInitialised, 10_000));
            // DataSource points at the temporary database, which is where the session must end up
            // for the load below.
            recorder.SetSettings(new Dictionary<string, string>
            {
                [Resources.UsbLoggerBinFilePathSetting] = folder, [Resources.SessionIdentifierSetting] = "Run",
                ["DbEngine"] = "SQLite", ["DataSource"] = database,
            });
            recorder.RefreshUsbLogBinFilesList();
            // Exactly one .BIN file must be listed. Ticking it is the only thing that selects what
            // gets recorded.
            Assert.Single(recorder.UsbLogBinFileInfos).IsSelected = true;

            recorder.StartRecording();

            // The recording also runs asynchronously. It is over once a session key exists and the
            // recorder is idle again, with up to 30 s allowed.
            Assert.True(SpinWait.SpinUntil(() => recorder.SessionKey != SessionKey.Empty && recorder.IsIdle, 30_000));
            using var loaded = SessionManager.CreateSessionManager().Load(recorder.SessionKey, $"DbEngine=SQLite;Data Source={database};Pooling=False");
            // The identifier carries the file name without its extension.
            Assert.Contains("log1", loaded.Session.Identifier);
        }

        /// <summary>
        /// Every setting read answers with the folder, whatever key is asked for, and writes are
        /// dropped.
        /// </summary>
        private sealed class LegacySettings(string folder) : ILegacyConfigurationService
        {
            public IDictionary<string, IEnumerable<ILegacySetting>> GetAllSettings() => new Dictionary<string, IEnumerable<ILegacySetting>>();

            public void WriteValue(string subKey, string registryKey, string registryValue)
            {
            }

            public void GetValue(string subKey, string registryKey, out string value) => value = folder;
        }
    }
}
