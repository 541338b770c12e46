/*
 * Keeps one session set's list of composite session lines in step with the session service, the
 * signal bus and the set's container controller. Signal and event handlers first check that the
 * message is for this container. They then use the dispatchers to add placeholder lines while
 * loads run, assign or append loaded sessions, and drop lines on unload or error. Children is
 * guarded by sessionLocker. Two unload dictionaries, guarded by unloadListLock, record what a
 * multi-item remove has already requested so that later steps skip covered items; they are drained
 * as SessionUnloaded signals arrive. Batch append loads are counted per Guid until the completion
 * check reports them, and drag-and-drop and the commands start loads, promotions, duplicates and
 * removals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.SessionBrowser.DTO;
using ZenteRix.Plugins.SessionBrowser.Extensions;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Signals;
using SELNEVO.Core;
using StringExtensions = ZenteRix.Plugins.SessionBrowser.Extensions.StringExtensions;


namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal sealed class SessionSetViewModel : DisposableBindableBase, ISessionSetViewModel, ISetDroppable
    {
        private readonly IDialogProvider dialogProvider;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private readonly ILiveSessionLoadManager liveSessionLoadManager;
        private readonly ILogger logger;
        private readonly IRecordersService recordersService;
        private readonly ISessionBrowserController sessionBrowserController;
        private readonly ISessionLoadRequestFactory sessionLoadRequestFactory;
        private readonly IDataSourceService dataSourceService;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly IViewModelsFactory viewModelsFactory;
        private readonly IWorkbookService workbookService;

        /// <summary>
        /// Maps each batch append Guid to its expected size and how many sessions have counted as
        /// loaded. InitializeBatchAppendLoad adds an entry and
        /// VerifyLoadingToCompositeSessionIsComplete removes it once the result is reported.
        /// Neither lock is taken around it.
        /// </summary>
        private readonly Dictionary<Guid, AppendLoad> activeAppendLoads;

        /// <summary>
        /// Composite sessions that the current remove has asked to unload, keyed by container. The
        /// field is null whenever nothing is pending, so HandleSessionUnloaded can return without
        /// locking; the Remove* helpers set it back to null once the last entry goes.
        /// </summary>
        private Dictionary<CompositeSessionContainerIdentifier, List<CompositeSessionIdentifier>> compositeSessionUnloadList;
        /// <summary>
        /// Sessions that the current remove has asked to unload, keyed by their owning composite
        /// session; null when nothing is pending, under the same rules as
        /// compositeSessionUnloadList.
        /// </summary>
        private Dictionary<CompositeSessionIdentifier, List<SessionIdentifier>> sessionUnloadList;

        /// <summary>
        /// Taken around every enumeration or mutation of Children in this class's helpers, because
        /// loads, unloads and UI commands arrive on different dispatchers.
        /// </summary>
        private readonly object sessionLocker = new();
        /// <summary>
        /// Guards both unload dictionaries, including the swap between null and a fresh dictionary.
        /// </summary>
        private readonly object unloadListLock = new();

        /// <summary>
        /// Types reported through DataTypes so that the drag-and-drop layer knows what this set
        /// accepts.
        /// </summary>
        private static readonly Type[] SupportedDragDropTypes = new Type[]
        {
            typeof (RecorderViewModelBase),
            typeof(IEnumerable<IDataSourceSessionSummaryViewModel>),
            typeof(DraggableObject)
        };

        /// <summary>
        /// All collaborators are injected; the container controller is exposed as a property
        /// because the bindings and the child view models created by the factory read it.
        /// </summary>
        public SessionSetViewModel(ISignalBus signalBus, ILogger logger, IWorkbookService workbookService, IDialogProvider dialogProvider, ILiveSessionLoadManager liveSessionLoadManager, IRecordersService recordersService, IDispatcherSchedulerProvider dispatcherSchedulerProvider, ICompositeSessionContainerController compositeSessionContainerController, ISessionBrowserController sessionBrowserController, IViewModelsFactory viewModelsFactory, ISessionService sessionService, ISessionLoadRequestFactory sessionLoadRequestFactory, IDataSourceService dataSourceService)
        {
            this.signalBus = signalBus;
            this.logger = logger;
            this.workbookService = workbookService;
            this.dialogProvider = dialogProvider;
            this.liveSessionLoadManager = liveSessionLoadManager;
            this.recordersService = recordersService;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            CompositeSessionContainerController = compositeSessionContainerController;
            this.sessionBrowserController = sessionBrowserController;
            this.viewModelsFactory = viewModelsFactory;
            this.sessionService = sessionService;
            this.sessionLoadRequestFactory = sessionLoadRequestFactory;
            this.dataSourceService = dataSourceService;

            // Batch counters must exist before any SessionLoaded or SessionLoadError signal can
            // arrive through the subscriptions made below.
            activeAppendLoads = new Dictionary<Guid, AppendLoad>();

            // Children is created before the commands because every can-execute predicate
            // enumerates it.
            Children = new DeferredNotificationObservableCollection<ICompositeSessionViewModel>();

            InitialiseCommands();

            // Disposables must exist before SubscribeToSignals, since Subscribe<T> adds each
            // subscription token to it.
            Disposables = new CompositeDisposable();
            SubscribeToSignals();
            SubscribeToEvents();
        }

        /// <summary>
        /// Reads and writes go straight through to the container controller.
        /// HandleCompositeSessionContainerAliasChanged sets this property on the dispatcher so that
        /// the UI is notified.
        /// </summary>
        public string Alias
        {
            get => CompositeSessionContainerController.Alias;
            set
            {
                CompositeSessionContainerController.Alias = value;
                OnPropertyChanged(nameof(Alias));
            }
        }

        public bool CanExecuteRemoveRecorder
        {
            get
            {
                lock (sessionLocker)
                {
                    // Enabled when at least one selected line carries a recorder and is neither
                    // loading nor removing, so a busy line never blocks another eligible one.
                    return Children
                        .Any(x =>
                            x.IsSelected &&
                            x.HasRecorder &&
                            !x.IsLoading &&
                            !x.IsRemoving);
                }
            }
        }

        public bool CanExecuteRemoveSession
        {
            get
            {
                lock (sessionLocker)
                {
                    // A set counts as selected when its own line is selected, or through a
                    // selected child whose parent line is not selected; the two groups are kept
                    // apart because they have different final rules.
                    List<ICompositeSessionViewModel> selectedSets = Children.Where(c => c.IsSelected).ToList();
                    List<ICompositeSessionViewModel> subItemsSelected = Children.Where(c => !c.IsSelected && c.Children.Any(d => d.IsSelected)).ToList();

                    bool anySubItemsSelected = subItemsSelected.Any();

                    // Nothing selected at either level, so there is nothing to remove.
                    if (selectedSets.Any() == false && !anySubItemsSelected)
                    {
                        return false;
                    }

                    IEnumerable<ICompositeSessionViewModel> removingSetSelected =
                        selectedSets.Where(
                            c => c.IsRemoving || c.IsLoading);
                    IEnumerable<ICompositeSessionViewModel> removingChildSubItemSelected =
                        subItemsSelected.Where(
                            c => c.IsRemoving || c.IsLoading);

                    // Any involved line that is still loading or already removing disables the
                    // command for the whole selection. For example, one idle selected set plus one
                    // loading selected set gives false.
                    if (
                        removingSetSelected.Any() ||
                        removingChildSubItemSelected.Any())
                    {
                        return false;
                    }

                    // A selected child is enough by itself, even on a line that has no composite
                    // controller.
                    if (anySubItemsSelected)
                    {
                        return true;
                    }

                    // With only whole lines selected, at least one must have a composite
                    // controller; a selection made only of recorder lines with no loaded session
                    // returns false here.
                    return selectedSets.Where(c => c.CompositeSessionController != null).Any();
                }
            }
        }

        public bool CanExecuteRemoveSessionAndRecorder
        {
            // True only when both the session rule and the recorder rule allow the action.
            get { return CanExecuteRemoveSession && CanExecuteRemoveRecorder; }
        }

        public DeferredNotificationObservableCollection<ICompositeSessionViewModel> Children { get; }

        public AtlasColor Color
        {
            get => CompositeSessionContainerController.SetColor;
            set
            {
                CompositeSessionContainerController.SetColor = value;
                OnPropertyChanged(nameof(Color));
            }
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; }
        public Type[] DataTypes => SupportedDragDropTypes;

        public CompositeDisposable Disposables { get; }

        public ICommand DuplicateCommand { get; private set; }

        public string Flag => CompositeSessionContainerController.SetFlag;

        public int Number => CompositeSessionContainerController.SetNumber;

        public DelegateCommand PromoteCommand { get; set; }

        public ICommand RemoveCommand { get; private set; }

        public DelegateCommand RemoveRecorderBehaviourCommand { get; set; }

        public DelegateCommand RemoveSessionAndRecorderBehaviourCommand { get; set; }

        public DelegateCommand RemoveSessionBehaviourCommand { get; set; }

        public ListSortDirection SortDirection { get; set; }

        public string SortText { get; set; }

        /// <summary>
        /// The null argument makes this call resolve to the two-parameter overload, so a drop
        /// through this interface is handled as a drop onto the set itself, with no target line;
        /// dropTarget and removeDragSource are not used.
        /// </summary>
        public bool Drop(object data, IDropTarget dropTarget = null, bool removeDragSource = false)
        {
            return Drop(data, null);
        }

        /// <summary>
        /// Hierarchy lookup: a null parent asks for this set's own lines, another session set
        /// returns its lines, and anything else has no children.
        /// </summary>
        public IEnumerable<IHierarchicalItem> GetChildren(object parent)
        {
            if (parent == null)
            {
                return Children;
            }

            if (parent is ISessionSetViewModel vm)
            {
                return vm.Children;
            }

            return Enumerable.Empty<IHierarchicalItem>();
        }

        public void InitializeBatchAppendLoad(Guid batchAppendLoadIdentifier, int batchSize)
        {
            // Dictionary.Add throws if the same batch Guid is registered twice. The batchSize
            // stored here is the denominator in the completion message.
            activeAppendLoads.Add(batchAppendLoadIdentifier, new AppendLoad(batchSize));
            logger.Information($"Batch Append Load {batchAppendLoadIdentifier} " +
                               $"to Set {CompositeSessionContainerController.SetNumber} ({CompositeSessionContainerController.DisplayName}) " +
                               $"initialised for {batchSize} sessions"
            );
        }

        public void SyncSessions()
        {
            // Lines are built in model Index order; a composite with no model sorts as index 0,
            // before positive indexes.
            foreach (ICompositeSessionController compositeSessionController in CompositeSessionContainerController.CompositeSessions.OrderBy(a => a.CompositeSessionModel?.Index ?? 0))
            {
                // Composite sessions with no session controllers get no line.
                if (!compositeSessionController.SessionControllers.Any())
                {
                    continue;
                }

                ICompositeSessionViewModel compositeSessionViewModel = viewModelsFactory.CreateCompositeSessionViewModel(CompositeSessionContainerController, compositeSessionController, true);

                lock (sessionLocker)
                {
                    Children.Add(compositeSessionViewModel);
                }
            }

            // Recorder lines that have no container are restored now only if a workbook exists and
            // is not yet flagged Loaded; otherwise HandleWorkbookSessionsLoaded schedules the same
            // sync when the WorkbookSessionsLoaded signal arrives.
            Workbook workbook = workbookService.CurrentWorkbook;

            if (workbook != null && (workbook.State & WorkbookState.Loaded) == 0)
            {
                SyncContainerLessRecorders();
            }
        }

        public bool Drop(object data, ICompositeSessionViewModel dropTarget)
        {
            // A dragged set of session summaries: null entries and entries with an empty key are
            // dropped, and the method still returns true when none survive, so the drop counts as
            // handled even though nothing loads.
            if (data is IEnumerable<IDataSourceSessionSummaryViewModel> sessionSummaries && sessionSummaries != null)
            {
                List<IDataSourceSessionSummaryViewModel> sessions = new List<IDataSourceSessionSummaryViewModel>();
                foreach (IDataSourceSessionSummaryViewModel sessionSummary in sessionSummaries)
                {
                    // For absolute safety
                    if (sessionSummary != null && sessionSummary.SessionKey != SessionKey.Empty)
                    {
                        sessions.Add(sessionSummary);
                    }
                }

                if (sessions.Any())
                {
                    // A null dropTarget loads the summaries as new lines; a target line with a
                    // composite controller receives them as an append.
                    ExecuteDropCommand(dropTarget, sessions.ToArray());
                }

                return true;
            }
            else if (data is RecorderViewModelBase recorderViewModel)
            {
                // Recorders follow their own path, which can refuse the drop and return false.
                return DropRecorder(dropTarget, recorderViewModel);
            }

            return false;
        }

        /// <summary>
        /// Signal subscriptions are disposed first, then the .NET events on the service and
        /// container controller are detached.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            Disposables.Dispose();
            UnsubscribeFromEvents();
        }

        private void AddCompositeSessionViewModel(ISessionSummary sessionSummary, bool forceAdd, IList<ISessionSummary> associatedToLoad)
        {
            //Check composite session doesn't already exist
            if (!forceAdd)
            {
                // The duplicate check matches by session key. The SessionLoading signal passes
                // forceAdd false, so a second SessionLoading signal for a session already shown is
                // ignored, while the in-progress and append paths pass true and always add.
                ICompositeSessionViewModel existingViewModel;
                lock (sessionLocker)
                {
                    existingViewModel = Children.OfType<ICompositeSessionViewModel>().FirstOrDefault(x => x.SessionSummary?.Key == sessionSummary.Key);
                }

                if (existingViewModel != null)
                {
                    return;
                }
            }

            // The new line starts out as a loading placeholder built from the summary and the
            // associated summaries; AssignLoadedSession later finds it by key and gives it the
            // real controller.
            ICompositeSessionViewModel compositeSession = viewModelsFactory.CreateCompositeSessionViewModel(CompositeSessionContainerController, sessionSummary, associatedToLoad);

            compositeSession.IsLoading = true;

            // The add goes through the immediate dispatcher's Send with no state object; the lock
            // is still taken inside because other threads read Children.
            dispatcherSchedulerProvider.ImmediateDispatcher
                .Send(
                    arg =>
                    {
                        lock (sessionLocker)
                        {
                            Children.Add(compositeSession);
                        }
                    }, null);
        }

        /// <summary>
        /// Handles a Full load that adds one more session to a line that already exists, matched by
        /// the loaded composite controller's instance identifier. A result for a line not shown
        /// here is ignored.
        /// </summary>
        private void AppendSession(SessionLoaded loadedSession)
        {
            ICompositeSessionViewModel existingCompositeSessionViewModel;
            lock (sessionLocker)
            {
                existingCompositeSessionViewModel = Children
                    .OfType<ICompositeSessionViewModel>()
                    .FirstOrDefault(x => x.CompositeSessionController != null && x.CompositeSessionController.InstanceIdentifier == loadedSession.Data.CompositeSessionController.InstanceIdentifier);
            }

            if (existingCompositeSessionViewModel != null)
            {
                // Updates the line, counts the session toward its batch if it has one, then checks
                // whether the line or the batch is finished.
                existingCompositeSessionViewModel.AddLoadedSession();
                IncrementAppendSessionLoadedCount(loadedSession.Data.Request.AppendBatchIdentifier);
                VerifyLoadingToCompositeSessionIsComplete(existingCompositeSessionViewModel, loadedSession.Data.Request);
            }
        }

        /// <summary>
        /// Marks an existing composite line as loading while sessions are appended to it.
        /// Placeholders for new lines are added by AddCompositeSessionViewModel instead.
        /// </summary>
        private void AppendToCompositeSessionViewModel(CompositeSessionIdentifier compositeSessionIdentifier)
        {
            ICompositeSessionViewModel compositeSessionViewModel;
            lock (sessionLocker)
            {
                compositeSessionViewModel = Children.OfType<ICompositeSessionViewModel>().FirstOrDefault(x => x.CompositeSessionController != null && x.CompositeSessionController.InstanceIdentifier == compositeSessionIdentifier);
            }

            if (compositeSessionViewModel == null)
            {
                return;
            }

            // The flag is set through the immediate dispatcher because IsLoading drives bound UI
            // state.
            dispatcherSchedulerProvider.ImmediateDispatcher
                .Send(
                    arg =>
                    {
                        compositeSessionViewModel.IsLoading = true;
                    }, null);
        }

        /// <summary>
        /// Puts a freshly loaded composite controller on the right line. Recorder-driven loads are
        /// matched by recorder mapping, other loads by session key. If no line matches, a new line
        /// is created from the loaded controller. The set order is refreshed at the end.
        /// </summary>
        private void AssignLoadedSession(SessionLoaded loadedSession)
        {
            ICompositeSessionViewModel compositeSessionViewModel;

            if (loadedSession.Data.Request.RecorderMappingInfo != null)
            {
                lock (sessionLocker)
                {
                    // LastOrDefault picks the most recently added line for this mapping, which
                    // matters after the streamed-recorder branch below has split a line in two.
                    compositeSessionViewModel = Children.OfType<ICompositeSessionViewModel>().LastOrDefault(x => x.RecorderMapping?.Model.InstanceIdentifier == loadedSession.Data.Request.RecorderMappingInfo.InstanceIdentifier);
                }

                // Streamed-from-recorder loads that come from a line get special handling; any
                // other recorder load falls through to the general assignment below with whatever
                // line was found, which may be null.
                if (compositeSessionViewModel != null && loadedSession.Data.Request.RecorderMappingInfo.Mode == RecorderMode.LoadSessionTransferredStreamedFromRecorder && loadedSession.Data.Request.RecorderMappingInfo.LoadedFrom == SessionLoadSource.Line)
                {
                    // Check if the composite session view model has a session already assigned
                    // If it has, create a new composite session view model and assign it
                    ICompositeSessionViewModel targetCompositeSessionViewModel;
                    // The recorder line already shows a session. The recorder is detached from
                    // that line and the new session gets a fresh line, so the old session stays
                    // visible.
                    if (compositeSessionViewModel.CompositeSessionController != null)
                    {
                        // Remove link to recorder from old composite session view model
                        compositeSessionViewModel.RecorderMapping = null;

                        targetCompositeSessionViewModel = viewModelsFactory.CreateCompositeSessionViewModel(CompositeSessionContainerController, loadedSession.Data.CompositeSessionController, false);

                        lock (sessionLocker)
                        {
                            Children.Add(targetCompositeSessionViewModel);
                        }
                    }
                    else
                    {
                        targetCompositeSessionViewModel = compositeSessionViewModel;
                    }

                    AssignMissingCalculatedSessionPropertiesToCompositeSession(targetCompositeSessionViewModel);

                    targetCompositeSessionViewModel.AssignLoadedSession(loadedSession.Data.CompositeSessionController, true);
                    // Loading is cleared on the line that was matched by recorder mapping, which
                    // may differ from the target line when a new line was created.
                    compositeSessionViewModel.IsLoading = false;

                    UpdateSessionOrder();

                    return;
                }
            }

            else
            {
                lock (sessionLocker)
                {
                    // A placeholder with no controller matches by key alone. A line that has a
                    // controller must also match the loaded controller's instance identifier, so
                    // two lines showing the same session key stay distinct.
                    compositeSessionViewModel = Children.OfType<ICompositeSessionViewModel>().FirstOrDefault(x =>
                        {
                            SessionKey? viewModelSessionKey = x.SessionSummary?.Key;

                            SessionKey requestSessionKey = loadedSession.Data.Request.SessionKey;

                            // if we jumped straight to full session loading, the session still hasn't been found here
                            // so we will need to check any sessions that failed to load
                            if (SessionStartedLoadingBeforeBrowserOpened(x))
                            {
                                return viewModelSessionKey == requestSessionKey;
                            }
                            else
                            {
                                return viewModelSessionKey == requestSessionKey && x.CompositeSessionController.InstanceIdentifier == loadedSession.Data.CompositeSessionController.InstanceIdentifier;
                            }
                        }
                    );

                    // For file sessions, FriendlyName and DataSourceRoot are filled from the file
                    // path before the controller is assigned; a null match is allowed because the
                    // helper returns early on null.
                    SetCalculatedSessionPropertiesFromFilePath(compositeSessionViewModel?.SessionSummary);
                }
            }

            if (compositeSessionViewModel != null)
            {
                ISessionLoadResult sessionLoadResult = loadedSession.Data;

                ISessionLoadRequest request = sessionLoadResult.Request;

                // A session stored from a recorder onto a line that already has a controller is
                // appended as an extra session rather than replacing the controller.
                if (request.RecorderMappingInfo != null && request.RecorderMappingInfo.Mode == RecorderMode.LoadSessionTransferredStoredFromRecorder && compositeSessionViewModel.CompositeSessionController != null)
                {
                    AppendSession(loadedSession);
                }
                else
                {
                    Guid appendBatchIdentifier = request.AppendBatchIdentifier;

                    // Outside a batch the line stops loading at once. Inside a batch the session
                    // is counted instead, and the completion check below decides when to stop.
                    if (appendBatchIdentifier == Guid.Empty)
                    {
                        compositeSessionViewModel.IsLoading = false;
                    }
                    else
                    {
                        IncrementAppendSessionLoadedCount(appendBatchIdentifier);
                    }

                    compositeSessionViewModel.AssignLoadedSession(sessionLoadResult.CompositeSessionController, true);
                    VerifyLoadingToCompositeSessionIsComplete(compositeSessionViewModel, request);
                }

                // Database-backed sessions get any still missing friendly name or root from the
                // matching data source; for file sessions the values set above take precedence
                // because only empty values are filled.
                AssignMissingCalculatedSessionPropertiesToCompositeSession(compositeSessionViewModel);
            }
            else
            {
                // No placeholder exists, for example when the load started before this set's lines
                // were built, so a line is created directly from the loaded controller.
                ICompositeSessionViewModel newCompositeSessionViewModel = viewModelsFactory.CreateCompositeSessionViewModel(CompositeSessionContainerController, loadedSession.Data.CompositeSessionController, true);

                lock (sessionLocker)
                {
                    Children.Add(newCompositeSessionViewModel);
                }
            }

            UpdateSessionOrder();
        }

        /// <summary>
        /// Looks up the database data source whose connection string equals the session's; without
        /// a match nothing changes. Only empty FriendlyName and DataSourceRoot values are filled,
        /// as transient properties on the summary.
        /// </summary>
        private void AssignMissingCalculatedSessionPropertiesToCompositeSession(ICompositeSessionViewModel compositeSessionViewModel)
        {
            // Get all data sources that are Database Data Sources and match the connection string of the incoming composite session view model
            IEnumerable<IDatabaseDataSource> dataSources = dataSourceService.GetDataSources().OfType<IDatabaseDataSource>();
            string connectionString = compositeSessionViewModel.SessionSummary.ConnectionString;
            IDatabaseDataSource dataSource = dataSources.FirstOrDefault(x => x.GetConnectionString() == connectionString);
            if (dataSource == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(compositeSessionViewModel.FriendlyName))
            {
                compositeSessionViewModel.SessionSummary.AddOrUpdateTransientProperty("FriendlyName", dataSource.FriendlyName);
            }

            if (string.IsNullOrEmpty(compositeSessionViewModel.DataSourceRoot))
            {
                compositeSessionViewModel.SessionSummary.AddOrUpdateTransientProperty("DataSourceRoot", dataSource.GetDataSourceName());
            }
        }

        /// <summary>
        /// Fills FriendlyName and DataSourceRoot from a file session's path, split into directory
        /// and file name, and overwrites any values already there. Non-file sessions, with a null
        /// or empty path, and null summaries are left alone.
        /// </summary>
        private static void SetCalculatedSessionPropertiesFromFilePath(ISessionSummary sessionSummary)
        {
            if (sessionSummary == null || string.IsNullOrEmpty(sessionSummary.FileSessionPath))
            {
                return;
            }

            StringExtensions.GetDirectoryAndFileName(sessionSummary.FileSessionPath, out string fileDataSourceRoot, out string fileName);
            sessionSummary.AddOrUpdateTransientProperty("FriendlyName", fileName);
            sessionSummary.AddOrUpdateTransientProperty("DataSourceRoot", fileDataSourceRoot);
        }

        /// <summary>
        /// A line with no composite controller is still a placeholder, so AssignLoadedSession can
        /// only match it by session key.
        /// </summary>
        private bool SessionStartedLoadingBeforeBrowserOpened(ICompositeSessionViewModel compositeSessionViewModel)
        {
            return compositeSessionViewModel.CompositeSessionController == null;
        }

        /// <summary>
        /// Handles a failed session inside a Full append. The owning line is found by the request's
        /// composite instance identifier.
        /// </summary>
        private void CancelChildSessionLoading(SessionLoadError loadedSession)
        {
            ISessionLoadRequest request = loadedSession.SessionLoadResult.Request;

            ICompositeSessionViewModel existingCompositeSessionViewModel;
            lock (sessionLocker)
            {
                existingCompositeSessionViewModel = Children
                    .OfType<ICompositeSessionViewModel>()
                    .FirstOrDefault(x => x.CompositeSessionController != null && x.CompositeSessionController.InstanceIdentifier == request.CompositeSessionInstanceIdentifier);
            }

            if (existingCompositeSessionViewModel != null)
            {
                // The failure counts toward the batch only when the line already lists a session
                // with this identifier, so a failed session that never appeared is not counted.
                if (request.AppendBatchIdentifier != Guid.Empty && existingCompositeSessionViewModel.Children.OfType<ISessionViewModel>().Any(s => s.Identifier == request.SessionSummary.Identifier))
                {
                        IncrementAppendSessionLoadedCount(request.AppendBatchIdentifier);
                }
                    
                // Runs even for failures, so a batch whose last session failed still clears
                // loading and reports its totals.
                VerifyLoadingToCompositeSessionIsComplete(existingCompositeSessionViewModel, request);
            }
        }

        /// <summary>
        /// Clears the loading flag on the recorder line for this mapping. Returns false when no
        /// such line exists, and the caller then falls back to the normal error path.
        /// </summary>
        private bool CancelRecorderLoading(IRecorderMappingInfo recorderMapping)
        {
            return UpdateRecordingLoadingStatus(recorderMapping.InstanceIdentifier, null, false);
        }

        private bool CanExecuteDuplicateCommand()
        {
            lock (sessionLocker)
            {
                // Exactly one selected line, and that line neither loading nor removing; two
                // selected lines disable duplication.
                return Children.Count(s => s.IsSelected) == 1 && !Children.Any(x => x.IsSelected && (x.IsRemoving || x.IsLoading));
            }
        }

        /// <summary>
        /// Mirrors ExecutePromoteCommand's search, so the command is enabled exactly when that
        /// search would find a line to promote.
        /// </summary>
        private bool CanExecutePromoteCommand()
        {
            lock (sessionLocker)
            {
                return
                    Children.OfType<ICompositeSessionViewModel>()
                        .FirstOrDefault(
                            x =>
                                !x.IsLoading &&
                                !x.IsRemoving &&
                                x.IsSelected &&
                                !x.IsPrimary &&
                                x.CompositeSessionController != null) !=
                    null;
            }
        }

        /// <summary>
        /// Empty here means a recorder line with no composite session behind it; UpdateSessionOrder
        /// pushes such lines to the bottom.
        /// </summary>
        private bool CompositeSessionIsEmpty(ICompositeSessionViewModel compositeSessionViewModel)
        {
            return compositeSessionViewModel.CompositeSessionController == null && compositeSessionViewModel.HasRecorder;
        }

        /// <summary>
        /// Adds a recorder to the set, either onto an existing line (dropTarget) or as a new line
        /// at the end. Returns false when the recorder cannot be loaded as a session, or when it is
        /// recording and a target line was given. The set order is refreshed whenever the recorder
        /// can be loaded as a session, even if the drop was refused.
        /// </summary>
        private bool DropRecorder(ICompositeSessionViewModel dropTarget, RecorderViewModelBase recorderViewModel)
        {
            if (!recorderViewModel.CanRecorderBeLoadedAsSession)
            {
                //Drag drop not possible
                return false;
            }

            bool dragDropIsPossible = true;
            Guid recorderId = recorderViewModel.Recorder.InstanceIdentifier;

            RecorderMappingModel recorderMappingModel = new RecorderMappingModel
            {
                RecorderId = recorderId,
                RecorderColor = recorderViewModel.RecorderColor,
                PromoteToPrimary = recorderViewModel.PromoteToPrimary
            };

            // Dropping onto a specific line is refused while the recorder is recording; dropping
            // onto the set itself is not.
            if (dropTarget != null)
            {
                if (recordersService.TryGetRecorder(recorderId, out IRecorder recorder) && recorder.IsRecording) //Dragging not supported when recorder is recording, show error...
                {
                    dialogProvider.ShowOkMessageBox(Properties.Resources.RunningRecorderCannotBeAdded);
                    dragDropIsPossible = false;
                }
                else
                    //Get the index of the drop target, and drop the viewmodel into that new position
                {
                    lock (sessionLocker)
                    {
                        // The mapping takes the target line's current position, for example 2 when
                        // the target is the third line, and the target line receives it.
                        recorderMappingModel.Index = Children.IndexOf(dropTarget);
                    }

                    dropTarget.Drop(recorderMappingModel);
                }
            }
            else
            {
                //Treat as new recorder added to end of the list
                lock (sessionLocker)
                {
                    // A new line goes at the end, so its index equals the current count, for
                    // example 4 when the set shows four lines.
                    recorderMappingModel.Index = Children.Count;
                }

                ICompositeSessionViewModel newViewModel = viewModelsFactory.CreateCompositeSessionViewModel(CompositeSessionContainerController, recorderMappingModel);
                bool recorderMappingSourceIsLineMonitoring;
                lock (sessionLocker)
                {
                    // Evaluated before the add: true when no existing line already maps this
                    // recorder. It is passed to the live load so that the first line for a
                    // recorder is treated differently from a repeat.
                    recorderMappingSourceIsLineMonitoring = Children.All(r => r.RecorderMapping == null || r.RecorderMapping.Model.RecorderId != recorderId);
                    Children.Add(newViewModel);
                }

                IRecorderMappingViewModel recorderMapping = newViewModel?.RecorderMapping;
                // Only a recorder that is already recording starts a live session load straight
                // away; an idle recorder just shows an empty recorder line.
                if (recorderMapping != null && recorderMapping.Recorder.IsRecording)
                {
                    liveSessionLoadManager.LoadLiveSession(recorderMapping.Model, recorderMapping.Recorder, recorderMappingSourceIsLineMonitoring);
                }
            }

            // RecorderAdded is sent only for accepted drops, and with no container argument.
            if (dragDropIsPossible)
            {
                signalBus.Send(new RecorderAdded(null, recorderViewModel.Recorder));
            }

            UpdateSessionOrder();

            return dragDropIsPossible;
        }

        private void ExecuteDropCommand(ICompositeSessionViewModel target, params IDataSourceSessionSummaryViewModel[] sessionSummaryViewModels)
        {
            // A target line that already has a composite controller receives the sessions as one
            // append batch with a new Guid and a Single|Full strategy; otherwise each summary
            // becomes its own new line with Single.
            if (target?.CompositeSessionController != null)
            {
                AppendSessionData selectedSessionData = new AppendSessionData(sessionSummaryViewModels, Guid.NewGuid(), target);

                LoadSessions(selectedSessionData, SessionLoadStrategy.Single | SessionLoadStrategy.Full);
            }
            else
            {
                SelectedSessionData selectedSessionData = new SelectedSessionData(sessionSummaryViewModels);
                LoadSessions(selectedSessionData, SessionLoadStrategy.Single);
            }
        }

        /// <summary>
        /// Requests a second load of the selected line's session into a new composite session with
        /// a fresh Guid, reusing the line's connection string and associate keys. The strategy is
        /// the enum's zero value and the list passed with the request is empty.
        /// </summary>
        private void ExecuteDuplicateCommand()
        {
            // Read without sessionLocker; the can-execute check already requires exactly one
            // selected line, and the guard below covers an empty selection.
            ICompositeSessionViewModel[] selectedSet = Children.Where(s => s.IsSelected).ToArray();

            if (selectedSet.Length == 0)
            {
                return;
            }

            ICompositeSessionViewModel selected = selectedSet[0];

            ISessionSummary summary = selected.SessionSummary;

            DatabaseSessionLoadRequestContext databaseSessionLoadRequestContext = new DatabaseSessionLoadRequestContext(
                                                                                    connectionString: summary.ConnectionString,
                                                                                    associateSessionKeys: summary.AssociateKeys);

            ISessionLoadRequest sessionLoadRequest = sessionLoadRequestFactory.Create(CompositeSessionContainerController.InstanceIdentifier, new CompositeSessionIdentifier(Guid.NewGuid()), summary, databaseSessionLoadRequestContext, default(SessionLoadStrategy));

            sessionService.QueueSessionLoadRequest(sessionLoadRequest, new List<string>());
        }

        /// <summary>
        /// Promotes the first selected line that is idle, not primary and backed by a composite
        /// controller; the service call changes the primary, and the view follows through the
        /// service's own notifications.
        /// </summary>
        private void ExecutePromoteCommand()
        {
            ICompositeSessionViewModel compositeSessionViewModel;
            lock (sessionLocker)
            {
                compositeSessionViewModel =
                    Children.OfType<ICompositeSessionViewModel>()
                        .FirstOrDefault(
                            x =>
                                !x.IsLoading &&
                                !x.IsRemoving &&
                                x.IsSelected &&
                                !x.IsPrimary &&
                                x.CompositeSessionController != null);
            }
            if (compositeSessionViewModel != null)
            {
                sessionService.SetPrimaryCompositeSession(CompositeSessionContainerController.InstanceIdentifier, compositeSessionViewModel.CompositeSessionController.InstanceIdentifier);
            }
        }

        /// <summary>
        /// Finds associated-session rows whose parent session key belongs to a session being
        /// removed, so that they are unloaded with it. Rows already covered by the unload lists are
        /// skipped, and this list is not added to those lists.
        /// </summary>
        private List<AssociatedSessionViewModel> GetAssociatedSessionsOfSessionToRemove(IEnumerable<SessionViewModel> sessionsToRemove)
        {
            // Deferred: the keys are recomputed for each Contains call below, against the sessions
            // passed in.
            IEnumerable<SessionKey?> sessionKeysToRemove = sessionsToRemove.Select(x => x.SessionSummary?.Key);

            List<AssociatedSessionViewModel> loadedSessionViewModels = new List<AssociatedSessionViewModel>();
            List<AssociatedSessionViewModel> allLoadedSessionViewModels;

            lock (sessionLocker)
            {
                allLoadedSessionViewModels = Children
                    .SelectMany(x => x.Children).OfType<AssociatedSessionViewModel>()
                    .Where(x => !x.IsLoading && sessionKeysToRemove.Contains(x.ParentSessionKey))
                    .ToList();
            }

            foreach (AssociatedSessionViewModel item in allLoadedSessionViewModels)
            {
                // if the session or the composite session is going to be removed as part of the same action, no need to add to the loadedSessionViewModels
                if (UnloadListContainsSession(item.ParentInstanceIdentifier) || UnloadListContainsCompositeSession(item.ParentCompositeSessionInstanceIdentifier))
                {
                    continue;
                }
                loadedSessionViewModels.Add(item);
            }

            return loadedSessionViewModels;
        }

        /// <summary>
        /// Collects idle lines whose children are all selected, so that removing every session in a
        /// line removes the whole composite session. For example, 3 of 3 children selected counts;
        /// 2 of 3 does not; a line with no children never counts. The result is recorded in the
        /// composite unload list.
        /// </summary>
        private List<ICompositeSessionViewModel> GetCompositeSessionsWithAllSessionsSelected()
        {
            List<ICompositeSessionViewModel> returnList = new List<ICompositeSessionViewModel>();

            List<ICompositeSessionViewModel> loadedCompositeSessionViewModels;
            lock (sessionLocker)
            {
                loadedCompositeSessionViewModels = Children
                    .Where(x => !x.IsLoading)
                    .ToList();
            }

            foreach (ICompositeSessionViewModel compositeSpreadsheetSession in loadedCompositeSessionViewModels)
            {
                List<IHierarchicalItem> selectedSessions = compositeSpreadsheetSession.Children
                    .Where(x => x.IsSelected)
                    .ToList();

                // The Count > 0 check stops an empty line from counting as fully selected, since 0
                // equals 0.
                if (selectedSessions.Count > 0 && selectedSessions.Count == compositeSpreadsheetSession.Children.Count)
                {
                    returnList.Add(compositeSpreadsheetSession);
                }
            }
            // Recording these before the session-level lookups runs is what lets
            // GetSelectedUnderlyingSessions skip their children.
            UpdateUnloadListForCompositeSessions(returnList);
            return returnList;
        }

        /// <summary>
        /// Collects selected, idle associated-session rows whose parent session and parent
        /// composite session are not already being unloaded. This list is not recorded in the
        /// unload lists.
        /// </summary>
        private List<AssociatedSessionViewModel> GetSelectedAssociatedSessions()
        {
            List<AssociatedSessionViewModel> loadedSelectedAssociatedSessions = new List<AssociatedSessionViewModel>();

            List<AssociatedSessionViewModel> loadedSelectedAssociatedSessionViewModels;
            lock (sessionLocker)
            {
                loadedSelectedAssociatedSessionViewModels = Children
                    .SelectMany(x => x.Children)
                    .OfType<AssociatedSessionViewModel>()
                    .Where(x => !x.IsLoading && x.IsSelected)
                    .ToList();
            }

            foreach (AssociatedSessionViewModel item in loadedSelectedAssociatedSessionViewModels)
            {
                // if the session or the composite session is going to be removed as part of the same action, no need to add to the loadedSelectedSessions
                if (UnloadListContainsSession(item.ParentInstanceIdentifier) || UnloadListContainsCompositeSession(item.ParentCompositeSessionInstanceIdentifier))
                {
                    continue;
                }
                loadedSelectedAssociatedSessions.Add(item);
            }

            return loadedSelectedAssociatedSessions;
        }

        /// <summary>
        /// Selected idle lines that are not already in the composite unload list. Recorder-only
        /// lines, with no controller, are always kept because they are never recorded there.
        /// </summary>
        private IEnumerable<ICompositeSessionViewModel> GetSelectedCompositeSessions()
        {
            List<ICompositeSessionViewModel> returnList = new List<ICompositeSessionViewModel>();

            List<ICompositeSessionViewModel> selectedCompositeSessionViewModels;
            lock (sessionLocker)
            {
                selectedCompositeSessionViewModels = Children
                    .Where(x => !x.IsLoading && x.IsSelected)
                    .ToList();
            }

            foreach (ICompositeSessionViewModel loadedSessionViewModel in selectedCompositeSessionViewModels
                // if the composite session is going to be removed as part of the same action, no need to add to the selectedCompositeSession
                .Where(loadedCompositeSessionViewModel => (loadedCompositeSessionViewModel.CompositeSessionController != null && !UnloadListContainsCompositeSession(loadedCompositeSessionViewModel.CompositeSessionController.InstanceIdentifier)) || loadedCompositeSessionViewModel.CompositeSessionController is null))
            {
                returnList.Add(loadedSessionViewModel);
            }

            UpdateUnloadListForCompositeSessions(returnList);
            return returnList;
        }

        /// <summary>
        /// Collects selected idle session rows whose own session or composite session is not
        /// already pending unload, then records them in the session unload list.
        /// </summary>
        private List<SessionViewModel> GetSelectedUnderlyingSessions()
        {
            List<SessionViewModel> loadedSelectedSessions = new List<SessionViewModel>();

            List<SessionViewModel> loadedSelectedSessionViewModels;
            lock (sessionLocker)
            {
                loadedSelectedSessionViewModels = Children
                    .SelectMany(x => x.Children).OfType<SessionViewModel>()
                    .Where(x => !x.IsLoading && x.IsSelected)
                    .ToList();
            }

            foreach (SessionViewModel loadedSessionViewModel in loadedSelectedSessionViewModels)
            {
                // if the session or the composite session is going to be removed as part of the same action, no need to add to the loadedSelectedSessions
                if (UnloadListContainsSession(loadedSessionViewModel.SessionController.InstanceIdentifier) || UnloadListContainsCompositeSession(loadedSessionViewModel.SessionController.CompositeSessionInstanceIdentifier))
                {
                    continue;
                }
                loadedSelectedSessions.Add(loadedSessionViewModel);
            }

            UpdateUnloadListForSessions(loadedSelectedSessions);

            return loadedSelectedSessions;
        }

        /// <summary>
        /// Finds loaded session rows whose key appears in the associate keys of the sessions being
        /// removed, so that associates go too. Rows already pending unload are skipped, and the
        /// result is not recorded in the unload lists.
        /// </summary>
        private List<SessionViewModel> GetSessionsAssociatedOfSessionToRemove(IEnumerable<SessionViewModel> sessionsToRemove)
        {
            List<SessionViewModel> associatedloadedSessionViewModels = new List<SessionViewModel>();

            List<SessionKey> associateKeysToRemove = sessionsToRemove.SelectMany(x => x.SessionSummary?.AssociateKeys).ToList();

            List<SessionViewModel> allLoadedSessionViewModels;
            lock (sessionLocker)
            {
                allLoadedSessionViewModels = Children
                    .SelectMany(x => x.Children)
                    .OfType<SessionViewModel>()
                    .Where(x => !x.IsLoading && associateKeysToRemove.Contains(x.SessionSummary?.Key ?? SessionKey.Empty))
                    .ToList();
            }

            foreach (SessionViewModel item in allLoadedSessionViewModels)
            {
                // if the session or the composite session is going to be removed as part of the same action, no need to add to the loadedSessionViewModels
                if (UnloadListContainsSession(item.SessionController.InstanceIdentifier) || UnloadListContainsCompositeSession(item.SessionController.CompositeSessionInstanceIdentifier))
                {
                    continue;
                }
                associatedloadedSessionViewModels.Add(item);
            }
            return associatedloadedSessionViewModels;
        }

        /// <summary>
        /// A cleared composite session in this container keeps its line but loses its child rows,
        /// done on the UI dispatcher.
        /// </summary>
        private void HandleClearCompositeSession(CompositeSessionCleared compositeSessionCleared)
        {
            if (compositeSessionCleared.CompositeSessionContainerIdentifier != CompositeSessionContainerController.InstanceIdentifier)
            {
                return;
            }

            dispatcherSchedulerProvider.Dispatcher.Schedule(() => { RemoveAllSessions(compositeSessionCleared.CompositeSessionIdentifier); });
        }

        /// <summary>
        /// Echoes the controller's new alias onto the UI; the setter writes the same value back to
        /// the controller.
        /// </summary>
        private void HandleCompositeSessionContainerAliasChanged(object sender, ValueChangedEventArgs<string> e)
        {
            dispatcherSchedulerProvider.Dispatcher.Schedule(() => { Alias = e.NewValue; });
        }

        /// <summary>
        /// Finds the line by controller instance identifier on the dispatcher and copies the
        /// controller's Enabled state; an unknown controller is ignored.
        /// </summary>
        private void HandleCompositeSessionContainerEnabledChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            dispatcherSchedulerProvider.Dispatcher.Schedule(
                () =>
                {
                    ICompositeSessionViewModel compositeSessionViewModel = Children.FirstOrDefault(s => s.CompositeSessionController?.InstanceIdentifier == e.CompositeSessionController?.InstanceIdentifier);
                    if (compositeSessionViewModel == null)
                    {
                        return;
                    }

                    compositeSessionViewModel.IsEnabled = e.CompositeSessionController.Enabled;
                });
        }

        /// <summary>
        /// Reorder requests are queued onto the dispatcher, so several changes in a row each run
        /// UpdateSessionOrder in turn.
        /// </summary>
        private void HandleCompositeSessionOrderChanged(object sender, EventArgs e)
        {
            dispatcherSchedulerProvider?.Dispatcher.Schedule(UpdateSessionOrder);
        }

        /// <summary>
        /// Marks the line as removing straight away, on the raising thread, so that the commands
        /// stop offering it while the unload runs.
        /// </summary>
        private void HandleCompositeSessionRemoving(object sender, CompositeSessionRemovedEventArgs e)
        {
            ICompositeSessionViewModel compositeSessionViewModel = Children.FirstOrDefault(
                s =>
                    s.CompositeSessionController?.InstanceIdentifier == e.CompositeSessionInstanceIdentifier);
            if (compositeSessionViewModel == null)
            {
                return;
            }
            compositeSessionViewModel.IsRemoving = true;
        }

        /// <summary>
        /// Only this container's unloads matter; the matching line is removed, or cleared if it is
        /// recorder-driven, on the UI dispatcher.
        /// </summary>
        private void HandleCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            if (e.CompositeSessionContainerInstanceIdentifier != CompositeSessionContainerController.InstanceIdentifier)
            {
                return;
            }

            dispatcherSchedulerProvider.Dispatcher.Schedule(() => { RemoveSession(e.CompositeSessionInstanceIdentifier); });
        }

        /// <summary>
        /// Runs on the background dispatcher. It collects summary view models with the updated key
        /// from both the set lines and their child rows, then refreshes the live times and laps.
        /// </summary>
        private void HandleLiveSessionUpdated(object sender, LiveSessionSummaryEventArgs eventArgs)
        {
            dispatcherSchedulerProvider.BackgroundDispatcher.Schedule(
                () =>
                {
                    List<SessionSummaryViewModelBase> sessionSummaryViewModels;
                    lock (sessionLocker)
                    {
                        sessionSummaryViewModels = Children
                            .Where(s => s.SessionSummary?.Key == eventArgs.SessionSummary.Key)
                            .OfType<SessionSummaryViewModelBase>().ToList();

                        foreach (ICompositeSessionViewModel item in Children)
                        {
                            IEnumerable<SessionSummaryViewModelBase> sessionSummaries = item.Children.Cast<SessionSummaryViewModelBase>().Where(s => s.SessionSummary?.Key == eventArgs.SessionSummary.Key);

                            sessionSummaryViewModels.AddRange(sessionSummaries);
                        }
                    }

                    // The loop breaks after the first match, so only the first collected summary,
                    // a top-level line when one matches, receives the update and refresh.
                    foreach (SessionSummaryViewModelBase sessionSummaryViewModel in sessionSummaryViewModels)
                    {
                        ISessionSummary sessionToUpdate = sessionSummaryViewModel.SessionSummary;

                        sessionToUpdate.UpdateLiveSessionDetails(eventArgs.SessionSummary.StartTime, eventArgs.SessionSummary.EndTime, eventArgs.SessionSummary.Laps);
                        sessionToUpdate.InvokeRefresh();

                        break;
                    }
                });
        }

        /// <summary>
        /// For each line bound to the removed recorder: a line with no session summary exists only
        /// for the recorder and is removed, and a line that also shows a session keeps the session
        /// but disposes and drops its recorder mapping.
        /// </summary>
        private void HandleRecorderRemoved(RecorderRemoved payload)
        {
            List<ICompositeSessionViewModel> vms;
            lock (sessionLocker)
            {
                vms = Children.Where(vm => vm.RecorderMapping != null && vm.RecorderMapping.Recorder.InstanceIdentifier == payload.Recorder.InstanceIdentifier).ToList();
            }

            foreach (ICompositeSessionViewModel vm in vms)
            {
                if (vm.SessionSummary == null)
                {
                    Remove(vm);
                }
                else
                {
                    vm.RecorderMapping.Dispose();
                    vm.RecorderMapping = null;
                }
            }
        }

        /// <summary>
        /// Each line mapped to the recorder refreshes its displayed state; a line with no mapping
        /// is skipped by the null-conditional filter.
        /// </summary>
        private void HandleRecorderStateChanged(RecorderStateChanged payload)
        {
            foreach (ICompositeSessionViewModel c in Children.Where(c => c.RecorderMapping?.Recorder.InstanceIdentifier == payload.Recorder.InstanceIdentifier))
            {
                c.RecorderMapping.UpdateRecorderState();
            }
        }

        /// <summary>
        /// Associated rows are unloaded by parent composite and parent session identifiers, within
        /// this container.
        /// </summary>
        private void HandleRemoveAssociatedSessions(IEnumerable<AssociatedSessionViewModel> loadedSession)
        {
            foreach (AssociatedSessionViewModel loadedSessionViewModel in loadedSession)
            {
                sessionBrowserController.RemoveSession(CompositeSessionContainerController.InstanceIdentifier, loadedSessionViewModel.ParentCompositeSessionInstanceIdentifier, loadedSessionViewModel.ParentInstanceIdentifier);
            }
        }

        /// <summary>
        /// Each line goes through RemoveCompositeSession, which handles both lines with a
        /// controller and recorder-only lines.
        /// </summary>
        private void HandleRemoveCompositeSessions(IEnumerable<ICompositeSessionViewModel> loadedCompositeSession)
        {
            foreach (ICompositeSessionViewModel loadedSessionViewModel in loadedCompositeSession)
            {
                RemoveCompositeSession(loadedSessionViewModel);
            }
        }

        /// <summary>
        /// Each session is unloaded by its own composite and session identifiers; the UI row
        /// disappears later, when SessionUnloaded arrives.
        /// </summary>
        private void HandleRemoveSessions(IEnumerable<SessionViewModel> loadedSession)
        {
            foreach (SessionViewModel loadedSessionViewModel in loadedSession)
            {
                sessionBrowserController.RemoveSession(CompositeSessionContainerController.InstanceIdentifier, loadedSessionViewModel.SessionController.CompositeSessionInstanceIdentifier, loadedSessionViewModel.SessionController.InstanceIdentifier);
            }
        }

        /// <summary>
        /// On the background dispatcher, the first top-level line with the signalled key takes the
        /// new identifier; child rows are not searched.
        /// </summary>
        private void HandleSessionIdentifierChanged(SessionIdentifierChanged sessionIdentifier)
        {
            dispatcherSchedulerProvider.BackgroundDispatcher.Schedule(
                () =>
                {
                    SessionSummaryViewModelBase sessionSummaryViewModels = Children
                        .Where(s => s.SessionSummary?.Key == sessionIdentifier.SessionKey)
                        .OfType<SessionSummaryViewModelBase>().FirstOrDefault();

                    if (sessionSummaryViewModels == null)
                    {
                        return;
                    }

                    sessionSummaryViewModels.Identifier = sessionIdentifier.Identifer;
                });
        }

        /// <summary>
        /// Entry point for completed loads. Results for other containers are dropped before any
        /// work is scheduled on the dispatcher.
        /// </summary>
        private void HandleSessionLoaded(SessionLoaded loadedSession)
        {
            // make sure the loading call belong to this view
            if (loadedSession.Data.CompositeSessionContainerController?.InstanceIdentifier != CompositeSessionContainerController.InstanceIdentifier)
            {
                return;
            }

            dispatcherSchedulerProvider.Dispatcher.Schedule(
                () =>
                {
                    // Non-Full loads and any recorder-driven load go through assignment, which can
                    // create or fill a line; a plain Full load only appends to a line that already
                    // exists.
                    if (!loadedSession.Data.Request.LoadStrategy.HasFlag(SessionLoadStrategy.Full) || loadedSession.Data.Request.RecorderMappingInfo != null)
                    {
                        AssignLoadedSession(loadedSession);
                    }
                    else
                    {
                        AppendSession(loadedSession);
                    }
                });
        }

        /// <summary>
        /// Entry point for failed loads for this container. Recorder loads stop once their recorder
        /// line is reset; otherwise a failed new line is removed and a failed append updates the
        /// line's loading and batch state.
        /// </summary>
        private void HandleSessionLoadError(SessionLoadError loadedSession)
        {
            // make sure the error call belong to this view
            if (loadedSession.SessionLoadResult.CompositeSessionContainerController?.InstanceIdentifier != CompositeSessionContainerController.InstanceIdentifier)
            {
                return;
            }

            // CancelRecorderLoading returns false when no line maps that recorder, and the error
            // then goes through the normal path below.
            if (loadedSession.SessionLoadResult.Request.RecorderMappingInfo != null && CancelRecorderLoading(loadedSession.SessionLoadResult.Request.RecorderMappingInfo))
            {
                return;
            }

            dispatcherSchedulerProvider.Dispatcher.Schedule(
                () =>
                {
                    if (!loadedSession.SessionLoadResult.Request.LoadStrategy.HasFlag(SessionLoadStrategy.Full))
                    {
                        RemoveSession(loadedSession);
                    }
                    else
                    {
                        CancelChildSessionLoading(loadedSession);
                    }
                });
        }

        /// <summary>
        /// Common handler for both loading signals. A recorder-driven load only flags its recorder
        /// line when such a line exists. Otherwise a new load adds a placeholder line and a Full
        /// load marks the existing line as loading. The set is reordered afterwards.
        /// </summary>
        private void HandleSessionLoading(ISessionSummary sessionSummary, CompositeSessionIdentifier compositeSessionIdentifier, SessionLoadStrategy loadStrategy, Guid? recorderMappingIdentifier, IEnumerable<ISessionSummary> associatedToLoad, bool forceAdd)
        {
            //Update the state in the view model that handles the desired recorder
            if (recorderMappingIdentifier != null && recorderMappingIdentifier != Guid.Empty)
            {
                // Returning here skips the placeholder, so a recorder load never produces a second
                // line next to its recorder line.
                if (UpdateRecordingLoadingStatus(recorderMappingIdentifier.Value, sessionSummary, true))
                {
                    return;
                }
            }

            if (!loadStrategy.HasFlag(SessionLoadStrategy.Full))
            {
                AddCompositeSessionViewModel(sessionSummary, forceAdd, associatedToLoad.ToList());
            }
            else
            {
                AppendToCompositeSessionViewModel(compositeSessionIdentifier);
            }


            // Scheduled on the dispatcher rather than run inline, so the reorder follows the Send
            // calls that add or flag lines.
            dispatcherSchedulerProvider.Dispatcher.Schedule(UpdateSessionOrder);
        }

        private void HandleSessionLoadingInProgress(SessionLoadingInProgress signal)
        {
            if (signal.CompositeSessionContainerIdentifier != CompositeSessionContainerController.InstanceIdentifier)
            {
                return;
            }

            // The in-progress signal forces the add, which skips the duplicate-key check in
            // AddCompositeSessionViewModel.
            HandleSessionLoading(signal.SessionSummary, signal.SessionIdentifier, signal.LoadStrategy, signal.RecorderMappingModel?.InstanceIdentifier, signal.AssociateSessionSummaries, true);
        }

        private void HandleSessionLoadingSignal(SessionLoading sessionLoading)
        {
            if (sessionLoading.Data.CompositeSessionContainerInstanceIdentifier != CompositeSessionContainerController.InstanceIdentifier)
            {
                return;
            }

            // The plain loading signal carries no associated summaries and does not force the add,
            // so an existing line with the same key is reused.
            HandleSessionLoading(sessionLoading.Data.SessionSummary, sessionLoading.Data.CompositeSessionInstanceIdentifier, sessionLoading.Data.LoadStrategy, sessionLoading.Data.RecorderMappingInfo?.InstanceIdentifier, Enumerable.Empty<ISessionSummary>(), false);
        }

        private void HandleSessionRemoved(object sender, IdentifierEventArgs<ISessionUnloadRequest> e)
        {
        }

        /// <summary>
        /// Matched by set number rather than container identifier; the processed append target is
        /// always added as a new loading line.
        /// </summary>
        private void HandleSessionServiceAppendTargetSessionProcessed(object sender, LoadSessionSummaryEventArgs e)
        {
            if (Number == e.SetNumber)
            {
                AddCompositeSessionViewModel(e.SessionSummary, true, new List<ISessionSummary>());
            }
        }

        /// <summary>
        /// Removes the unloaded session row on the dispatcher, then ticks it off the pending unload
        /// lists built by RemoveSession(bool).
        /// </summary>
        private void HandleSessionUnloaded(SessionUnloaded sessionUnloadSignal)
        {
            // make sure the loading call belong to this view
            if (sessionUnloadSignal.Data.CompositeSessionContainerInstanceIdentifier != CompositeSessionContainerController.InstanceIdentifier)
            {
                return;
            }

            dispatcherSchedulerProvider.Dispatcher.Schedule(() => { RemoveSession(sessionUnloadSignal.Data.CompositeSessionInstanceIdentifier, sessionUnloadSignal.Data.SessionInstanceIdentifier); });

            // Both lists null means no multi-item remove is pending, so there is nothing to tick
            // off.
            if (compositeSessionUnloadList == null && sessionUnloadList == null)
            {
                return;
            }

            lock (unloadListLock)
            {
                CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier = sessionUnloadSignal.Data.CompositeSessionContainerInstanceIdentifier;
                CompositeSessionIdentifier compositeSessionInstanceIdentifier = sessionUnloadSignal.Data.CompositeSessionInstanceIdentifier;
                SessionIdentifier sessionInstanceIdentifier = sessionUnloadSignal.Data.SessionInstanceIdentifier;

                // The composite list is tried first. Its helper returns true only when the last
                // pending composite in this container went; the session list is tried only when
                // that returns false.
                if (RemoveFromCompositeSessionUnloadList(compositeSessionContainerInstanceIdentifier, compositeSessionInstanceIdentifier))
                {
                    logger.Trace("Removed composite session from unload list: {0}", compositeSessionInstanceIdentifier);
                }

                else if (RemoveFromSessionUnloadList(compositeSessionInstanceIdentifier, sessionInstanceIdentifier))
                {
                    logger.Trace("Removed session from unload list: {0}", sessionInstanceIdentifier);
                }
            }
        }

        /// <summary>
        /// Runs once a workbook's sessions have loaded, so that recorder lines are restored after
        /// the composite lines they may attach to exist.
        /// </summary>
        private void HandleWorkbookSessionsLoaded(WorkbookSessionsLoaded _)
        {
            dispatcherSchedulerProvider.Dispatcher.Schedule(SyncContainerLessRecorders);
        }

        /// <summary>
        /// Unknown or already reported batches are ignored silently. For example, with 5 expected
        /// and 3 counted, the count becomes 4.
        /// </summary>
        private void IncrementAppendSessionLoadedCount(Guid batchAppendLoadIdentifier)
        {
            if (batchAppendLoadIdentifier == Guid.Empty)
            {
                return;
            }

            if (activeAppendLoads.TryGetValue(batchAppendLoadIdentifier, out AppendLoad existingAppendLoad))
            {
                existingAppendLoad.SuccessfullyLoadedCount++;
            }
        }

        private void InitialiseCommands()
        {
            DuplicateCommand = new DelegateCommand(ExecuteDuplicateCommand, CanExecuteDuplicateCommand);
            PromoteCommand = new DelegateCommand(ExecutePromoteCommand, CanExecutePromoteCommand);
            RemoveRecorderBehaviourCommand = new DelegateCommand(RemoveRecorderBehaviour, () => CanExecuteRemoveRecorder);
            RemoveSessionBehaviourCommand = new DelegateCommand(RemoveSessionBehaviour, () => CanExecuteRemoveSession);
            RemoveSessionAndRecorderBehaviourCommand = new DelegateCommand(RemoveSessionAndRecorderBehaviour, () => CanExecuteRemoveSessionAndRecorder);
            // RemoveCommand is created without a can-execute predicate and runs the same removal
            // as the session-and-recorder command.
            RemoveCommand = new DelegateCommand(RemoveSessionAndRecorderBehaviour);
        }

        private void LoadSessions(SelectedSessionData selectedSessionData, SessionLoadStrategy loadStrategy)
        {
            // The signal carries either SelectedSessionData or an AppendSessionData passed as one,
            // and the strategy tells the receiver whether to create lines or append.
            LoadSession signal = new LoadSession(selectedSessionData, loadStrategy);

            signalBus.Send(signal);
        }

        /// <summary>
        /// Drops the line from the list before detaching its recorder behaviour and disposing it,
        /// so bindings stop seeing a line that is being torn down.
        /// </summary>
        private void Remove(ICompositeSessionViewModel compositeSessionViewModel)
        {
            lock (sessionLocker)
            {
                Children.Remove(compositeSessionViewModel);
            }
            compositeSessionViewModel.TryRemoveRecorderBehaviour(true);
            compositeSessionViewModel.Dispose();
        }

        /// <summary>
        /// Empties the matching line's child rows but keeps the line; an unknown identifier does
        /// nothing.
        /// </summary>
        private void RemoveAllSessions(CompositeSessionIdentifier compositeSessionIdentifier)
        {
            ICompositeSessionViewModel compositeSessionViewModel;
            lock (sessionLocker)
            {
                compositeSessionViewModel = Children
                    .OfType<ICompositeSessionViewModel>()
                    .FirstOrDefault(x => x.CompositeSessionController?.InstanceIdentifier == compositeSessionIdentifier);
            }
            compositeSessionViewModel?.RemoveChildren();
        }

        /// <summary>
        /// A line without a controller has nothing for the session layer to unload, so its model
        /// entry is removed by Identifier and the line goes at once. A line with a controller is
        /// removed through the browser controller, and the view updates from the unload
        /// notifications.
        /// </summary>
        private void RemoveCompositeSession(ICompositeSessionViewModel loadedSessionViewModel)
        {
            if (loadedSessionViewModel.CompositeSessionController == null)
            {
                //Need to find the session in the model and remove it as well
                CompositeSessionModel compositeSessionModel = CompositeSessionContainerController.CompositeSessionContainerModel.CompositeSessions.FirstOrDefault(c => c.Identifier == loadedSessionViewModel.Identifier);
                if (compositeSessionModel != null)
                {
                    CompositeSessionContainerController.CompositeSessionContainerModel.CompositeSessions.Remove(compositeSessionModel);
                }

                Remove(loadedSessionViewModel);
                return;
            }

            sessionBrowserController.Remove(
                loadedSessionViewModel.CompositeSessionController.CompositeSessionContainerInstanceIdentifier,
                CompositeSessionContainerController.Key,
                loadedSessionViewModel.CompositeSessionController.InstanceIdentifier,
                loadedSessionViewModel.CompositeSessionController.Key);
        }

        /// <summary>
        /// Called when a composite session unloads. A recorder line that is loading, or whose
        /// recorder is not recording, is kept and only its session is cleared, so the recorder
        /// stays listed; in every other case the line goes.
        /// </summary>
        private void RemoveCompositeSessionViewModel(ICompositeSessionViewModel compositeSessionViewModel)
        {
            //If this composite session view model is driven by a recorder, we don't remove it, we just clear out the session that is assigned to it,
            //otherwise this functionality gets a bit weird...
            if (compositeSessionViewModel.HasRecorder)
            {
                if (compositeSessionViewModel.IsLoading || !compositeSessionViewModel.RecorderMapping.Recorder.IsRecording)
                {
                    compositeSessionViewModel.ClearAssignedSession();
                    return;
                }
            }

            // Remove takes sessionLocker again; Monitor locks are reentrant on the same thread.
            lock (sessionLocker)
            {
                Remove(compositeSessionViewModel);
            }
        }

        /// <summary>
        /// Ticks one composite session off the container's pending list. Returns true only when
        /// that empties the container's list, and sets the field to null when no container has
        /// anything pending. For example, with [C1, C2] pending, unloading C1 returns false and
        /// unloading C2 returns true.
        /// </summary>
        private bool RemoveFromCompositeSessionUnloadList(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            if (compositeSessionUnloadList is null)
            {
                return false;
            }

            // An unload that this set did not request arrives here when the list exists for
            // another batch; it is logged and ignored.
            if (!compositeSessionUnloadList.TryGetValue(compositeSessionContainerInstanceIdentifier, out List<CompositeSessionIdentifier> compositeSessionList))
            {
                logger.Error("HandleSessionUnloaded called for non-existing container");
                return false;
            }

            if (!compositeSessionList.Contains(compositeSessionInstanceIdentifier))
            {
                logger.Error("HandleSessionUnloaded called for non-existing composite session");
                return false;
            }

            compositeSessionList.Remove(compositeSessionInstanceIdentifier);

            if (compositeSessionList.Count > 0)
            {
                return false;
            }

            compositeSessionUnloadList.Remove(compositeSessionContainerInstanceIdentifier);
            if (compositeSessionUnloadList.Count == 0)
            {
                compositeSessionUnloadList = null;
            }

            return true;
        }

        /// <summary>
        /// Same bookkeeping one level down: one session is ticked off its composite's list. The
        /// result is true only when that composite has no sessions left pending, and the field
        /// becomes null once the dictionary empties.
        /// </summary>
        private bool RemoveFromSessionUnloadList(CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionIdentifier sessionInstanceIdentifier)
        {
            if (sessionUnloadList is null)
            {
                return false;
            }

            if (!sessionUnloadList.TryGetValue(compositeSessionInstanceIdentifier, out List<SessionIdentifier> sessionList))
            {
                logger.Error("HandleSessionUnloaded called for non-existing composite session");
                return false;
            }

            if (!sessionList.Contains(sessionInstanceIdentifier))
            {
                logger.Error("HandleSessionUnloaded called for non-existing session");
                return false;
            }

            sessionList.Remove(sessionInstanceIdentifier);
            if (sessionList.Count > 0)
            {
                return false;
            }

            sessionUnloadList.Remove(compositeSessionInstanceIdentifier);
            if (sessionUnloadList.Count == 0)
            {
                sessionUnloadList = null;
            }

            return true;
        }

        /// <summary>
        /// Selected idle lines that show only a recorder, with no composite session, are removed
        /// directly, since there is no session to unload.
        /// </summary>
        private void RemoveOnlyRecorderLine()
        {
            lock (sessionLocker)
            {
                Children.Where(
                            cs =>
                                !cs.IsLoading &&
                                !cs.IsRemoving &&
                                cs.IsSelected == true &&
                                cs.CompositeSessionController == null &&
                                cs.HasRecorder)
                        .ToList()
                        .ForEach(Remove);
            }
        }

        //If a recorder is selected, query the user, ask if they really want to remove the recorders
        private void RemoveRecorder()
        {
            // Selected idle recorder lines; recorder behaviour is removed from each, and lines
            // left with no composite session are removed too.
            List<ICompositeSessionViewModel> recorders;
            lock (sessionLocker)
            {
                recorders = Children
                    .Where(x => x.IsSelected && x.HasRecorder && !x.IsLoading && !x.IsRemoving).ToList();
            }

            foreach (ICompositeSessionViewModel viewModel in recorders)
            {
                viewModel.TryRemoveRecorderBehaviour(true);
                if (!viewModel.IsLoading && !viewModel.IsRemoving && viewModel.CompositeSessionController == null)
                {
                    lock (sessionLocker)
                    {
                        Remove(viewModel);
                    }
                }
            }
        }

        private void RemoveRecorderBehaviour()
        {
            RemoveRecorder();
        }

        /// <summary>
        /// Removes the current selection in a fixed order: recorder-only lines first, then whole
        /// composite sessions, then individual sessions and their associates. Lines are marked
        /// removing before any unload request is sent. The unload lists filled along the way stop
        /// the same item from being requested twice.
        /// </summary>
        private void RemoveSession(bool checkForLiveRecorders)
        {
            RemoveOnlyRecorderLine();

            // Fully selected lines are gathered before explicitly selected lines, and each call
            // records its lines in the unload list; Distinct drops lines found by both.
            List<ICompositeSessionViewModel> loadedSessionViewModels = GetCompositeSessionsWithAllSessionsSelected();
            loadedSessionViewModels.AddRange(GetSelectedCompositeSessions());
            loadedSessionViewModels = loadedSessionViewModels.Distinct().ToList();

            // The plain remove command asks for confirmation when a line being removed has a
            // recording recorder. Any answer other than Yes clears the pending composite list and
            // stops before anything is unloaded.
            if (checkForLiveRecorders)
            {
                List<IRecorder> liveRecorders = loadedSessionViewModels.Where(cs => cs.RecorderMapping != null).Select(cs => cs.RecorderMapping).Where(rm => rm.Recorder != null).Select(rm => rm.Recorder).Where(r => r.IsRecording).ToList();
                if (liveRecorders.Any() && dialogProvider.ShowYesNoMessageBox(Properties.Resources.DeleteRecorderWithSessionQuestion) != DialogResult.Yes)
                {
                    compositeSessionUnloadList.Clear();
                    return;
                }
            }

            // Individual sessions whose composite is already being removed are skipped by the
            // unload-list check inside this call.
            List<SessionViewModel> sessionViewModels = GetSelectedUnderlyingSessions();
            sessionViewModels = sessionViewModels.Distinct().ToList();
            List<AssociatedSessionViewModel> associatedToLoadedSessionViewModels = GetAssociatedSessionsOfSessionToRemove(sessionViewModels);

            // Associates are computed from the explicitly selected sessions only, before the
            // selected associated rows are added, so associates of associates are not followed.
            sessionViewModels.AddRange(GetSessionsAssociatedOfSessionToRemove(sessionViewModels));
            associatedToLoadedSessionViewModels.AddRange(GetSelectedAssociatedSessions());


            foreach (ICompositeSessionViewModel loadedSessionViewModel in loadedSessionViewModels)
            {
                loadedSessionViewModel.IsRemoving = true;
            }

            // Composites first, then sessions, then associated sessions, matching the order in
            // which the unload lists were filled.
            HandleRemoveCompositeSessions(loadedSessionViewModels);
            HandleRemoveSessions(sessionViewModels);
            HandleRemoveAssociatedSessions(associatedToLoadedSessionViewModels);
        }

        /// <summary>
        /// Drops one session row from its composite line after an unload; it does nothing if either
        /// the line or the row is already gone.
        /// </summary>
        private void RemoveSession(CompositeSessionIdentifier compositeSessionIdentifier, SessionIdentifier sessionIdentifier)
        {
            ICompositeSessionViewModel compositeSessionViewModel;
            lock (sessionLocker)
            {
                compositeSessionViewModel = Children
                .OfType<ICompositeSessionViewModel>()
                .FirstOrDefault(x => x.CompositeSessionController?.InstanceIdentifier == compositeSessionIdentifier);
            }

            SessionViewModel sessionViewModel = compositeSessionViewModel?.Children.OfType<SessionViewModel>().FirstOrDefault(x => x.SessionController.InstanceIdentifier == sessionIdentifier);

            if (sessionViewModel != null)
            {
                compositeSessionViewModel.RemoveChild(sessionViewModel);
            }
        }

        /// <summary>
        /// Removes, or clears if recorder-driven, the line for an unloaded composite session found
        /// by controller instance identifier.
        /// </summary>
        private void RemoveSession(CompositeSessionIdentifier compositeSessionIdentifier)
        {
            ICompositeSessionViewModel compositeSessionViewModel;
            lock (sessionLocker)
            {
                compositeSessionViewModel = Children
                    .OfType<ICompositeSessionViewModel>()
                    .FirstOrDefault(x => x.CompositeSessionController?.InstanceIdentifier == compositeSessionIdentifier);
            }

            if (compositeSessionViewModel != null)
            {
                RemoveCompositeSessionViewModel(compositeSessionViewModel);
            }
        }

        /// <summary>
        /// Removes the loading placeholder for a failed new-line load, matched by session key. Only
        /// a line still flagged as loading matches, so a loaded line with the same key survives.
        /// </summary>
        private void RemoveSession(SessionLoadError sessionLoadError)
        {
            ICompositeSessionViewModel compositeViewModel;
            lock (sessionLocker)
            {
                compositeViewModel = Children
                    .OfType<ICompositeSessionViewModel>()
                    .FirstOrDefault(
                        x =>
                            x.SessionSummary?.Key == sessionLoadError.SessionLoadResult.Request.SessionSummary.Key &&
                            x.IsLoading);
            }

            if (compositeViewModel != null)
            {
                // Loading is cleared before removal, and the placeholder has no controller, so
                // RemoveCompositeSession removes its model entry and the line directly.
                compositeViewModel.IsLoading = false;
                RemoveCompositeSession(compositeViewModel);
            }

            // For a batch load, a set left with no lines after a failure is removed from the
            // session service.
            if (sessionLoadError.SessionLoadResult.Request.LoadStrategy.HasFlag(SessionLoadStrategy.Batch) && !Children.Any())
            {
                sessionService.RemoveCompositeSessionContainer(CompositeSessionContainerController.InstanceIdentifier);
            }
        }

        /// <summary>
        /// The recorder is removed before the sessions, and this path skips the live-recorder
        /// confirmation.
        /// </summary>
        private void RemoveSessionAndRecorderBehaviour()
        {
            RemoveRecorder();
            RemoveSession(false);
        }

        private void RemoveSessionBehaviour()
        {
            RemoveSession(true);
        }

        /// <summary>
        /// Each subscription token is added to Disposables, so disposing the view model ends the
        /// subscription.
        /// </summary>
        private void Subscribe<T>(Action<T> action) where T : ISignal
        {
            Disposables.Add(signalBus.Subscribe(action));
        }

        /// <summary>
        /// Every handler attached here has a matching detach in UnsubscribeFromEvents, which runs
        /// on dispose.
        /// </summary>
        private void SubscribeToEvents()
        {
            sessionService.CompositeSessionUnloaded += HandleCompositeSessionUnloaded;
            sessionService.SessionRemoved += HandleSessionRemoved;
            sessionService.LiveSessionUpdated += HandleLiveSessionUpdated;

            sessionService.AppendTargetSessionProcessed += HandleSessionServiceAppendTargetSessionProcessed;

            CompositeSessionContainerController.CompositeSessionEnabledChanged += HandleCompositeSessionContainerEnabledChanged;
            CompositeSessionContainerController.CompositeSessionOrderChanged += HandleCompositeSessionOrderChanged;
            CompositeSessionContainerController.CompositeSessionRemoving += HandleCompositeSessionRemoving;
            CompositeSessionContainerController.AliasChanged += HandleCompositeSessionContainerAliasChanged;

            signalBus.Subscribe<RecorderRemoved>(HandleRecorderRemoved);
        }

        private void SubscribeToSignals()
        {
            Subscribe<SessionLoaded>(HandleSessionLoaded);
            Subscribe<SessionLoadingInProgress>(HandleSessionLoadingInProgress);
            Subscribe<SessionLoadError>(HandleSessionLoadError);
            Subscribe<SessionUnloaded>(HandleSessionUnloaded);
            Subscribe<CompositeSessionCleared>(HandleClearCompositeSession);
            Subscribe<SessionLoading>(HandleSessionLoadingSignal);
            Subscribe<WorkbookSessionsLoaded>(HandleWorkbookSessionsLoaded);
            Subscribe<RecorderStateChanged>(HandleRecorderStateChanged);
            signalBus.Subscribe<SessionIdentifierChanged>(HandleSessionIdentifierChanged);
        }

        /// <summary>
        /// Adds lines for recorder mappings in the container model that match no shown composite
        /// session and no shown recorder line, in mapping Index order. A recording recorder whose
        /// session is already shown is attached to that line instead. Runs entirely under
        /// sessionLocker.
        /// </summary>
        private void SyncContainerLessRecorders()
        {
            lock (sessionLocker)
            {
                // Deferred query: it is re-evaluated against Children as lines are inserted within
                // the loop.
                IEnumerable<Guid> existingRecorderMappingIdentifiers = Children.Where(vm => vm.RecorderMapping != null).Select(vm => vm.RecorderMapping.Model.InstanceIdentifier);
                List<CompositeSessionIdentifier> compositeSessionKeys = Children.Where(vm => vm.CompositeSessionController != null).Select(vm => vm.CompositeSessionController.InstanceIdentifier).ToList();

                foreach (RecorderMappingModel recorderMappingModel in CompositeSessionContainerController.CompositeSessionContainerModel.RecorderMappings
                    .Where(m => !compositeSessionKeys.Contains((CompositeSessionIdentifier)m.CompositeSessionIdentifier) && !existingRecorderMappingIdentifiers.Contains(m.InstanceIdentifier))
                    .OrderBy(m => m.Index))
                {
                    // Each mapping is detached from any composite session, and its index is
                    // clamped to the current count. For example, Index 5 with 3 lines inserts at
                    // position 3, the end.
                    int setCount = Children.Count;
                    recorderMappingModel.CompositeSessionIdentifier = (Guid)CompositeSessionIdentifier.Empty;
                    int firstIndex = recorderMappingModel.Index <= setCount ? recorderMappingModel.Index : setCount;

                    if (Children.All(vm => vm.RecorderMapping == null || vm.RecorderMapping.Model.InstanceIdentifier != recorderMappingModel.InstanceIdentifier))
                    {
                        // Only a recording recorder is matched to an existing line by its current
                        // session key; otherwise no existing line is used.
                        ICompositeSessionViewModel existingVM = recordersService.TryGetRecorder(recorderMappingModel.RecorderId, out IRecorder recorder) && recorder.IsRecording ? Children.FirstOrDefault(vm => vm.SessionSummary != null && vm.SessionSummary.Key == recorder.SessionKey) : null;
                        if (existingVM != null)
                        {
                            existingVM.Drop(recorderMappingModel);
                        }
                        else if (recorder != null)
                        {
                            ICompositeSessionViewModel compositeSessionViewModel = viewModelsFactory.CreateCompositeSessionViewModel(CompositeSessionContainerController, recorderMappingModel);
                            // A line is created only when the recorder lookup produced a recorder;
                            // mappings whose recorder cannot be found are skipped.
                            Children.Insert(firstIndex, compositeSessionViewModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when any container's pending list holds this composite; false whenever no remove is
        /// pending.
        /// </summary>
        private bool UnloadListContainsCompositeSession(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            lock (unloadListLock)
            {
                return compositeSessionUnloadList != null && compositeSessionUnloadList.Values.Any(compositeSessionList => compositeSessionList.Contains(compositeSessionInstanceIdentifier));
            }
        }

        /// <summary>
        /// True when any composite's pending list holds this session; false whenever no remove is
        /// pending.
        /// </summary>
        private bool UnloadListContainsSession(SessionIdentifier sessionInstanceIdentifier)
        {
            lock (unloadListLock)
            {
                return sessionUnloadList != null && sessionUnloadList.Values.Any(sessionList => sessionList.Contains(sessionInstanceIdentifier));
            }
        }

        private void UnsubscribeFromEvents()
        {
            sessionService.CompositeSessionUnloaded -= HandleCompositeSessionUnloaded;
            sessionService.SessionRemoved -= HandleSessionRemoved;
            sessionService.LiveSessionUpdated -= HandleLiveSessionUpdated;
            sessionService.AppendTargetSessionProcessed -= HandleSessionServiceAppendTargetSessionProcessed;
            CompositeSessionContainerController.CompositeSessionEnabledChanged -= HandleCompositeSessionContainerEnabledChanged;
            CompositeSessionContainerController.CompositeSessionOrderChanged -= HandleCompositeSessionOrderChanged;
            CompositeSessionContainerController.CompositeSessionRemoving -= HandleCompositeSessionRemoving;
            CompositeSessionContainerController.AliasChanged -= HandleCompositeSessionContainerAliasChanged;
        }


        /// <summary>
        /// Finds the recorder line whose mapping model has this identifier and sets its loading
        /// flag. A line with no summary also takes the given summary, which may be null on
        /// cancellation. Returns whether such a line exists.
        /// </summary>
        private bool UpdateRecordingLoadingStatus(Guid recorderMappingIdentifier, ISessionSummary sessionSummary, bool loadingStatus)
        {
            ICompositeSessionViewModel recorderLine;
            lock (sessionLocker)
            {
                recorderLine = Children.OfType<ICompositeSessionViewModel>().FirstOrDefault(x => x.RecorderMapping?.Model.InstanceIdentifier == recorderMappingIdentifier);
            }

            if (recorderLine != null)
            {
                dispatcherSchedulerProvider.ImmediateDispatcher
                    .Send(
                        arg =>
                        {
                            recorderLine.IsLoading = loadingStatus;

                            if (recorderLine.SessionSummary == null)
                            {
                                recorderLine.AssignSessionSummary(sessionSummary);
                            }
                        }, null);

                // True even though the update runs through the dispatcher's Send, so callers stop
                // their own handling at once.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Aligns Children with the controller's composite session order, then sinks empty recorder
        /// lines below every line that has a session. Runs under sessionLocker.
        /// </summary>
        private void UpdateSessionOrder()
        {
            lock (sessionLocker)
            {
                // Move the Session Set to the correct position.
                for (int i = 0; i < CompositeSessionContainerController.CompositeSessions.Count; i++)
                {
                    // For each controller position, the line for that composite session is moved
                    // to the same position, clamped to the last index. For example, with
                    // controller order [A, B] and lines [B, A], A moves from 1 to 0, giving [A,
                    // B].
                    CompositeSessionIdentifier compositeSessionInstanceIdentifier = CompositeSessionContainerController.CompositeSessions[i].InstanceIdentifier;
                    ICompositeSessionViewModel cs = Children.FirstOrDefault(s => s.CompositeSessionController?.InstanceIdentifier == compositeSessionInstanceIdentifier);

                    // A composite session with no line gives -1 and is skipped.
                    int ix = Children.IndexOf(cs);
                    if (ix != i && ix != -1)
                    {
                        int max = Math.Min(Children.Count - 1, i);
                        Children.Move(ix, max);
                        // IsEnabled is refreshed only for lines that actually moved.
                        cs.IsEnabled = CompositeSessionContainerController.CompositeSessions.ElementAtOrDefault(i)?.Enabled ?? true;
                    }
                }

                // Move empty ones to the end.
                int index = 0;
                while (index < Children.Count)
                {
                    ICompositeSessionViewModel s = Children[index];
                    // For example, [R, A, B] where R is an empty recorder line: R moves to the
                    // end, giving [A, B, R]. The index stays put after a move so the line that
                    // shifted into this position is checked next, and the scan stops at R because
                    // nothing after it has a session.
                    if (CompositeSessionIsEmpty(s))
                    {
                        bool hasValuesAfter = false;
                        for (int j = index; j < Children.Count; j++)
                        {
                            if (!CompositeSessionIsEmpty(Children[j]))
                            {
                                hasValuesAfter = true;
                                break;
                            }
                        }

                        // Every remaining line is empty, so moving more would change nothing and
                        // would loop forever.
                        if (!hasValuesAfter)
                        {
                            // There are no other sessions after this one, so no change anyway.
                            break;
                        }

                        // There are sessions after this one, so move it.
                        Children.Move(index, Children.Count - 1);
                    }
                    else
                    {
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the composite sessions to this container's pending unload list, creating the
        /// dictionary on first use. Recorder-only lines, with no controller, are skipped, and
        /// duplicates are not added twice.
        /// </summary>
        private void UpdateUnloadListForCompositeSessions(IReadOnlyCollection<ICompositeSessionViewModel> compositeSessions)
        {
            if (!compositeSessions.Any())
            {
                return;
            }

            lock (unloadListLock)
            {
                compositeSessionUnloadList ??= new Dictionary<CompositeSessionContainerIdentifier, List<CompositeSessionIdentifier>>();

                foreach (ICompositeSessionViewModel compositeSessionViewModel in compositeSessions)
                {
                    if (compositeSessionViewModel.CompositeSessionController == null)
                    {
                        continue;
                    }

                    // Every entry is keyed by this set's own container identifier, so the
                    // dictionary holds at most this container.
                    CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier = CompositeSessionContainerController.InstanceIdentifier;
                    if (!compositeSessionUnloadList.TryGetValue(compositeSessionContainerInstanceIdentifier, out List<CompositeSessionIdentifier> compositeSessionList))
                    {
                        compositeSessionList = new List<CompositeSessionIdentifier>
                        {
                            compositeSessionViewModel.CompositeSessionController.InstanceIdentifier
                        };

                        compositeSessionUnloadList.Add(compositeSessionContainerInstanceIdentifier, compositeSessionList);
                    }
                    else if (!compositeSessionList.Contains(compositeSessionViewModel.CompositeSessionController.InstanceIdentifier))
                    {
                        compositeSessionList.Add(compositeSessionViewModel.CompositeSessionController.InstanceIdentifier);
                    }
                }
            }
        }

        /// <summary>
        /// Adds sessions to the pending unload list under their owning composite, creating the
        /// dictionary and lists on first use and skipping duplicates.
        /// </summary>
        private void UpdateUnloadListForSessions(List<SessionViewModel> loadedSessionViewModels)
        {
            if (loadedSessionViewModels.Count == 0)
            {
                return;
            }

            lock (unloadListLock)
            {
                sessionUnloadList ??= new Dictionary<CompositeSessionIdentifier, List<SessionIdentifier>>();

                foreach (SessionViewModel sessionViewModel in loadedSessionViewModels)
                {
                    CompositeSessionIdentifier compositeSessionInstanceIdentifier = sessionViewModel.SessionController.CompositeSessionInstanceIdentifier;
                    if (!sessionUnloadList.TryGetValue(compositeSessionInstanceIdentifier, out List<SessionIdentifier> sessionList))
                    {
                        sessionList = new List<SessionIdentifier>()
                        {
                            sessionViewModel.SessionController.InstanceIdentifier
                        };

                        sessionUnloadList.Add(compositeSessionInstanceIdentifier, sessionList);
                    }
                    else if (!sessionList.Contains(sessionViewModel.SessionController.InstanceIdentifier))
                    {
                        sessionList.Add(sessionViewModel.SessionController.InstanceIdentifier);
                    }
                }
            }
        }
        
        /// <summary>
        /// Decides whether a line has finished loading. Loads outside a batch stop loading at once.
        /// Batch loads whose strategy includes every FullOrBatch bit stop loading, close their
        /// counter and report the result.
        /// </summary>
        private void VerifyLoadingToCompositeSessionIsComplete(ICompositeSessionViewModel compositeSessionViewModel, ISessionLoadRequest request)
        {
            if (request.AppendBatchIdentifier == Guid.Empty)
            {
                compositeSessionViewModel.IsLoading = false;
                return;
            }
            
            // Inside a batch, a request without those strategy bits leaves the line loading and
            // the counter open.
            if (request.LoadStrategy.HasFlag(SessionLoadStrategy.FullOrBatch))
            {
                compositeSessionViewModel.IsLoading = false;
                if (!activeAppendLoads.TryGetValue(request.AppendBatchIdentifier, out AppendLoad appendLoad))
                { 
                    logger.Error($"No record of completed batch append load {request.AppendBatchIdentifier} in SessionSetViewModel, so unable to report on how many of the expected sessions loaded");
                    return;
                }
                
                // The counter is removed before reporting, so a later result for the same batch
                // finds no record and logs an error instead of reporting twice.
                activeAppendLoads.Remove(request.AppendBatchIdentifier);

                bool allSessionsSuccessfullyLoaded = appendLoad.AllSessionsSuccessfullyLoaded;
                string appendLoadResult = allSessionsSuccessfullyLoaded ? Properties.Resources.AppendLoadSuccess : Properties.Resources.AppendLoadErrors;
                // The message is filled with the outcome text, the loaded count and the batch
                // size, for example 4 of 5; a full batch goes to the status bar as information and
                // any shortfall goes out as an error.
                string appendLoadAllPostedToStatusBar = string.Format(Properties.Resources.AppendLoadCompleted, appendLoadResult, appendLoad.SuccessfullyLoadedCount, appendLoad.BatchSize);
                if (allSessionsSuccessfullyLoaded)
                {
                    signalBus.SendStatusMessage(appendLoadAllPostedToStatusBar);
                    logger.Information(appendLoadAllPostedToStatusBar);
                }
                else
                {
                    signalBus.SendErrorMessage(appendLoadAllPostedToStatusBar);
                    logger.Error(appendLoadAllPostedToStatusBar);
                }
            }
        }
    }
}
