using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CommandLine;
using Xunit;
using ZenteRix.Diagnostics;
using ZenteRix.WatchdogHost;
using ZenteRix.WatchdogHost.Services;

namespace ZenteRix.Tests.P009
{
    // 009 is a WPF program; its options and its view model touch no WPF type, so they run here.
    public class WatchdogHostTests
    {
        [Fact]
        public void CommandLine_ParsesAutoCloseAndPort_DefaultsToTheWatchdogPort_RejectsUnknownOption()
        {
            CommandLineArguments parsed = null;
            // -a is the short form of the auto-close option.
            Parser.Default.ParseArguments<CommandLineArguments>(new[] { "-a", "--port", "1234" })
                .WithParsed(args => parsed = args);
            Assert.True(parsed.AutoClose);
            Assert.Equal(1234, parsed.TcpPort);

            // Without options the port is the one the watched program connects to.
            Parser.Default.ParseArguments<CommandLineArguments>(Array.Empty<string>())
                .WithParsed(args => parsed = args);
            Assert.False(parsed.AutoClose);
            Assert.Equal(Watchdog.DefaultTcpPort, parsed.TcpPort);

            var failed = false;
            // Parser.Default also prints the error and help text to the console.
            Parser.Default.ParseArguments<CommandLineArguments>(new[] { "--bogus" })
                .WithNotParsed(errors => failed = true);
            Assert.True(failed);
        }

        [Fact]
        public void Faulted_WithCrashReportDirectory_SavesReportAndKeepsOnlyTheNewestReports()
        {
            var directory = Path.Combine(Path.GetTempPath(), "P009_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                // Three older reports; the oldest also has its unpacked folder beside it.
                for (var i = 1; i <= 3; i++)
                {
                    // Names and write times increase together: report 1 is the oldest at ten days
                    // less one, and report 3 the newest at seven days old.
                    var path = Path.Combine(directory, $"CrashReport_2020000{i}.zip");
                    File.WriteAllText(path, "old");
                    File.SetLastWriteTime(path, DateTime.Now.AddDays(-10 + i));
                }
                Directory.CreateDirectory(Path.Combine(directory, "CrashReport_20200001"));

                // With a limit of 2, saving the new report leaves only report 3 and the new one.
                // Reports 1 and 2 and the folder of report 1 are removed.
                var process = new FakeOtherProcess { State = OtherProcessState.Faulted, CrashReportDirectory = directory, CrashReportLimit = 2 };
                var viewModel = new MainWindowViewModel();
                viewModel.OnOtherProcessStateChanged(process);

                Assert.True(viewModel.IsVisible);
                Assert.True(viewModel.IsRedWarningVisible);
                // No manual save is offered while the automatic report is the one kept.
                Assert.False(viewModel.CanSaveReport);
                Assert.Contains(directory, viewModel.ErrorMessage);

                // A restart waits for the automatic report before relaunching.
                viewModel.OnRestartOtherProcess();
                // The report files are checked only after the restart call, so the automatic
                // report has to be written before it returns.
                Assert.True(process.Restarted);

                // reports[1] is the new report, because its name sorts after the older ones.
                var reports = Directory.GetFiles(directory, "CrashReport*zip").Select(Path.GetFileName).OrderBy(n => n).ToList();
                Assert.Equal(2, reports.Count);
                Assert.Equal("CrashReport_20200003.zip", reports[0]);
                Assert.False(Directory.Exists(Path.Combine(directory, "CrashReport_20200001")));
                using (var zip = ZipFile.OpenRead(Path.Combine(directory, reports[1])))
                using (var reader = new StreamReader(zip.GetEntry("CrashReport.txt").Open()))
                {
                    // The report text is whatever GenerateReport returned.
                    Assert.Equal("report of the faulted process", reader.ReadToEnd());
                }

                // While the automatic report is the one kept, a listener's save is refused.
                var listenerPath = Path.Combine(directory, "listener.zip");
                // A refused save must not leave a file behind.
                Assert.False(viewModel.OnSaveReport(listenerPath, includeCrashDump: true, forceOverwrite: true));
                Assert.False(File.Exists(listenerPath));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void Killed_TheExitedProcessOffersSaveReport()
        {
            var viewModel = new MainWindowViewModel();
            var process = new FakeOtherProcess { State = OtherProcessState.Running };
            // This is wired like the host, so the kill below reports back to the view model.
            process.StateChanged = viewModel.OnOtherProcessStateChanged;
            viewModel.OnOtherProcessStateChanged(process);
            Assert.True(viewModel.CanKill);

            viewModel.OnKillOtherProcess();

            Assert.False(viewModel.CanKill);
            // A process that exited, unlike a faulted one with a report folder, offers a manual
            // save.
            Assert.True(viewModel.CanSaveReport);
            // The message names the process by HostName.
            Assert.Equal(string.Format(ZenteRix.WatchdogHost.Properties.Resources.ExitedMessage, "Host"), viewModel.ErrorMessage);
            var path = Path.Combine(Path.GetTempPath(), "P009_" + Guid.NewGuid().ToString("N") + ".zip");
            try
            {
                Assert.True(viewModel.OnSaveReport(path, includeCrashDump: false, forceOverwrite: true));
                Assert.True(File.Exists(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        private sealed class FakeOtherProcess : IOtherProcess
        {
            /// <summary>
            /// The watchdog host's report of a state change (to the window's view model).
            /// </summary>
            public Action<IOtherProcess> StateChanged { get; set; }

            public bool Restarted { get; private set; }

            public string CrashDumpPath { get; set; }

            public string CrashReportDirectory { get; set; }

            public int CrashReportLimit { get; set; }

            public DateTime? EndTime => DateTime.Now;

            public string HostName => "Host";

            public string LogsDirectory => null;

            public string Path => null;

            public Process Process => null;

            public string RecorderLogsDirectory => null;

            public DateTime StartTime => DateTime.Now;

            public OtherProcessState State { get; set; }

            public string WerDumpsDirectory { get; set; }

            /// <summary>
            /// Members the view model must not call throw, so an unexpected call fails the test.
            /// </summary>
            public void Disconnect(string crashDumpPath, string exceptionMessage) => throw new InvalidOperationException();

            public void GcCollect() => throw new InvalidOperationException();

            public string GenerateReport() => "report of the faulted process";

            // As the watched process's monitoring ends when it is killed: it reports the process exited.
            public void KillOtherProcess()
            {
                State = OtherProcessState.Exited;
                StateChanged?.Invoke(this);
            }

            /// <summary>
            /// The restart is only recorded and nothing is relaunched.
            /// </summary>
            public void RestartOtherProcess() => Restarted = true;

            public void StartMonitoring() => throw new InvalidOperationException();

            public void StopMonitoring() => throw new InvalidOperationException();
        }
    }
}
