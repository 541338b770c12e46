using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P032
{
    // Runs alone: it points XDG_DATA_HOME (the LocalApplicationData folder on Linux) at a temp folder for a moment.
    [CollectionDefinition(nameof(ShellCollection), DisableParallelization = true)]
    public class ShellCollection { }

    [Collection(nameof(ShellCollection))]
    public class ShellTests
    {
        [Fact]
        public void Start_OverTheEngineContainer_ResolvesTheSessionManager_MarksLeftMetricsSessionsHistoric_AndStartsTheDataServices()
        {
            var dataHome = Directory.CreateTempSubdirectory("p032-").FullName;
            var savedDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            try
            {
                // A metrics session left live by a recorder of another process, in the metrics database the settings name.
                Core.Initialize();
                var connection = $"DbEngine=SQLite;Data Source={Path.Combine(dataHome, "metrics.ssndb")};Pooling=False";
                var key = SessionKey.NewKey();
                using var left = SessionManager.CreateSessionManager().CreateSession(connection, key, "Metrics", new DateTime(2024, 5, 1), "Session");
                var configFolder = Path.Combine(dataHome, Globals.PridetixManufacturerName, Globals.SqlRaceProgramName, "Config");
                new SettingsStore(new XmlSettingsRepository(configFolder, Globals.SqlRaceProgramName + "Settings.xml"))
                    .CreateOrUpdateSetting("MetricsOptions", "55955B08-13AE-4A75-B5F1-23012208ACE8", "MetricsDatabaseConnection", connection, default);

                // The engine and the shell keep their start in static state, so the SQL Race assemblies are loaded afresh,
                // from the shell's own output.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
                var baseDir = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
                var root = baseDir;
                while (!File.Exists(Path.Combine(root.FullName, "ZenteRix.slnx"))) root = root.Parent;
                var context = new SqlRaceLoadContext(Path.Combine(root.FullName, "032_PRIDETIXSqlRaceFramework", "bin", baseDir.Parent.Name, "net10.0-windows"));
                var framework = context.LoadFromAssemblyName(new AssemblyName("PRIDETIX.SqlRace.Framework"));
                var common = context.LoadFromAssemblyName(new AssemblyName("PRIDETIX.SqlRace.Common"));
                var domain = context.LoadFromAssemblyName(new AssemblyName("PRIDETIX.SqlRace.Domain"));

                // Shell.Initialize's steps; its catalog leaves out the UI assembly, whose types are WPF's.
                var containerType = common.GetType("PRIDETIX.SqlRace.Common.IConfigurationContainer");
                domain.GetType("PRIDETIX.SqlRace.Domain.Core").GetMethod("Initialize", new[] { containerType })
                    .Invoke(null, new[] { Activator.CreateInstance(common.GetType("PRIDETIX.SqlRace.Common.ConfigurationContainer")) });
                var shell = framework.GetType("PRIDETIX.SqlRace.Framework.Shell");
                Step(shell, "ConfigureServiceLocator", new AggregateCatalog(new AssemblyCatalog(framework), new AssemblyCatalog(common)));
                Step(shell, "CleanupMetricsSessions"); // resolves the session manager from the engine's container
                Step(shell, "InitialiseDataServices");

                Assert.Equal(SessionState.Historical, SessionManager.CreateSessionManager().FindSummaryBy(key, connection).State);
                Assert.True((bool)context.LoadFromAssemblyName(new AssemblyName("PRIDETIX.SqlRace.DataServices"))
                    .GetType("PRIDETIX.SqlRace.DataServices.DataServiceManager")
                    .GetProperty("InitializedByComposition", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));

                // The adapters re-export the engine's services through the composition.
                var logging = Locate(common, common.GetType("PRIDETIX.SqlRace.Common.Services.ILoggingConfigurationService"));
                var settings = logging.GetType().GetMethod("GetLogFileSettings").Invoke(logging, null);
                Assert.Equal(Path.Combine(dataHome, Globals.PridetixManufacturerName, Globals.SqlRaceProgramName, "Logs"), settings.GetType().GetProperty("LogFilePath").GetValue(settings));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", savedDataHome);
                Directory.Delete(dataHome, true);
            }
        }

        private static void Step(Type shell, string name, params object[] args)
        {
            shell.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        // Through the service locator that the shell installs over its composition.
        private static object Locate(Assembly common, Type service)
        {
            var current = common.GetType("PRIDETIX.SqlRace.Common.IoC.ServiceLocator").GetProperty("Current").GetValue(null);
            return current.GetType().GetMethod("GetInstance", new[] { typeof(Type) }).Invoke(current, new object[] { service });
        }

        private sealed class SqlRaceLoadContext : AssemblyLoadContext
        {
            private readonly string folder;

            public SqlRaceLoadContext(string folder) : base("P032") => this.folder = folder;

            // The SQL Race assemblies live here; everything else comes from the default context.
            protected override Assembly Load(AssemblyName assemblyName)
            {
                var path = Path.Combine(folder, assemblyName.Name + ".dll");
                return assemblyName.Name.StartsWith("PRIDETIX.", StringComparison.Ordinal) && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
