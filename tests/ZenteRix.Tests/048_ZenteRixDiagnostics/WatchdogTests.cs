using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ZenteRix.Diagnostics;
using Xunit;

namespace ZenteRix.Tests.P048
{
    public class WatchdogTests
    {
        [Fact]
        public void CreateListener_NoWatchdogListening_ThrowsConnectionFailed()
        {
            // A port that was free a moment ago: nothing listens there.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            // Stopping the probe frees the port, so nothing listens there and CreateListener must
            // fail to connect rather than hang or succeed.
            probe.Stop();

            Assert.Throws<ConnectionFailedException>(() => Watchdog.CreateListener(port));
        }

        [Fact]
        public void SaveReport_PacksDumpLogsAndReport_AndKeepsAnExistingZip()
        {
            var root = Path.Combine(Path.GetTempPath(), "p048-" + Guid.NewGuid().ToString("N"));
            try
            {
                var logs = Directory.CreateDirectory(Path.Combine(root, "logs")).FullName;
                var recorderLogs = Directory.CreateDirectory(Path.Combine(root, "recorder")).FullName;
                File.WriteAllText(Path.Combine(logs, "host.txt"), "host log");
                File.WriteAllText(Path.Combine(recorderLogs, "ATLASRecorderLog1.txt"), "recorder log");
                File.WriteAllText(Path.Combine(recorderLogs, "other.txt"), "not a recorder log");
                var dump = Path.Combine(root, "CrashDump_1.dmp");
                File.WriteAllText(dump, "dump");
                var zip = Path.Combine(root, "report.zip");

                // The second argument is the overwrite flag. With false and no zip at the path
                // yet, the report is still written and true is returned.
                Assert.True(Watchdog.SaveReport(zip, false, DateTime.Now, dump, null, logs, recorderLogs, "the report"));

                using (var archive = ZipFile.OpenRead(zip))
                {
                    // Entry separators are normalised and the names sorted, so the check depends
                    // on neither the separator style nor the order of the entries.
                    var names = archive.Entries.Select(e => e.FullName.Replace('\\', '/')).OrderBy(n => n).ToArray();
                    // other.txt is expected to be left out: only the recorder file named like a
                    // recorder log joins host.txt under Logs/, while the dump and the report sit
                    // at the root.
                    Assert.Equal(new[] { "CrashDump_1.dmp", "CrashReport.txt", "Logs/ATLASRecorderLog1.txt", "Logs/host.txt" }, names);
                    using var reader = new StreamReader(archive.GetEntry("CrashReport.txt").Open());
                    Assert.Equal("the report", reader.ReadToEnd());
                }

                // An existing zip is kept unless overwriting is forced.
                Assert.False(Watchdog.SaveReport(zip, false, DateTime.Now, dump, null, logs, recorderLogs, "again"));
                // With overwriting forced, the same path is written again and the call reports
                // success.
                Assert.True(Watchdog.SaveReport(zip, true, DateTime.Now, dump, null, logs, recorderLogs, "again"));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
