/*
 * Keeps a WPF-bound list of session set view models in step with the session service's composite
 * session containers, and turns LoadSession signals into load requests on the session browser
 * controller. The constructor subscribes to signals for containers added or removed and for a
 * workbook closing, and these handlers add, remove, dispose or clear entries of Sets under
 * setUpdateLock. The commands change sets only by asking the session service to add or remove
 * containers. A load first picks or creates a target set in TryProcessLoadStrategy, then gathers
 * root sessions and their checked associates. It calls LoadSession once for each session not
 * already loaded with a root, clearing the ReplaceNoExisting flag after the first call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Data;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.Signals;
using ZenteRix.Plugins.SessionBrowser.Properties;
using System;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal sealed class SessionSetsViewModel : DisposableBindableBase, ISessionSetsViewModel
    {
        private readonly ILogger logger;
        private readonly ISessionBrowserController sessionBrowserController;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly IViewModelsFactory viewModelsFactory;
        private readonly IWorkbookService workbookService;
        /// <summary>
        /// Holds the signal subscriptions made in SubscribeToSignals; disposing it in
        /// OnDisposeManagedResources ends all of them.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Guards writes to Sets in the signal handlers and is the same object passed to
        /// EnableCollectionSynchronization, so bindings and handlers serialize on one lock.
        /// </summary>
        private readonly object setUpdateLock = new object();

        /// <summary>
        /// Backing field for SelectedSet; null when no set is selected, for example after
        /// HandleWorkbookClosed.
        /// </summary>
        private ISessionSetViewModel selectedSet;

        public SessionSetsViewModel(IViewModelsFactory viewModelsFactory, ISessionService sessionService, ISignalBus signalBus, ISessionBrowserController sessionBrowserController, IWorkbookService workbookService, ILogger logger)
        {
            this.viewModelsFactory = viewModelsFactory;
            this.sessionService = sessionService;
            this.signalBus = signalBus;
            this.sessionBrowserController = sessionBrowserController;
            this.workbookService = workbookService;
            this.logger = logger;

            Sets = new ObservableCollection<ISessionSetViewModel>();

            // Registers the lock with WPF so views bound to Sets can observe changes made from
            // other threads while that lock is held.
            BindingOperations.EnableCollectionSynchronization(Sets, this.setUpdateLock);

            // Subscriptions start before the commands are created, so signals can arrive during
            // the rest of construction.
            SubscribeToSignals();

            // Enabled only while there are fewer than 22 sets. Executing it asks the service for a
            // container and does not add to Sets directly.
            this.NewSessionSetCommand = new DelegateCommand(this.AddNewDefaultSet, () => this.Sets.Count < 22);
            this.RemoveSessionSetCommand = new DelegateCommand(this.RemoveSessionSet, this.CanExecuteRemoveSessionSetCommand);
            this.RemoveAllEmptySetsCommand = new DelegateCommand(this.RemoveAllEmptySets, this.CanExecuteRemoveAllEmptySets);
            this.RemoveAllSessionsAndSetsCommand = new DelegateCommand(this.RemoveAllSessionsAndSets, this.CanRemoveAllSessionsAndSets);
        }

        public ICommand NewSessionSetCommand { get; }

        public ICommand RemoveAllEmptySetsCommand { get; }

        public ICommand RemoveAllSessionsAndSetsCommand { get; }

        public ICommand RemoveSessionSetCommand { get; }

        public ISessionSetViewModel SelectedSet
        {
            get => selectedSet;
            set => this.SetProperty(ref selectedSet, value);
        }

        public ObservableCollection<ISessionSetViewModel> Sets { get; }

        /// <summary>
        /// Adds a view model for each service container whose InstanceIdentifier is not yet in
        /// Sets, syncs its sessions, then makes sure a set is selected. Containers already present
        /// are left untouched, so repeated calls add no duplicates.
        /// </summary>
        public void SyncSets()
        {
            foreach (var containerController in this.sessionService.CompositeSessionContainerControllers)
            {
                if (!this.Sets.Any(s => s.CompositeSessionContainerController.InstanceIdentifier == containerController.InstanceIdentifier))
                {
                    var setViewModel = this.viewModelsFactory.CreateSessionContainerViewModel(containerController);

                    setViewModel.SyncSessions();

                    this.Sets.Add(setViewModel);
                }
            }

            // With no argument, this keeps an existing selection, selects the first set, or
            // creates a default set when Sets is empty.
            SelectSetOrAddNew();
        }

        protected override void OnDisposeManagedResources()
        {
            this.disposables.Dispose();
        }

        private void AddNewDefaultSet()
        {
            // Only asks the service for a new container; Sets gains the matching view model
            // through HandleCompositeSessionContainerAdded when that signal arrives.
            this.sessionService.AddCompositeSessionContainer();
        }

        private bool CanExecuteRemoveAllEmptySets()
        {
            // Disabled with zero or one set, because RemoveAllSets always keeps one set.
            return this.Sets.Count > 1;
        }

        private bool CanExecuteRemoveSessionSetCommand()
        {
            // Removing the selected set needs a count other than one, a selection, and no child of
            // that set still loading or being removed.
            return this.Sets.Count != 1 && this.SelectedSet != null && !this.SelectedSet.Children.Any(x => x.IsLoading || x.IsRemoving);
        }

        private bool CanRemoveAllSessionsAndSets()
        {
            // Enabled when there is more than one set, or when any set still holds at least one
            // composite session.
            return this.Sets.Count > 1 || this.Sets.SelectMany(s => s.CompositeSessionContainerController.CompositeSessions).Any();
        }

        private void HandleCompositeSessionContainerAdded(CompositeSessionContainerAdded payload)
        {
            // Skips containers already in Sets, for example ones SyncSets has already added.
            // Unlike SyncSets, this path does not call SyncSessions on the new view model.
            if (this.Sets.All(x => x.CompositeSessionContainerController.InstanceIdentifier != payload.Data.CompositeSessionContainer.InstanceIdentifier))
            {
                var setViewModel = this.viewModelsFactory.CreateSessionContainerViewModel(payload.Data.CompositeSessionContainer);
                lock (this.setUpdateLock)
                {
                    this.Sets.Add(setViewModel);
                }
                // Every newly added container becomes the selection.
                this.SelectedSet = setViewModel;
            }
        }

        private void HandleCompositeSessionContainerRemoved(CompositeSessionContainerRemoved payload)
        {
            // ToList snapshots the matches, so Sets can be modified inside the loop without
            // breaking the enumeration.
            foreach (var toRemove in this.Sets.Where(s => s.CompositeSessionContainerController.InstanceIdentifier == payload.Data.InstanceIdentifier).ToList())
            {
                lock (this.setUpdateLock)
                {
                    this.Sets.Remove(toRemove);
                }
                // Disposal happens after removal, outside the lock.
                toRemove.Dispose();
            }
        }

        private async Task HandleLoadSession(LoadSession loadSession)
        {
            await LoadSessions(loadSession.Data, loadSession.SessionLoadStrategy, loadSession.SessionSetNumber);
        }

        /// <summary>
        /// Disposes every set view model, then empties Sets and clears the selection, so no set
        /// survives a closed workbook.
        /// </summary>
        private void HandleWorkbookClosed(WorkbookClosed obj)
        {
            foreach (var set in this.Sets)
            {
                set.Dispose();
            }

            lock (this.setUpdateLock)
            {
                this.Sets.Clear();
            }
            this.SelectedSet = null;
        }

        /// <summary>
        /// Append load into an existing drop target. It first loads all children of each selected
        /// session, then merges three groups: root sessions, checked associates of those roots, and
        /// explicitly selected associates not among them. The merged list is de-duplicated by
        /// SessionKey and ordered by Identifier.
        /// </summary>
        private async Task LoadAppendSessions(
            IList<IDataSourceSessionSummaryViewModel> selectedSessionsToLoad,
            IAppendSessionData appendData,
            SessionLoadStrategy loadStrategy,
            CompositeSessionContainerIdentifier compositeSessionContainerIdentifier,
            CompositeSessionIdentifier compositeSessionIdentifier
        )
        {
            var batchIdentifier = appendData.BatchIdentifier;

            // This will only load session children if they are not already loaded.

            await Task.WhenAll(selectedSessionsToLoad.Select(s => s.LoadChildrenIfNotAlreadyLoaded(ChildSessionType.All)));

            var rootSessionsToLoad = selectedSessionsToLoad.Where(s => !s.IsAssociate).ToList();

            // Deferred query: it is re-evaluated each time it is used, including in the loop
            // below, so IsChecked is read again at that point.
            var checkedAssociatedSessions = rootSessionsToLoad
                .SelectMany(s => s.AssociateSessionSummaries)
                .Where(x => x.IsChecked);

            var associatesToLoad = selectedSessionsToLoad.Where(s => s.IsAssociate && !checkedAssociatedSessions.Contains(s));

            // Union removes reference duplicates, and DistinctBy also drops different view models
            // that share a SessionKey, keeping the first one.
            var allSessionsToLoad = rootSessionsToLoad
                .Union(checkedAssociatedSessions)
                .Union(associatesToLoad)
                .DistinctBy(s => s.SessionKey)
                .OrderBy(s => s.Identifier)
                .ToList();

            foreach (var sessionToLoad in allSessionsToLoad)
            {
                // We only want to focus the session once all the sessions have loaded.
                if (sessionToLoad == allSessionsToLoad.Last())
                {
                    loadStrategy |= SessionLoadStrategy.FocusOnLoadCompletion;
                }

                var recorderMappingModel = appendData.DropTarget?.RecorderMapping?.Model;
                // Associates sent with this session are the checked root associates that also
                // appear, matched by SessionKey, among this session's own associates.
                var associatesList = checkedAssociatedSessions.Where(s => sessionToLoad.AssociateSessionSummaries.Any(s2 => s2.SessionKey == s.SessionKey)).ToList();
                this.LoadSession(compositeSessionContainerIdentifier, compositeSessionIdentifier, batchIdentifier, sessionToLoad, associatesList, loadStrategy, recorderMappingModel);
                // Clearing the flag after the first call means only the first load request
                // receives ReplaceNoExisting.
                loadStrategy &= ~SessionLoadStrategy.ReplaceNoExisting;
            }

            // Tells the selected set how many loads belong to this batch. The count is the merged
            // list size, so duplicates removed above are not counted.
            this.SelectedSet.InitializeBatchAppendLoad(appendData.BatchIdentifier, allSessionsToLoad.Count);
        }

        /// <summary>
        /// Walks checked associates breadth-first. Each generation loads its associate children,
        /// then the next generation is the checked associates of the current one. The roots
        /// themselves are only returned if they reappear as checked associates.
        /// </summary>
        private static async Task<IReadOnlyCollection<IDataSourceSessionSummaryViewModel>> LoadCheckedDescendantAssociatesIfNotAlreadyLoaded(
            IEnumerable<IDataSourceSessionSummaryViewModel> rootSessions)
        {
            var currentGeneration = rootSessions.ToList();
            var result = new List<IDataSourceSessionSummaryViewModel>();

            while (currentGeneration.Count != 0)
            {
                await Task.WhenAll(currentGeneration.Select(s => s.LoadChildrenIfNotAlreadyLoaded(ChildSessionType.Associate)));

                var nextGeneration = currentGeneration
                    .SelectMany(s => s.AssociateSessionSummaries)
                    .Where(associate => associate.IsChecked)
                    .ToList();

                currentGeneration = nextGeneration;

                // Example: root A has checked B, and B has checked A. Generation one is [B], so B
                // is added. Generation two is [A], so A is added. Generation three is [B] again; B
                // is already in the result and is removed, the generation is empty and the loop
                // ends.
                foreach (var processedViewModel in currentGeneration.ToList())
                {
                    if (!result.Contains(processedViewModel))
                    {
                        result.Add(processedViewModel);
                    }
                    else
                    {
                        // Catch any circular dependencies.
                        currentGeneration.Remove(processedViewModel);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Announces the load, shows a busy message, then sends it to one of three controller calls
        /// based on the summary. The type string "FileSession" uses file paths. A service summary
        /// uses identities plus the parameters on visible pages. Anything else uses database
        /// connection strings paired with session keys.
        /// </summary>
        private void LoadSession(
            CompositeSessionContainerIdentifier compositeSessionContainerId,
            CompositeSessionIdentifier compositeSessionId,
            Guid appendBatchIdentifier,
            IDataSourceSessionSummaryViewModel sessionToLoad,
            IEnumerable<IDataSourceSessionSummaryViewModel> associatesToLoad,
            SessionLoadStrategy loadStrategy,
            RecorderMappingModel? recorderMappingModel)
        {
            var associates = associatesToLoad.ToList();

            signalBus.Send(new SessionLoadingInProgress(sessionToLoad.SessionSummary, associates.Select(s => s.SessionSummary).ToList(), compositeSessionId, compositeSessionContainerId, recorderMappingModel, loadStrategy));

            this.signalBus.Send(new LoadedSessionBusy(new BusyMessageDetails(true, "Loading Session")));

            if (sessionToLoad.SessionSummary.SessionType == "FileSession")
            {
                var associateFilePaths = associates.Select(s => s.SessionSummary.FileSessionPath).ToList();

                // File and database loads receive an empty parameter list; only the service branch
                // passes workbook parameters.
                sessionBrowserController.LoadFileSession(compositeSessionContainerId, compositeSessionId, appendBatchIdentifier, new List<string>(), sessionToLoad.SessionSummary, sessionToLoad.SessionSummary.FileSessionPath, associateFilePaths, loadStrategy, recorderMappingModel);
            }
            else if (sessionToLoad.SessionSummary is IServiceSessionSummary serviceSessionSummary)
            {
                var data = this.workbookService.GetAllParametersOnVisiblePages();
                // Assumes each associate summary is an IServiceSessionSummary; Cast throws
                // InvalidCastException when one is not.
                var sessionAssociatesToLoad = associates.Select(s => s.SessionSummary).Cast<IServiceSessionSummary>();
                this.sessionBrowserController.LoadServiceSession(compositeSessionContainerId, compositeSessionId, appendBatchIdentifier, data, serviceSessionSummary, sessionAssociatesToLoad.Select(s => s.Identity), loadStrategy, recorderMappingModel);
            }
            else
            {
                var associateConnectionStrings = associates.Select(s => (s.SessionKey, s.SessionSummary.ConnectionString)).ToList();
                this.sessionBrowserController.LoadDatabaseSession(compositeSessionContainerId, compositeSessionId, appendBatchIdentifier, new List<string>(), sessionToLoad.SessionSummary, associateConnectionStrings, loadStrategy, recorderMappingModel);
            }
        }

        /// <summary>
        /// Non-append load. Checked descendant associates are collected first, and any session
        /// found among them is skipped here, because it travels with its root in that root's
        /// associate list.
        /// </summary>
        private async Task LoadSessions(
            IEnumerable<IDataSourceSessionSummaryViewModel> sessionsToLoad,
            SessionLoadStrategy loadStrategy,
            CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            var sessionsToLoadList = sessionsToLoad.ToList();
            var rootSessionsToLoad = sessionsToLoadList.Where(s => !s.IsAssociate).ToList();

            var descendantAssociates = await LoadCheckedDescendantAssociatesIfNotAlreadyLoaded(rootSessionsToLoad);

            var checkedAssociatedSessions = rootSessionsToLoad
                .SelectMany(s => s.AssociateSessionSummaries)
                .Where(x => x.IsChecked);

            // Explicitly selected associates that are already checked under a selected root are
            // left out, since the root's load covers them.
            var associatesToLoad = sessionsToLoadList.Where(s => s.IsAssociate && !checkedAssociatedSessions.Contains(s));

            var allSessionsToLoad = rootSessionsToLoad
                .Union(associatesToLoad)
                .DistinctBy(s => s.SessionKey)
                .OrderBy(s => s.Identifier);

            foreach (var sessionToLoad in allSessionsToLoad)
            {
                // Checked descendant associates are loaded together with their root session.
                if (!descendantAssociates.Any(t => t.SessionKey == sessionToLoad.SessionKey))
                {
                    // Passes only the descendants that are checked and are direct associates of
                    // this session, matched by SessionKey.
                    var checkedAssociates = descendantAssociates.Where(s => s.IsChecked && sessionToLoad.AssociateSessionSummaries.Any(s2 => s2.SessionKey == s.SessionKey)).ToList();

                    // Empty composite session and batch identifiers and no recorder mapping mark
                    // this as a plain, non-append load.
                    LoadSession(compositeSessionContainerIdentifier, CompositeSessionIdentifier.Empty, Guid.Empty, sessionToLoad, checkedAssociates, loadStrategy, null);
                    loadStrategy &= ~SessionLoadStrategy.ReplaceNoExisting;
                }
            }
        }

        /// <summary>
        /// Entry point for a LoadSession signal. Null draggable sessions are dropped, a target set
        /// is resolved or the load is abandoned, and the data type chooses between an append load
        /// and a plain load. Exceptions are logged and not rethrown, so a failed load never escapes
        /// the async signal handler.
        /// </summary>
        private async Task LoadSessions(
            ISelectedSessionData data,
            SessionLoadStrategy loadStrategy,
            int setNumber = 0)
        {
            try
            {
                var validLoadSessions = data.DraggableSessions.Where(s => s != null).ToList();

                if (!TryProcessLoadStrategy(ref loadStrategy, out var compositeSessionContainerController, setNumber))
                {
                    return;
                }

                if (data is IAppendSessionData appendData)
                {
                    var compositeSessionController = appendData.DropTarget?.CompositeSessionController;
                    var compositeSessionId = compositeSessionController?.InstanceIdentifier ?? CompositeSessionIdentifier.Empty;
                    // Rejects the append when every dragged session's key is already among the
                    // drop target's session controllers. Example: the target holds K1 and K2;
                    // dragging K1 alone is rejected, while dragging K1 and K3 proceeds. An empty
                    // drag list is also rejected.
                    if (compositeSessionController != null && !validLoadSessions.Any(x => compositeSessionController.SessionControllers.All(y => y.Key != x.SessionSummary.Key)))
                    {
                        this.signalBus.SendErrorMessage(Resources.AppendLoadAllSessionsAlreadyAppended);
                        return;
                    }
                    await LoadAppendSessions(validLoadSessions, appendData, loadStrategy, compositeSessionContainerController.InstanceIdentifier, compositeSessionId);
                }
                else
                {
                    await LoadSessions(validLoadSessions, loadStrategy, compositeSessionContainerController.InstanceIdentifier);
                }
            }
            catch (Exception ex)
            {
                this.logger.Error("Error loading session", ex);
            }
        }

        private void RemoveAllEmptySets()
        {
            this.RemoveAllSets(true);
        }

        private void RemoveAllSessionsAndSets()
        {
            // For each set, asks the controller to remove every composite session, then removes
            // all sets except the first.
            var sessionControllersToRemove = this.Sets
                .Select(s => s.CompositeSessionContainerController);

            foreach (var sessionControllerToRemove in sessionControllersToRemove)
            {
                if (sessionControllerToRemove.CompositeSessions.Any())
                {
                    foreach (var compositeSession in sessionControllerToRemove.CompositeSessions)
                    {
                        sessionBrowserController.Remove(sessionControllerToRemove.InstanceIdentifier,
                                                        sessionControllerToRemove.Key,
                                                        compositeSession.InstanceIdentifier,
                                                        compositeSession.Key);
                    }
                }
            }

            this.RemoveAllSets(false);
        }

        /// <summary>
        /// Requests container removal from the service only; entries leave Sets through
        /// HandleCompositeSessionContainerRemoved.
        /// </summary>
        private void RemoveAllSets(bool onlyRemoveEmptySets)
        {
            var setsToRemove = onlyRemoveEmptySets ? this.Sets.Where(set => !set.Children.Any()).ToList() : this.Sets.ToList();

            // Example: with three sets all empty, all three match, so the first is skipped and two
            // removals are requested. If only two of the three were empty, both would be removed.
            if (setsToRemove.Count == this.Sets.Count)
            {
                // Keep the initial container in the list.
                setsToRemove = setsToRemove.Skip(1).ToList();
            }
            foreach (var setViewModel in setsToRemove)
            {
                this.sessionService.RemoveCompositeSessionContainer(setViewModel.CompositeSessionContainerController.InstanceIdentifier);
            }
        }

        private void RemoveSessionSet()
        {
            // Relies on the command's CanExecute having checked that SelectedSet is not null.
            this.sessionService.RemoveCompositeSessionContainer(SelectedSet.CompositeSessionContainerController.InstanceIdentifier);
        }

        // Set number of 0 means we are intentionally not defining where to put the session.
        // All others will add or select the equivalent Set View.
        private void SelectSetOrAddNew(int setNumber = 0)
        {
            // A positive number replaces the current selection, with null if no set has that
            // number, which leads into the creation branch below.
            if (setNumber > 0)
            {
                this.SelectedSet = Sets.FirstOrDefault(x => x.Number == setNumber);
            }

            if (this.SelectedSet == null)
            {
                if (Sets.Count == 0)
                {
                    // With no sets at all, a default container is requested even when a specific
                    // number was asked for.
                    this.AddNewDefaultSet();
                    this.SelectedSet = Sets.FirstOrDefault();
                }
                else if (setNumber == 0)
                {
                    this.SelectedSet = Sets.FirstOrDefault();
                }
                else
                {
                    // Example: asking for set 3 when sets 1 and 2 exist requests a container with
                    // SetNumber 3, then selects it. If Sets does not yet hold it, SelectedSet
                    // stays null.
                    sessionService.TryAddCompositeSessionContainer(new CompositeSessionContainerModel { SetNumber = setNumber });
                    this.SelectedSet = Sets.FirstOrDefault(s => s.Number == setNumber);
                }
            }
        }

        private void SubscribeToSignals()
        {
            // The async lambda awaits HandleLoadSession, so a load runs through the async path and
            // its errors are caught inside LoadSessions.
            this.disposables.AddSubscription<LoadSession>(signalBus, async s => await HandleLoadSession(s))
                .AddSubscription<WorkbookClosed>(signalBus, HandleWorkbookClosed)
                .AddSubscription<CompositeSessionContainerAdded>(signalBus, HandleCompositeSessionContainerAdded)
                .AddSubscription<CompositeSessionContainerRemoved>(signalBus, HandleCompositeSessionContainerRemoved);
        }

        /// <summary>
        /// Resolves which container receives the load and may narrow loadStrategy. AddToCurrentSet
        /// uses the selected set, creating one if needed. AddSpecifiedParameterSet with a positive
        /// number selects or creates that numbered set. Otherwise a new container is requested.
        /// Returns false only when that request yields null.
        /// </summary>
        private bool TryProcessLoadStrategy(ref SessionLoadStrategy loadStrategy, out ICompositeSessionContainerController compositeSessionContainerController, int setNumber)
        {
            if (loadStrategy.HasFlag(SessionLoadStrategy.AddToCurrentSet))
            {
                SelectSetOrAddNew();
                compositeSessionContainerController = this.SelectedSet.CompositeSessionContainerController;
                if (loadStrategy.HasFlag(SessionLoadStrategy.ReplaceNoExisting))
                {
                    // When the current set still has a child loading, ReplaceNoExisting is dropped
                    // for this whole load.
                    if (this.SelectedSet.Children.Any(x => x.IsLoading))
                    {
                        loadStrategy &= ~SessionLoadStrategy.ReplaceNoExisting;
                    }
                }
            }
            else if (loadStrategy.HasFlag(SessionLoadStrategy.AddSpecifiedParameterSet) && setNumber > 0)
            {
                SelectSetOrAddNew(setNumber);
                compositeSessionContainerController = this.SelectedSet.CompositeSessionContainerController;
            }
            else
            {
                // Passing null lets the service choose the new container; a null result is
                // reported as the maximum set number having been reached.
                compositeSessionContainerController = this.sessionService.TryAddCompositeSessionContainer(null);
                if (compositeSessionContainerController == null)
                {
                    this.signalBus.SendErrorMessage(Resources.MaximumSetNumberReached);
                }
                else
                {
                    // Selects the set matching the new container's number, creating it through
                    // SelectSetOrAddNew if Sets does not yet hold it.
                    SelectSetOrAddNew(compositeSessionContainerController.SetNumber);
                }
            }

            return compositeSessionContainerController != null;
        }
    }
}
