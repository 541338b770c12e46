/*
 * Exposes the automation server's alarm and application operations over CoreWCF, reading
 * application state through CallOnMainThread and turning missing items or bad input into sender or
 * receiver faults. Alarm change notifications are tracked per operation session id in one shared
 * AlarmsSubscription, while application clients sit in a concurrent dictionary keyed by session id
 * and receive broadcasts. The file, service and SQL race session loaders first check that the
 * target set exists, then gather session summaries and queue load requests with the session
 * service, adding the first summary and overlaying the rest. InitApplicationService resolves the
 * factories and services these loaders use and attaches the event and signal handlers.
 */
using System.Collections.Concurrent;
using CoreWCF;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.AxisMapping;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Search;
using ZenteRix.Api.Signals;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Server.Internal.Services;
using ZenteRix.Platform;
using ZenteRix.Platform.Properties;
using ZenteRix.Platform.Services;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZenteRix.Automation.Server.Services
{
    using Models = ZenteRix.Automation.Api.Models;

    /// <summary>
    /// Base class that encapsulates functionality shared by different automation service implementations.
    /// </summary>
    public abstract partial class AutomationServiceBase :
        IAlarmsService,
        IAutomationService,
        IApplicationService,
        IApplicationServiceWeb,
        IDataSourceService,
        IDiagnosticsService,
        IDialogProviderService,
        IDisplayService,
        INumericDisplayService,
        ZenteRix.Automation.Api.IPageService,
        IParameterDataAccessService,
        IRecorderService,
        ZenteRix.Automation.Api.ISessionService,
        ISetService,
        ISummaryDisplayService,
        ITimeBaseService,
        ITimeBaseServiceWeb,
        ITracerService,
        IUpdateLoopStatisticsService,
        IWaveformDisplayService,
        ZenteRix.Automation.Api.IWorkbookService
    {
        #region Alarms

        /// <summary>
        /// Created on first use by GetAlarmSubscription and then reused, so every subscriber of
        /// this service object goes into the same AlarmsSubscription.
        /// </summary>
        private AlarmsSubscription alarmsSubscription;

        public Models.Alarm GetAlarm(Models.ObjectId id)
        {
            // The lookup runs through CallOnMainThread, and a null alarm becomes a "NoAlarmFound"
            // sender fault, so clients never receive null.
            return this.CallOnMainThread(() =>
            {
                Models.Alarm result = alarmsServices.Value.GetAlarm(id);
                if (result is null)
                    throw FaultFactory.CreateSenderFault<AlarmsServiceFault>("NoAlarmFound", nameof(GetAlarm));

                return result;
            });
        }

        public Models.Alarm[] GetAlarms()
        {
            return this.CallOnMainThread(() => { return alarmsServices.Value.GetAlarms(); });
        }

        public Models.TriggeredAlarm[] GetTriggeredAlarms()
        {
            return this.CallOnMainThread(() => { return alarmsServices.Value.GetTriggeredAlarms(); });
        }

        /// <summary>
        /// The subscription, then the callback channel, then the session id are fetched in that
        /// order, so a missing callback faults before the session id is checked. A second subscribe
        /// from the same session fails TryAddClient and raises "AlreadySubscribed".
        /// </summary>
        public void SubscribeAlarmsChanged()
        {
            AlarmsSubscription sub = GetAlarmSubscription();
            IAlarmsCallbackService alarmsCallback = GetAlarmCallback();
            string id = GetOperationCurrentSessionId<AlarmsServiceFault>();
            if (!sub.TryAddClient(id, alarmsCallback))
            {
                throw FaultFactory.CreateSenderFault<AlarmsServiceFault>("AlreadySubscribed", nameof(SubscribeAlarmsChanged));
            }
        }

        /// <summary>
        /// Removal needs only the session id, not a callback channel; a session that never
        /// subscribed gets a "NotSubscribed" fault.
        /// </summary>
        public void UnsubscribeAlarmsChanged()
        {
            AlarmsSubscription sub = GetAlarmSubscription();
            string id = GetOperationCurrentSessionId<AlarmsServiceFault>();
            if (!sub.TryRemoveClient(id))
            {
                throw FaultFactory.CreateSenderFault<AlarmsServiceFault>("NotSubscribed", nameof(UnsubscribeAlarmsChanged));
            }
        }

        /// <summary>
        /// The channel comes from OperationContext.Current, so this only works while a service
        /// operation is executing; a null channel is reported as a receiver fault.
        /// </summary>
        private static IAlarmsCallbackService GetAlarmCallback()
        {
            IAlarmsCallbackService alarmsCallback = OperationContext.Current.GetCallbackChannel<IAlarmsCallbackService>();
            if (alarmsCallback is null)
            {
                throw FaultFactory.CreateReceiverFault<AlarmsServiceFault>("AlarmsCallbackExpected", nameof(GetAlarmCallback));
            }
            return alarmsCallback;
        }

        private AlarmsSubscription GetAlarmSubscription()
        {
            // Touching alarmsServices.Value here also forces creation of the lazily resolved
            // alarms services.
            return alarmsSubscription ?? (alarmsSubscription = new AlarmsSubscription(alarmsServices.Value));
        }

        #endregion
        
        #region IApplicationService implementation

        /// <summary>
        /// Derived implementations provide the active page and the page and display lists of the
        /// active workbook.
        /// </summary>
        protected abstract IPageViewModel ActivePage { get; }
        protected abstract IList<IPageViewModel> GetPagesOfActiveWorkbook();
        protected abstract IList<IDisplayViewModel> GetDisplaysOfActiveWorkbook();

        /// <summary>
        /// Keyed by operation session id. Connect adds entries, Disconnect removes them, and
        /// Connect and ShowMessage broadcast to every stored callback.
        /// </summary>
        private readonly ConcurrentDictionary<string, IApplicationCallbackService> clients = new ConcurrentDictionary<string, IApplicationCallbackService>();

        public void Connect(string clientName)
        {
            // The session id and callback lookups sit outside the try block, so their faults reach
            // the caller. Errors inside the try are only logged.
            string currentSessionId = GetOperationCurrentSessionId<ApplicationServiceFault>();
            IApplicationCallbackService applicationCallback = GetApplicationCallback();

            try
            {
                // TryAdd ignores a session id that is already present, so a repeated Connect keeps
                // the first callback but still broadcasts OnClientConnected again.
                clients.TryAdd(currentSessionId, applicationCallback);

                // The broadcast also reaches the client that just connected.
                // OnApplicationCallbackException is passed as the handler for callback errors.
                Broadcast(clients, c => c.OnClientConnected(currentSessionId), OnApplicationCallbackException);

                LogInfo($"Connect {clientName}:{currentSessionId}");
            }
            catch (Exception ex)
            {
                LogError($"Connect: {ex.Message}");
            }
        }

        public void Disconnect()
        {
            string currentSessionId = GetOperationCurrentSessionId<ApplicationServiceFault>();

            LogInfo($"Disconnect: {currentSessionId}");

            // Removing an unknown session id does nothing and raises no fault.
            clients.TryRemove(currentSessionId, out _);
        }

        public string GetVersion()
        {
            return this.CallOnMainThread(() => { return environmentInfoProvider.AtlasBuildVersion; });
        }

        /// <summary>
        /// Any flag other than 1 falls back to a plain single-file load; only 1 also gathers the
        /// sibling .ssv files of the same name. Faults from the summary query and the load that
        /// follow the checks do not reach the caller.
        /// </summary>
        public void LoadFileSessionEx(Models.ObjectId setId, string filePath, long flag)
        {
            if (flag != 1L)
            {
                LoadFileSessions(setId, new[] { filePath });
                return;
            }

            // Called only for its check of the set id; the returned set is not used.
            this.FindSet<ApplicationServiceFault>(setId);
      
            if (!fileSystemProvider.FileExists(filePath))
            {
                LogTrace("File does not exist.");
                throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("FileDoesNotExist", nameof(LoadFileSessionEx));
            }

            // Load all ssv files' paths
            List<string> sessionsFilePaths = new List<string>() { filePath };
            string folderPath = Path.GetDirectoryName(filePath);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
            // Example: for C:\data\run.ssv the folder is C:\data, the name is "run", and the
            // pattern is "run.*ssv". That pattern matches run.123.4.ssv, and it can also match
            // run.ssv itself. The grouping step drops run.ssv because "run" has fewer than three
            // dot-separated parts, so the original path is not listed twice.
            string pattern = fileNameWithoutExtension + ".*ssv";
            List<string> allSsvFilePaths = fileSystemProvider.GetFilesInFolder(folderPath, pattern, SearchOption.TopDirectoryOnly).ToList();
            sessionsFilePaths.AddRange(GetGroupedHighestVersionSsvFilePath(allSsvFilePaths));

            // The task is discarded, so the call returns once the paths are gathered. Later
            // failures are only logged inside the asynchronous helpers.
            _ = LoadFileSessionExAsync(setId, sessionsFilePaths);
        }

        private async Task LoadFileSessionExAsync(Models.ObjectId setId, List<string> sessionsFilePaths)
        {
            // If creating the data source fails, it comes back null. Calling
            // GetSessionSummariesAsync on null then throws inside that method's try block, so the
            // same null-summaries path below ends the load.
            ITransientFilesDataSource transientFilesDataSource = GetTransientFilesDataSource(sessionsFilePaths);
            // GetSessionSummariesAsync returns null if the data source fails; the error is logged
            // there and nothing is loaded.
            var sessionSummaries = await GetSessionSummariesAsync(transientFilesDataSource, sessionsFilePaths.ToArray());
            if (sessionSummaries is null)
            {
                return;
            }

            // The first summary becomes the main file session, loaded with
            // SessionLoadStrategy.Add, and the remaining summaries are passed along with it.
            ISessionSummary fileSessionSummary = sessionSummaries.FirstOrDefault();
            LoadFileSession(setId, SessionLoadStrategy.Add, fileSessionSummary, sessionSummaries.Skip(1));
        }

        public void LoadFileSessions(Models.ObjectId setId, string[] filePaths)
        {
            this.FindSet<ApplicationServiceFault>(setId);

            // Every path is checked before any load starts, so one missing file faults the whole
            // call and nothing is loaded.
            List<string> validatedFilePaths = new List<string>(filePaths.Length);
            foreach (string filePath in filePaths)
            {
                if (!fileSystemProvider.FileExists(filePath))
                {
                    LogTrace("File does not exist.");
                    throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("FileDoesNotExist", nameof(LoadFileSessions));
                }

                validatedFilePaths.Add(filePath);
            }

            LoadFileSessionsAsync(setId, validatedFilePaths);
        }

        public void LoadServiceSession(Models.ObjectId setId, Models.ObjectId connectionId, Models.ObjectId sessionId)
        {
            // The licence option gates the feature; without it the caller gets
            // "FeatureNotImplemented" rather than a licence-specific fault.
            if (!licenseService.ValidateLicenceOption("RTA Data Service Connections"))
            {
                throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("FeatureNotImplemented", nameof(LoadServiceSession));
            }

            this.FindSet<ApplicationServiceFault>(setId);

            IDataSource dataSource = this.FindDataSource<ApplicationServiceFault>(connectionId);

            var progress = progressSessionProcessingStatusUpdateFactory.Create();

            // Blocks on .Result until the data source answers. Cast throws if any returned summary
            // is not an IServiceSessionSummary. The filter compares Identity with the string form
            // of sessionId.Id.
            var serviceSessions = dataSource.GetSessionSummariesAsync(null, CancellationToken.None, progress).Result.Cast<IServiceSessionSummary>()
                .Where(summary => summary.Identity == sessionId.Id.ToString())
                .ToList();

            // More than one match is allowed; Load then adds the first match and overlays the
            // others.
            if (serviceSessions.Count < 1)
            {
                throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("SessionCouldNotBeFound", nameof(LoadServiceSession));
            }

            Load(setId, serviceSessions);
        }

        public void LoadSqlRaceSessions(Models.ObjectId setId, string[] keys, string[] connectionStrings)
        {
            this.FindSet<ApplicationServiceFault>(setId);

            // Keys and connection strings are paired by index, so keys[i] is looked up in
            // connectionStrings[i].
            inputValidationServiceForSqlRaceSessions.Validate(keys, connectionStrings);

            var items = GetSessionSummaries(connectionStrings, keys).ToList();

            // GetSessionSummaries drops keys without a unique match and swallows errors, so this
            // count check is where a missing session surfaces. Example: 3 keys with one unmatched
            // give 2 items, which raises a fault before anything is queued.
            if (items.Count != keys.Length)
            {
                throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("SessionCouldNotBeFound", nameof(LoadSqlRaceSessions));
            }

            Load(setId, items);
        }

        public void RemoveSession(Models.SessionId sessionId)
        {
            // Yields both the composite session and its set identifier. The unload request needs
            // the set key, the instance identifier and the session key.
            var compositeSession = this.FindCompositeSession<ApplicationServiceFault>(sessionId, out var setIdentifier);

            // The container identifier is built by casting sessionId.Set to Guid.
            var request = sessionUnloadRequestFactory.Create(new CompositeSessionContainerIdentifier((Guid)sessionId.Set), setIdentifier.Key, compositeSession.InstanceIdentifier, compositeSession.Key);

            // A refused queue request becomes a receiver fault. The unload itself happens later,
            // through the session service.
            if (!sessionService.QueueSessionUnloadRequest(request))
            {
                throw FaultFactory.CreateReceiverFault<ApplicationServiceFault>("QueueSessionUnloadRequestFailed", nameof(RemoveSession));
            }
        }

        public void SetCompareAutoFitLaps(bool autoFit)
        {
            configurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationAutoFitLaps, autoFit);
            // SaveChanges persists the flag immediately, so it outlives this service call.
            configurationService.SaveChanges();
        }

        public void SetCompareAutoFitLimit(double autoFitLimit)
        {
            // The accepted range is 0 to 100 inclusive.
            if (autoFitLimit < 0 || autoFitLimit > 100)
            {
                throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("AutoFitLimitOutOfRange", nameof(SetCompareAutoFitLimit));
            }

            // The cast truncates, so 42.9 is stored as 42.
            configurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationAutoFitLimit, (int)autoFitLimit);
            configurationService.SaveChanges();
        }

        public void ShowMessage(string message)
        {
            LogInfo(message);
            // The message is logged, then sent to every connected client.
            Broadcast(clients, c => c.OnMessageReceived(message), OnApplicationCallbackException);
        }

        public IEnumerable<ISessionSummary> GetSessionSummaries(string[] connectionStrings, string[] keys)
        {
            // Results are collected as the loop goes, so summaries found before an exception are
            // still returned.
            List<ISessionSummary> sessionSummaries = new List<ISessionSummary>();
            try
            {
                var count = connectionStrings.Count();
                // The loop count comes from connectionStrings and keys is indexed by the same i.
                // If keys is shorter, the out-of-range exception is caught and logged, ending the
                // loop.
                for (var i = 0; i < count; i++)
                {
                    var summaries = sessionQueryService.LoadSessionSummaries(connectionStrings[i], new[] { new SessionKey(keys[i]) });
                    // A key adds a summary only when its connection returns exactly one. None or
                    // several are skipped silently, and the caller compares counts to detect this.
                    if (summaries is not null && summaries.Any() && summaries.Count == 1)
                    {
                        sessionSummaries.Add(summaries.First());
                    }
                }
            }
            catch (Exception ex)
            {
                LogError($"GetSessionSummaries failed: {ex.Message}");
            }

            return sessionSummaries;
        }

        /// <summary>
        /// Any error, including a null dataSource, is logged and turns into a null result, so
        /// callers must check for null. On success the summaries are narrowed to filePaths by
        /// GetSessionSummariesToProcess.
        /// </summary>
        public async Task<IEnumerable<ISessionSummary>> GetSessionSummariesAsync(IDataSource dataSource, string[] filePaths)
        {
            try
            {
                var progress = progressSessionProcessingStatusUpdateFactory.Create();
                return GetSessionSummariesToProcess(await dataSource.GetSessionSummariesAsync(null, CancellationToken.None, progress), filePaths);
            }
            catch (Exception ex)
            {
                LogError($"GetSessionSummariesAsync failed: {ex.Message}");
            }
            return null;
        }

        private IApplicationCallbackService GetApplicationCallback()
        {
            // Same check as GetAlarmCallback, except that a missing callback is also logged before
            // the fault.
            var callback = OperationContext.Current.GetCallbackChannel<IApplicationCallbackService>();
            if (callback is null)
            {
                LogError("Callback expected");
                throw FaultFactory.CreateReceiverFault<ApplicationServiceFault>("CallbackExpected", nameof(GetApplicationCallback));
            }
            return callback;
        }

        /// <summary>
        /// Used in LoadFileSessionEx to have a list only containing one file path per session identifier.
        /// </summary>
        /// <param name="ssvFilePaths">
        /// .ssv file paths whose names end with '.identifier.version', e.g. foo.123.4.ssv
        /// interpretation: 123 is the session's external unique identifier - 4 is the session's version
        /// </param>
        /// <returns>
        /// An IEnumerable with only the .ssv file paths with the highest version per identifier
        /// </returns>
        private static IEnumerable<string> GetGroupedHighestVersionSsvFilePath(IEnumerable<string> ssvFilePaths)
        {
            // Example: foo.123.2.ssv, foo.123.4.ssv, foo.77.1.ssv and foo.ssv yield foo.123.4.ssv
            // and foo.77.1.ssv. The identifier is the second-to-last part, so bar.x.123.4 groups
            // under 123.
            Dictionary<string, (string path, int version)> grouped = new Dictionary<string, (string path, int version)>();

            foreach (string filePath in ssvFilePaths)
            {
                var parts = Path.GetFileNameWithoutExtension(filePath).Split('.'); // e.g. foo.123.4

                var length = parts.Length;
                // Names with fewer than three parts, or with a non-numeric last part, are skipped
                // entirely.
                if (length >= 3 && int.TryParse(parts[length - 1], out int version)) // e.g. 4
                {
                    string externalUniqueIdentifier = parts[length - 2]; // e.g. 123

                    if (!grouped.ContainsKey(externalUniqueIdentifier))
                    {
                        grouped[externalUniqueIdentifier] = (filePath, version);
                    }
                    else if (grouped[externalUniqueIdentifier].version < version)
                    {
                        grouped[externalUniqueIdentifier] = (filePath, version);
                    }
                }
            }

            return grouped.Values.Select(v => v.path);
        }

        private ITransientFilesDataSource GetTransientFilesDataSource(List<string> filePaths)
        {
            try
            {
                // Any failure is logged and null is returned. The caller's summary query then
                // fails and loads nothing.
                var transientDataSource = transientDataSourceFactory.CreateTransientFileDataSource();
                transientDataSource.FilePaths = filePaths;
                return transientDataSource;
            }
            catch (Exception e)
            {
                logger.Error("Unable to create TransientFilesDataSource", e);
            }

            return null;
        }

        /// <summary>
        /// Dependencies are resolved before any handler is attached, and eventDataProvider in
        /// particular must be set before its SessionEventDataUpdated subscription. The
        /// sessionService and signalBus fields must already be assigned.
        /// </summary>
        private void InitApplicationService(IComponentResolver componentResolver)
        {
            sessionLoadRequestFactory = componentResolver.Resolve<ISessionLoadRequestFactory>();
            sessionUnloadRequestFactory = componentResolver.Resolve<ISessionUnloadRequestFactory>();
            transientDataSourceFactory = componentResolver.Resolve<ITransientDataSourceFactory>();
            sessionQueryService = componentResolver.Resolve<ISessionQueryService>();
            recorderMappingManager = componentResolver.Resolve<IRecordersMappingManager>();
            eventDataProvider = componentResolver.Resolve<IEventDataProvider>();
            configurationService = componentResolver.Resolve<IConfigurationService>();
            licenseService = componentResolver.Resolve<ILicenceService>();

            sessionService.CompositeSessionLoaded += OnCompositeSessionLoaded;
            sessionService.CompositeSessionUnloaded += OnCompositeSessionUnloaded;
            eventDataProvider.SessionEventDataUpdated += OnNewSessionEvent;

            signalBus.Subscribe<NewLap>(OnNewLap);
            signalBus.Subscribe<SystemShutdown>(OnExit);
            signalBus.Subscribe<RecorderStateChanged>(OnRecorderStateChanged);
            signalBus.Subscribe<TelemetryStarted>(OnTelemetryStarted);
            signalBus.Subscribe<DisplayRemoved>(OnDisplayRemoved);
        }

        /// <summary>
        /// All summaries share one requestId, used as the CompositeSessionIdentifier, so they load
        /// into one composite session within the set.
        /// </summary>
        private void Load(Models.ObjectId setIdentifier, IEnumerable<ISessionSummary> sessionSummaries)
        {
            try
            {
                bool first = true;
                Guid requestId = Guid.NewGuid();

                foreach (ISessionSummary sessionSummary in sessionSummaries)
                {
                    ISessionLoadRequestContext context;

                    // The SessionType "FileSession" test comes first, then IServiceSessionSummary;
                    // anything else is treated as a database session opened through its connection
                    // string.
                    if (sessionSummary.SessionType == "FileSession")
                    {
                        context = new FileSessionLoadRequestContext(sessionSummary.FileSessionPath, null);
                    }
                    else if (sessionSummary is IServiceSessionSummary servicesSessionSummary)
                    {
                        // The connection list is read on the main thread. The WebSocket URI comes
                        // from the connection whose configured Uri equals the summary's
                        // ServiceUri, and it is null when none matches.
                        IReadOnlyCollection<IServiceDataSource> serviceConnections = this.CallOnMainThread(() => { return serviceConnectionController.ServiceConnections; });
                        Uri serviceUri = servicesSessionSummary.ServiceUri;
                        Uri webSocketUri = serviceConnections
                            .Select(ds => ds.Connection)
                            .Where(sc => sc.Config.Uri == serviceUri)
                            .Select(sc => sc.Config.WebSocketUri)
                            .FirstOrDefault();
                        var externalSessionIdentifiers = new List<string>();
                        context = new ServiceSessionLoadRequestContext(serviceUri, webSocketUri, servicesSessionSummary.Identity, externalSessionIdentifiers);
                    }
                    else
                    {
                        context = new DatabaseSessionLoadRequestContext(sessionSummary.ConnectionString, null);
                    }

                    // Example: for three summaries the strategies are Add, Add|Overlay and
                    // Add|Overlay.
                    SessionLoadStrategy loadStrategy = SessionLoadStrategy.Add;
                    if (!first)
                    {
                        loadStrategy |= SessionLoadStrategy.Overlay;
                    }

                    var request = sessionLoadRequestFactory.Create(new CompositeSessionContainerIdentifier((Guid)setIdentifier), (CompositeSessionIdentifier)requestId, sessionSummary, context, loadStrategy);
                    if (!sessionService.QueueSessionLoadRequest(request, new List<string>()))
                    {
                        // This fault is thrown inside the try block, so the general catch below
                        // replaces it with "LoadAsyncFatalError". Requests queued before the
                        // failure stay queued.
                        throw FaultFactory.CreateReceiverFault<ApplicationServiceFault>("QueueSessionLoadRequestFailed", nameof(Load));
                    }

                    first = false;
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                logger.Error("LoadAsync fatal error", e);
                throw FaultFactory.CreateReceiverFault<ApplicationServiceFault>("LoadAsyncFatalError", nameof(Load));
            }
        }

        /// <summary>
        /// Readonly fields are set at construction. The non-readonly ones are assigned later,
        /// several of them in InitApplicationService.
        /// </summary>
        protected readonly IActiveDisplayManager ActiveDisplayManager;
        private IServiceConnectionController serviceConnectionController;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private readonly IDisplayPropertiesController displayPropertiesController;
        private readonly IAtlasEnvironmentInfoProvider environmentInfoProvider;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly ZenteRix.Platform.Presentation.Wpf.Interfaces.Page.IPageService pageService;
        private readonly IParameterPropertiesController parameterPropertiesController;
        private readonly IProgressSessionProcessingStatusUpdateFactory progressSessionProcessingStatusUpdateFactory;
        private readonly ZenteRix.Api.Data.Sessions.ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly ISummarySnapshotService summarySnapshotService;
        private readonly IUpdateLoop updateLoop;
        private readonly ZenteRix.Api.Presentation.Workbooks.IWorkbookService workbookService;
        private IProfilingService2 profilingService;
        private readonly IXAxisMappingSelector xAxisMappingSelector;
        private readonly IAutomationServicesRegistry servicesRegistry;
        /// <summary>
        /// Resolved on first access to Value, for example by the first alarm call or by
        /// GetAlarmSubscription.
        /// </summary>
        private readonly Lazy<IAlarmsAutomationServices> alarmsServices;
        private ISessionLoadRequestFactory sessionLoadRequestFactory;
        private ISessionUnloadRequestFactory sessionUnloadRequestFactory;
        private ITransientDataSourceFactory transientDataSourceFactory;
        private ISessionQueryService sessionQueryService;
        private IPdaService pdaService;
        private IRecordersMappingManager recorderMappingManager;
        private ISessionEventService sessionEventService;
        private IEventDataProvider eventDataProvider;
        private ITransientDataService transientDataService;
        private IConfigurationService configurationService;
        private ILicenceService licenseService;
        private ISessionLoadRequestContextFactory sessionLoadRequestContextFactory;
        private IInputValidationServiceForSqlRaceSessions inputValidationServiceForSqlRaceSessions;
        private IAssociateFilterer associateFilterer;
        #endregion
    }
}
