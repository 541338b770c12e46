using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P015
{
    /// <summary>
    /// The standalone recorder is run as its own process (its README command), with its home in a
    /// temp folder: a session exported by SQL Race is played to its end point, recorded into a
    /// SQLite file, and the program ends once the feed has closed.
    /// </summary>
    public class StandaloneRecorderRunTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temp folder, which serves as the recorder's home and
        /// working directory and holds both SQLite files.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("p015-").FullName;

        public void Dispose()
        {
            // A failed delete is ignored so that cleanup never fails a test that has already
            // passed or failed.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void SessionPlayedToTheEndPointIsRecordedAndTheProgramEnds()
        {
            Core.Initialize();
            var manager = SessionManager.CreateSessionManager();
            // Pooling is off so no pooled connection keeps the SQLite file open once the session
            // is disposed.
            var source = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "source.ssndb")};Pooling=False";
            var target = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "recorded.ssndb")};Pooling=False";
            var key = SessionKey.NewKey();
            using (var clientSession = manager.CreateSession(source, key, "Exported run", new DateTime(2024, 5, 1), "Session"))
            {
                clientSession.Session.LapCollection.Add(new Lap(1_000_000_000L, 1, 0, "Out lap", false));
                clientSession.Session.Flush();
            }

            // The export runs only after the session is flushed and disposed, so the lap is part
            // of the exported bytes.
            var exported = manager.ExportSession(key, source).ToArray();
            int feedPort = P056.TcpListenerRecordingTests.FreePort();

            // The second port only has to be free. The feed address is the one the test connects
            // to below.
            using var process = Start(target, "127.0.0.1", P056.TcpListenerRecordingTests.FreePort().ToString(), "127.0.0.1:" + feedPort);
            // Disposing the client closes the feed, which is what lets the program end.
            using (var feed = Connect(feedPort))
            {
                feed.GetStream().Write(exported);
            }

            // The 60 s bound turns a hung recorder into a failure instead of a blocked test run.
            Assert.True(process.WaitForExit(60_000));
            string output = process.StandardOutput.ReadToEnd();
            Assert.Contains("Sql race connection correctly set", output);
            Assert.Contains("Auto record enabled", output);
            Assert.Equal(0, process.ExitCode);

            var recorded = manager.Find(target, null, null, null).Single(x => x.Identifier == "Exported run");
            // The recorded session is found by its identifier, because it gets a new key rather
            // than the exported one.
            Assert.NotEqual(key, recorded.Key);
        }

        [Fact]
        public void ThreeArgumentsEndWithTheInvalidCommandLineCode()
        {
            using var process = Start("a", "b", "c");
            Assert.True(process.WaitForExit(60_000));
            Assert.Contains("Wrong number of command arguments passed", process.StandardOutput.ReadToEnd());
            // On Unix only the low 8 bits of an exit code reach the parent, so 1639 arrives as
            // 103.
            Assert.Equal(1639 & 0xFF, process.ExitCode);
        }

        private Process Start(params string[] args)
        {
            // The trailing separator is trimmed so that Parent is the configuration folder, e.g.
            // bin/Debug/net10.0 gives Debug.
            var baseDir = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var root = baseDir;
            while (!File.Exists(Path.Combine(root.FullName, "ZenteRix.slnx"))) root = root.Parent;
            var program = Path.Combine(root.FullName, "015_SELNEVOATLASStandaloneRecorder", "bin", baseDir.Parent.Name, "net10.0", "SELNEVO.ATLAS.StandaloneRecorder.dll");

            var start = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = folder };
            start.ArgumentList.Add(program);
            foreach (var arg in args) start.ArgumentList.Add(arg);
            // HOME points at the temp folder and the XDG variables are removed, so config and data
            // paths fall back to folders under HOME.
            start.Environment["HOME"] = folder;
            start.Environment.Remove("XDG_CONFIG_HOME");
            start.Environment.Remove("XDG_DATA_HOME");
            return Process.Start(start);
        }

        private static TcpClient Connect(int port)
        {
            // Retries every 100 ms while the recorder starts its listener. After 300 failures
            // (about 30 s) the SocketException is thrown.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new TcpClient("127.0.0.1", port);
                }
                catch (SocketException) when (attempt < 300)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
