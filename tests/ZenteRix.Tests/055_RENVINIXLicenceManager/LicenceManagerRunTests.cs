using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ZenteRix.Tests.P055
{
    public class LicenceManagerRunTests
    {
        // Waits for the message box titled "Error" under Xvfb, then ends the program.
        private const string Script =
            "mono \"$1\" \"/licencefile:$2\" /team:Team1 & pid=$!; " +
            "for i in $(seq 1 60); do " +
            "if xwininfo -root -tree | grep -q '\"Error\"'; then kill $pid; exit 0; fi; " +
            "kill -0 $pid 2>/dev/null || exit 2; sleep 0.5; done; kill $pid; exit 1";

        [Fact]
        public void FolderWithNoLicenceFile_EndsWithErrorAndWritesNothing()
        {
            var baseDir = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var root = baseDir;
            while (!File.Exists(Path.Combine(root.FullName, "ZenteRix.slnx"))) root = root.Parent;
            // baseDir.Parent.Name gives the build configuration folder, so the program is taken
            // from the same configuration as the tests.
            var exe = Path.Combine(root.FullName, "055_RENVINIXLicenceManager", "bin", baseDir.Parent.Name, "net48", "RENVINIX.LicenceManager.exe");

            var temp = Path.Combine(Path.GetTempPath(), "p055-" + Guid.NewGuid().ToString("N"));
            var home = Directory.CreateDirectory(Path.Combine(temp, "home")).FullName;
            var folder = Directory.CreateDirectory(Path.Combine(temp, "licences")).FullName;
            try
            {
                var start = new ProcessStartInfo("xvfb-run") { UseShellExecute = false, RedirectStandardError = true };
                // -a lets xvfb-run pick a free display. The "sh" after the script becomes $0, so
                // exe and the licence path arrive as $1 and $2.
                foreach (var arg in new[] { "-a", "sh", "-c", Script, "sh", exe, Path.Combine(folder, "Licence.lic") })
                    start.ArgumentList.Add(arg);
                // A private HOME, with XDG_CONFIG_HOME removed, keeps every per-user file inside
                // temp, where the final check looks for .lic files.
                start.Environment["HOME"] = home;
                start.Environment.Remove("XDG_CONFIG_HOME");
                using (var process = Process.Start(start))
                {
                    // Standard error is drained before waiting, so a full pipe cannot block the
                    // child while the test waits for it.
                    process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    Assert.Equal(0, process.ExitCode);
                }

                Assert.Empty(Directory.GetFileSystemEntries(folder));
                Assert.Empty(Directory.GetFiles(home, "*.lic", SearchOption.AllDirectories));
            }
            finally
            {
                Directory.Delete(temp, true);
            }
        }
    }
}
