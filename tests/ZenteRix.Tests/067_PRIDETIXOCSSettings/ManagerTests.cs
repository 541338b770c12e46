using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ZenteRix.Tests.P067
{
    /// <summary>
    /// The settings manager is Windows Forms code: it runs here in its net48 build under Mono,
    /// through a small program that the test compiles with mcs. The program keeps both settings
    /// files in a temp folder and prints one setting's value as the manager reads it.
    /// </summary>
    public class ManagerTests
    {
        private const string Program = @"
using System;
using System.IO;
using System.Reflection;
using PRIDETIX.OCS.Settings;
using PRIDETIX.OCS.Settings.Forms;
using PRIDETIX_OCS_ATLASCORE_INTEROP_ENUMERATORS;

class TempFolderManager : Manager
{
    static string nextFolder;
    string folder = nextFolder;
    TempFolderManager() : base(ApplicationIdentifier.OCS_Analysis) { }
    protected override string GetFilePath(SettingSource settingSource)
    {
        return Path.Combine(folder, settingSource + "".settings"");
    }
    static void Main(string[] args)
    {
        nextFolder = args[0];
        Manager.SettingsUpdated += (sender, e) => { };
        var manager = new TempFolderManager();
        if (args.Length > 3)
        {
            // A second manager on the folder args[3]; OK is pressed in the first one's dialog,
            // and the value printed is the second one's.
            nextFolder = args[3];
            var other = new TempFolderManager();
            var options = new Options(manager.Settings, manager.ApplicationIdentifier);
            typeof(Manager).GetField(""optionsForm"", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, options);
            typeof(Options).GetMethod(""OkButton_Click"", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(options, new object[] { null, EventArgs.Empty });
            manager = other;
        }
        Console.WriteLine(args.Length > 2 && args[2] == ""float"" ? (object)manager.GetValue<float>(args[1]).Value : manager.GetValue<int>(args[1]).Value);
    }
}";

        private const string MinimumDiskSpace = "Minimum disk space";

        [Fact]
        public void Setting_IsWrittenToAndReadBackFromItsXmlFile()
        {
            var folder = Directory.CreateTempSubdirectory("p067").FullName;
            var program = Compile(folder);
            var local = Path.Combine(folder, "Local.settings");

            Assert.Equal("500", Run(program, folder));
            var written = File.ReadAllText(local);
            Assert.Contains("<Setting Name=\"Minimum disk space\" Value=\"500\" />", written);

            File.WriteAllText(local, written.Replace("Name=\"Minimum disk space\" Value=\"500\"", "Name=\"Minimum disk space\" Value=\"750\""));
            Assert.Equal("750", Run(program, folder));
        }

        [Fact]
        public void FirstRun_CreatesTheMissingSettingsFolder()
        {
            var folder = Directory.CreateTempSubdirectory("p067").FullName;
            var program = Compile(folder);
            var settings = Path.Combine(folder, "Settings");

            Assert.Equal("500", Run(program, settings));
            Assert.True(File.Exists(Path.Combine(settings, "Local.settings")));
        }

        [Fact]
        public void GlobalFile_IsAppliedAfterTheLocalFile()
        {
            var folder = Directory.CreateTempSubdirectory("p067").FullName;
            var program = Compile(folder);
            File.WriteAllText(Path.Combine(folder, "Local.settings"), "<Settings><Setting Name=\"Minimum disk space\" Value=\"750\" /></Settings>");
            File.WriteAllText(Path.Combine(folder, "Global.settings"), "<Settings><Setting Name=\"Minimum disk space\" Value=\"900\" /></Settings>");

            Assert.Equal("900", Run(program, folder));
        }

        /// <summary>
        /// A float setting (created as float by the manager) takes the value its settings file holds.
        /// </summary>
        [Fact]
        public void FloatSetting_IsUpdatedFromItsXmlFileAndReadBack()
        {
            var folder = Directory.CreateTempSubdirectory("p067").FullName;
            var program = Compile(folder);
            File.WriteAllText(Path.Combine(folder, "Local.settings"), "<Settings><Setting Name=\"Coverage minimum percentage\" Value=\"75.5\" /></Settings>");

            Assert.Equal("75.5", Run(program, folder, "\"Coverage minimum percentage\" float"));
        }

        /// <summary>
        /// Pressing OK in one manager's Options dialog saves that manager's settings only; another
        /// manager in the same process keeps its own value and file.
        /// </summary>
        [Fact]
        public void OptionsOk_LeavesAnotherManagersSettingsAlone()
        {
            var folder = Directory.CreateTempSubdirectory("p067").FullName;
            var program = Compile(folder);
            var other = Directory.CreateTempSubdirectory("p067").FullName;
            File.WriteAllText(Path.Combine(other, "Local.settings"), "<Settings><Setting Name=\"Minimum disk space\" Value=\"750\" /></Settings>");

            // The dialog is a Form, which needs an X display under Mono; the search for a free one starts
            // away from the 055 test's, which may start at the same time. Mono may print a thread abort
            // of the form's thread at exit, after the value.
            Assert.Equal("750", Exec("xvfb-run", $"-a -n 67 mono {program} {folder} \"{MinimumDiskSpace}\" int {other}").Split('\n')[0]);
            Assert.Contains("Value=\"750\"", File.ReadAllText(Path.Combine(other, "Local.settings")));
        }

        private static string Net48Output()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
            var configuration = dir.Parent.Name;
            while (!File.Exists(Path.Combine(dir.FullName, "ZenteRix.slnx")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "067_PRIDETIXOCSSettings", "bin", configuration, "net48");
        }

        private static string Compile(string folder)
        {
            var output = Net48Output();
            var source = Path.Combine(folder, "program.cs");
            var exe = Path.Combine(folder, "program.exe");
            File.WriteAllText(source, Program);
            Exec("mcs", $"-out:{exe} -r:{output}/PRIDETIX.OCS.Settings.dll -r:{output}/PRIDETIX_OCS_ATLASCORE_INTEROP.dll -r:System.Windows.Forms.dll {source}");
            return exe;
        }

        private static string Run(string program, string folder, string setting = "\"" + MinimumDiskSpace + "\"")
        {
            return Exec("mono", $"{program} {folder} {setting}").Trim();
        }

        private static string Exec(string fileName, string arguments)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                // Not the test output folder, whose System.Windows.Forms.dll mcs would take first.
                WorkingDirectory = Path.GetTempPath()
            };
            startInfo.Environment["MONO_PATH"] = Net48Output();
            using var process = Process.Start(startInfo);
            var stdout = process.StandardOutput.ReadToEndAsync();
            var stderr = process.StandardError.ReadToEnd();
            Assert.True(process.WaitForExit(60000), fileName + " did not finish");
            Assert.True(process.ExitCode == 0, $"{fileName} {arguments} failed: {stdout.Result}{stderr}");
            return stdout.Result;
        }
    }
}
