using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Threading;
using Autofac;
using Xunit;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Client.Platform.Sessions;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.ViewModels;
using ZenteRix.Tests.ClientPlatform;
using Recorder = ZenteRix.Tests.P046.DataSourceServiceTests.Recorder;

namespace ZenteRix.Tests.P046
{
    /// <summary>
    /// A session chosen in the browser is loaded through the program's browser controller and session service into a
    /// set: the set's view model shows a loading line from the service's loading signal, which takes the loaded
    /// composite session; a session that fails to load has its loading line removed again.
    /// </summary>
    public class SessionSetLoadTests
    {
        [Fact]
        public void ChosenSessionLineTakesTheLoadedCompositeSessionAndAFailedLoadLeavesNoLine()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var sessionService = container.Resolve<ISessionService>();
            var signalBus = container.Resolve<ISignalBus>();
            var set = sessionService.AddCompositeSessionContainer();
            // Immediate schedulers keep the view model's work on the calling thread;
            // ImmediateDispatcher gets a plain SynchronizationContext.
            var schedulers = Stub<IDispatcherSchedulerProvider>();
            ((Recorder)(object)schedulers).Returns["get_Dispatcher"] = ImmediateScheduler.Instance;
            ((Recorder)(object)schedulers).Returns["get_BackgroundDispatcher"] = ImmediateScheduler.Instance;
            ((Recorder)(object)schedulers).Returns["get_ImmediateDispatcher"] = new SynchronizationContext();
            var dataSources = Stub<IDataSourceService>();
            ((Recorder)(object)dataSources).Returns["GetDataSources"] = new List<IDataSource>();
            var folder = Directory.CreateTempSubdirectory("p046-").FullName;
            var watcher = new FileSessionWatcherService(new ConfigurationService(Path.Combine(folder, "settings.xml")));
            var browser = container.Resolve<ISessionBrowserController>();
            var factory = new LineFactory(container, schedulers, watcher);
            using var viewModel = new SessionSetViewModel(signalBus, container.Resolve<ILogger>(), Stub<IWorkbookService>(), null,
                Stub<ILiveSessionLoadManager>(), container.Resolve<IRecordersService>(), schedulers, set, browser, factory, sessionService,
                container.Resolve<ISessionLoadRequestFactory>(), dataSources);
            int added = 0, removed = 0;
            viewModel.Children.CollectionChanged += (s, e) =>
            {
                added += e.Action == NotifyCollectionChangedAction.Add ? 1 : 0;
                removed += e.Action == NotifyCollectionChangedAction.Remove ? 1 : 0;
            };
            var failed = new ManualResetEventSlim();
            // Only the second load's error is waited for. The assertions after it take the first
            // load to have finished by then.
            using var failures = signalBus.Subscribe<SessionLoadError>(e => failed.Set());

            var chosen = Summary(container, Path.Combine(folder, "run.ssndb"));
            var lost = Summary(container, Path.Combine(folder, "lost.ssndb"));
            // The summary is read before the file is deleted, so the summary exists but its load
            // must fail.
            File.Delete(lost.FileSessionPath);
            // Both loads go into the same set, with an empty composite identifier, Guid.Empty and
            // no associated sessions.
            browser.LoadFileSession(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, Guid.Empty, new List<string>(), chosen, chosen.FileSessionPath,
                new List<string>(), SessionLoadStrategy.Single, null);
            browser.LoadFileSession(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, Guid.Empty, new List<string>(), lost, lost.FileSessionPath,
                new List<string>(), SessionLoadStrategy.Single, null);

            Assert.True(failed.Wait(TimeSpan.FromSeconds(60)));
            // The failed session's loading line has been removed, so only the chosen session's
            // line remains.
            var line = Assert.Single(viewModel.Children);
            Assert.False(line.IsLoading);
            Assert.Same(set.CompositeSessions.Single(), line.CompositeSessionController);
            Assert.Equal(chosen.Key, line.SessionSummary.Key);
            Assert.Equal((2, 1), (added, removed));
        }

        private static ISessionSummary Summary(IContainer container, string file)
        {
            SessionLoadingTests.WriteSession(file);
            var dataSource = container.Resolve<ITransientDataSourceFactory>().CreateTransientFileDataSource();
            dataSource.FilePaths = new List<string> { file };
            // Blocks on the async call. Single requires the file to give exactly one summary.
            return dataSource.GetSessionSummariesAsync(null, CancellationToken.None, null).Result.Single();
        }

        private static T Stub<T>()
        {
            return DispatchProxy.Create<T, Recorder>();
        }

        /// <summary>
        /// Makes the set's lines as the plug-in's factory does, over the program's services.
        /// </summary>
        private sealed class LineFactory : IViewModelsFactory
        {
            private readonly IContainer container;
            private readonly IDispatcherSchedulerProvider schedulers;
            private readonly IFileSessionService fileSessionService;

            public LineFactory(IContainer container, IDispatcherSchedulerProvider schedulers, IFileSessionService fileSessionService)
            {
                this.container = container;
                this.schedulers = schedulers;
                this.fileSessionService = fileSessionService;
            }

            /// <summary>
            /// Passes itself as the factory, so any lines the view model creates also come from
            /// here.
            /// </summary>
            public ICompositeSessionViewModel CreateCompositeSessionViewModel(ICompositeSessionContainerController set, ISessionSummary sessionSummary,
                IList<ISessionSummary> associatedToLoad) =>
                new CompositeSessionViewModel(set, sessionSummary, associatedToLoad, container.Resolve<IRecordersService>(), container.Resolve<ILogger>(),
                    container.Resolve<ISignalBus>(), this, fileSessionService, schedulers, container.Resolve<ISessionSummaryService>());

            public ICompositeSessionViewModel CreateCompositeSessionViewModel(ICompositeSessionContainerController set,
                ICompositeSessionController compositeSessionController, bool canAddRecorderFromCompositeSession) =>
                new CompositeSessionViewModel(set, compositeSessionController, canAddRecorderFromCompositeSession, container.Resolve<IRecordersService>(),
                    container.Resolve<ILogger>(), container.Resolve<ISignalBus>(), this, fileSessionService, schedulers,
                    container.Resolve<ISessionSummaryService>());

            public ICompositeSessionViewModel CreateCompositeSessionViewModel(ICompositeSessionContainerController set, RecorderMappingModel recorderMapping) =>
                throw new NotSupportedException();

            public AssociatedSessionViewModel CreateAssociatedSessionViewModel(ISessionSummary sessionSummary, IExtendedAssociateDetail associatedDetail,
                SessionViewModel parentSessionViewModel) => throw new NotSupportedException();

            public RecorderMappingViewModel CreateRecorderBehaviourViewModel(IRecorder recorder, RecorderMappingModel model,
                CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier) =>
                throw new NotSupportedException();

            public ISessionSetsViewModel CreateSessionContainersViewModel() => throw new NotSupportedException();

            public ISessionSetViewModel CreateSessionContainerViewModel(ICompositeSessionContainerController set) => throw new NotSupportedException();

            public SessionViewModel CreateSessionViewModel(ISessionController sessionController) => throw new NotSupportedException();
        }
    }
}
