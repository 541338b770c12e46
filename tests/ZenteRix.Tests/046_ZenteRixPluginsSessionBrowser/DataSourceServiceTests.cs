using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Licensing;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Recorders;
using ZenteRix.Client.Platform.Sessions;
using ZenteRix.Plugins.SessionBrowser;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Tests.P046
{
    /// <summary>
    /// The session browser's data sources: the folders indexed through the program's watcher service become data
    /// sources, a source saved as ticked comes back ticked (an unreachable one does not), and the ticked keys are saved.
    /// </summary>
    public class DataSourceServiceTests
    {
        [Fact]
        public async Task IndexedFoldersBecomeDataSourcesAndTheSavedSelectionIsRestored()
        {
            // Built by hand rather than created whole, so that "gone" under it never exists on
            // disk.
            var root = Path.Combine(Path.GetTempPath(), "p046-" + Guid.NewGuid().ToString("N"));
            var folderA = Directory.CreateDirectory(Path.Combine(root, "A")).FullName;
            var folderB = Directory.CreateDirectory(Path.Combine(root, "B")).FullName;
            var gone = Path.Combine(root, "gone");
            try
            {
                var watcher = new FileSessionWatcherService(new ConfigurationService(Path.Combine(root, "settings.xml")));
                watcher.WatchFolder(folderA, "Runs A", false);
                watcher.WatchFolder(folderB, null, false);
                watcher.WatchFolder(gone, "Gone", false);
                watcher.WatchFolder(folderA.ToUpperInvariant(), "again", false);

                var browserSettings = Stub<ISessionBrowserConfigurationService>();
                // The proxy derives from Recorder, so casting through object reaches its Returns
                // and Calls.
                var saved = (Recorder)(object)browserSettings;
                // "gone" is saved as ticked, but because it can't be reached it must come back
                // Faulted and unticked.
                saved.Returns["GetSelectedDataSourcesForSetting"] = new[] { folderA, gone };
                var serviceConnections = Stub<IServiceConnectionController>();
                ((Recorder)(object)serviceConnections).Returns["get_ServiceConnections"] = Array.Empty<IServiceDataSource>();

                using var service = CreateService(browserSettings, serviceConnections, watcher, root);
                await service.InitialiseDataSources();

                var sources = service.GetDataSources();
                Assert.Equal(new[] { folderA, folderB, gone }, sources.Select(s => s.GetDataSourceKey()));
                Assert.Equal(new[] { "Runs A", "B", "Gone" }, sources.Select(s => s.FriendlyName));
                Assert.True(sources[0].IsChecked);
                Assert.False(sources[1].IsChecked);
                Assert.Equal(DataSourceConnectionState.Faulted, sources[2].State);
                Assert.False(sources[2].IsChecked);
                // The last save holds only folderA, so the unreachable source is dropped from the
                // saved selection.
                var lastSaved = (IEnumerable<string>)saved.Calls.Last(c => c.Name == "SetDataSourceForSetting").Args[1];
                Assert.Equal(new[] { folderA }, lastSaved);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public async Task ServiceConnectionsAreNotListedWithoutTheLicenceOption()
        {
            var root = Directory.CreateTempSubdirectory("p046-").FullName;
            try
            {
                var settings = new ConfigurationService(Path.Combine(root, "settings.xml"));
                settings.WriteInstanceValue("SessionBrowser", "ServiceConnections", "ServiceConnection", Guid.NewGuid().ToString(), "Uri", "http://127.0.0.1:9/api/");
                var browserSettings = Stub<ISessionBrowserConfigurationService>();
                ((Recorder)(object)browserSettings).Returns["GetSelectedDataSourcesForSetting"] = Array.Empty<string>();
                var serviceConnections = new ServiceConnectionController(settings);

                using var service = CreateService(browserSettings, serviceConnections, new FileSessionWatcherService(settings), root);
                await service.InitialiseDataSources();

                Assert.Single(serviceConnections.ServiceConnections);
                Assert.Empty(service.GetDataSources());
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// The data source service over the settings and sources given, with the licence service reading a licence file
        /// that is not there.
        /// </summary>
        private static DataSourceService CreateService(ISessionBrowserConfigurationService browserSettings, IServiceConnectionController serviceConnections,
            IFileSessionWatcherService watcher, string root)
        {
            // ImmediateScheduler runs work inline, so scheduled work has finished when the awaited
            // call returns.
            var schedulers = Stub<IDispatcherSchedulerProvider>();
            ((Recorder)(object)schedulers).Returns["get_Dispatcher"] = ImmediateScheduler.Instance;
            ((Recorder)(object)schedulers).Returns["get_NewThread"] = ImmediateScheduler.Instance;
            // Subscribe hands back a real disposable instead of the default null.
            var signalBus = Stub<ISignalBus>();
            ((Recorder)(object)signalBus).Returns["Subscribe"] = Disposable.Empty;
            var dataConnections = Stub<IDataConnectionController>();
            ((Recorder)(object)dataConnections).Returns["get_DataConnections"] = Array.Empty<IDataSource>();
            return new DataSourceService(Stub<ILogger>(), signalBus, Stub<IShortcutHelper>(), Stub<ISessionService>(), schedulers,
                browserSettings, dataConnections, serviceConnections, Stub<IRecordersService>(), watcher, new RecorderConfigurationService(),
                new LicenceService(Path.Combine(root, "no-licence.lic")));
        }

        private static T Stub<T>()
        {
            return DispatchProxy.Create<T, Recorder>();
        }

        /// <summary>
        /// Answers each call with the value set for the member's name (else the return type's default) and notes it.
        /// </summary>
        public class Recorder : DispatchProxy
        {
            public Dictionary<string, object> Returns { get; } = new Dictionary<string, object>();

            public List<(string Name, object[] Args)> Calls { get; } = new List<(string Name, object[] Args)>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // List is not thread-safe, and calls may arrive from several threads. Returns is
                // not locked, so set it before the proxy is used.
                lock (Calls)
                {
                    Calls.Add((targetMethod.Name, args));
                }

                // Keys are member names only: overloads share one answer, and a property getter is
                // "get_" plus its name. A value must already have the member's return type.
                if (Returns.TryGetValue(targetMethod.Name, out var value))
                {
                    return value;
                }

                // Unset value-type members return their default, while void and reference-type
                // members return null.
                return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void)
                    ? Activator.CreateInstance(targetMethod.ReturnType)
                    : null;
            }
        }
    }
}
