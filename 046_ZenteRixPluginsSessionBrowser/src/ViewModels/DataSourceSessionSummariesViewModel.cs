/*
 * Loads session summaries from the selected data sources into one shared indexed collection and
 * shows them through a sorted, filtered ListCollectionView. It also provides the commands that
 * load, export, pin and unpin the selected sessions. LoadDataSources cancels earlier loads, drops
 * rows from sources no longer listed and runs LoadAsync for each source in parallel. LoadAsync
 * splits the summaries it gets back into rows to remove, add and update. Per-source state sits in
 * nested DataSourceSessions records guarded by one lock, while live-session, file-deletion and
 * filter-change events keep the list current. RefreshSelectedSessionSummaries has to run after the
 * selection changes, because the command CanExecute methods read only the snapshot and flags it
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Reactive;
using System.Reactive.Concurrency;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Exceptions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Filter;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Search;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Status;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Controllers.Filter;
using ZenteRix.Plugins.SessionBrowser.DTO;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.Model.Filter;
using ZenteRix.Plugins.SessionBrowser.Properties;
using ZenteRix.Plugins.SessionBrowser.Signals;
using ZenteRix.Platform;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Data.Sessions.Child;
using System.Windows;
using System.ComponentModel;
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    /// <summary>
    /// Holds three kinds of state: the injected indexed collection of row view models, the
    /// per-source DataSourceSessions records guarded by loadedDataSourceSessionsLock, and the
    /// pinned-session map that is kept in step with configuration. Flags derived from the selection
    /// are recomputed only by RefreshSelectedSessionSummaries and DisableAllContextMenuOptions.
    /// </summary>
    internal sealed class DataSourceSessionSummariesViewModel : ViewModelBase, IDataSourceSessionSummariesViewModel
    {
        private readonly ISessionBrowserConfigurationService configurationService;
        private readonly IDataSourceService dataSourceService;
        private readonly IDataSourceSessionSummaryViewModelFactory dataSourceSessionSummaryViewModelFactory;
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSessionService fileSessionService;
        private readonly IFilterConfiguratorController filterController;
        private readonly ILogger logger;
        /// <summary>
        /// Progress sink created once in the constructor and passed to LoadAsync whenever a caller
        /// supplies none, so LoadDataSources and ReloadSilently never hand LoadAsync a null
        /// progress.
        /// </summary>
        private readonly IProgressSessionProcessingStatusUpdate nullProgress;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISessionExportService sessionExportService;
        private readonly ISessionService sessionService;
        private readonly ISetNumberProvider setNumberProvider;
        private readonly ISignalBus signalBus;

        /// <summary>
        /// These three flags back the export, pin and unpin CanExecute methods. They are written
        /// only by RefreshSelectedSessionSummaries and DisableAllContextMenuOptions, and writing
        /// them raises no notification.
        /// </summary>
        private bool canExportSelectedSessions;
        private bool canPinSelectedSessions;
        private bool canUnpinSelectedSessions;
        private string filterText;
        private bool hasManySelectedSessionsThatAreAllValid;
        private bool hasSelectedSessionsThatAreAllValid;
        /// <summary>
        /// Set by background export work while it runs. ResetLiveStateToHistorical returns early
        /// while it is true, so a live-close event does not overwrite the Exporting state during an
        /// export.
        /// </summary>
        private bool isExporting;
        /// <summary>
        /// Serialized filter expression recorded by the last LoadDataSources call. The
        /// filter-changed handler compares the current expression with it, so a change that leaves
        /// the expression text the same, such as a sort change, re-sorts without reloading.
        /// </summary>
        private string lastExpressionSerialized;
        private bool loadAssociates;
        private bool pinLiveSessionsEnabled;
        private IHierarchicalItem selectedDataSourceSessionSummaryViewModel;
        private IReadOnlyList<SessionSet> sessionSets;
        private bool isProcessingFilterLoad;

        private readonly JsonSerializer expressionSerializer;
        private readonly object lastExpressionSerializedLock;

        /// <summary>
        /// One record per loaded data source, matched by InstanceIdentifier. Every read and write
        /// takes loadedDataSourceSessionsLock, because async load continuations and event handlers
        /// both reach this list.
        /// </summary>
        private readonly List<DataSourceSessions> loadedDataSourceSessions;
        private readonly object loadedDataSourceSessionsLock;

        /// <summary>
        /// Maps a pinned SessionKey to a string from configuration. InitialisePinnedSessions fills
        /// it, AddPinnedSession and RemovePinnedSession keep it in step with configuration, and
        /// ApplyPinnedStatus reads it to mark newly created rows.
        /// </summary>
        private readonly Dictionary<SessionKey, string> pinnedSessions;

        private readonly System.Reactive.Disposables.CompositeDisposable disposables;

        public bool IsFilterEnabled { get; set; } = true;

        public DataSourceSessionSummariesViewModel(ILogger logger, IDispatcherSchedulerProvider schedulerProvider, ISessionService sessionService,
            IFileSessionService fileSessionService, IDataSourceService dataSourceService, ISessionBrowserConfigurationService configurationService, ISessionExportService sessionExportService,
            ISignalBus signalBus, IDialogProvider dialogProvider, IDataSourceSessionSummaryViewModelFactory dataSourceSessionSummaryViewModelFactory,
            IFilterConfiguratorController filterController, ISetNumberProvider setNumberProvider, IIndexedSessionSummaryCollection indexedSessionSummaryCollection,
            IProgressSessionProcessingStatusUpdateFactory progressSessionProcessingStatusUpdateFactory)
        {
            //First we set the services
            this.signalBus = signalBus;
            this.logger = logger;
            this.schedulerProvider = schedulerProvider;
            this.configurationService = configurationService;
            this.sessionService = sessionService;
            this.fileSessionService = fileSessionService;
            this.dataSourceService = dataSourceService;
            this.sessionExportService = sessionExportService;
            this.dialogProvider = dialogProvider;
            this.dataSourceSessionSummaryViewModelFactory = dataSourceSessionSummaryViewModelFactory;
            this.filterController = filterController;
            this.setNumberProvider = setNumberProvider;

            this.nullProgress = progressSessionProcessingStatusUpdateFactory.Create();

            // Read before any row exists, because GetOrCreateViewModelsForSessionSummaries copies
            // this value onto every view model it creates.
            this.loadAssociates = this.configurationService.GetLoadAssociates();

            this.disposables = new System.Reactive.Disposables.CompositeDisposable();

            this.expressionSerializer = new JsonSerializer();
            this.lastExpressionSerializedLock = new object();

            this.loadedDataSourceSessions = new List<DataSourceSessions>();
            this.loadedDataSourceSessionsLock = new object();

            this.pinnedSessions = new Dictionary<SessionKey, string>();

            //Set the view
            this.SessionSummaryViewModels = indexedSessionSummaryCollection;

            //Now properties and commands
            this.AddSessionsToCurrentSetCommand = new DelegateCommand(async () => await AddSessionsToCurrentSetExecuted(), AddSessionsToCurrentSetCanExecute);

            // The set number comes in as the command parameter. The CanExecute methods ignore it
            // and look only at the selection flags.
            this.LoadAppendedSessionsToSetCommand = new DelegateCommand<int>(async setId => await ExecuteAddAppendedSessionsToExistingSetCommand(setId), CanExecuteLoadAppendedSessionsCommand);
            this.LoadSessionToSetCommand = new DelegateCommand<int>(async setId => await ExecuteAddToExistingSetCommand(setId), CanExecuteLoadSessionsCommand);

            this.AddAppendedSessionsToNewSetCommand = new DelegateCommand(async () => await AddAppendedSessionsToNewSetExecuted(), AddAppendedSessionsToNewSetCanExecute);
            this.AddSessionsToNewSetCommand = new DelegateCommand(async () => await AddSessionsToNewSetExecuted(), AddSessionsToNewSetCanExecute);
            this.OverwriteSessionsInCurrentSetCommand = new DelegateCommand(async () => await OverwriteSessionsInCurrentSetExecuted(), OverwriteSessionsInCurrentSetCanExecute);

            this.ExportSessionsCommand = new DelegateCommand(async () => await ExportSessionsExecuted(), ExportSessionsCanExecute);
            this.UnpinSessionsCommand = new DelegateCommand(UnpinSessionsExecuted, UnpinSessionsCanExecute);
            this.PinSessionsCommand = new DelegateCommand(PinSessionsExecuted, PinSessionsCanExecute);
            this.ReloadSummariesCommand = new DelegateCommand(ExecuteReloadSummariesCommand);

            // Children is the WPF default view of the injected collection, so any other binding to
            // that same collection shares its sort and filter. The filter-changed handler later
            // sets its CustomSort.
            this.Children = CollectionViewSource.GetDefaultView(this.SessionSummaryViewModels) as ListCollectionView;
            // The field starts null, so this assignment passes the setter's equality check and
            // gives the filter controller an empty keyword string from the outset.
            this.FilterText = string.Empty;

            // Pinned keys are loaded before anything else so that ApplyPinnedStatus can mark rows
            // from the first load. The event subscriptions made next are removed again in
            // OnDisposeManagedResources.
            InitialisePinnedSessions();
            SubscribeToEvents();
            SubscribeToFileSessionEvents();
            RefreshAvailableSets();
        }

        public ICommand AddAppendedSessionsToNewSetCommand
        {
            get;
        }

        public ICommand AddSessionsToCurrentSetCommand
        {
            get;
        }

        public ICommand AddSessionsToNewSetCommand
        {
            get;
        }

        /// <summary>
        /// Computed on every read and never notified by this class. It is Collapsed when nothing is
        /// selected or when any selected row comes from an ITransientFolderDataSource, and Visible
        /// only when something is selected and no selected row is transient.
        /// </summary>
        public Visibility AlwaysPinLiveSessionsVisibility
        {
            get
            {
                var selectedSessions = SessionSummaryViewModels.Where(s => s.IsSelected).ToArray();

                //If nothing is selected, hide the setting
                if (!selectedSessions.Any(s => s.IsSelected))
                {
                    return Visibility.Collapsed;
                }

                //If something is selected hide the setting if any of the selected sessions are
                //from a transient datasource.
                if (!selectedSessions.Any(s => s.DataSource is ITransientFolderDataSource))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public ListCollectionView Children
        {
            get;
        }

        public ICommand ExportSessionsCommand
        {
            get;
        }

        public string FilterText
        {
            get
            {
                return this.filterText;
            }
            set
            {
                if (this.filterText == value)
                {
                    return;
                }
                this.filterText = value;
                // Each distinct value goes to the filter controller as keywords before the
                // notification. The keyword filtering itself is done through the controller, not
                // in this property.
                this.filterController.SetKeywords(value);
                NotifyPropertyChanged(nameof(this.FilterText));
            }
        }

        /// <summary>
        /// True only when more than one row is selected and every one passes IsLoadable. It gates
        /// the append commands.
        /// </summary>
        public bool HasManySelectedSessionsThatAreAllValid
        {
            get
            {
                return this.hasManySelectedSessionsThatAreAllValid;
            }
            private set
            {
                if (this.hasManySelectedSessionsThatAreAllValid == value)
                {
                    return;
                }
                this.hasManySelectedSessionsThatAreAllValid = value;
                NotifyPropertyChanged(nameof(this.HasManySelectedSessionsThatAreAllValid));
            }
        }

        public bool HasSelectedSessionsThatAreAllValid
        {
            get
            {
                return this.hasSelectedSessionsThatAreAllValid;
            }
            private set
            {
                if (this.hasSelectedSessionsThatAreAllValid == value)
                {
                    return;
                }
                this.hasSelectedSessionsThatAreAllValid = value;
                NotifyPropertyChanged(nameof(this.HasSelectedSessionsThatAreAllValid));
            }
        }

        /// <summary>
        /// Derived from the records on each read, under the lock, which is why SetIsProcessingLoad
        /// raises the notification for it by name. ReloadSilently returns early while it is true.
        /// </summary>
        public bool IsProcessingSessionLoad
        {
            get
            {
                lock (this.loadedDataSourceSessionsLock)
                {
                    return this.loadedDataSourceSessions.Any(s => s.IsLoading);
                }
            }
        }

        /// <summary>
        /// A single flag shared by every LoadAsync call. Each call sets it true at its start and
        /// false in its finally block.
        /// </summary>
        public bool IsProcessingFilterLoad
        {
            get
            {
                return this.isProcessingFilterLoad;
            }
            set
            {
                this.SetProperty(ref this.isProcessingFilterLoad, value);
            }
        }

        public ICommand LoadAppendedSessionsToSetCommand
        {
            get;
        }
        public bool LoadAssociates
        {
            get
            {
                return this.loadAssociates;
            }
            set
            {
                // Only a real change is saved to configuration and passed to every visible row
                // that has children. Rows created later pick up the value in
                // GetOrCreateViewModelsForSessionSummaries.
                var propertySet = SetProperty(ref this.loadAssociates, value);
                if (propertySet)
                {
                    this.configurationService.SetLoadAssociates(value);
                    RefreshAssociateSessionSummaries();
                }
            }
        }
        public ICommand LoadSessionToSetCommand
        {
            get;
        }

        public ICommand OverwriteSessionsInCurrentSetCommand
        {
            get;
        }

        /// <summary>
        /// Must be assigned before the add-to-new-set CanExecute methods run, because they read
        /// Parent.SessionSetsViewModel.
        /// </summary>
        public ISessionBrowserViewModel Parent
        {
            get;
            set;
        }

        /// <summary>
        /// A change is notified and then saved to configuration straight away.
        /// InitialisePinnedSessions also goes through this setter, so a value loaded from
        /// configuration that differs from the field is written back to it.
        /// </summary>
        public bool PinLiveSessionsEnabled
        {
            get
            {
                return this.pinLiveSessionsEnabled;
            }
            set
            {
                if (this.pinLiveSessionsEnabled == value)
                {
                    return;
                }
                this.pinLiveSessionsEnabled = value;
                NotifyPropertyChanged(nameof(this.PinLiveSessionsEnabled));
                this.configurationService.SetPinLiveSessionsEnabled(value);
            }
        }

        public ICommand PinSessionsCommand
        {
            get;
        }

        public ICommand ReloadSummariesCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Snapshot built by RefreshSelectedSessionSummaries, including selected associate and
        /// alternate descendants. The load, export and pin commands act on this snapshot rather
        /// than reading IsSelected themselves.
        /// </summary>
        public IEnumerable<IDataSourceSessionSummaryViewModel> SelectedSessionSummaries
        {
            get;
            private set;
        }

        public IHierarchicalItem SelectedSessionSummaryViewModel
        {
            get
            {
                return this.selectedDataSourceSessionSummaryViewModel;
            }
            set
            {
                // Reference equality stops the signal being sent again when the same object is set
                // twice.
                if (ReferenceEquals(this.selectedDataSourceSessionSummaryViewModel, value))
                {
                    return;
                }
                this.selectedDataSourceSessionSummaryViewModel = value;

                var item = value as IDataSourceSessionSummaryViewModel;
                // An item that is not a session summary view model, or a null value, sends the
                // signal with null properties.
                signalBus.Send(new SelectedSessionSummaryChanged(item?.SessionSummaryProperties));

                NotifyPropertyChanged(nameof(this.SelectedSessionSummaryViewModel));
            }
        }

        public IReadOnlyList<SessionSet> SessionSets
        {
            get
            {
                return this.sessionSets;
            }
            set
            {
                // For the ReadOnlyCollection instances that RefreshAvailableSets builds, Equals is
                // reference equality, so every refresh raises the notification.
                if (Equals(this.sessionSets, value))
                {
                    return;
                }
                this.sessionSets = value;
                NotifyPropertyChanged(nameof(this.SessionSets));
            }
        }

        internal IIndexedSessionSummaryCollection SessionSummaryViewModels
        {
            get;
        }

        /// <summary>
        /// SortDirection and SortField read straight through to the filter controller, and this
        /// class raises no notification for them.
        /// </summary>
        public ListSortDirection SortDirection
        {
            get
            {
                return this.filterController.SortDirection;
            }
        }

        public string SortField
        {
            get
            {
                return this.filterController.SortField;
            }
        }

        /// <summary>
        /// Enumerating the collection view yields only the rows that pass its current filter, in
        /// its current sort order. Code that uses this therefore skips rows the view hides.
        /// </summary>
        public IEnumerable<IDataSourceSessionSummaryViewModel> TypedChildren
        {
            get
            {
                return this.Children.Cast<IDataSourceSessionSummaryViewModel>();
            }
        }

        public ICommand UnpinSessionsCommand
        {
            get;
        }

        /// <summary>
        /// CancelLoad cancels each record's token source and swaps in a new one. Running loads see
        /// cancellation, and later loads still get a usable token.
        /// </summary>
        public void CancelAllLoadTasks()
        {
            lock (this.loadedDataSourceSessionsLock)
            {
                this.loadedDataSourceSessions.ForEach(s => s.CancelLoad());
            }
        }

        /// <summary>
        /// Loads the root summaries of one source under the current filter expression and brings
        /// the shared collection into line with them. Rows of this source whose keys are gone are
        /// removed, new keys get rows, and existing keys are updated in place. Cancellation is
        /// swallowed here, while other exceptions reach the caller.
        /// </summary>
        public async Task LoadAsync(IDataSource dataSource, IProgressSessionProcessingStatusUpdate progress)
        {
            // The record is created on the first load and reused after that, so its
            // AllSessionsByKey keeps pairs from earlier loads.
            var dataSourceSessions = GetOrCreateDataSourceSessions(dataSource);
            try
            {
                SetIsProcessingLoad(dataSourceSessions, true);
                this.IsProcessingFilterLoad = true;
                // The token is read from the record at this point. A later CancelLoad still
                // cancels this token even though the record then holds a new one.
                var sessionSummaries = await dataSource.GetRootSessionSummaries(this.filterController.CustomizedConfiguration.Expression(), dataSourceSessions.CancellationTokenSource.Token, progress);
                // Deliberately not awaited yet. The filter-group query runs while the list is
                // being updated, and its result or SessionQueryException is collected further
                // down.
                var filterGroupsTask = dataSource.GetFilterGroups(dataSourceSessions.CancellationTokenSource.Token);

                // Merge adds pairs only for keys the record has not seen. Example: if A was loaded
                // before and this load returns A and B, only B gets a new pair.
                dataSourceSessions.Merge(sessionSummaries);

                var rootSessionKeys = sessionSummaries.Select(s => s.Key).ToImmutableHashSet();
                // Built over the whole collection across all sources. ToDictionary throws on a
                // duplicate key, so this relies on the collection holding at most one row per
                // SessionKey.
                var loadedSessionsByKey = SessionSummaryViewModels.ToDictionary(s => s.SessionKey);

                //Remove any summaries of this data source that are no longer among its root sessions
                var viewModelsToRemove = SessionSummaryViewModels.Where(s => s.DataSource.InstanceIdentifier == dataSource.InstanceIdentifier && !rootSessionKeys.Contains(s.SessionKey)).ToList();

                //Filter the group of sessions
                var sessionsToAdd = new List<ISessionSummary>();
                var sessionsToUpdate = new List<ISessionSummary>();
                // A key already anywhere in the collection goes to the update list, and any other
                // key goes to the add list. Example: the collection holds A and B from this source
                // and the load returns B and C, so A is removed, B is updated and C is added.
                foreach (var session in sessionSummaries)
                {
                    if (!loadedSessionsByKey.ContainsKey(session.Key))
                    {
                        sessionsToAdd.Add(session);
                    }
                    else
                    {
                        // Copies FriendlyName and DataSourceRoot from the existing row onto the
                        // incoming summary, so those values carry over when the summary replaces
                        // the old one.
                        AddMissingCalculatedSessionProperties(loadedSessionsByKey, session);
                        sessionsToUpdate.Add(session);
                    }
                }
                
                //View model creation
                var viewModelsToAdd = GetOrCreateViewModelsForSessionSummaries(sessionsToAdd, dataSourceSessions);
                // The add path merges the summaries into the record and builds a fresh view model
                // per summary. UpdateExistingViewModels materialises its tasks with ToList, so the
                // updates are already running while the collection changes below, and they are
                // awaited afterwards.
                var updateViewModelTasks = UpdateExistingViewModels(sessionsToUpdate, loadedSessionsByKey);

                //Update UI collections
                SessionSummaryViewModels.RemoveRange(viewModelsToRemove);

                // Rows from the previous load are removed before the new ones are added.
                SessionSummaryViewModels.AddRange(viewModelsToAdd);
                
                // The row updates finish before pin status is applied and the view refreshes.
                await Task.WhenAll(updateViewModelTasks);

                // Only new rows are marked, and only ever to pinned. Updated rows keep whatever
                // IsPinned they already had.
                ApplyPinnedStatus(viewModelsToAdd);
                RefreshChildren();

                // Cleared here so the list reads as loaded while filter groups are still awaited.
                // The finally block clears it again, which also covers the failure and cancel
                // paths.
                SetIsProcessingLoad(dataSourceSessions, false);

                // Stays null when the query fails, which leaves the record's previous filter
                // groups in place; a new record starts with an empty list.
                IReadOnlyCollection<FilterGroup> filterGroups = null;
                try
                {
                    filterGroups = await filterGroupsTask;
                }
                catch (SessionQueryException sessionQueryException)
                {
                    this.logger.Error("Exception whilst querying filter groups", sessionQueryException);
                    // A FilterTimeoutException picks the timeout message, and any other
                    // SessionQueryException picks the generic one. Both are formatted with the
                    // source's FriendlyName.
                    var message = sessionQueryException is FilterTimeoutException ? Resources.FilterQueryTimedOut : Resources.FilterQueryUnhandledException;

                    this.signalBus.Send(new StatusMessage(new StatusMessageDetails(string.Format(message, dataSource.FriendlyName), StatusMessageState.Error)));
                }

                //We check this, since we can get a null object here, and would prefer to have the empty filters directory.
                if (filterGroups != null)
                {
                    dataSourceSessions.FilterGroups = filterGroups;
                }

                // Filters are rebuilt from the groups of every loaded source, not just this one,
                // because the controller gets one combined list.
                UpdateFiltersForLoadedDataSources();
            }
            catch (OperationCanceledException) { /*NOOP*/ }
            finally
            {
                SetIsProcessingLoad(dataSourceSessions, false);
                this.IsProcessingFilterLoad = false;
            }
        }

        /// <summary>
        /// Makes the list reflect exactly the given sources. It cancels running loads, records the
        /// filter expression in use, removes rows from sources not in the list and loads each given
        /// source in parallel. Errors other than cancellation are logged and not rethrown.
        /// </summary>
        public async Task LoadDataSources(IReadOnlyCollection<IDataSource> dataSources, bool refreshSelectedFilter,
            IProgressSessionProcessingStatusUpdate progress = null)
        {
            try
            {
                // Loads started by an earlier call have their tokens cancelled here. If they end
                // with OperationCanceledException, LoadAsync swallows it.
                CancelAllLoadTasks();

                var selectedDataSources = dataSources.ToList();

                // Recording the expression before loading lets the filter-changed handler skip a
                // reload when the expression serializes to the same text.
                lock (this.lastExpressionSerializedLock)
                {
                    this.lastExpressionSerialized = this.expressionSerializer.Serialize(this.filterController.CustomizedConfiguration.Expression());
                }

                var dataSourceInstanceIdentifiersToLoad = selectedDataSources.Select(s => s.InstanceIdentifier).ToImmutableHashSet();

                //find any session summaries that have been loaded which are no longer part of a data source that has been loaded
                var viewModelsToRemove = SessionSummaryViewModels.Where(s => !dataSourceInstanceIdentifiersToLoad.Contains(s.DataSource.InstanceIdentifier)).ToList();

                // Only rows are removed here. The DataSourceSessions records of sources left out
                // stay in the list until Unload removes them.
                SessionSummaryViewModels.RemoveRange(viewModelsToRemove);

                // Each source gets the caller's progress or, when that is null, the shared
                // nullProgress.
                await Task.WhenAll(selectedDataSources.Select(s => LoadAsync(s, progress ?? this.nullProgress))); //return control

                // ReloadCurrentDataSources passes false, so reloads made that way leave the
                // favourite selection alone.
                if (refreshSelectedFilter)
                {
                    ReapplySelectedFavouriteFilter();
                }

                RefreshChildren();
            }
            catch (OperationCanceledException) { /*NOOP*/ }
            catch (Exception e)
            {
                this.logger.Error("Error whilst loading data sources", e);
            }
        }

        /// <summary>
        /// Selects the first favourite marked as selected again, by name. When no favourite is
        /// selected, nothing happens.
        /// </summary>
        public void ReapplySelectedFavouriteFilter()
        {
            var selectedFavourite = this.filterController.Favourites.FirstOrDefault(f => f.IsSelected);
            if (selectedFavourite != null)
            {
                this.filterController.SelectFavourite(selectedFavourite.Name);
            }
        }

        /// <summary>
        /// Builds one SessionSet for each set number the provider reports in use, sorts them
        /// ascending by SetNumber and replaces SessionSets.
        /// </summary>
        public void RefreshAvailableSets()
        {
            var list = CreateNewGroupSetList();
            this.SessionSets = list.OrderBy(x => x.SetNumber).ToList().AsReadOnly();
        }

        public void RefreshChildren()
        {
            this.Children.Refresh();
        }

        /// <summary>
        /// Recomputes the selection snapshot and every flag the command CanExecute methods read.
        /// The export, pin and unpin flags can become true only when every selected row passes
        /// IsLoadable, and otherwise all three are cleared. An exception is logged, and the flags
        /// keep whatever values they held at that point.
        /// </summary>
        public void RefreshSelectedSessionSummaries()
        {
            try
            {
                // Starts from the visible top-level rows and adds their associate and alternate
                // rows recursively, so a selected child counts even when its parent is not
                // selected.
                var selectedDataSourceSessionSummaryViewModels = GetSelectedDescendentsOf(this.TypedChildren.ToList());
                this.SelectedSessionSummaries = selectedDataSourceSessionSummaryViewModels;

                if (!selectedDataSourceSessionSummaryViewModels.Any())
                {
                    this.HasSelectedSessionsThatAreAllValid = false;
                    this.HasManySelectedSessionsThatAreAllValid = false;

                    DisableAllContextMenuOptions();

                    return;
                }

                // Example: three selected Historical rows with non-negative times make both
                // properties true. With one such row selected, only
                // HasSelectedSessionsThatAreAllValid is true.
                this.HasSelectedSessionsThatAreAllValid = selectedDataSourceSessionSummaryViewModels.All(IsLoadable);
                this.HasManySelectedSessionsThatAreAllValid = selectedDataSourceSessionSummaryViewModels.Count > 1 && this.HasSelectedSessionsThatAreAllValid;

                if (!this.HasSelectedSessionsThatAreAllValid)
                {
                    DisableAllContextMenuOptions();

                    return;
                }

                var anyActive = selectedDataSourceSessionSummaryViewModels.Any(x => x.State == SessionState.Active);
                var anyTransient = selectedDataSourceSessionSummaryViewModels.Any(x => x.DataSource is ITransientFolderDataSource);
                // Asks the session service about each selected key. Any key reported as in use
                // blocks export.
                var anyInUse = selectedDataSourceSessionSummaryViewModels.Select(x => x.SessionKey).Any(k => this.sessionService.IsSessionInUse(k));
                var anyPinned = selectedDataSourceSessionSummaryViewModels.Any(x => x.IsPinned);
                var anyNotPinned = selectedDataSourceSessionSummaryViewModels.Any(x => !x.IsPinned);
                var anyOriginalSessions = selectedDataSourceSessionSummaryViewModels.Any(x => x.SessionType == SessionType.Genuine.ToString());
                // A row counts as ssn2 when its file path contains ".ssn2" anywhere, not only at
                // the end.
                var anySsn2Sessions = selectedDataSourceSessionSummaryViewModels.Any(x => x.SessionSummary.FileSessionPath != null && x.SessionSummary.FileSessionPath.Contains(".ssn2"));

                // A SessionType that matches Live, ignoring case, blocks export outright.
                // Otherwise export needs no Active, in-use, Genuine or ssn2 row. Example: two
                // Historical database rows not in use allow export, and adding one Active row
                // blocks it.
                if (selectedDataSourceSessionSummaryViewModels.Any(x => string.Equals(x.SessionType.ToLower(), SessionSourceType.Live.ToString().ToLower())))
                {
                    this.canExportSelectedSessions = false;
                }
                else
                {
                    this.canExportSelectedSessions = !anyActive && !anyInUse && !anyOriginalSessions && !anySsn2Sessions;
                }

                // Pinning needs at least one unpinned row and no transient-folder row. Unpinning
                // needs only one pinned row, transient or not.
                this.canPinSelectedSessions = !anyTransient && anyNotPinned;
                this.canUnpinSelectedSessions = anyPinned;
            }
            catch (Exception e)
            {
                this.logger.Error("Error whilst refreshing select session summaries", e);
            }
        }

        /// <summary>
        /// A row is loadable when it is not Ignored, Faulty or Exporting and both times are
        /// non-negative. Example: EndTime -1 makes it not loadable.
        /// </summary>
        private static bool IsLoadable(IDataSourceSessionSummaryViewModel sessionSummary)
        {
            return sessionSummary.State != SessionState.Ignored
                && sessionSummary.State != SessionState.Faulty
                && sessionSummary.State != SessionState.Exporting
                && sessionSummary.StartTime >= 0
                && sessionSummary.EndTime >= 0;
        }

        /// <summary>
        /// Reloads the source of every record through LoadDataSources, which includes records whose
        /// rows an earlier LoadDataSources removed. It then selects the remembered rows again.
        /// Errors are logged.
        /// </summary>
        public async Task ReloadCurrentDataSources()
        {
            try
            {
                // The selected view model objects are captured before loading. ReapplySelections
                // later sets IsSelected on these same objects.
                var selections = this.SessionSummaryViewModels.Where(s => s.IsSelected).ToList();
                var sessions = new List<IDataSource>();

                lock (this.loadedDataSourceSessionsLock)
                {
                    sessions.AddRange(this.loadedDataSourceSessions.Select(s => s.DataSource));
                }

                await LoadDataSources(sessions, false);
                ReapplySelections(selections);
            }
            catch (OperationCanceledException) { /*NOOP*/ }
            catch (Exception e)
            {
                this.logger.Error("Error refreshing data sources", e);
            }
        }

        public async Task ReloadSilently()
        {
            // Skipped entirely while any source is still loading, so a silent reload never
            // overlaps a running load.
            if (this.IsProcessingSessionLoad)
            {
                return;
            }

            try
            {
                var selections = this.SessionSummaryViewModels.Where(s => s.IsSelected).ToList();
                var sessions = new List<IDataSource>();

                lock (this.loadedDataSourceSessionsLock)
                {
                    // Unlike ReloadCurrentDataSources, this path calls LoadAsync directly. It
                    // therefore cancels nothing, records no filter expression, removes no rows of
                    // other sources and reapplies no favourite. The sources are copied under the
                    // lock so the loads run without holding it.
                    sessions.AddRange(new List<IDataSource>(this.loadedDataSourceSessions.Select(s => s.DataSource)));
                }

                await Task.WhenAll(new List<IDataSource>(sessions).Select(s => LoadAsync(s, this.nullProgress)));
                ReapplySelections(selections);
                RefreshChildren();
            }
            catch (OperationCanceledException) { /*NOOP*/ }
            catch (Exception e)
            {
                logger.Error("Error whilst silently reloading data sources", e);
            }
        }

        public void SaveConfigurationOnClose()
        {
            this.configurationService.SaveChanges();
        }

        /// <summary>
        /// Sets the sort on the controller, reloads every current source and refreshes the view. It
        /// is async void, so callers cannot await it, and ReloadCurrentDataSources logs its own
        /// errors.
        /// </summary>
        public async void SetSearchAndFilterProperties(string sortText, ListSortDirection direction)
        {
            this.filterController.SetSortFieldAndDirection(sortText, direction);
            await this.ReloadCurrentDataSources();
            this.RefreshChildren();
        }

        /// <summary>
        /// Drops one source's record and cancels its load, removes its rows and rebuilds the
        /// filters from the remaining sources. An identifier with no record does nothing.
        /// </summary>
        public void Unload(Guid dataSourceInstanceIdentifier)
        {
            List<IDataSourceSessionSummaryViewModel> viewModelsToRemove;
            lock (this.loadedDataSourceSessionsLock)
            {
                var dataSourceSessions = this.loadedDataSourceSessions.FirstOrDefault(s => s.DataSource.InstanceIdentifier == dataSourceInstanceIdentifier);
                if (dataSourceSessions == null)
                {
                    return;
                }
                this.loadedDataSourceSessions.Remove(dataSourceSessions);

                // The rows are chosen inside the lock but removed from the collection after the
                // lock is released.
                viewModelsToRemove = this.SessionSummaryViewModels.Where(s => s.DataSource.InstanceIdentifier == dataSourceInstanceIdentifier).ToList();
                // A LoadAsync still running for this source sees cancellation, and any later load
                // of it creates a fresh record.
                dataSourceSessions.CancelLoad();
            }

            this.SessionSummaryViewModels.RemoveRange(viewModelsToRemove);

            UpdateFiltersForLoadedDataSources();
            this.Children.Refresh();
        }

        public void UnloadAllDataSources()
        {
            lock (this.loadedDataSourceSessionsLock)
            {
                // ToList copies the identifiers before Unload removes records, so the list is not
                // changed while it is being enumerated. Unload takes the same lock again, which
                // Monitor allows on the same thread.
                this.loadedDataSourceSessions.Select(s => s.DataSource.InstanceIdentifier).ToList().ForEach(Unload);
            }
        }

        /// <summary>
        /// Children of selected rows that have them are loaded before the LoadSession signal is
        /// sent. This overload always targets set number 1.
        /// </summary>
        public async Task LoadSessions(SelectedSessionData selectedSessionData, SessionLoadStrategy loadStrategy)
        {
            await LoadChildSessionsSummaries(selectedSessionData.DraggableSessions);

            this.signalBus.Send(new LoadSession(selectedSessionData, loadStrategy, 1));
        }

        public async Task LoadSessions(SelectedSessionData selectedSessionData, SessionLoadStrategy loadStrategy, int sessionSetId)
        {
            await LoadChildSessionsSummaries(selectedSessionData.DraggableSessions);

            this.signalBus.Send(new LoadSession(selectedSessionData, loadStrategy, sessionSetId));
        }

        /// <summary>
        /// Removes the .NET event handlers first, then disposes the signal-bus subscription held in
        /// disposables.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
            UnsubscribeFromFileSessionEvents();

            this.disposables.Dispose();
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Needs more than one valid selected row and, when the parent reports its sets, fewer than
        /// 22 of them. Example: with 21 sets the command is enabled, and with 22 it is not.
        /// </summary>
        private bool AddAppendedSessionsToNewSetCanExecute()
        {
            if (this.Parent.SessionSetsViewModel.Sets != null)
            {
                return this.HasManySelectedSessionsThatAreAllValid && this.Parent.SessionSetsViewModel.Sets?.Count < 22;
            }
            return this.HasManySelectedSessionsThatAreAllValid;
        }

        private async Task AddAppendedSessionsToNewSetExecuted()
        {
            // Each run gets a new Guid. Nothing is sent when no draggable sessions result.
            var selectedSessionData = new AppendSessionData(this.SelectedSessionSummaries, Guid.NewGuid(), null);

            if (!selectedSessionData.DraggableSessions.Any())
            {
                return;
            }

            await this.LoadSessions(selectedSessionData, SessionLoadStrategy.AppendToNew, GetNewSetNumber());
        }

        /// <summary>
        /// Used for live sessions. If the source's record already knows the key, the stored summary
        /// is replaced and the view model, when one exists, is updated; otherwise a row is created
        /// and added. Summaries from a source with no record are ignored.
        /// </summary>
        private void AddOrUpdateSessionSummaryViewModel(ISessionSummary sessionSummary, IDataSource dataSource)
        {
            lock (this.loadedDataSourceSessionsLock)
            {
                var dataSourceSessions = GetDataSourceSessions(dataSource);
                if (dataSourceSessions == null)
                {
                    return;
                }

                //if the session is already loaded in the DataSourceSessions, update the session summary/view model
                if (dataSourceSessions.AllSessionsByKey.TryGetValue(sessionSummary.Key, out var pair))
                {
                    pair.SessionSummary = sessionSummary;
                    //the view model may not have been added to the observablecollection yet
                    pair.ViewModel?.UpdateSessionSummary(sessionSummary);
                }
                else
                {
                    // The key was just merged into the record, so exactly one view model comes
                    // back for the one summary passed in.
                    var viewModel = GetOrCreateViewModelsForSessionSummaries(new[] { sessionSummary }, dataSourceSessions).Single();

                    this.SessionSummaryViewModels.Add(viewModel);
                }
            }
        }

        /// <summary>
        /// The in-memory map gets the key only if it is absent, but configuration is written every
        /// time.
        /// </summary>
        private void AddPinnedSession(SessionKey sessionKey, string identifier)
        {
            if (!this.pinnedSessions.ContainsKey(sessionKey))
            {
                this.pinnedSessions.Add(sessionKey, identifier);
            }

            this.configurationService.AddPinnedSession(sessionKey, identifier);
        }

        /// <summary>
        /// The add, overwrite and existing-set commands share this test: at least one row selected
        /// and all of them loadable.
        /// </summary>
        private bool AddSessionsToCurrentSetCanExecute()
        {
            return this.HasSelectedSessionsThatAreAllValid;
        }

        private async Task AddSessionsToCurrentSetExecuted()
        {
            var selectedSessionData = new SelectedSessionData(this.SelectedSessionSummaries);

            if (!selectedSessionData.DraggableSessions.Any())
            {
                return;
            }

            // Goes through the overload that sends set number 1.
            await this.LoadSessions(selectedSessionData, SessionLoadStrategy.CombineAppendToCurrent);
        }

        private bool AddSessionsToNewSetCanExecute()
        {
            if (this.Parent.SessionSetsViewModel.Sets != null)
            {
                return this.HasSelectedSessionsThatAreAllValid && this.Parent.SessionSetsViewModel.Sets?.Count < 22;
            }

            return this.HasSelectedSessionsThatAreAllValid;
        }

        private async Task AddSessionsToNewSetExecuted()
        {
            var selectedSessionData = new SelectedSessionData(this.SelectedSessionSummaries);

            if (!selectedSessionData.DraggableSessions.Any())
            {
                return;
            }

            await this.LoadSessions(selectedSessionData, SessionLoadStrategy.CombineAppendToNew, GetNewSetNumber());
        }

        /// <summary>
        /// Only sets IsPinned to true. A row whose key is not in the map keeps its current value.
        /// </summary>
        private void ApplyPinnedStatus(IEnumerable<IDataSourceSessionSummaryViewModel> viewModelsToAdd)
        {
            foreach (var viewModel in viewModelsToAdd)
            {
                if (this.pinnedSessions.ContainsKey(viewModel.SessionKey))
                {
                    viewModel.IsPinned = true;
                }
            }
        }

        /// <summary>
        /// The set number is ignored, and only the selection decides.
        /// </summary>
        private bool CanExecuteLoadAppendedSessionsCommand(int setNumber)
        {
            return this.HasManySelectedSessionsThatAreAllValid;
        }

        private bool CanExecuteLoadSessionsCommand(int setNumber)
        {
            return this.HasSelectedSessionsThatAreAllValid;
        }

        /// <summary>
        /// One SessionSet per number the provider reports in use; RefreshAvailableSets sorts the
        /// result.
        /// </summary>
        private IReadOnlyList<SessionSet> CreateNewGroupSetList()
        {
            var list = this.setNumberProvider.GetInUsedSetNumbers().Select(set => new SessionSet(set)).ToList();
            return list.AsReadOnly();
        }

        /// <summary>
        /// Only the fields change here. Nothing in this method raises a notification.
        /// </summary>
        private void DisableAllContextMenuOptions()
        {
            this.canExportSelectedSessions = false;
            this.canPinSelectedSessions = false;
            this.canUnpinSelectedSessions = false;
        }

        private async Task ExecuteAddAppendedSessionsToExistingSetCommand(int setId)
        {
            var selectedSessionData = new AppendSessionData(this.SelectedSessionSummaries, Guid.NewGuid(), null);

            if (!selectedSessionData.DraggableSessions.Any())
            {
                return;
            }

            await this.LoadSessions(selectedSessionData, SessionLoadStrategy.AppendToExisting, setId);
        }

        private async Task ExecuteAddToExistingSetCommand(int setId)
        {
            var selectedSessionData = new SelectedSessionData(this.SelectedSessionSummaries);

            if (!selectedSessionData.DraggableSessions.Any())
            {
                return;
            }

            await this.LoadSessions(selectedSessionData, SessionLoadStrategy.CombineAppendToExisting, setId);
        }

        /// <summary>
        /// async void so it fits the command's action. ReloadCurrentDataSources catches and logs
        /// its own errors.
        /// </summary>
        private async void ExecuteReloadSummariesCommand()
        {
            await this.ReloadCurrentDataSources();
        }

        private bool ExportSessionsCanExecute()
        {
            return this.canExportSelectedSessions;
        }

        /// <summary>
        /// Works out the source and connection details for each selected row, loads all its
        /// children and schedules the export on a new thread. Every row is scheduled separately, so
        /// several exports can run at once while this loop moves on.
        /// </summary>
        private async Task ExportSessionsExecuted()
        {
            var targetFolder = this.dialogProvider.ShowFolderBrowserDialog();
            // Only an empty string counts as no folder. Any other value goes to the export service
            // unchanged.
            if (targetFolder == string.Empty)
            {
                this.dialogProvider.ShowErrorMessageBox(Resources.InvalidFolderSelectedOnExportMessage, Resources.InvalidFolderSelectedOnExportTitle);
                return;
            }

            foreach (var sessionSummaryViewModel in this.SelectedSessionSummaries)
            {
                bool isSqlite = false;
                string connectionsString = string.Empty;

                // For a database source, a SQLite connection exports from its database name and
                // any other connection from its full connection string. For a folder source, only
                // non-Genuine rows export, from their file path as SQLite. Anything else is logged
                // and skipped.
                switch (sessionSummaryViewModel.DataSource)
                {
                    case IDatabaseDataSource connection:
                        if (connection.Connection.IsSqlite)
                        {
                            connectionsString = connection.Connection.DatabaseName;
                            isSqlite = true;
                        }
                        else
                        {
                            connectionsString = connection.GetConnectionString();
                        }

                        break;
                    case IFolderDataSource folder:
                        if (sessionSummaryViewModel.SessionType != SessionType.Genuine.ToString())
                        {
                            connectionsString = sessionSummaryViewModel.SessionSummary.FileSessionPath;
                            isSqlite = true;
                        }
                        else
                        {
                            this.logger.Information($"Didn't export selected session {sessionSummaryViewModel.Identifier}, as it isn't from an {nameof(IDatabaseDataSource)}, or an ssn2 from an {nameof(IFolderDataSource)}.");
                            // This continue, like the one in the default branch, skips only this
                            // session, so sessions later in the selection are still exported.
                            continue;
                        }

                        break;
                    default:
                        this.logger.Information($"Didn't export selected session {sessionSummaryViewModel.Identifier}, as it isn't from an {nameof(IDatabaseDataSource)}, or an ssn2 from an {nameof(IFolderDataSource)}.");
                        continue;
                }

                // Children are loaded here, before scheduling, so AssociateSessionSummaries is
                // filled when the background work reads it.
                await sessionSummaryViewModel.LoadChildrenIfNotAlreadyLoaded(ChildSessionType.All);

                // The background work marks the row Exporting through the dispatcher, exports
                // checked associates first when associate loading is on, then exports the row
                // itself.
                Scheduler.Schedule(this.schedulerProvider.NewThread, () =>
                {
                    try
                    {
                        // One flag shared by all exports. Each export sets it on entry and clears
                        // it in its finally block.
                        this.isExporting = true;
                        Scheduler.Schedule(this.schedulerProvider.Dispatcher, () => SetStateToExporting(sessionSummaryViewModel));

                        if (sessionSummaryViewModel.AssociateLoadingEnabled)
                        {
                            ExportAssociateSessions(sessionSummaryViewModel, isSqlite, connectionsString, targetFolder);
                        }

                        // The export calls back with progress values, and each value is marshalled
                        // to the dispatcher before it is set on the row.
                        this.sessionExportService.Export(sessionSummaryViewModel.SessionKey, sessionSummaryViewModel.Identifier,
                            isSqlite, connectionsString, targetFolder, progressValue =>
                            {
                                Scheduler.Schedule(this.schedulerProvider.Dispatcher,
                                    () => sessionSummaryViewModel.ExportProgress = progressValue);
                            });

                        signalBus.SendStatusMessage($"{sessionSummaryViewModel.Name}{Resources.SuccessfullyExported}");
                    }
                    catch (Exception e)
                    {
                        this.logger.Error("Sqlite Export error", e);
                        signalBus.SendErrorMessage($"{Resources.ErrorFailedToExportSession} {sessionSummaryViewModel.Name}");
                    }
                    finally
                    {
                        // The finally block runs after success or failure alike. It clears both
                        // exporting flags and asks the data source service to refresh this row's
                        // source.
                        this.isExporting = false;
                        sessionSummaryViewModel.IsExporting = false;
                        this.dataSourceService.Refresh(sessionSummaryViewModel.DataSource);
                    }
                });
            }
        }
        
        /// <summary>
        /// Exports only associates whose IsChecked is true, using the parent's connection details
        /// and target folder. An exception from one associate ends the loop and reaches the
        /// caller's catch, so the parent is then not exported.
        /// </summary>
        private void ExportAssociateSessions(IDataSourceSessionSummaryViewModel sessionSummaryViewModel, bool isSqlite, string connectionsString, string targetFolder)
        {
            foreach (var associateSessionSummaryViewModel in sessionSummaryViewModel.AssociateSessionSummaries.Where(assocSessionSummary => assocSessionSummary.IsChecked))
            {
                Scheduler.Schedule(this.schedulerProvider.Dispatcher, () => SetStateToExporting(associateSessionSummaryViewModel));

                this.sessionExportService.Export(associateSessionSummaryViewModel.SessionKey, associateSessionSummaryViewModel.Identifier,
                    isSqlite, connectionsString, targetFolder, progressValue =>
                    {
                        Scheduler.Schedule(this.schedulerProvider.Dispatcher,
                            () => associateSessionSummaryViewModel.ExportProgress = progressValue);
                    });

                this.signalBus.SendStatusMessage($"{associateSessionSummaryViewModel.Name}{Resources.SuccessfullyExported}");
            }
        }

        /// <summary>
        /// Reached lazily through the function stored on each view model. It queries alternates
        /// with the record's current token and builds rows for them, returning an empty list on
        /// cancellation or error.
        /// </summary>
        private async Task<IReadOnlyCollection<IDataSourceSessionSummaryViewModel>> GetAlternateSessionSummaryViewModels(IDataSourceSessionSummaryViewModel viewModel,
            DataSourceSessions dataSourceSessions)
        {
            try
            {
                var sessions = await dataSourceSessions.DataSource.GetAlternatesOf(viewModel.SessionSummary, dataSourceSessions.CancellationTokenSource.Token);
                return GetOrCreateViewModelsForSessionSummaries(sessions, dataSourceSessions);
            }
            catch (OperationCanceledException) { /*NOOP*/ }
            catch (Exception e)
            {
                this.logger.Error(
                    $"Error loading alternate sessions of {viewModel.SessionKey} from {viewModel.SessionSummary?.ConnectionString}", e);
            }

            return new List<IDataSourceSessionSummaryViewModel>();
        }

        /// <summary>
        /// Follows the same pattern for child sessions and returns an empty list on cancellation or
        /// error.
        /// </summary>
        private async Task<IReadOnlyCollection<IDataSourceSessionSummaryViewModel>> GetAssociateSessionSummaryViewModels(IDataSourceSessionSummaryViewModel viewModel, DataSourceSessions dataSourceSessions)
        {
            try
            {
                var children = await dataSourceSessions.DataSource.GetChildrenOf(viewModel.SessionSummary, dataSourceSessions.CancellationTokenSource.Token);

                var viewModels = GetOrCreateViewModelsForSessionSummaries(children, dataSourceSessions);
                //sets the group names and version strings of the 'children'
                var associatesBySessionKey = viewModel.Associates.ToImmutableDictionary(s => s.SessionKey);

                foreach (var child in viewModels)
                {
                    if (associatesBySessionKey.TryGetValue(child.SessionKey, out var associateDetail))
                    {
                        child.GroupName = associateDetail.AssociatedGroup;
                        // Example: Version 7 becomes "007".
                        child.VersionString = associateDetail.Version.ToString("000");
                    }
                }

                return viewModels;
            }
            catch (OperationCanceledException) { /*NOOP*/ }
            catch (Exception e)
            {
                this.logger.Error($"Error loading child sessions of {viewModel.SessionKey} from {viewModel.SessionSummary?.ConnectionString}", e);
            }

            return new List<IDataSourceSessionSummaryViewModel>();
        }

        /// <summary>
        /// Matches on InstanceIdentifier rather than reference, and returns null when the source
        /// has no record.
        /// </summary>
        private DataSourceSessions GetDataSourceSessions(IDataSource dataSource)
        {
            lock (this.loadedDataSourceSessionsLock)
            {
                return this.loadedDataSourceSessions.FirstOrDefault(s => s.DataSource.InstanceIdentifier == dataSource.InstanceIdentifier);
            }
        }

        /// <summary>
        /// Flattens the filter groups of every record into a new list under the lock, so the caller
        /// can use it after the lock is released.
        /// </summary>
        private IReadOnlyCollection<FilterGroup> GetFilterGroupsForAllLoadedDataSources()
        {
            lock (this.loadedDataSourceSessionsLock)
            {
                return this.loadedDataSourceSessions.SelectMany(s => s.FilterGroups).ToList();
            }
        }

        /// <summary>
        /// Example: controllers with set numbers 1, 2 and 4 give 5, and no controllers give 1. Gaps
        /// are not reused.
        /// </summary>
        private int GetNewSetNumber()
        {
            return this.sessionService.CompositeSessionContainerControllers.Any()
                ? this.sessionService.CompositeSessionContainerControllers.Select(s => s.SetNumber).Max() + 1
                : 1;
        }

        /// <summary>
        /// The lookup and the insertion happen under one hold of the lock, so two concurrent loads
        /// of the same source share one record.
        /// </summary>
        private DataSourceSessions GetOrCreateDataSourceSessions(IDataSource dataSource)
        {
            lock (this.loadedDataSourceSessionsLock)
            {
                var dataSourceSessions = GetDataSourceSessions(dataSource);
                if (dataSourceSessions != null)
                {
                    return dataSourceSessions;
                }

                dataSourceSessions = new DataSourceSessions(dataSource);
                this.loadedDataSourceSessions.Add(dataSourceSessions);
                return dataSourceSessions;
            }
        }

        /// <summary>
        /// After the merge, every passed key is in the record, so the first loop builds a fresh
        /// view model for each summary and stores it in the pair, replacing any earlier one. The
        /// second loop then reads the stored view models back in input order.
        /// </summary>
        private IReadOnlyCollection<IDataSourceSessionSummaryViewModel> GetOrCreateViewModelsForSessionSummaries(
            IReadOnlyCollection<ISessionSummary> sessionSummaries, DataSourceSessions dataSourceSessions)
        {
            //add the session summaries to the data source
            dataSourceSessions.Merge(sessionSummaries);

            //with two passes to ensure all view models are created when the association functions are call (they're lazy)
            foreach (var sessionSummary in sessionSummaries)
            {
                IDataSourceSessionSummaryViewModel viewModel;

                if (dataSourceSessions.AllSessionsByKey.TryGetValue(sessionSummary.Key, out var pair))
                {
                    // The view model is built from the summary passed in, while the pair keeps the
                    // summary that Merge stored first.
                    viewModel = this.dataSourceSessionSummaryViewModelFactory.Create(sessionSummary, dataSourceSessions.DataSource);
                    viewModel.AssociateLoadingEnabled = this.LoadAssociates;
                    // The functions set below capture this view model and record, so associate and
                    // alternate queries run later with whatever token the record holds at that
                    // time.
                    pair.ViewModel = viewModel;

                    //Each view model's function to get the associate and alternate sessions
                    viewModel.GetAssociateSessionSummaryViewModels = () => GetAssociateSessionSummaryViewModels(viewModel, dataSourceSessions);
                    viewModel.GetAlternateSessionSummaryViewModels = () => GetAlternateSessionSummaryViewModels(viewModel, dataSourceSessions);
                }
            }

            var viewModels = new List<IDataSourceSessionSummaryViewModel>();
            foreach (var sessionSummary in sessionSummaries)
            {
                //add view models
                if (dataSourceSessions.AllSessionsByKey.TryGetValue(sessionSummary.Key, out var summaryViewModelPair) &&
                    summaryViewModelPair.ViewModel != null)
                {
                    viewModels.Add(summaryViewModelPair.ViewModel);
                }
            }

            return viewModels;
        }

        /// <summary>
        /// Gathers the given rows and all their associate and alternate descendants, removes
        /// duplicates by default equality, then keeps only the selected ones. Example: an
        /// unselected parent with a selected associate returns just the associate.
        /// </summary>
        private static IReadOnlyCollection<IDataSourceSessionSummaryViewModel> GetSelectedDescendentsOf(IReadOnlyCollection<IDataSourceSessionSummaryViewModel> dataSourceSessionSummaryViewModels)
        {
            return dataSourceSessionSummaryViewModels.Union(
                    dataSourceSessionSummaryViewModels.SelectMany(s => GetSelectedDescendentsOf(s.AssociateSessionSummaries.ToList())))
                .Union(dataSourceSessionSummaryViewModels.SelectMany(s => GetSelectedDescendentsOf(s.AlternateSessionSummaries.ToList())))
                .Where(s => s.IsSelected).ToList();
        }

        /// <summary>
        /// Ignores which session was processed and asks the data source service to refresh every
        /// checked source.
        /// </summary>
        private void HandleConfigurationProcessed(object sender, IdentifierEventArgs<SessionKey> eventArgs)
        {
            foreach (var selected in this.dataSourceService.GetDataSources().Where(x => x.IsChecked))
            {
                this.dataSourceService.Refresh(selected);
            }
        }

        private async void HandleFilterConfigurationControllerConfigurationChanged(object sender, EventArgs e)
        {
            // The comparer is replaced on every configuration change, so sort changes apply
            // without a reload.
            this.Children.CustomSort = new DataSourceSessionSummaryViewModelComparer(this.filterController.SortField, this.filterController.SortDirection);
            var expressionAsString = this.expressionSerializer.Serialize(this.filterController.CustomizedConfiguration.Expression());

            var reload = false;
            lock (this.lastExpressionSerializedLock)
            {
                if (expressionAsString != this.lastExpressionSerialized)
                {
                    reload = true;
                }
            }

            // A reload happens only when the serialized expression differs from the one
            // LoadDataSources last recorded. The handler is async void, and
            // ReloadCurrentDataSources logs its own errors.
            if (reload)
            {
                await this.ReloadCurrentDataSources();
            }
        }

        /// <summary>
        /// Handles only rows already in the list. FriendlyName and DataSourceRoot are copied from
        /// the existing row onto the incoming summary so the update keeps them.
        /// </summary>
        private void HandleLiveSessionClosed(object sender, SessionSummaryEventArgs eventArgs)
        {
            if (!this.SessionSummaryViewModels.TryGetValue(eventArgs.SessionSummary.Key, out var existingSession))
            {
                return;
            }

            if (!string.IsNullOrEmpty(existingSession.FriendlyName))
            {
                eventArgs.SessionSummary.AddOrUpdateTransientProperty("FriendlyName", existingSession.FriendlyName);
            }

            if (!string.IsNullOrEmpty(existingSession.DataSourceRoot))
            {
                eventArgs.SessionSummary.AddOrUpdateTransientProperty("DataSourceRoot", existingSession.DataSourceRoot);
            }

            // The update and the switch to Historical both run on the dispatcher scheduler.
            Scheduler.Schedule(this.schedulerProvider.Dispatcher,
                () =>
                {
                    existingSession.UpdateSessionSummary(eventArgs.SessionSummary);
                    ResetLiveStateToHistorical(existingSession);
                });
        }

        private void HandleLiveSessionCreated(object sender, SessionSummaryEventArgs eventArgs)
        {
            var connections = dataSourceService.GetDataSources().OfType<IDatabaseDataSource>();
            var localConnectionString = eventArgs.SessionSummary.ConnectionString;

            // The first checked database source whose connection string equals the session's
            // exactly is used. With no match the live session is not shown.
            var dataConnection = connections.FirstOrDefault(x => x.IsChecked && x.GetConnectionString() == localConnectionString);
            if (dataConnection == null)
            {
                return;
            }

            Scheduler.Schedule(this.schedulerProvider.Dispatcher, () =>
                {
                    AddOrUpdateSessionSummaryViewModel(eventArgs.SessionSummary, dataConnection);
                    RefreshChildren();
                });
        }

        private void HandleLiveSessionUpdated(object sender, LiveSessionSummaryEventArgs eventArgs)
        {
            if (!this.SessionSummaryViewModels.TryGetValue(eventArgs.SessionSummary.Key, out var sessionSummaryViewModel))
            {
                return;
            }

            // The existing summary object is changed in place rather than replaced, and only the
            // view refresh goes to the dispatcher.
            sessionSummaryViewModel.SessionSummary.UpdateLiveSessionDetails(eventArgs.SessionSummary.StartTime,
                eventArgs.SessionSummary.EndTime, null);

            sessionSummaryViewModel.SessionSummary.InvokeRefresh();

            Scheduler.Schedule(this.schedulerProvider.Dispatcher, RefreshChildren);
        }

        /// <summary>
        /// The removal changes the shared collection, so it is scheduled on the dispatcher.
        /// </summary>
        private void HandleOnFileSessionDeleted(object sender, FileSessionEventArgs sessionEvent)
        {
            Scheduler.Schedule(this.schedulerProvider.Dispatcher, () => RemoveFileFromDataSource(sessionEvent.FilePath, sessionEvent.SessionKey));
        }

        /// <summary>
        /// Subscribed on the dispatcher scheduler. Keys with no row are ignored.
        /// </summary>
        private void HandleSessionIdentifierChanged(SessionIdentifierChanged sessionIdentifier)
        {
            if (!this.SessionSummaryViewModels.TryGetValue(sessionIdentifier.SessionKey, out var sessionSummaryViewModel))
            {
                return;
            }

            sessionSummaryViewModel.IdentifierChanged(sessionIdentifier);
        }

        /// <summary>
        /// Rebuilds the pinned map from configuration. Each configured entry stores session key
        /// text under the pinned-identifier setting name; the parsed SessionKey becomes the map key
        /// and the entry's name becomes its value.
        /// </summary>
        private void InitialisePinnedSessions()
        {
            this.pinnedSessions.Clear();
            foreach (var sessionSummaryKey in this.configurationService.GetPinnedSessionSummaries())
            {
                var sessionProperties = this.configurationService.GetPinnedSessionDetails(sessionSummaryKey);
                if (sessionProperties == null)
                {
                    continue;
                }

                // Entries without details or without that setting are skipped, and the first entry
                // for a given key wins.
                if (sessionProperties.TryGetValue(Resources.SettingNamePinnedSessionIdentifier, out var identifierKeyValue))
                {
                    var identifier = SessionKey.Parse(identifierKeyValue);
                    if (!this.pinnedSessions.ContainsKey(identifier))
                    {
                        this.pinnedSessions.Add(identifier, sessionSummaryKey);
                    }
                }
            }

            PinLiveSessionsEnabled = this.configurationService.GetPinLiveSessionEnabled();
        }

        /// <summary>
        /// Loads the children of every row with HasChildren in parallel and waits for all of them
        /// to finish.
        /// </summary>
        private static async Task LoadChildSessionsSummaries(IEnumerable<IDataSourceSessionSummaryViewModel> sessionSummaries)
        {
            await Task.WhenAll(sessionSummaries.Where(s => s.HasChildren).Select(s => s.LoadChildrenIfNotAlreadyLoaded(ChildSessionType.All)).ToList());
        }

        private bool OverwriteSessionsInCurrentSetCanExecute()
        {
            return this.HasSelectedSessionsThatAreAllValid;
        }

        private async Task OverwriteSessionsInCurrentSetExecuted()
        {
            var selectedSessionData = new SelectedSessionData(this.SelectedSessionSummaries);
            if (!selectedSessionData.DraggableSessions.Any())
            {
                return;
            }

            await this.LoadSessions(selectedSessionData, SessionLoadStrategy.Overwrite);
        }

        private bool PinSessionsCanExecute()
        {
            return this.canPinSelectedSessions;
        }

        /// <summary>
        /// Pins only selected rows that are not yet pinned and saves each one to configuration. The
        /// view is refreshed only when at least one row changed.
        /// </summary>
        private void PinSessionsExecuted()
        {
            var listChanged = false;
            foreach (var selected in this.SelectedSessionSummaries.Where(item => !item.IsPinned))
            {
                AddPinnedSession(selected.SessionKey, selected.Identifier);
                selected.IsPinned = true;
                listChanged = true;
            }

            if (listChanged)
            {
                this.RefreshChildren();
            }
        }

        /// <summary>
        /// Sets IsSelected on the captured objects whose keys are still in the collection. It does
        /// not look up the object currently stored under that key.
        /// </summary>
        private void ReapplySelections(IEnumerable<IDataSourceSessionSummaryViewModel> selections)
        {
            foreach (var sessionSummary in selections)
            {
                if (this.SessionSummaryViewModels.Contains(sessionSummary.SessionKey))
                {
                    sessionSummary.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Passes the current LoadAssociates value to each visible row that has children.
        /// </summary>
        private void RefreshAssociateSessionSummaries()
        {
            var sessionSummariesWithMatchedSessions = this.TypedChildren.Where(s => s.HasChildren).ToList();

            if (!sessionSummariesWithMatchedSessions.Any())
            {
                return;
            }

            foreach (var sessionSummary in sessionSummariesWithMatchedSessions)
            {
                sessionSummary.RefreshAssociateSelection(LoadAssociates);
            }
        }

        private void RemoveFileFromDataSource(string filePath, SessionKey sessionKey)
        {
            //handles an ssn being renamed or deleted
            if (this.SessionSummaryViewModels.TryGetValue(sessionKey, out var viewModel))
            {
                // A top-level row with the key is simply removed.
                this.SessionSummaryViewModels.Remove(viewModel);
            }
            else
            {
                // Otherwise the key may belong to an associate. The owning row is found, its
                // summary is read again from the folder source that owns the file's directory, and
                // only when a summary comes back is the associate removed and the owner updated.
                if (!this.SessionSummaryViewModels.ContainsAssociate(sessionKey))
                {
                    return;
                }

                var sessionSummary = this.SessionSummaryViewModels.FirstOrDefault(sessionSummary => sessionSummary.AssociateSessionSummaries.Any(associate => associate.SessionKey == sessionKey));
                if (sessionSummary == null)
                {
                    return;
                }

                var folderPath = Path.GetDirectoryName(filePath);

                //If there isn't a folder data-source that contains the folder name, stop
                var dataSource = this.dataSourceService.GetDataSources().Where(d => d.Type == typeof(IFolderDataSource)).FirstOrDefault(d => ((IFolderDataSource)d).FolderBelongsToThisDataSource(folderPath));
                if (dataSource == null)
                {
                    return;
                }

                var newSessionSummary = dataSource.GetSessionSummary(sessionSummary.SessionKey);

                if (newSessionSummary != null)
                {
                    this.SessionSummaryViewModels.RemoveAssociate(sessionKey);
                    sessionSummary.UpdateSessionSummary(newSessionSummary);
                }
            }
        }

        /// <summary>
        /// Removes from memory by key but from configuration by identifier. Configuration is told
        /// to remove the entry even when the key was not in memory.
        /// </summary>
        private void RemovePinnedSession(SessionKey sessionKey, string identifier)
        {
            if (this.pinnedSessions.ContainsKey(sessionKey))
            {
                this.pinnedSessions.Remove(sessionKey);
            }

            this.configurationService.RemovePinnedSession(identifier);
        }

        /// <summary>
        /// Because the flag is shared, any running export keeps every closed live row from
        /// switching to Historical, not just the row being exported.
        /// </summary>
        private void ResetLiveStateToHistorical(IDataSourceSessionSummaryViewModel viewModel)
        {
            if (this.isExporting)
            {
                return;
            }

            viewModel.State = SessionState.Historical;
        }

        /// <summary>
        /// Reached only through the dispatcher scheduler from the export paths.
        /// </summary>
        private static void SetStateToExporting(IDataSourceSessionSummaryViewModel viewModel)
        {
            viewModel.State = SessionState.Exporting;
            viewModel.IsExporting = true;
        }

        /// <summary>
        /// Each handler added here is removed in UnsubscribeFromEvents, except the signal-bus
        /// subscription, which is disposed through disposables.
        /// </summary>
        private void SubscribeToEvents()
        {
            this.sessionService.LiveSessionClosed += this.HandleLiveSessionClosed;
            this.sessionService.LiveSessionCreated += this.HandleLiveSessionCreated;
            this.sessionService.LiveSessionUpdated += this.HandleLiveSessionUpdated;
            this.sessionService.ConfigurationProcessed += this.HandleConfigurationProcessed;
            this.filterController.ConfigurationChanged += this.HandleFilterConfigurationControllerConfigurationChanged;

            // Subscribing only when a scheduler provider exists keeps the handler on the
            // dispatcher scheduler.
            if (this.schedulerProvider != null)
            {
                this.disposables.Add(this.signalBus.Subscribe<SessionIdentifierChanged>(HandleSessionIdentifierChanged, this.schedulerProvider.Dispatcher));
            }
        }

        private void SubscribeToFileSessionEvents()
        {
            this.fileSessionService.FileSessionDeleted += this.HandleOnFileSessionDeleted;
        }

        private bool UnpinSessionsCanExecute()
        {
            return this.canUnpinSelectedSessions;
        }

        private void UnpinSessionsExecuted()
        {
            var listChanged = false;
            foreach (var selected in this.SelectedSessionSummaries.Where(item => item.IsPinned))
            {
                RemovePinnedSession(selected.SessionKey, selected.Identifier);
                selected.IsPinned = false;
                listChanged = true;
            }

            if (listChanged)
            {
                this.RefreshChildren();
            }
        }

        private void UnsubscribeFromEvents()
        {
            this.sessionService.LiveSessionClosed -= this.HandleLiveSessionClosed;
            this.sessionService.LiveSessionCreated -= this.HandleLiveSessionCreated;
            this.sessionService.LiveSessionUpdated -= this.HandleLiveSessionUpdated;
            this.sessionService.ConfigurationProcessed -= this.HandleConfigurationProcessed;
            this.filterController.ConfigurationChanged -= this.HandleFilterConfigurationControllerConfigurationChanged;
        }
        
        private void UnsubscribeFromFileSessionEvents()
        {
            this.fileSessionService.FileSessionDeleted -= this.HandleOnFileSessionDeleted;
        }

        /// <summary>
        /// Pairs each incoming summary with the row already listed under its key and starts
        /// UpdateSessionSummary on it. Summaries without a row are skipped.
        /// </summary>
        private static IEnumerable<Task> UpdateExistingViewModels(IEnumerable<ISessionSummary> sessionsToUpdate,
            IReadOnlyDictionary<SessionKey, IDataSourceSessionSummaryViewModel> loadedSessionsByKey)
        {
            var sessionViewModelPair = new List<SessionSummaryViewModelPair>();

            foreach (var session in sessionsToUpdate)
            {
                if (loadedSessionsByKey.TryGetValue(session.Key, out var viewModel))
                {
                    sessionViewModelPair.Add(new SessionSummaryViewModelPair(session)
                    {
                        ViewModel = viewModel
                    });
                }
            }
            // ToList starts every update at once and returns the running tasks for the caller to
            // await.
            return sessionViewModelPair.Select(s => s.ViewModel.UpdateSessionSummary(s.SessionSummary)).ToList();
        }

        private void UpdateFiltersForLoadedDataSources()
        {
            this.filterController.RebuildFilters(GetFilterGroupsForAllLoadedDataSources());
        }

        /// <summary>
        /// The notification names the derived IsProcessingSessionLoad, because that property reads
        /// all the records.
        /// </summary>
        private void SetIsProcessingLoad(DataSourceSessions dataSourceSessions, bool isLoading)
        {
            dataSourceSessions.IsLoading = isLoading;

            //Always raise this when setting the IsLoading property
            NotifyPropertyChanged(nameof(IsProcessingSessionLoad));
        }

        /// <summary>
        /// Per-source state: the key-to-pair map built up across loads, the current cancellation
        /// source, the last filter groups received and the loading flag.
        /// </summary>
        private class DataSourceSessions
        {
            public DataSourceSessions(IDataSource dataSource)
            {
                this.DataSource = dataSource;
                this.CancellationTokenSource = new CancellationTokenSource();
            }

            /// <summary>
            /// Pairs are only ever added, never removed, so keys dropped from a later load stay
            /// here.
            /// </summary>
            public Dictionary<SessionKey, SessionSummaryViewModelPair> AllSessionsByKey
            {
                get;
            } = new();

            /// <summary>
            /// Replaced by CancelLoad. Readers must take the token each time rather than keep the
            /// source.
            /// </summary>
            public CancellationTokenSource CancellationTokenSource
            {
                get;
                private set;
            }

            public IDataSource DataSource
            {
                get;
            }

            /// <summary>
            /// Starts as an empty list, so GetFilterGroupsForAllLoadedDataSources has something to
            /// flatten before any query succeeds.
            /// </summary>
            public IReadOnlyCollection<FilterGroup> FilterGroups
            {
                get;
                set;
            } = new List<FilterGroup>();

            public bool IsLoading
            {
                get;
                set;
            }

            /// <summary>
            /// The old source is cancelled before it is replaced, so tokens already handed out see
            /// cancellation and new loads get a fresh token.
            /// </summary>
            public void CancelLoad()
            {
                this.CancellationTokenSource.Cancel();
                this.CancellationTokenSource = new CancellationTokenSource();
            }

            /// <summary>
            /// Adds a pair only for unseen keys. An existing pair keeps its stored summary even
            /// when a newer summary with the same key arrives.
            /// </summary>
            public void Merge(IEnumerable<ISessionSummary> sessionSummaries)
            {
                foreach (var sessionSummary in sessionSummaries)
                {
                    if (!this.AllSessionsByKey.TryGetValue(sessionSummary.Key, out var viewModel))
                    {
                        viewModel = new SessionSummaryViewModelPair(sessionSummary);
                        this.AllSessionsByKey.Add(sessionSummary.Key, viewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Links a summary to its row. ViewModel stays null until
        /// GetOrCreateViewModelsForSessionSummaries fills it, and
        /// AddOrUpdateSessionSummaryViewModel allows for that null.
        /// </summary>
        private class SessionSummaryViewModelPair
        {
            public SessionSummaryViewModelPair(ISessionSummary sessionSummary)
            {
                this.SessionSummary = sessionSummary;
            }

            public ISessionSummary SessionSummary
            {
                get;
                set;
            }
            public IDataSourceSessionSummaryViewModel ViewModel
            {
                get;
                set;
            }
        }

        private static void AddMissingCalculatedSessionProperties(Dictionary<SessionKey, IDataSourceSessionSummaryViewModel> loadedSessions, ISessionSummary sessionSummary)
        {
            //if there was already something to update, use it to calculate the properties that are dependent upon the datasource being loaded
            if (!loadedSessions.TryGetValue(sessionSummary.Key, out var found) || found == null)
            {
                return;
            }

            // Values are copied only when non-empty, so an empty value on the old row never
            // overwrites one already on the incoming summary.
            if (!string.IsNullOrEmpty(found.FriendlyName))
            {
                sessionSummary.AddOrUpdateTransientProperty("FriendlyName", found.FriendlyName);
            }

            if (!string.IsNullOrEmpty(found.DataSourceRoot))
            {
                sessionSummary.AddOrUpdateTransientProperty("DataSourceRoot", found.DataSourceRoot);
            }
        }
    }
}
