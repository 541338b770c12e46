/*
 * Shared plumbing for the partial class that implements every automation service contract. The
 * constructor pulls its collaborators from an IComponentResolver, runs each per-service Init
 * method with that same resolver, and puts the alarms service lookup behind a Lazy.
 * CallOnMainThread runs work synchronously on the immediate dispatcher and turns any exception
 * into a FaultException for the caller. The Find helpers look up sets, composite sessions, data
 * sources, displays, pages and recorders by identifier, and throw a sender fault of the caller's
 * chosen type when nothing matches. Event handlers pass application events to connected clients
 * through Broadcast, and the two telemetry handlers share recorderMappingsWithTelemetry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CoreWCF;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.AxisMapping;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Diagnostics.Tracer;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Page;
using ZenteRix.Platform.Services;
using SELNEVO.Core;
using IAlarmsServiceDto = ZenteRix.Automation.Api.IAlarmsService;
using IApplicationServiceDto = ZenteRix.Automation.Api.IApplicationService;
using IApplicationServiceWebDto = ZenteRix.Automation.Api.IApplicationServiceWeb;
using IAutomationServiceDto = ZenteRix.Automation.Api.IAutomationService;
using NewLap = ZenteRix.Api.NewLap;
using ExceptionMessage = ZenteRix.Automation.Api.Constants.FaultReasons;
using IDataSourceServiceDto = ZenteRix.Automation.Api.IDataSourceService;
using IDiagnosticsServiceDto = ZenteRix.Automation.Api.IDiagnosticsService;
using IDialogProviderServiceDto = ZenteRix.Automation.Api.IDialogProviderService;
using IDisplayServiceDto = ZenteRix.Automation.Api.IDisplayService;
using INumericDisplayServiceDto = ZenteRix.Automation.Api.INumericDisplayService;
using IPageServiceDto = ZenteRix.Automation.Api.IPageService;
using IParameterDataAccessServiceDto = ZenteRix.Automation.Api.IParameterDataAccessService;
using IRecorderServiceDto = ZenteRix.Automation.Api.IRecorderService;
using ISessionServiceDto = ZenteRix.Automation.Api.ISessionService;
using ISetServiceDto = ZenteRix.Automation.Api.ISetService;
using ISummaryDisplayServiceDto = ZenteRix.Automation.Api.ISummaryDisplayService;
using ITimeBaseServiceDto = ZenteRix.Automation.Api.ITimeBaseService;
using ITimeBaseServiceWebDto = ZenteRix.Automation.Api.ITimeBaseServiceWeb;
using ITracerServiceDto = ZenteRix.Automation.Api.ITracerService;
using IUpdateLoopStatisticsServiceDto = ZenteRix.Automation.Api.IUpdateLoopStatisticsService;
using IWaveformDisplayServiceDto = ZenteRix.Automation.Api.IWaveformDisplayService;
using IWorkbookServiceDto = ZenteRix.Automation.Api.IWorkbookService;
using IPageService = ZenteRix.Platform.Presentation.Wpf.Interfaces.Page.IPageService;
using ISessionService = ZenteRix.Api.Data.Sessions.ISessionService;
using IWorkbookService = ZenteRix.Api.Presentation.Workbooks.IWorkbookService;
using ZenteRix.Api;
using ZenteRix.Api.Data;
using Autofac;

namespace ZenteRix.Automation.Server.Services
{
    public abstract partial class AutomationServiceBase : IAlarmsServiceDto,
        IAutomationServiceDto,
        IApplicationServiceDto,
        IApplicationServiceWebDto,
        IDataSourceServiceDto,
        IDiagnosticsServiceDto,
        IDialogProviderServiceDto,
        IDisplayServiceDto,
        INumericDisplayServiceDto,
        IPageServiceDto,
        IParameterDataAccessServiceDto,
        IRecorderServiceDto,
        ISessionServiceDto,
        ISetServiceDto,
        ISummaryDisplayServiceDto,
        ITimeBaseServiceDto,
        ITimeBaseServiceWebDto,
        ITracerServiceDto,
        IUpdateLoopStatisticsServiceDto,
        IWaveformDisplayServiceDto,
        IWorkbookServiceDto
    {

        /// <summary>
        /// Recorder mappings whose telemetry start has been broadcast, keyed by the mapping's
        /// InstanceIdentifier. OnTelemetryStarted adds to it and OnTelemetryStopped takes entries
        /// out. TryAdd and TryRemove return false instead of throwing on a duplicate or missing
        /// key, and both handlers log that case.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IRecorderMappingItem> recorderMappingsWithTelemetry = new();

        private readonly ConcurrentDictionary<ObjectId, TimeBaseDataBase> timeBases = new();

        /// <summary>
        /// TracerManager.Instance is not read until Value is first used.
        /// </summary>
        private readonly Lazy<ITracerManager> manager = new(() => TracerManager.Instance);

        /// <summary>
        /// Every collaborator field is resolved first, and only then does each Init method run with
        /// the same resolver.
        /// </summary>
        protected AutomationServiceBase(IComponentResolver componentResolver)
        {
            ActiveDisplayManager = componentResolver.Resolve<IActiveDisplayManager>();
            dispatcherSchedulerProvider = componentResolver.Resolve<IDispatcherSchedulerProvider>();
            environmentInfoProvider = componentResolver.Resolve<IAtlasEnvironmentInfoProvider>();
            fileSystemProvider = componentResolver.Resolve<IFileSystemProvider>();
            // The logger is resolved with a "className" named parameter set to this class's name.
            logger = componentResolver.Resolve<ILogger>(new NamedParameter("className", nameof(AutomationServiceBase)));
            pageService = componentResolver.Resolve<IPageService>();
            sessionService = componentResolver.Resolve<ISessionService>();
            signalBus = componentResolver.Resolve<ISignalBus>();
            workbookService = componentResolver.Resolve<IWorkbookService>();
            xAxisMappingSelector = componentResolver.Resolve<IXAxisMappingSelector>();
            summarySnapshotService = componentResolver.Resolve<ISummarySnapshotService>();
            updateLoop = componentResolver.Resolve<IUpdateLoop>();
            progressSessionProcessingStatusUpdateFactory = componentResolver.Resolve<IProgressSessionProcessingStatusUpdateFactory>();
            displayPropertiesController = componentResolver.Resolve<IDisplayPropertiesController>();
            parameterPropertiesController = componentResolver.Resolve<IParameterPropertiesController>();
            servicesRegistry = componentResolver.Resolve<IAutomationServicesRegistry>();

            InitApplicationService(componentResolver);
            InitDiagnosticsService(componentResolver);
            InitDisplayService(componentResolver);
            InitNumericDisplayService(componentResolver);
            InitPageService(componentResolver);
            InitParameterDataAccessService(componentResolver);
            InitRecorderService(componentResolver);
            InitSessionService(componentResolver);
            InitSetService(componentResolver);
            InitSummaryDisplayService(componentResolver);
            InitTimeBaseService(componentResolver);
            InitTracerService(componentResolver);
            InitUpdateLoopStatisticsService(componentResolver);
            InitWaveformDisplayService(componentResolver);
            InitWorkbookService(componentResolver);
            InitDataSourceService(componentResolver);

            // Nothing is looked up here. The lookup runs on the first access to
            // alarmsServices.Value, so a missing alarms service fails with NoAlarmsServiceFound
            // only when it is first used, not during construction.
            alarmsServices = new Lazy<IAlarmsAutomationServices>(() => GetAutomationServiceImplementation<IAlarmsAutomationServices, AlarmsServiceFault>(nameof(ExceptionMessage.NoAlarmsServiceFound)));
        }

        /// <summary>
        /// Queues a load of one file session, plus its associated file sessions, into the given
        /// set. A SessionLoadingInProgress signal goes out first, and then the request is queued.
        /// </summary>
        private void LoadFileSession(ObjectId setIdentifier, SessionLoadStrategy loadStrategy, ISessionSummary sessionSummary, IEnumerable<ISessionSummary> associateSummaries)
        {
            try
            {
                // The composite session identifier stays empty here. Only the container
                // identifier, made from the set id cast to Guid, says where the load goes.
                var sessionIdentifier = CompositeSessionIdentifier.Empty;
                var setContainerIdentifier = new CompositeSessionContainerIdentifier((Guid)setIdentifier);
                signalBus.Send(new SessionLoadingInProgress(sessionSummary, associateSummaries, sessionIdentifier, setContainerIdentifier, null, loadStrategy));

                // Create a FileSessionLoadRequestContext for the load request
                var sessionLoadRequestContext = new FileSessionLoadRequestContext(sessionSummary.FileSessionPath, associateSummaries.Select(a => a.FileSessionPath));
                // The last argument is passed as the default value of its type.
                var sessionLoadRequest = sessionLoadRequestFactory.Create(setContainerIdentifier,
                                                                          sessionIdentifier,
                                                                          sessionSummary,
                                                                          sessionLoadRequestContext,
                                                                          loadStrategy,
                                                                          default);

                // A false return means the session service would not accept the request.
                var isSuccessfull = sessionService.QueueSessionLoadRequest(sessionLoadRequest, new List<string>());
                // This fault is raised inside the try block, so the catch below logs it and
                // replaces it. Callers therefore see LoadAsyncFatalError for every failure, this
                // one included.
                if (!isSuccessfull)
                    throw FaultFactory.CreateReceiverFault<ApplicationServiceFault>(nameof(ExceptionMessage.QueueSessionLoadRequestFailed), nameof(LoadFileSession));
            }
            catch (Exception ex)
            {
                // Any exception is logged with its details before the fault replaces it, because
                // only the fault reason reaches the client.
                logger.Error("LoadAsync fatal error", ex);
                throw FaultFactory.CreateReceiverFault<ApplicationServiceFault>(nameof(ExceptionMessage.LoadAsyncFatalError), nameof(LoadFileSession));
            }
        }

        /// <summary>
        /// Builds a transient data source over the given paths, reads their session summaries, and
        /// hands them to Load for the set. Because the method is async void, it returns to its
        /// caller at the first incomplete await and the load finishes later.
        /// </summary>
        private async void LoadFileSessionsAsync(ObjectId setId, List<string> filePaths)
        {
            var dataSource = GetTransientFilesDataSource(filePaths);
            var sessionSummaries = await GetSessionSummariesAsync(dataSource, filePaths.ToArray());
            // A null summary result ends the load quietly and no fault is raised.
            if (sessionSummaries is null)
            {
                return;
            }

            Load(setId, sessionSummaries);
        }


        #region Callback and Error Logging

        /// <summary>
        /// Thin wrappers over the class logger, with one each for error, information and trace, for
        /// use by derived classes.
        /// </summary>
        protected void LogError(string message)
        {
            logger.Error(message);
        }

        protected void LogInfo(string message)
        {
            logger.Information(message);
        }

        protected void LogTrace(string message)
        {
            logger.Trace(message);
        }

        /// <summary>
        /// Handles a client callback that threw. The error is logged with the client's session id,
        /// and the client is taken out of clients so later broadcasts skip it. TryRemove does
        /// nothing if the client is already gone.
        /// </summary>
        private void OnApplicationCallbackException(string sessionId, Exception ex)
        {
            LogError($"{sessionId} Exception: {ex.Message}");
            clients.TryRemove(sessionId, out _);
        }

        /// <summary>
        /// Calls operation on each callback value in turn. An exception is passed to onException
        /// with that entry's key, and the loop goes on. For example, with three clients where the
        /// second throws, the first and third still get the call and only the second's key is
        /// reported.
        /// </summary>
        private static void Broadcast<TKey, TCallback>(IDictionary<TKey, TCallback> callbacks, Action<TCallback> operation, Action<TKey, Exception> onException,
                                                       params TCallback[] excludeCallbacks)
        {
            foreach (var callbackItem in callbacks)
            {
                // Callbacks listed in excludeCallbacks are skipped. Array.IndexOf uses Equals for
                // the check. With no exclusions the array is empty, IndexOf returns -1, and
                // nothing is skipped.
                if (Array.IndexOf(excludeCallbacks, callbackItem.Value) >= 0)
                    continue;
                try
                {
                    operation(callbackItem.Value);
                }
                catch (Exception ex)
                {
                    onException(callbackItem.Key, ex);
                }
            }
        }

        #endregion Callback and Error Logging

        #region Thread Helper 

        /// <summary>
        /// Runs operation on the immediate dispatcher. The exception is caught inside the delegate
        /// because it is raised on the dispatcher's thread, not the caller's. The code reads
        /// capturedException right after Send, so it relies on Send having run the delegate before
        /// it returns.
        /// </summary>
        private void CallOnMainThread(Action operation)
        {
            Exception capturedException = null;
            dispatcherSchedulerProvider.ImmediateDispatcher.Send(_ =>
            {
                try
                {
                    operation();
                }
                catch (Exception ex)
                {
                    capturedException = ex;
                }
            }, null);
            if (capturedException != null)
            {
                // A FaultException is rethrown as it is, so its fault contract and reason reach
                // the client. Any other exception is wrapped in a plain FaultException that
                // carries only its message.
                if (capturedException is FaultException)
                {
                    throw capturedException;
                }

                throw new FaultException(capturedException.Message);
            }
        }

        /// <summary>
        /// Works like the void overload but also returns the operation's value. If the operation
        /// throws, result keeps its default and the wrapped exception is thrown instead.
        /// </summary>
        private TResult CallOnMainThread<TResult>(Func<TResult> operation)
        {
            TResult result = default;
            Exception capturedException = null;
            dispatcherSchedulerProvider.ImmediateDispatcher.Send(_ =>
            {
                try
                {
                    result = operation();
                }
                catch (Exception ex)
                {
                    capturedException = ex;
                }
            }, null);
            if (capturedException != null)
            {
                if (capturedException is FaultException)
                {
                    throw capturedException;
                }

                throw new FaultException(capturedException.Message);
            }
            return result;
        }

        #endregion Thread Helper

        #region Find Elements

        /// <summary>
        /// Used when the caller needs only the composite session and not its set.
        /// </summary>
        private ICompositeSessionController FindCompositeSession<TFault>(SessionId sessionId)
            where TFault : new()
        {
            return FindCompositeSession<TFault>(sessionId, out _);
        }

        /// <summary>
        /// Finds a composite session in three steps, each of which can fail with a fault of type
        /// TFault. First the id must have the shape of a composite session id. Then its set must
        /// exist. Then a composite session in that set must match by instance id.
        /// </summary>
        private ICompositeSessionController FindCompositeSession<TFault>(SessionId sessionId, out ICompositeSessionContainerController set)
            where TFault : new()
        {
            // The shape check comes first, so a malformed id gets CompositeSessionExpected before
            // any lookup is tried.
            if (!sessionId.IsValidCompositeSession())
                throw FaultFactory.CreateSenderFault<TFault>(nameof(ExceptionMessage.CompositeSessionExpected), nameof(FindCompositeSession));

            set = FindSet<TFault>(sessionId.Set);
            // The composite session part of the id is cast to Guid and compared with each
            // controller's InstanceIdentifier, and the first match wins.
            var compositeSession = set.CompositeSessions.FirstOrDefault(cs => cs.InstanceIdentifier == (Guid)sessionId.CompositeSession);
            if (compositeSession == null)
                throw FaultFactory.CreateSenderFault<TFault>(nameof(ExceptionMessage.NoCompositeSessionFound), nameof(FindCompositeSession));

            return compositeSession;
        }

        /// <summary>
        /// Looks through the service connections for one whose InstanceIdentifier equals
        /// connectionId.Id.
        /// </summary>
        private IDataSource FindDataSource<TFault>(ObjectId connectionId)
            where TFault : new()
        {
            var dataSource = serviceConnectionController.ServiceConnections.FirstOrDefault(ds => ds.InstanceIdentifier == connectionId.Id);
            if (dataSource == null)
            {
                // The miss is written to the trace log before the sender fault is thrown.
                logger.Trace("DataSource does not exist.");
                throw FaultFactory.CreateSenderFault<TFault>(nameof(ExceptionMessage.NoDataSourceFound), nameof(FindDataSource));
            }

            return dataSource;
        }

        /// <summary>
        /// Only displays of the active workbook are searched. A display id that belongs to another
        /// workbook therefore gets NoDisplayFound.
        /// </summary>
        private IDisplayViewModel FindDisplay<TFault>(ObjectId displayId)
            where TFault : new()
        {
            var display = GetDisplaysOfActiveWorkbook().FirstOrDefault(d => d.Display.Guid == displayId);
            if (display == null)
                throw FaultFactory.CreateSenderFault<TFault>(nameof(ExceptionMessage.NoDisplayFound), nameof(FindDisplay));

            return display;
        }

        /// <summary>
        /// Matches a page of the active workbook by its Guid.
        /// </summary>
        private IPageViewModel FindPage<TFault>(ObjectId pageId)
            where TFault : new()
        {
            var page = GetPagesOfActiveWorkbook().FirstOrDefault(p => p.Page.Guid == pageId);
            if (page == null)
                throw FaultFactory.CreateSenderFault<TFault>(nameof(ExceptionMessage.NoPageFound), nameof(FindPage));

            return page;
        }

        /// <summary>
        /// Matches a page of the active workbook by its scope identity string, which must be equal
        /// under the string == operator.
        /// </summary>
        private IPageViewModel FindPage<TFault>(string identity)
            where TFault : new()
        {
            var page = GetPagesOfActiveWorkbook().FirstOrDefault(p => p.ScopeIdentity.Identity == identity);
            if (page == null)
                throw FaultFactory.CreateSenderFault<TFault>(nameof(ExceptionMessage.NoPageFound), nameof(FindPage));

            return page;
        }

        /// <summary>
        /// Searches the workbook service's recorders for one whose InstanceIdentifier equals
        /// recorderId cast to Guid.
        /// </summary>
        private IRecorder FindRecorder<TFault>(ObjectId recorderId)
            where TFault : new()
        {
            var recorder = workbookService.Recorders.FirstOrDefault(r => r.InstanceIdentifier == (Guid)recorderId);
            if (recorder == null)
                throw FaultFactory.CreateSenderFault<TFault>(nameof(ExceptionMessage.NoRecorderFound), nameof(FindRecorder));

            return recorder;
        }

        #endregion Find Elements

        #region EventHandler

        /// <summary>
        /// Drops the time base kept for the display that was removed.
        /// </summary>
        private void OnDisplayRemoved(DisplayRemoved displayRemoved)
        {
            LogTrace(nameof(OnDisplayRemoved));
            RemoveTimeBase(displayRemoved.Data);
        }

        private void OnExit(SystemShutdown obj)
        {
            LogTrace(nameof(OnExit));
            // Calls OnExit on every connected client. A client whose callback throws is removed
            // from clients by OnApplicationCallbackException.
            Broadcast(clients, c => c.OnExit(), OnApplicationCallbackException);
        }

        private void OnNewLap(NewLap newLapPackage)
        {
            LogTrace(nameof(OnNewLap));
            // ToDto runs inside the lambda, so each client gets its own converted copy of the lap
            // data.
            Broadcast(clients, c => c.OnNewLap(newLapPackage.Data.ToDto()), OnApplicationCallbackException);
        }

        private void OnNewSessionEvent(object sender, SessionEventDataArgs e)
        {
            LogTrace(nameof(OnNewSessionEvent));
            Broadcast(clients, c => c.OnNewSessionEvent(e.ToDto()), OnApplicationCallbackException);
        }

        private void OnCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            LogTrace(nameof(OnCompositeSessionLoaded));
            Broadcast(clients, c => c.OnSessionLoaded(e.ToDto()), OnApplicationCallbackException);
        }

        private void OnCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            LogTrace(nameof(OnCompositeSessionUnloaded));
            // The time base for the unloaded composite session is removed before clients are told
            // about it.
            RemoveTimeBase(e.CompositeSessionContainerInstanceIdentifier, e.CompositeSessionInstanceIdentifier);
            Broadcast(clients, c => c.OnSessionRemoved(e.ToDto()), OnApplicationCallbackException);
        }

        /// <summary>
        /// Two transitions lead to OnTelemetryStopped: Stopped from any state except Starting, and
        /// Starting from any state except Stopped. For example, Running to Stopped calls it,
        /// Starting to Stopped does not, and Stopped to Starting does not. All other states do
        /// nothing.
        /// </summary>
        private void OnRecorderStateChanged(RecorderStateChanged obj)
        {
            if (obj.RecorderState == RecorderState.Stopped && obj.PreviousRecorderState != RecorderState.Starting)
            {
                OnTelemetryStopped(obj);
                return;
            }

            if (obj.RecorderState == RecorderState.Starting && obj.PreviousRecorderState != RecorderState.Stopped)
            {
                OnTelemetryStopped(obj);
                return;
            }
        }

        /// <summary>
        /// For each composite session found for the started telemetry, every recorder mapping that
        /// names it and has a recorder is broadcast and then remembered. Remembering it lets OnTelemetryStopped
        /// report the stop later. With no mappings or no composite sessions, nothing is sent.
        /// </summary>
        private void OnTelemetryStarted(TelemetryStarted obj)
        {
            // The mappings are put into a list once, so the Where inside SelectMany below does not
            // ask the manager again for each composite session.
            var recorderMappings = recorderMappingManager.GetMappings().ToList();
            if (!recorderMappings.Any())
                return;

            // Composite sessions that belong to the started telemetry.
            var compositeSessions = GetCompositeSessions(obj.Data);
            if (!compositeSessions.Any())
            {
                return;
            }

            // A mapping names one composite session, so each mapping is visited at most once.
            foreach (var mapping in compositeSessions.SelectMany(cs => recorderMappings.Where(m => m.CompositeSessionId == cs.InstanceIdentifier))
                .Where(cs => cs.Recorder is not null)
                .Select(cs => cs))
            {
                // The broadcast is sent before the mapping is recorded. If recording fails,
                // clients have still been told about the start.
                Broadcast(clients, c => c.OnTelemetryStarted(mapping.ToDto()), OnApplicationCallbackException);
                // TryAdd returns false when this mapping id is already recorded, for example after
                // a second start with no stop in between. That case is only logged.
                if (!recorderMappingsWithTelemetry.TryAdd(mapping.InstanceIdentifier, mapping))
                {
                    LogError($"Unable to add recorder mapping ({mapping.InstanceIdentifier}) with telemetry");
                }
            }
        }

        /// <summary>
        /// Broadcasts a telemetry stop for each recorded mapping of this recorder, then forgets
        /// that mapping. Mappings are matched by RecorderId against the recorder's
        /// InstanceIdentifier.
        /// </summary>
        private void OnTelemetryStopped(RecorderStateChanged obj)
        {
            // ToList takes a snapshot before the loop, so the TryRemove calls inside the loop do
            // not change the sequence being walked.
            foreach (var mapping in recorderMappingsWithTelemetry
                .Where(mapping => mapping.Value.RecorderId == obj.Recorder.InstanceIdentifier)
                .Select(mapping => mapping.Value).ToList())
            {
                Broadcast(clients, c => c.OnTelemetryStopped(mapping.ToDto()), OnApplicationCallbackException);

                // TryRemove returns false if the entry has already been taken out. That case is
                // logged and the loop goes on.
                if (!recorderMappingsWithTelemetry.TryRemove(mapping.InstanceIdentifier, out _))
                {
                    LogError($"Unable to remove recorder mapping ({mapping.InstanceIdentifier}) with telemetry");
                }
            }
        }

        #endregion EventHandler
    }
}
