using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.RTA;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;
using ZenteRix.Api.Model;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ISessionSummary = ZenteRix.Api.Data.Sessions.ISessionSummary;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISessionService"/>: the sets of the program (each added set takes the lowest free set number)
    /// and the composite sessions loaded into them. Load and unload requests are queued and run one after
    /// another in the background: a session file or database session is loaded through SQL Race's
    /// <see cref="SessionManager"/> (a session file is a SQLite database) with its associated sessions; a data service
    /// session is mounted as a SQL Race session through the service's <see cref="RTASessionManager"/>.
    /// </summary>
    public sealed class SessionService : ISessionService
    {
        private readonly object sync = new object();
        private readonly HashSet<SessionKey> telemetryStartedSessions = new HashSet<SessionKey>();
        private readonly List<CompositeSessionContainerController> containers = new List<CompositeSessionContainerController>();
        private readonly ISignalBus signalBus;
        private readonly ILogger logger;
        private readonly IClipboardService clipboardService;
        private readonly object queueSync = new object();
        private Task queue = Task.CompletedTask;
        private readonly Dictionary<(Uri, Uri), RTASessionManager> serviceSessionManagers = new Dictionary<(Uri, Uri), RTASessionManager>();
        private Workbook workbook;

        public SessionService(ISignalBus signalBus, ILogger logger, IClipboardService clipboardService)
        {
            this.signalBus = signalBus;
            this.logger = logger;
            this.clipboardService = clipboardService;
            signalBus.Subscribe<RecorderStateChanged>(OnRecorderStateChanged);
        }

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionLoaded;

        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionUnloaded;

        public event EventHandler<IdentifierEventArgs<ISessionUnloadRequest>> SessionRemoved;

        /// <summary>
        /// The loads here name their set by identifier and announce themselves with <see cref="SessionLoading"/>; no load
        /// processes an append target of a set named by number: not raised.
        /// </summary>
        public event EventHandler<LoadSessionSummaryEventArgs> AppendTargetSessionProcessed;

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionUnloading;

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionColorChanged;

        public event EventHandler<ContainerCompositeSessionCollectionChangedEventArgs> CompositeSessionContainerCollectionChanged;

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionParametersChanged;

        public event EventHandler<CompositeSessionNewDataArrivedEventArgs> CompositeSessionNewDataArrived;

        public event EventHandler<IdentifierEventArgs<CompositeSessionContainerIdentifier>> CompositeSessionContainerRemoving;

        /// <summary>
        /// A loaded session that was live (recording) is no longer live.
        /// </summary>
        public event EventHandler<SessionSummaryEventArgs> LiveSessionClosed;

        public IReadOnlyCollection<ICompositeSessionContainerController> CompositeSessionContainerControllers
        {
            get
            {
                lock (sync)
                {
                    return containers.Cast<ICompositeSessionContainerController>().ToList();
                }
            }
        }

        public ICompositeSessionContainerController GetCompositeSessionContainerController(CompositeSessionKey key)
        {
            return CompositeSessionContainerControllers.FirstOrDefault(c => c.GetCompositeSession(key) != null);
        }

        public ICompositeSessionContainerController AddCompositeSessionContainer()
        {
            lock (sync)
            {
                var setNumber = 1;
                while (containers.Any(c => c.SetNumber == setNumber))
                {
                    setNumber++;
                }

                var container = new CompositeSessionContainerController(setNumber);
                containers.Add(container);
                signalBus.Send(new CompositeSessionContainerAdded(container));
                return container;
            }
        }

        /// <summary>
        /// A recorder made a live session: raised when a load request of a recorder's mapping loads it.
        /// </summary>
        public event EventHandler<SessionSummaryEventArgs> LiveSessionCreated;

        /// <summary>
        /// Processing a session's configuration belongs to the ATLAS session file (.ssn) loader, which is not in the tree:
        /// not raised.
        /// </summary>
        public event EventHandler<IdentifierEventArgs<SessionKey>> ConfigurationProcessed;

        public bool IsSessionInUse(SessionKey sessionKey)
        {
            return CompositeSessionContainerControllers.Any(c => c.CompositeSessions.Any(s => s.SessionControllers.Any(sc => sc.Key == sessionKey)));
        }

        /// <summary>
        /// A set of the model's number, when no set has it (the next free number when none is named).
        /// </summary>
        public ICompositeSessionContainerController TryAddCompositeSessionContainer(CompositeSessionContainerModel compositeSessionContainerModel)
        {
            if (compositeSessionContainerModel == null || compositeSessionContainerModel.SetNumber <= 0)
            {
                return AddCompositeSessionContainer();
            }

            lock (sync)
            {
                if (containers.Any(c => c.SetNumber == compositeSessionContainerModel.SetNumber))
                {
                    return null;
                }

                var container = new CompositeSessionContainerController(compositeSessionContainerModel.SetNumber);
                containers.Add(container);
                signalBus.Send(new CompositeSessionContainerAdded(container));
                return container;
            }
        }

        public void RemoveCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            CompositeSessionContainerRemoving?.Invoke(this, new IdentifierEventArgs<CompositeSessionContainerIdentifier>(compositeSessionContainerIdentifier));
            CompositeSessionContainerController container;
            lock (sync)
            {
                container = containers.FirstOrDefault(c => c.InstanceIdentifier == compositeSessionContainerIdentifier);
                if (container == null)
                {
                    return;
                }

                containers.Remove(container);
            }

            UnloadSessionsOf(container);
            signalBus.Send(new CompositeSessionContainerRemoved(container));
        }

        public bool QueueSessionLoadRequest(ISessionLoadRequest sessionLoadRequest, IList<string> viewTypes)
        {
            var container = FindContainer(sessionLoadRequest.CompositeSessionContainerInstanceIdentifier);
            if (container == null)
            {
                logger.Warning($"Session load refused: there is no set {sessionLoadRequest.CompositeSessionContainerInstanceIdentifier}.");
                return false;
            }

            if (!(sessionLoadRequest.Context is FileSessionLoadRequestContext) && !(sessionLoadRequest.Context is DatabaseSessionLoadRequestContext)
                && !(sessionLoadRequest.Context is ServiceSessionLoadRequestContext))
            {
                logger.Warning("Session load refused: only session files, database sessions and data service sessions are loaded through SQL Race.");
                return false;
            }

            Enqueue(() => Load(container, sessionLoadRequest));
            return true;
        }

        public bool QueueSessionUnloadRequest(ISessionUnloadRequest sessionUnloadRequest)
        {
            var container = FindContainer(sessionUnloadRequest.CompositeSessionContainerIdentifier);
            var compositeSession = container?.CompositeSessions.FirstOrDefault(s =>
                s.Key == sessionUnloadRequest.CompositeSessionKey || s.InstanceIdentifier == sessionUnloadRequest.CompositeSessionIdentifier);
            if (compositeSession == null)
            {
                logger.Warning("Session unload refused: the set holds no such session.");
                return false;
            }

            if (sessionUnloadRequest.SessionInstanceIdentifier != SessionIdentifier.Empty && compositeSession.SessionControllers.Count > 1)
            {
                Enqueue(() => RemoveSession(container, compositeSession, sessionUnloadRequest));
                return true;
            }

            Enqueue(() => Unload(container, compositeSession));
            return true;
        }

        public void UnloadAllSessions()
        {
            List<CompositeSessionContainerController> current;
            lock (sync)
            {
                current = containers.ToList();
            }

            foreach (var container in current)
            {
                UnloadSessionsOf(container);
            }
        }

        public bool CanConnectToDatabase(string connectionString)
        {
            Core.Initialize();
            return SessionManager.CreateSessionManager().IsAvailable(connectionString);
        }

        /// <summary>
        /// Puts the reference of the set of that name (its workbook, name and sessions: <see cref="SessionReferenceText"/>) on the clipboard.
        /// </summary>
        public void SessionReferenceCopy(string setName)
        {
            var set = CompositeSessionContainerControllers.FirstOrDefault(s => s.DisplayName == setName);
            if (set == null)
            {
                logger.Warning($"Session reference not copied: there is no set named '{setName}'.");
                return;
            }

            clipboardService.CopyToClipboard(SessionReferenceText.Write(workbook?.Filename ?? string.Empty, set));
        }

        /// <summary>
        /// Loads the sessions of the reference into the set as the reference groups them: each composite session of the
        /// reference becomes a new composite session of the set, its sessions loaded into it one after another.
        /// </summary>
        public void SessionReferenceLoad(SessionReference sessionReference, CompositeSessionContainerIdentifier targetSetIdentifier)
        {
            var container = FindContainer(targetSetIdentifier);
            if (container == null)
            {
                logger.Warning($"Session reference not loaded: there is no set {targetSetIdentifier}.");
                return;
            }

            if (!SessionReferenceText.TryRead(sessionReference.SessionReferenceText, out var compositeSessions, out var reason))
            {
                logger.Warning("Session reference not loaded: " + reason);
                return;
            }

            foreach (var sessions in compositeSessions)
            {
                var compositeSessionIdentifier = new CompositeSessionIdentifier(Guid.NewGuid());
                foreach (var (key, connectionString) in sessions)
                {
                    Enqueue(() => LoadReferencedSession(container, compositeSessionIdentifier, key, connectionString));
                }
            }
        }

        /// <summary>
        /// Puts the whole of the set's primary composite session on the timeline: its time base becomes the session's range.
        /// </summary>
        public void SetLoadedSessionIsOnTimeLine(ICompositeSessionContainerController compositeSessionContainerController)
        {
            (compositeSessionContainerController as CompositeSessionContainerController)?.SetIsOnTimeline(true);
            var primary = compositeSessionContainerController.PrimaryCompositeSession;
            primary?.SetTimebase(primary.StartTime, primary.EndTime, true);
        }

        /// <summary>
        /// In the background, after the loads queued before it: the program holds a set for each set of the workbook, and
        /// the sessions saved with each set that it does not hold yet are queued for loading into it (by key and connection,
        /// each composite session's sessions into one composite session, each under its saved instance identifier), which
        /// <see cref="WorkbookSessionsQueuedForLoading"/> announces; once they are loaded <see cref="WorkbookSessionsLoaded"/>
        /// is sent. Sessions are loaded with all their parameters, so the visible parameters need nothing more.
        /// </summary>
        public void ScheduleBackgroundWorkbookProcessing(Workbook workbook, IList<string> visibleParameters)
        {
            this.workbook = workbook;
            Enqueue(() =>
            {
                try
                {
                    while (CompositeSessionContainerControllers.Count < workbook.CompositeSessionContainerModels.Count)
                    {
                        AddCompositeSessionContainer();
                    }

                    var queued = new List<Guid>();
                    var sets = CompositeSessionContainerControllers.OrderBy(c => c.SetNumber).ToList();
                    for (var i = 0; i < workbook.CompositeSessionContainerModels.Count; i++)
                    {
                        var model = workbook.CompositeSessionContainerModels[i];
                        var container = (CompositeSessionContainerController)(model.SetNumber > 0
                            ? sets.FirstOrDefault(c => c.SetNumber == model.SetNumber) ?? TryAddCompositeSessionContainer(model)
                            : sets[i]);
                        container.CompositeSessionContainerModel.RecorderMappings.AddRange(model.RecorderMappings
                            .Where(m => container.CompositeSessionContainerModel.RecorderMappings.All(r => r.InstanceIdentifier != m.InstanceIdentifier)).ToList());
                        foreach (var compositeSession in model.CompositeSessions.OrderBy(c => c.Index))
                        {
                            var compositeSessionIdentifier = new CompositeSessionIdentifier(compositeSession.InstanceIdentifier == Guid.Empty ? Guid.NewGuid() : compositeSession.InstanceIdentifier);
                            foreach (var session in compositeSession.Sessions.Where(s => !IsSessionInUse(new SessionKey(s.Key))))
                            {
                                queued.Add(session.InstanceIdentifier);
                                Enqueue(() => LoadReferencedSession(container, compositeSessionIdentifier, new SessionKey(session.Key), session.ConnectionString,
                                    session.InstanceIdentifier));
                            }

                            Enqueue(() => RestoreCompositeSessionState(container, compositeSessionIdentifier, compositeSession));
                        }
                    }

                    signalBus.Send(new WorkbookSessionsQueuedForLoading(queued));
                    Enqueue(() => signalBus.Send(new WorkbookSessionsLoaded()));
                }
                catch (Exception ex)
                {
                    logger.Error("Workbook processing failed", ex);
                }
            });
        }

        /// <summary>
        /// The composite session reloaded from the workbook takes its saved enabled state and compare mode again.
        /// </summary>
        private static void RestoreCompositeSessionState(CompositeSessionContainerController container, CompositeSessionIdentifier identifier, CompositeSessionModel model)
        {
            var compositeSession = container.CompositeSessions.FirstOrDefault(s => s.InstanceIdentifier == identifier);
            if (compositeSession == null)
            {
                return;
            }

            container.SetEnabled(compositeSession.Key, model.Enabled);
            if (compositeSession.SessionCompareMode != model.SessionCompareMode)
            {
                container.SetSessionCompareMode(compositeSession.Key, model.SessionCompareMode, default, 0);
            }
        }

        private void UnloadSessionsOf(CompositeSessionContainerController container)
        {
            foreach (var session in container.CompositeSessions)
            {
                Unload(container, session);
            }
        }

        private CompositeSessionContainerController FindContainer(CompositeSessionContainerIdentifier identifier)
        {
            lock (sync)
            {
                return containers.FirstOrDefault(c => c.InstanceIdentifier == identifier);
            }
        }

        private void Enqueue(Action work)
        {
            lock (queueSync)
            {
                queue = queue.ContinueWith(_ => work(), TaskScheduler.Default);
            }
        }

        /// <summary>
        /// Loads the session and its associated sessions into a composite session of the set: an overlaid load joins
        /// the set's last composite session, a load for a composite session the set holds joins that one, any other
        /// load makes a new composite session. <see cref="SessionLoading"/> is sent as the load begins (for a request
        /// without a summary, once the file's first session is found), then <see cref="SessionLoaded"/>, or
        /// <see cref="SessionLoadError"/> when it fails.
        /// </summary>
        private void Load(CompositeSessionContainerController container, ISessionLoadRequest request, Guid sessionInstanceIdentifier = default)
        {
            ICompositeSessionController existing = null;
            try
            {
                Core.Initialize();
                var manager = SessionManager.CreateSessionManager();
                var connectionString = request.Context is FileSessionLoadRequestContext file
                    ? SqlRaceConnections.ForFile(file.FilePath)
                    : (request.Context as DatabaseSessionLoadRequestContext)?.ConnectionString;
                if (request.SessionSummary == null)
                {
                    request = new SessionLoadRequest(request.CompositeSessionContainerInstanceIdentifier, request.CompositeSessionInstanceIdentifier,
                        FirstSessionOf(connectionString), request.Context, request.LoadStrategy, request.AppendBatchIdentifier, request.RecorderMappingInfo)
                    {
                        ClearContainer = request.ClearContainer
                    };
                }

                var summary = request.SessionSummary;
                signalBus.Send(new SessionLoading(request));
                if (request.ClearContainer)
                {
                    UnloadSessionsOf(container);
                }

                existing = (request.LoadStrategy & SessionLoadStrategy.Overlay) != 0
                    ? container.CompositeSessions.LastOrDefault()
                    : container.CompositeSessions.FirstOrDefault(s => s.InstanceIdentifier == request.CompositeSessionInstanceIdentifier);
                var compositeSession = existing as CompositeSessionController ?? new CompositeSessionController(
                    request.CompositeSessionInstanceIdentifier == CompositeSessionIdentifier.Empty ? new CompositeSessionIdentifier(Guid.NewGuid()) : request.CompositeSessionInstanceIdentifier,
                    container.InstanceIdentifier,
                    AtlasColors.AtlasSystemColours[container.CompositeSessions.Count % AtlasColors.AtlasSystemColours.Length]);

                var service = request.Context as ServiceSessionLoadRequestContext;
                var sessionController = Follow(new SessionController(service != null ? OpenServiceSession(service, summary.Key) : manager.Load(summary.Key, connectionString),
                    summary, container.InstanceIdentifier,
                    compositeSession.InstanceIdentifier, sessionInstanceIdentifier));
                compositeSession.AddSession(sessionController);
                if (request.RecorderMappingInfo != null)
                {
                    LiveSessionCreated?.Invoke(this, new SessionSummaryEventArgs(summary));
                }

                foreach (var associate in AssociatesOf(manager, request.Context, summary.Key, connectionString))
                {
                    compositeSession.AddSession(Follow(new SessionController(manager.Load(associate.Key, associate.ConnectionString), associate, container.InstanceIdentifier,
                        compositeSession.InstanceIdentifier)));
                    sessionController.AddLoadedAssociate(associate.Key);
                }

                if (existing != null)
                {
                    CompositeSessionParametersChanged?.Invoke(this, new CompositeSessionControllerEventArgs(container, compositeSession));
                    signalBus.Send(new SessionLoaded(new SessionLoadedData(container, compositeSession, request)));
                    return;
                }

                compositeSession.EndTimeChanged += OnCompositeSessionEndTimeChanged;
                compositeSession.ModeChanged += (sender, e) => signalBus.Send(new CompositeSessionModeChanged(new CompositeSessionControllerEventArgs(container, compositeSession)));
                container.Add(compositeSession);
                CompositeSessionContainerCollectionChanged?.Invoke(this,
                    new ContainerCompositeSessionCollectionChangedEventArgs(container.InstanceIdentifier, SessionCollectionChangedState.Added));
                CompositeSessionLoaded?.Invoke(this, new CompositeSessionControllerEventArgs(container, compositeSession));
                container.NotifyCompositeSessionLoaded(compositeSession);
                if ((request.LoadStrategy & SessionLoadStrategy.FocusOnLoadCompletion) != 0)
                {
                    SetPrimaryCompositeSession(container.InstanceIdentifier, compositeSession.InstanceIdentifier);
                }

                signalBus.Send(new SessionLoaded(new SessionLoadedData(container, compositeSession, request)));
            }
            catch (Exception ex)
            {
                logger.Error("Session load failed", ex);
                signalBus.Send(new SessionLoadError(new SessionLoadedData(container, existing, request)));
            }
        }

        /// <summary>
        /// Loads a session of a reference alone (without its stored associates: the reference names each session it loads).
        /// </summary>
        private void LoadReferencedSession(CompositeSessionContainerController container, CompositeSessionIdentifier compositeSessionIdentifier, SessionKey key, string connectionString,
            Guid sessionInstanceIdentifier = default)
        {
            Core.Initialize();
            var summary = SessionManager.CreateSessionManager().FindSummaryBy(key, connectionString);
            if (summary == null)
            {
                logger.Warning($"Session {key} of the session reference is not found at its connection.");
                return;
            }

            Load(container, new SessionLoadRequest(container.InstanceIdentifier, compositeSessionIdentifier, new SqlRaceSessionSummary(summary, connectionString, null),
                new DatabaseSessionLoadRequestContext(connectionString, Array.Empty<SessionKey>()), SessionLoadStrategy.Add, Guid.Empty), sessionInstanceIdentifier);
        }

        /// <summary>
        /// Opens the data service's session with the child sessions the request names, mounted as one SQL Race session under
        /// the session's key (a new key when its identity is no Guid), once its configuration is mounted. One manager is kept
        /// for each service address: the sessions it opened read their data through it.
        /// </summary>
        private IClientSession OpenServiceSession(ServiceSessionLoadRequestContext service, SessionKey key)
        {
            if (!serviceSessionManagers.TryGetValue((service.ServiceUri, service.WebSocketUri), out var serviceManager))
            {
                serviceManager = RTASessionManager.Open(service.ServiceUri, service.WebSocketUri);
                serviceSessionManagers.Add((service.ServiceUri, service.WebSocketUri), serviceManager);
            }

            var clientSession = serviceManager.OpenSessionsAsync(key == SessionKey.Empty ? SessionKey.NewKey() : key, service.SessionIdentity,
                service.ExternalSessionIdentifiers, CancellationToken.None).GetAwaiter().GetResult();
            clientSession.WaitForConfiguration().GetAwaiter().GetResult();
            return clientSession;
        }

        private SessionController Follow(SessionController sessionController)
        {
            sessionController.StateChanged += (sender, e) => OnLiveSessionUpdated(sessionController);
            sessionController.SessionDetailChanged += (sender, e) => OnLiveSessionUpdated(sessionController);
            sessionController.LiveSessionClosed += (sender, e) => LiveSessionClosed?.Invoke(this, new SessionSummaryEventArgs(sessionController.SessionSummary));
            sessionController.IdentifierChanged += (sender, e) => signalBus.Send(new SessionIdentifierChanged(e.Identifier, e.SessionKey));
            return sessionController;
        }

        /// <summary>
        /// A recorder that stops has ended its session's data first: a loaded session that is no longer live says so.
        /// </summary>
        private void OnRecorderStateChanged(RecorderStateChanged signal)
        {
            foreach (var sessionController in CompositeSessionContainerControllers.SelectMany(c => c.CompositeSessions).SelectMany(s => s.SessionControllers).OfType<SessionController>())
            {
                sessionController.AnnounceLiveEnded();
            }
        }

        private static ISessionSummary FirstSessionOf(string connectionString)
        {
            var found = SqlRaceConnections.FindSessions(connectionString).FirstOrDefault()
                ?? throw new InvalidOperationException("The session file holds no session.");
            return new SqlRaceSessionSummary(found, connectionString, null);
        }

        /// <summary>
        /// The associated sessions the request names (all sessions of the associated files, the given keys), or, where it
        /// names none, those stored with the session; none for a data service session (its children are mounted with it).
        /// </summary>
        private static IEnumerable<SqlRaceSessionSummary> AssociatesOf(SessionManager manager, ISessionLoadRequestContext context, SessionKey key, string connectionString)
        {
            if (context is ServiceSessionLoadRequestContext)
            {
                return Enumerable.Empty<SqlRaceSessionSummary>();
            }

            if (context is FileSessionLoadRequestContext file && file.AssociateFilePaths != null)
            {
                return file.AssociateFilePaths.SelectMany(path =>
                    SqlRaceConnections.FindSessions(SqlRaceConnections.ForFile(path)).Select(s => new SqlRaceSessionSummary(s, SqlRaceConnections.ForFile(path), path))).ToList();
            }

            var stored = manager.LoadAssociatesForSession(key, connectionString);
            var keys = (context as DatabaseSessionLoadRequestContext)?.AssociateSessionKeys;
            return stored.Where(s => keys == null || keys.Contains(s.Key))
                .Select(s => new SqlRaceSessionSummary(s, connectionString, (context as FileSessionLoadRequestContext)?.FilePath)).ToList();
        }

        /// <summary>
        /// New data: the first data of each live session tells that its telemetry started (<see cref="TelemetryStarted"/>, once a session).
        /// </summary>
        private void OnCompositeSessionEndTimeChanged(object sender, EventArgs e)
        {
            var compositeSession = (ICompositeSessionController)sender;
            foreach (var sessionController in compositeSession.SessionControllers.Where(s => s.State == ZenteRix.Api.Data.Sessions.SessionState.RecordingLive))
            {
                bool started;
                lock (telemetryStartedSessions)
                {
                    started = telemetryStartedSessions.Add(sessionController.Key);
                }

                if (started)
                {
                    signalBus.Send(new TelemetryStarted(sessionController.Key));
                }
            }

            CompositeSessionNewDataArrived?.Invoke(this, new CompositeSessionNewDataArrivedEventArgs(compositeSession));
        }

        private void Unload(CompositeSessionContainerController container, ICompositeSessionController compositeSession)
        {
            if (compositeSession is CompositeSessionController removing)
            {
                removing.IsRemoving = true;
                removing.EndTimeChanged -= OnCompositeSessionEndTimeChanged;
            }

            CompositeSessionUnloading?.Invoke(this, new CompositeSessionControllerEventArgs(container, compositeSession));
            if (!container.Remove(compositeSession.Key))
            {
                return;
            }

            signalBus.Send(new CompositeSessionCleared(container.InstanceIdentifier, compositeSession.InstanceIdentifier));
            CompositeSessionUnloaded?.Invoke(this, new CompositeSessionRemovedEventArgs(container.InstanceIdentifier, compositeSession.InstanceIdentifier, compositeSession.Key));
            CompositeSessionContainerCollectionChanged?.Invoke(this,
                new ContainerCompositeSessionCollectionChangedEventArgs(container.InstanceIdentifier, SessionCollectionChangedState.Removed));
            signalBus.Send(new SessionUnloaded(new SessionUnloadedData(compositeSession.Key, container.InstanceIdentifier, compositeSession.InstanceIdentifier,
                SessionIdentifier.Empty)));
        }

        /// <summary>
        /// Removes the one session the request names from its composite session (<see cref="SessionRemoved"/>, then
        /// <see cref="SessionUnloaded"/> for that session).
        /// </summary>
        private void RemoveSession(CompositeSessionContainerController container, ICompositeSessionController compositeSession, ISessionUnloadRequest request)
        {
            var session = compositeSession.SessionControllers.FirstOrDefault(s => s.InstanceIdentifier == request.SessionInstanceIdentifier.Value);
            if (session == null || !((CompositeSessionController)compositeSession).RemoveSession(session.Key))
            {
                return;
            }

            SessionRemoved?.Invoke(this, new IdentifierEventArgs<ISessionUnloadRequest>(request));
            CompositeSessionParametersChanged?.Invoke(this, new CompositeSessionControllerEventArgs(container, compositeSession));
            signalBus.Send(new SessionUnloaded(new SessionUnloadedData(compositeSession.Key, container.InstanceIdentifier, compositeSession.InstanceIdentifier,
                request.SessionInstanceIdentifier)));
        }

        public event EventHandler<LiveSessionSummaryEventArgs> LiveSessionUpdated;

        /// <summary>
        /// The set whose number the display (by identity) has in the workbook whose sets are loaded.
        /// </summary>
        public ICompositeSessionContainerController GetCompositeSessionContainerControllerForDisplay(IScopeIdentity displayScopeIdentity)
        {
            var currentWorkbook = workbook;
            if (currentWorkbook == null || displayScopeIdentity == null)
            {
                return null;
            }

            var display = AllDisplays(currentWorkbook.Pages.SelectMany(p => p.Displays).Concat(currentWorkbook.Displays))
                .FirstOrDefault(d => d.Identity == displayScopeIdentity.Identity);
            return display == null
                ? null
                : CompositeSessionContainerControllers.FirstOrDefault(c => c.SetNumber == display.CompositeSessionContainerSetNumber);
        }

        public bool IsSessionLive(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier)
        {
            return FindCompositeSession(compositeSessionContainerIdentifier, compositeSessionIdentifier)?.SessionControllers.Any(IsLive) == true;
        }

        public void SetPrimaryCompositeSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier)
        {
            var container = CompositeSessionContainerControllers.FirstOrDefault(c => c.InstanceIdentifier == compositeSessionContainerIdentifier) as CompositeSessionContainerController;
            if (FindCompositeSession(compositeSessionContainerIdentifier, compositeSessionIdentifier) is CompositeSessionController compositeSession)
            {
                container?.SetPrimary(compositeSession);
            }
        }

        public void SetAllLoadedSessionsIsOnTimeLine()
        {
            foreach (var container in CompositeSessionContainerControllers.Where(c => c.CompositeSessions.Count > 0))
            {
                SetLoadedSessionIsOnTimeLine(container);
            }
        }

        /// <summary>
        /// The colour of the composite session's place in its set, as a composite session gets it when it is loaded.
        /// </summary>
        public void SetLoadedSessionCompositeSessionColor(ICompositeSessionController compositeSessionController)
        {
            var container = CompositeSessionContainerControllers.FirstOrDefault(c => c.InstanceIdentifier == compositeSessionController.CompositeSessionContainerInstanceIdentifier);
            var index = container?.CompositeSessions.ToList().IndexOf(compositeSessionController) ?? -1;
            if (index < 0)
            {
                return;
            }

            compositeSessionController.Color = AtlasColors.AtlasSystemColours[index % AtlasColors.AtlasSystemColours.Length];
            CompositeSessionColorChanged?.Invoke(this, new CompositeSessionControllerEventArgs(container, compositeSessionController));
        }

        private ICompositeSessionController FindCompositeSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier)
        {
            return CompositeSessionContainerControllers.FirstOrDefault(c => c.InstanceIdentifier == compositeSessionContainerIdentifier)?
                .CompositeSessions.FirstOrDefault(s => s.InstanceIdentifier == compositeSessionIdentifier);
        }

        private static bool IsLive(ISessionController sessionController)
        {
            return sessionController.State == ZenteRix.Api.Data.Sessions.SessionState.RecordingLive || sessionController.State == ZenteRix.Api.Data.Sessions.SessionState.LiveViewNoConnection;
        }

        private void OnLiveSessionUpdated(SessionController sessionController)
        {
            if (IsLive(sessionController))
            {
                LiveSessionUpdated?.Invoke(this, new LiveSessionSummaryEventArgs(sessionController.SessionSummary));
            }
        }

        private static IEnumerable<ZenteRix.Api.Model.Display> AllDisplays(IEnumerable<ZenteRix.Api.Model.Display> displays)
        {
            return displays.SelectMany(d => new[] { d }.Concat(AllDisplays(d.Displays)));
        }
    }
}
