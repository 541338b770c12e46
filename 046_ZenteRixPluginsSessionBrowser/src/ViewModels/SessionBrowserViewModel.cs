/*
 * Backs the session browser panel: the user picks a folder in a folder tree or switches to indexed
 * data sources, and session summaries for that choice are loaded into a summaries view model,
 * while busy flags and loading text drive the UI. The constructor reads configuration, builds
 * column items, recorders, commands and context menus, then subscribes to events and signals,
 * which are undone on disposal. Data source changes from the data source service are queued and
 * handled on the dispatcher, while folder selections build a transient folder data source and load
 * it directly. Column layout and the selected tab are written back to configuration by a shutdown
 * hook. An auto-refresh timer reloads silently, and it is switched off while a session list load
 * runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Status;
using ZenteRix.Api.Timers;
using ITimer = ZenteRix.Api.Timers.ITimer;
using ZenteRix.Plugins.SessionBrowser.Controllers.Folder;
using ZenteRix.Plugins.SessionBrowser.CustomEventArgs;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.Properties;
using ZenteRix.Plugins.SessionBrowser.Signals;
using ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource;
using ZenteRix.Plugins.SessionBrowser.ViewModels.FilterConfigurator;
using ZenteRix.Plugins.SessionBrowser.Views;
using ZenteRix.Platform.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Configuration;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Platform.Presentation.Wpf.UserControls.FolderBrowser;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    /// <summary>
    /// Most state changes go through the dispatcher: the timer callback and the queued data source
    /// work are both scheduled on schedulerProvider.Dispatcher before they touch bound properties
    /// or the summaries view model.
    /// </summary>
    internal class SessionBrowserViewModel : ViewModelBase, ISessionBrowserViewModel
    {
        /// <summary>
        /// DraggableObject is the only type this view model offers for drag and drop; the same
        /// array is returned by DataTypes.
        /// </summary>
        private static readonly Type[] SupportedDragDropTypes = { typeof(DraggableObject) };
        /// <summary>
        /// Taken only by the public AddFilterColumn(string). Other code that changes
        /// ColumnItemViewModels, such as InitialiseDataSourceView, runs without it.
        /// </summary>
        private readonly ReaderWriterLockSlim readWriteLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Its Elapsed event drives HandleAutoRefreshTimerElapsed. Its enabled state and interval
        /// follow configuration, and SessionListIsLoading overrides the enabled state while a load
        /// runs.
        /// </summary>
        private readonly ITimer autoRefreshTimer;
        private readonly ISessionBrowserColumnItemViewModelFactory columnItemViewModelFactory;
        private readonly ISessionBrowserConfigurationService configurationService;
        private readonly IContextMenuManager contextMenuManager;
        private readonly IDataSourcePresenterService dataSourcePresenterService;
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly IFolderFavouriteController folderFavouriteController;
        private readonly IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory;
        private readonly ILogger logger;
        private readonly IProgressSessionProcessingStatusUpdateFactory progressSessionProcessingStatusUpdateFactory;
        private readonly IQueueProcessor<DataSourceItemProcess> queueProcessor;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISessionBrowserController sessionBrowserController;
        private readonly ISessionReferenceService sessionReferenceService;
        private readonly IShutdownProcessRegistry shutdownProcessRegistry;
        private readonly ISignalBus signalBus;
        private readonly ISystemProcessService systemProcessService;
        private readonly ITransientDataSourceFactory transientDataSourceFactory;
        private readonly IWorkbookService workbookService;
        /// <summary>
        /// Backing field for ActiveDataSourceType. It picks between the File and Indexed branches
        /// in UpdateActiveDataSource; any other value makes that method throw.
        /// </summary>
        private ActiveDataSourceType activeDataSourceType;
        /// <summary>
        /// Replaced each time InitialiseDataSourceView runs, which happens once in the constructor
        /// and again on every workbook load.
        /// </summary>
        private IDataSourceSessionSummariesViewModel dataSourceSessionSummariesViewModel;
        private IView dataSourceSummaryView;
        private bool sessionListIsLoading;
        private string loadingText;
        /// <summary>
        /// Read from configuration. When a workbook loads, it is compared with the text of
        /// RecorderLocation.Dedicated to decide which recorder persistence levels are cleared.
        /// </summary>
        private string recorderLocation;
        private int selectedDataSourceTabIndex;
        /// <summary>
        /// The tree node last reported as selected by the folder browser. Its Path feeds transient
        /// folder data sources and the add-to-favourites command.
        /// </summary>
        private IFolderTreeNodeViewModel selectedFolder;
        /// <summary>
        /// Can hold either a folder path or a session reference string. The property setter tests
        /// for a session reference first.
        /// </summary>
        private string selectedFolderPath;
        private ISessionSummaryPropertiesViewModel sessionProperties;
        private bool filterListIsLoading;

        /// <summary>
        /// Order matters here. configurationService is set before the settings are read. The folder
        /// browser view exists before its view model is configured or its context menu is extended.
        /// LocalRecorders exists before RefreshRecorders. InitialiseDataSourceView runs before
        /// SubscribeToEvents, which attaches to the summaries view model it creates.
        /// </summary>
        public SessionBrowserViewModel(ILogger logger, ISignalBus signalBus,
            IDispatcherSchedulerProvider schedulerProvider,
            IDataSourceService dataSourceService,
            ISessionBrowserColumnItemViewModelFactory columnItemViewModelFactory,
            ISessionBrowserConfigurationService configurationService,
            IShutdownProcessRegistry shutdownProcessRegistry,
            IQueueProcessor<DataSourceItemProcess> queueProcessor,
            IDataSourcePresenterService dataSourcePresenterService,
            IDatabaseConnectionConfigurationService connectionConfigurationService,
            IDialogProvider dialogProvider,
            IRecorderEditorService recorderEditorService,
            IRecordersService recordersService,
            IRecordersMappingManager recordersMappingManager,
            ISessionService sessionService,
            IViewService viewService,
            IViewModelsFactory viewModelsFactory,
            FilterConfiguratorViewModel filterConfiguratorViewModel,
            IFolderFavouriteController folderFavouriteController,
            FolderFavouritesViewModel folderFavouritesViewModel,
            IFileSessionWatcherService fileSessionWatcherService,
            IFileSystemProvider fileSystemProvider,
            ITransientDataSourceFactory transientDataSourceFactory,
            IWorkbookService workbookService,
            IViewFactory viewFactory,
            IContextMenuManager contextMenuManager,
            ISystemProcessService systemProcessService,
            ITimerFactory timerFactory,
            ISessionReferenceService sessionReferenceService,
            IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
            IProgressSessionProcessingStatusUpdateFactory progressSessionProcessingStatusUpdateFactory,
            ISessionBrowserController sessionBrowserController,
            ILicenceService licenseService)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.schedulerProvider = schedulerProvider;
            this.columnItemViewModelFactory = columnItemViewModelFactory;
            this.configurationService = configurationService;
            // Reads only the recorder location and the selected tab index, so it needs nothing but
            // configurationService and can run before the other fields are assigned.
            ReadAllConfigurationSettings();

            this.queueProcessor = queueProcessor;
            this.dataSourcePresenterService = dataSourcePresenterService;
            this.dialogProvider = dialogProvider;
            DataSourceService = dataSourceService;
            this.workbookService = workbookService;
            this.contextMenuManager = contextMenuManager;
            this.systemProcessService = systemProcessService;
            this.sessionReferenceService = sessionReferenceService;
            this.folderTreeNodeViewModelFactory = folderTreeNodeViewModelFactory;
            this.progressSessionProcessingStatusUpdateFactory = progressSessionProcessingStatusUpdateFactory;
            this.sessionBrowserController = sessionBrowserController;

            DataSourceRootContainerViewModel = new DataSourceRootContainerViewModel(logger, schedulerProvider, dataSourceService, connectionConfigurationService, dialogProvider, fileSessionWatcherService, licenseService, contextMenuManager);

            this.folderFavouriteController = folderFavouriteController;
            this.fileSystemProvider = fileSystemProvider;
            this.transientDataSourceFactory = transientDataSourceFactory;

            FilterConfiguratorViewModel = filterConfiguratorViewModel;
            FolderFavouritesViewModel = folderFavouritesViewModel;

            this.shutdownProcessRegistry = shutdownProcessRegistry;
            // SaveConfigurationChanges is registered under this instance's identifier.
            // OnDisposeManagedResources removes the registration using the same identifier.
            this.shutdownProcessRegistry.Register(InstanceIdentifier, SaveConfigurationChanges);

            // Any recorders that LocalRecorders already holds when it is built are reconciled
            // against the workbook's recorders by RefreshRecorders a few lines below.
            LocalRecorders = new RecordersViewModel(recordersService, recorderEditorService, recordersMappingManager, sessionService, viewService, dialogProvider, logger, signalBus);

            // The tab control passes the newly chosen data source type. The handler assigns it to
            // ActiveDataSourceType, which reloads only when the value differs.
            DataSourcesTabControlSelectionChanged = new DelegateCommand<ActiveDataSourceType>(HandleDataSourcesTabControlSelectionChanged);

            ColumnItemViewModels = new DeferredNotificationObservableCollection<ISessionBrowserColumnItem>();

            OpenInWindowsExplorer = new DelegateCommand(OpenInWindowsExplorerExecuted, OpenInWindowsExplorerCanExecute);
            AddToIndexedSources = new DelegateCommand(AddToIndexedSourcesExecuted, AddToIndexedSourcesCanExecute);
            AddToFavourites = new DelegateCommand(AddToFavouritesExecuted, AddToFavouritesCanExecute);
            ReindexFolder = new DelegateCommand(ReindexFolderExecuted, ReindexFolderCanExecute);

            // FolderBrowserControlViewModel is read from this view's DataContext. The three
            // settings below and InitialiseContextMenus all depend on the view being created
            // first.
            FolderBrowserControlView = viewFactory.CreateView<IFolderBrowserControl>(PresentationResources.FolderBrowserControl);
            FolderBrowserControlViewModel.ShowNetworkMachines = true;
            FolderBrowserControlViewModel.ThisPcRoot.IsExpanded = true;
            FolderBrowserControlViewModel.IsRenameEnabled = false;

            // PersistenceLevel.None strips no level from existing recorders. The call therefore
            // only adds the workbook's recorders with the Workbook level and drops any recorder
            // already left at None.
            RefreshRecorders(PersistenceLevel.None);

            // Created with the configured interval converted to nanoseconds.
            // UpdateAutoRefreshTimer then applies both the enabled flag and the interval from
            // configuration.
            autoRefreshTimer = timerFactory.Create(this.configurationService.GetAutoRefreshInterval().ToNanoseconds(), true);
            UpdateAutoRefreshTimer();

            // Must run before SubscribeToEvents. That method attaches to
            // dataSourceSessionSummariesViewModel, which stays null until this call assigns it.
            InitialiseDataSourceView();

            SessionSetsViewModel = viewModelsFactory.CreateSessionContainersViewModel();
            // Builds the session sets from the current state. HandleWorkbookCreated calls SyncSets
            // again whenever a workbook is created.
            SessionSetsViewModel.SyncSets();

            // From here on, every change of the tree's selected item reaches
            // FolderBrowserControlViewModelOnPropertyChanged, which loads the folder.
            FolderBrowserControlViewModel.PropertyChanged += FolderBrowserControlViewModelOnPropertyChanged;

            InitialiseCommands();
            InitialiseDataSources();
            InitialiseContextMenus();
            SubscribeToSignals();
            SubscribeToEvents();
        }

        /// <summary>
        /// A new value triggers UpdateActiveDataSource, which unloads everything and loads the
        /// sources for the chosen tab. Assigning the same value again does nothing.
        /// </summary>
        public ActiveDataSourceType ActiveDataSourceType
        {
            get => activeDataSourceType;
            set
            {
                if (SetProperty(ref activeDataSourceType, value))
                {
                    UpdateActiveDataSource();
                }
            }
        }
        private ICommand AddToFavourites { get; }
        private ICommand AddToIndexedSources { get; }
        public DeferredNotificationObservableCollection<ISessionBrowserColumnItem> ColumnItemViewModels { get; }
        public DataSourceRootContainerViewModel DataSourceRootContainerViewModel { get; }
        public IDataSourceService DataSourceService { get; }
        /// <summary>
        /// The setter clears Parent on the old view model and moves the property-changed handler to
        /// the new one, but only when an old one exists. The first assignment is subscribed in
        /// SubscribeToEvents instead. Every assignment makes this instance the Parent and reloads
        /// the active tab.
        /// </summary>
        public IDataSourceSessionSummariesViewModel DataSourceSessionSummariesViewModel
        {
            get => dataSourceSessionSummariesViewModel;
            private set
            {
                if (dataSourceSessionSummariesViewModel != null)
                {
                    dataSourceSessionSummariesViewModel.Parent = null;
                    dataSourceSessionSummariesViewModel.PropertyChanged -= HandleDataSourceSessionSummariesPropertyChanged;
                    value.PropertyChanged += HandleDataSourceSessionSummariesPropertyChanged;
                }
                dataSourceSessionSummariesViewModel = value;
                dataSourceSessionSummariesViewModel.Parent = this;
                UpdateActiveDataSource();
            }
        }
        public ICommand DataSourcesTabControlSelectionChanged { get; }
        public IView DataSourceSummaryView
        {
            get => dataSourceSummaryView;
            set => SetProperty(ref dataSourceSummaryView, value);
        }
        public Type[] DataTypes => SupportedDragDropTypes;
        public FilterConfiguratorViewModel FilterConfiguratorViewModel { get; }
        public IFolderBrowserControl FolderBrowserControlView { get; }
        /// <summary>
        /// The 'as' cast yields null when the view's DataContext is not an
        /// IFolderBrowserControlViewModel. Every member reached through this property would then
        /// throw.
        /// </summary>
        private IFolderBrowserControlViewModel FolderBrowserControlViewModel => (FolderBrowserControlView.DataContext as IFolderBrowserControlViewModel);
        public FolderFavouritesViewModel FolderFavouritesViewModel { get; }
        /// <summary>
        /// The side effects run on every assignment, including when the value does not change.
        /// Setting true stops the auto-refresh timer, so a silent reload cannot start mid-load.
        /// Setting false clears the loading text and restarts the timer only if configuration asks
        /// for auto refresh.
        /// </summary>
        public bool SessionListIsLoading
        {
            get => sessionListIsLoading;
            set
            {
                SetProperty(ref sessionListIsLoading, value);

                if (value)
                {
                    autoRefreshTimer.Enabled = false;
                }
                else
                {
                    UpdateLoadingText(null);

                    autoRefreshTimer.Enabled = configurationService.GetShouldAutoRefresh();
                }
            }
        }
        public bool FilterListIsLoading
        {
            get => filterListIsLoading;
            // The stored value is true only when the filter configuration is not loaded yet and
            // true is assigned. For example, assigning true after the configuration has loaded
            // stores false. The single & evaluates IsLoaded even when false is assigned.
            set => SetProperty(ref filterListIsLoading, !FilterConfiguratorViewModel.Configuration.IsLoaded & value);
        }
        public string LoadingText
        {
            get => loadingText;
            set => SetProperty(ref loadingText, value);
        }
        public RecordersViewModel LocalRecorders { get; }
        private ICommand OpenInWindowsExplorer { get; }
        public ICommand RefreshCommand { get; private set; }
        private ICommand ReindexFolder { get; }
        public DelegateCommand<DataGridRowEditEndingEventArgs> RowEditEndingCommand { get; set; }
        public int SelectedDataSourceTabIndex
        {
            get => selectedDataSourceTabIndex;
            set => SetProperty(ref selectedDataSourceTabIndex, value);
        }
        /// <summary>
        /// A non-null value that parses as a session reference is sent as a SessionReferenceLoad
        /// signal, and the tree is left alone. Any other value deselects a favourite that points
        /// elsewhere and expands the tree towards the path.
        /// </summary>
        public string SelectedFolderPath
        {
            get => selectedFolderPath;
            set
            {
                if (SetProperty(ref selectedFolderPath, value))
                {
                    SessionReference sessionReference = null;
                    if (value != null && sessionReferenceService.TryParseSessionReference(value, null, ref sessionReference))
                    {
                        signalBus.Send(new SessionReferenceLoad(sessionReference));
                    }
                    else
                    {
                        // The favourite's path is compared case-sensitively, while the tree check
                        // below ignores case.
                        FolderFavouriteItem selectedItem = FolderFavouritesViewModel.Favourites.FirstOrDefault(f => f.IsSelected);
                        if (selectedItem != null && !selectedItem.Path.Equals(value))
                        {
                            FolderFavouritesViewModel.UnselectAllFolderFavourites();
                        }

                        // Skips expansion when the tree already has this folder selected.
                        // FolderBrowserControlViewModelOnPropertyChanged sets selectedFolder
                        // before writing SelectedFolderPath, so tree-driven changes land here with
                        // matching paths.
                        if (!string.Equals(selectedFolder?.Path, selectedFolderPath, StringComparison.OrdinalIgnoreCase))
                        {
                            // The returned task is not awaited, so the setter returns while the
                            // tree may still be enumerating folders.
                            ExpandFileSelectorToPath(selectedFolderPath);
                        }
                    }
                }
            }
        }
        public ISessionSummaryPropertiesViewModel SessionProperties
        {
            get => sessionProperties;
            set => SetProperty(ref sessionProperties, value);
        }
        public ISessionSetsViewModel SessionSetsViewModel { get; set; }

        /// <summary>
        /// Builds one column from its stored settings while holding the write lock. DisplayIndex
        /// starts at -1 and stays there when no valid index is stored. Values that fail to parse
        /// are logged and leave the defaults in place. A name already present, compared ignoring
        /// case, is not added.
        /// </summary>
        public void AddFilterColumn(string columnItemName)
        {
            readWriteLock.EnterWriteLock();
            try
            {
                var columnItem = new ColumnItem(columnItemName) { DisplayIndex = -1 };
                var columnDetailSettings = configurationService.GetColumnDetailSettings(columnItemName);
                if (columnDetailSettings != null)
                {
                    if (columnDetailSettings.TryGetValue(Resources.SettingIsVisible, out string isVisibleSetting))
                    {
                        if (bool.TryParse(isVisibleSetting, out bool isVisible))
                        {
                            columnItem.IsVisible = isVisible;
                        }
                        else
                        {
                            logger.Error("Session Browser: Failed to set the visibility of column '{0}' to '{1}' as it is not a valid boolean.", columnItemName, isVisibleSetting);
                        }
                    }

                    if (columnDetailSettings.TryGetValue(Resources.SettingDisplayIndex, out string displayIndexSetting))
                    {
                        if (int.TryParse(displayIndexSetting, out int displayIndex))
                        {
                            columnItem.DisplayIndex = displayIndex;
                        }
                        else
                        {
                            logger.Error("Session Browser: Failed to set the display index of column '{0}' to '{1}' as it is not a valid integer.", columnItemName, displayIndexSetting);
                        }
                    }
                }

                AddFilterColumnToCollections(columnItem);
            }
            finally
            {
                readWriteLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// The browser keeps no workbook model: its state comes from the configuration, which is read again.
        /// </summary>
        public void InitialiseModel() => ReadAllConfigurationSettings();

        /// <summary>
        /// Exposes the base class's NotifyPropertyChanged through the interface, so holders of
        /// ISessionBrowserViewModel can raise change notifications for this instance.
        /// </summary>
        void ISessionBrowserViewModel.NotifyPropertyChanged(string propertyName) => NotifyPropertyChanged(propertyName);

        /// <summary>
        /// Detaches the event handlers first, then disposes the recorders view model and removes
        /// the shutdown save registered in the constructor, before base disposal runs.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
            LocalRecorders.TryDispose();
            shutdownProcessRegistry.Unregister(InstanceIdentifier);
            base.OnDisposeManagedResources();
        }
        /// <summary>
        /// Unlike the public overload, this one skips the settings lookup and the lock, and adds
        /// the item as it is.
        /// </summary>
        private void AddFilterColumn(ISessionBrowserColumnItem columnItem)
        {
            AddFilterColumnToCollections(columnItem);
        }
        /// <summary>
        /// Names are compared ignoring case, so "Date" and "DATE" count as the same column and only
        /// the first one is kept.
        /// </summary>
        private void AddFilterColumnToCollections(ISessionBrowserColumnItem columnItem)
        {
            if (ColumnItemViewModels.All(x => !x.Name.Equals(columnItem.Name, StringComparison.OrdinalIgnoreCase)))
            {
                ColumnItemViewModels.Add(columnItem);
            }
        }
        /// <summary>
        /// The same folder-exists check also guards AddToIndexedSources and ReindexFolder. All
        /// three commands are offered in the folder tree's context menu.
        /// </summary>
        private bool AddToFavouritesCanExecute() => fileSystemProvider.FolderExists(SelectedFolderPath);
        private void AddToFavouritesExecuted()
        {
            // Can-execute tests SelectedFolderPath, but this method uses selectedFolder. When no
            // tree node is selected, it returns without showing the dialog.
            if (selectedFolder == null) return;

            string favouritePath;

            var viewModel = new SaveFilterFavouriteDialogViewModel(folderFavouriteController);
            var view = new SaveFilterFavouriteDialogView(viewModel);

            favouritePath = selectedFolder.Path;
            view.ShowDialog();

            // Only an OK result creates a favourite. It uses the name typed into the dialog and
            // the folder path captured before the dialog opened.
            if (viewModel.DialogResult == DialogResult.OK)
            {
                folderFavouriteController.CreateFavourite(viewModel.FileName, favouritePath);
            }
        }
        private bool AddToIndexedSourcesCanExecute() => fileSystemProvider.FolderExists(SelectedFolderPath);
        private void AddToIndexedSourcesExecuted()
        {
            dialogProvider.ShowIndexingFolderProperties(null, SelectedFolderPath);
        }
        /// <summary>
        /// Runs for each queued data source change. Work is scheduled on the dispatcher because it
        /// updates bound properties. The old source is unloaded whenever the item has one. The new
        /// source is loaded only while the Indexed tab is active, because the File tab loads
        /// through folder selection instead.
        /// </summary>
        private void DataSourceItemProcessor(DataSourceItemProcess item)
        {
            schedulerProvider.Dispatcher.Schedule(async () =>
            {
                // The null-conditional checks let a null item skip both the unload and the load.
                if (item?.OldDataSource != null)
                {
                    DataSourceSessionSummariesViewModel.Unload(item.OldDataSource.InstanceIdentifier);
                }

                if (item?.NewDataSource == null || ActiveDataSourceType != ActiveDataSourceType.Indexed)
                {
                    return;
                }

                try
                {
                    // Both flags are raised before awaiting. This stops the auto-refresh timer and
                    // shows the busy state during the load.
                    SessionListIsLoading = true;
                    FilterListIsLoading = true;

                    // On success the method returns from inside the try block. The finally block
                    // still runs, but the unload after it is skipped.
                    await DataSourceSessionSummariesViewModel.LoadAsync(item.NewDataSource, progressSessionProcessingStatusUpdateFactory.Create());
                    return;
                }
                catch (OperationCanceledException) // if the user selects a different data source in the UI, this is expected to occur
                {
                }
                catch (Exception e)
                {
                    // A status message is sent only when the exception has an inner exception, and
                    // its text is appended to the failure message. Every non-cancellation
                    // exception is logged.
                    if (e.InnerException != null)
                    {
                        signalBus.SendStatusMessage(Resources.StatusMessageDatasourceLoadFailure + ": " + e.InnerException.Message, StatusMessageState.Error);
                    }

                    logger.Error("DataSourceItemProcessor encountered exception {0}", e);
                }
                finally
                {
                    // The flags are restored from the summaries view model rather than set to
                    // false. They stay true if that view model is still processing another load.
                    SessionListIsLoading = dataSourceSessionSummariesViewModel.IsProcessingSessionLoad;
                    FilterListIsLoading = dataSourceSessionSummariesViewModel.IsProcessingFilterLoad;
                }

                // To prevent memory leaks, after we are finished using the DataSource, we unsubscribe from its events
                DataSourceSessionSummariesViewModel.Unload(item.NewDataSource.InstanceIdentifier);
            });
        }
        /// <summary>
        /// Does nothing while a session list load is running, so refreshes never overlap it.
        /// Otherwise it shows the refreshing text and reloads the data sources currently held by
        /// the summaries view model.
        /// </summary>
        private async void ExecuteRefreshCommand()
        {
            if (!SessionListIsLoading)
            {
                LoadingText = Resources.ProcessingTextRefreshing;

                await DataSourceSessionSummariesViewModel.ReloadCurrentDataSources();
            }
        }
        /// <summary>
        /// Walks down the folder tree from This PC or from the Network root, one path component at
        /// a time, and enumerates a node's children only when it has none yet. The final node is
        /// selected only if its Path equals the trimmed target path, ignoring case.
        /// </summary>
        private async Task ExpandFileSelectorToPath(string path)
        {
            // The tree has not built its root yet, so there is nothing to walk or select.
            if (FolderBrowserControlViewModel.ThisPcRoot == null)
            {
                return;
            }

            // Recorded before trimming, because the trimmed path no longer shows it. For a bare
            // server path, a trailing separator is enough to create a machine node even with only
            // one path component.
            var pathHasTrailingPathSeparator = path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.InvariantCultureIgnoreCase);
            path = fileSystemProvider.RemoveTrailingSlash(path);

            var unmappedNetworkPath = fileSystemProvider.IsUnmappedNetworkPath(path);
            var pathComponents = fileSystemProvider.GetPathAsStringArrayOfDirectoryNames(path);

            IFolderTreeNodeViewModel current;
            if (unmappedNetworkPath)
            {
                current = FolderBrowserControlViewModel.NetworkRoot;
                var machinePath = fileSystemProvider.GetServerElementOfNetworkPath(path);

                bool createPathElement = pathComponents.Length > 1 || pathHasTrailingPathSeparator;
                // A machine node is added only when no child has exactly this name and the path
                // goes past the server or ends with a separator.
                if (current.Children.All(s => s.Name != machinePath) && createPathElement)
                {
                    current.Children.Add(folderTreeNodeViewModelFactory.Create(machinePath, machinePath, dataSourcePath: false, FolderType.Computer));
                }
            }
            else
            {
                current = FolderBrowserControlViewModel.ThisPcRoot;
            }

            // The starting node shows loading. Each node visited in the loop has IsLoading cleared
            // once its children are available.
            current.IsLoading = true;

            foreach (string part in pathComponents)
            {
                // Computer nodes list their shares, Empty nodes are never enumerated, and every
                // other type lists subfolders. Nodes that already have children are reused as they
                // are.
                if (!current.Children.Any())
                {
                    switch (current.FolderType)
                    {
                        case FolderType.Computer:
                            await FolderBrowserControlViewModel.EnumerateShares(current);
                            break;
                        case FolderType.Empty:
                            break;
                        default:
                            await FolderBrowserControlViewModel.EnumerateFolders(current);
                            break;
                    }
                }

                current.IsExpanded = true;
                current.IsLoading = false;

                // for some reason the top level of the UNC / DFS share presents the path part first, for the rest of the UNC tree it's the full path
                if (!(current.Children.FirstOrDefault(s => string.Equals(GetPathPart(s), part, StringComparison.OrdinalIgnoreCase)) is IFolderTreeNodeViewModel descendant))
                {
                    if (!(current.Children.FirstOrDefault(s => s.Name.EndsWith($"{Path.DirectorySeparatorChar}{part}", StringComparison.OrdinalIgnoreCase)) is IFolderTreeNodeViewModel secondDescendant))
                    {
                        // With no matching child the walk stops at the deepest node reached. The
                        // selection check below then succeeds only if that node's Path already
                        // equals the target.
                        break;
                    }

                    descendant = secondDescendant;
                }

                current = descendant;
            }

            if (current != null && string.Equals(current.Path, path, StringComparison.OrdinalIgnoreCase))
            {
                FolderBrowserControlViewModel.SelectedItem = current;
                current.IsSelected = true;
            }
        }
        /// <summary>
        /// Reacts only to SelectedItem changes. It unloads all summaries, records the node, and
        /// syncs SelectedFolderPath, ignoring trailing separators and case. Only local drives and
        /// network file shares are loaded, and the load runs whichever data source tab is active.
        /// </summary>
        private async void FolderBrowserControlViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != nameof(IFolderBrowserControlViewModel.SelectedItem))
            {
                return;
            }

            DataSourceSessionSummariesViewModel.UnloadAllDataSources();

            selectedFolder = FolderBrowserControlViewModel.SelectedItem;

            // Trimming trailing separators on both sides means "C:\Data\" and "c:\data" count as
            // equal, so no redundant setter call or tree expansion happens.
            if (!string.Equals(SelectedFolderPath?.TrimEnd(Path.DirectorySeparatorChar), selectedFolder?.Path?.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
            {
                SelectedFolderPath = selectedFolder?.Path;
            }

            // Computers, roots and other non-folder nodes leave the summary list empty and cancel
            // any load still in progress.
            if (selectedFolder == null || (selectedFolder.FolderType != FolderType.LocalDrive && selectedFolder.FolderType != FolderType.NetworkFileShare))
            {
                DataSourceSessionSummariesViewModel.CancelAllLoadTasks();
                DataSourceSessionSummariesViewModel.UnloadAllDataSources();
                return;
            }

            // The pattern match fails when no folder is selected or the factory threw, so nothing
            // is loaded.
            if (GetTransientFolderDataSource() is ITransientFolderDataSource transientFolderDataSource)
            {
                // The file count is shown as loading text before the load starts. A null count
                // clears the text.
                int? filesToProcess = transientFolderDataSource.GetNumberOfFiles();
                UpdateLoadingText(filesToProcess);

                // Earlier loads are cancelled first. Their pending awaits end in the
                // OperationCanceledException catch of whichever handler started them.
                DataSourceSessionSummariesViewModel.CancelAllLoadTasks();

                IProgressSessionProcessingStatusUpdate progress = progressSessionProcessingStatusUpdateFactory.Create();
                // The progress handler is attached only for this load and removed in finally, so
                // repeated selections do not stack handlers on shared progress objects.
                progress.StatusUpdate += HandleSessionProcessingStatusUpdate;

                try
                {
                    await DataSourceSessionSummariesViewModel.LoadAsync(transientFolderDataSource, progress);

                    DataSourceSessionSummariesViewModel.RefreshChildren();
                    SessionListIsLoading = DataSourceSessionSummariesViewModel.IsProcessingSessionLoad;
                }
                catch (OperationCanceledException)
                {
                    // if the user selects a different data source in the UI, this is expected to occur
                }
                finally
                {
                    progress.StatusUpdate -= HandleSessionProcessingStatusUpdate;
                }
            }
        }
        /// <summary>
        /// Network share nodes are matched by Path and all other nodes by Name. Separators are
        /// trimmed from both ends, so "\\srv\data\" becomes "srv\data".
        /// </summary>
        private static string GetPathPart(ITreeNodeViewModel treeNode)
        {
            if (treeNode is IFolderTreeNodeViewModel shareNode && shareNode.FolderType == FolderType.NetworkFileShare)
            {
                return shareNode.Path.Trim(Path.DirectorySeparatorChar);
            }

            return treeNode.Name.Trim(Path.DirectorySeparatorChar);
        }
        /// <summary>
        /// Returns null when no tree folder is selected or when the factory throws. The exception
        /// is logged and not rethrown.
        /// </summary>
        private ITransientFolderDataSource GetTransientFolderDataSource()
        {
            if (selectedFolder != null)
            {
                try
                {
                    return transientDataSourceFactory.CreateTransientFolderDataSource(selectedFolder.Path);
                }
                catch (Exception e)
                {
                    logger.Error("Unable to create TransientFolderDataSource", e);
                }
            }

            return null;
        }
        /// <summary>
        /// The reload is scheduled on the dispatcher. When it runs, it is skipped if a session list
        /// load is in progress, and a cancelled silent reload is ignored.
        /// </summary>
        private void HandleAutoRefreshTimerElapsed(object sender, TimerEventArgs e)
        {
            schedulerProvider.Dispatcher.Schedule(() =>
            {
                try
                {
                    if (!SessionListIsLoading)
                    {
                        DataSourceSessionSummariesViewModel.ReloadSilently();
                    }
                }
                catch (OperationCanceledException)
                {
                }
            });
        }
        /// <summary>
        /// Both configuration events lead to UpdateAutoRefreshTimer, which re-reads the enabled
        /// flag and the interval together.
        /// </summary>
        private void HandleConfigurationServiceAutoRefreshIntervalChanged(object sender, ValueChangedEventArgs<TimeSpan> e)
        {
            UpdateAutoRefreshTimer();
        }
        private void HandleConfigurationServiceShouldAutoRefreshChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            UpdateAutoRefreshTimer();
        }
        /// <summary>
        /// Mirrors the summaries view model's two processing flags into this view model's loading
        /// flags. Other property changes are ignored.
        /// </summary>
        private void HandleDataSourceSessionSummariesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IDataSourceSessionSummariesViewModel.IsProcessingSessionLoad):
                    SessionListIsLoading = dataSourceSessionSummariesViewModel.IsProcessingSessionLoad;
                    break;
                case nameof(IDataSourceSessionSummariesViewModel.IsProcessingFilterLoad):
                    FilterListIsLoading = dataSourceSessionSummariesViewModel.IsProcessingFilterLoad;
                    break;
            }
        }
        private void HandleDataSourcesTabControlSelectionChanged(ActiveDataSourceType newDataSourceType)
        {
            ActiveDataSourceType = newDataSourceType;
        }
        /// <summary>
        /// Acts on the first selected favourite, if any. A folder that no longer exists produces a
        /// warning status message with the favourite's name and path. An existing folder is
        /// expanded and selected in the tree.
        /// </summary>
        private async void HandleFolderFavouriteControllerSelectedFolderChanged(object sender, EventArgs args)
        {
            var selectedFavourite = folderFavouriteController.Favourites.FirstOrDefault(s => s.IsSelected);
            if (selectedFavourite == null)
            {
                return;
            }

            if (!fileSystemProvider.FolderExists(selectedFavourite.Path))
            {
                signalBus.Send(new StatusMessage(new StatusMessageDetails(string.Format(Resources.FavouriteFolderDoesNotExist, selectedFavourite.Name, selectedFavourite.Path), StatusMessageState.Warning)));
            }
            else
            {
                await ExpandFileSelectorToPath(selectedFavourite.Path);
            }
        }
        /// <summary>
        /// A null payload, or one without a properties view model, clears the properties panel.
        /// </summary>
        private void HandleSelectedSessionSummaryChanged(SelectedSessionSummaryChanged changedSessionProperties)
        {
            SessionProperties = changedSessionProperties?.PropertiesViewModel;
        }
        /// <summary>
        /// Each processing status maps to its own loading text. Counted stages are formatted with
        /// files processed first and the total second. A status not listed here sets empty text
        /// rather than null.
        /// </summary>
        private void HandleSessionProcessingStatusUpdate(object sender, ProgressSessionProcessingStatusUpdateEventArgs e)
        {
            switch (e.Status)
            {
                case SessionProcessingStatus.CachingStateFile:

                    LoadingText = string.Format(Resources.ProcessingTextCachingProgress, e.NumberOfFilesProcessed, e.NumberOfFilesToProcess);
                    break;
                case SessionProcessingStatus.CalculatingSessionKeys:
                    LoadingText = string.Format(Resources.ProcessingTextCalculatingSessionKeysProgress, e.NumberOfFilesProcessed, e.NumberOfFilesToProcess);
                    break;
                case SessionProcessingStatus.LoadingFromCache:
                    LoadingText = Resources.ProcessingTextLoadingFromCache;
                    break;
                case SessionProcessingStatus.ProcessingNewSession:
                    LoadingText = string.Format(Resources.ProcessingTextProcessingNewSession, e.NumberOfFilesProcessed, e.NumberOfFilesToProcess);
                    break;
                case SessionProcessingStatus.ProcessingRelatedFiles:
                    LoadingText = Resources.ProcessingTextProcessingAssociations;
                    break;
                case SessionProcessingStatus.RemovingObsoleteCacheEntries:
                    LoadingText = string.Format(Resources.ProcessingTextRemovingStateCacheEntries, e.NumberOfFilesProcessed, e.NumberOfFilesToProcess);
                    break;
                default:
                    LoadingText = string.Empty;
                    break;
            }
        }
        private void HandleWorkbookCreated(WorkbookCreated payload)
        {
            // easier to refresh everything
            SessionSetsViewModel.SyncSets();
        }
        /// <summary>
        /// The Workbook level is always removed, and the System level is removed as well when
        /// recorders live in the dedicated location. The workbook's recorders are then added back,
        /// and the column set and summaries view are rebuilt.
        /// </summary>
        private void HandleWorkbookSessionsLoaded(WorkbookSessionsLoaded workbookSessionsLoaded)
        {
            // we want to remove all of the WorkbookSessionRecorders, and replace them with those in the new workbook

            PersistenceLevel persistenceLevelToRemove = PersistenceLevel.Workbook;

            // there are two possibilities if there is an existing local recorder with the same identifiers
            // 1. the latest config file loads it to be our local recorder
            // 2. the new workbook has an identical one

            // in both cases: remove it from the recorders list, but keep the instance
            // subsequent processing will add either our local version or the new one to the list
            if (recorderLocation == RecorderLocation.Dedicated.ToString())
            {
                // The flags are combined with |=, so existing recorders lose both the Workbook and
                // the System level in one pass.
                persistenceLevelToRemove |= PersistenceLevel.System;
            }

            RefreshRecorders(persistenceLevelToRemove);

            // Creates a new summaries view model and assigns it through the setter, which moves
            // the handler over and reloads the active tab.
            InitialiseDataSourceView();
        }
        private void InitialiseCommands()
        {
            RefreshCommand = new DelegateCommand(ExecuteRefreshCommand);
        }
        private void InitialiseContextMenus()
        {
            var customContextMenuItems = new List<IContextMenuItemViewModel>
            {
                contextMenuManager.CreateMenuItem(Resources.MenuItemOpenInWindowsExplorerText, isChecked: false, OpenInWindowsExplorer),
                contextMenuManager.CreateMenuSeparator(),
                contextMenuManager.CreateMenuItem(Resources.MenuItemAddToIndexedSourcesText, isChecked: false, AddToIndexedSources),
                contextMenuManager.CreateMenuItem(Resources.MenuItemAddToFolderShortcuts, isChecked: false, AddToFavourites),
                contextMenuManager.CreateMenuItem(Resources.MenuItemReindexFolder, isChecked: false, ReindexFolder)
            };
            // The items are appended to whatever the tree's context menu already holds, in the
            // order listed above.
            FolderBrowserControlViewModel.ContextMenuItems.AddRange(customContextMenuItems);
        }
        private void InitialiseDataSources()
        {
            // The container view model is initialised before the data source service, so it is set
            // up before the service's own initialisation runs.
            DataSourceRootContainerViewModel.Initialise();
            DataSourceService.InitialiseDataSources();
        }
        /// <summary>
        /// Default columns come before custom ones. OrderBy is stable, so columns with equal
        /// DisplayIndex keep that order. Names already shown are skipped, which means a workbook
        /// reload keeps the existing column objects and their settings.
        /// </summary>
        private void InitialiseDataSourceView()
        {
            var columnItemViewModels = new List<ISessionBrowserColumnItem>();
            columnItemViewModels.AddRange(LoadDefaultSessionSummaryItems());
            columnItemViewModels.AddRange(LoadCustomSessionSummaryItems());

            foreach (ISessionBrowserColumnItem source in columnItemViewModels.OrderBy(x => x.DisplayIndex))
            {
                // Also removes duplicates inside the new list. For example, a configured name that
                // is also a default column appears in both lists, and only the first in sort order
                // is kept.
                if (ColumnItemViewModels.Any(x => x.Name.Equals(source.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                ColumnItemViewModels.Add(source);

                if (!source.IsLocked)
                {
                    AddFilterColumn(source);
                }
            }

            // The summaries view model is taken from the new view's DataContext. An explicit cast
            // throws InvalidCastException if it is of another type.
            DataSourceSummaryView = dataSourcePresenterService.Create(Constants.DataConnectionDataSourceTypeId);
            DataSourceSessionSummariesViewModel = (IDataSourceSessionSummariesViewModel)DataSourceSummaryView.DataContext;
        }
        /// <summary>
        /// Returns one column for every configured instance name not already shown. On the first
        /// load nothing is shown yet, so default column names are included here too.
        /// </summary>
        private List<ISessionBrowserColumnItem> LoadCustomSessionSummaryItems()
        {
            // A null name list gives an empty result. The warning about it is logged by
            // LoadDefaultSessionSummaryItems.
            var customColumnInstanceNames = configurationService.GetColumnInstanceNames()?.ToList();
            if (customColumnInstanceNames == null)
            {
                return new List<ISessionBrowserColumnItem>();
            }

            var columns = new List<ISessionBrowserColumnItem>();
            foreach (string customColumnInstanceName in customColumnInstanceNames.Where(c => ColumnItemViewModels.All(x => !x.Name.Equals(c, StringComparison.OrdinalIgnoreCase))))
            {
                var customColumnDetailSettings = configurationService.GetColumnDetailSettings(customColumnInstanceName);
                var column = new ColumnItem(customColumnInstanceName);
                SetupSessionBrowserColumn(customColumnDetailSettings, column, customColumnInstanceName);

                columns.Add(column);
            }

            return columns;
        }
        /// <summary>
        /// Each default column with no configured name or no stored settings takes its position in
        /// the factory's order as DisplayIndex. That index, its width and its visibility are
        /// written to configuration and used as its settings. For example, the third such default
        /// gets index 2.
        /// </summary>
        private List<ISessionBrowserColumnItem> LoadDefaultSessionSummaryItems()
        {
            IDictionary<string, ISessionBrowserColumnItem> defaultColumns = columnItemViewModelFactory.CreateDefaultColumnItems();

            var columnInstanceNames = configurationService.GetColumnInstanceNames()?.ToList();
            if (columnInstanceNames == null)
            {
                logger.Warning("Failed to read Session Browser column details from configuration file.");
                columnInstanceNames = new List<string>();
            }

            var columns = new List<ISessionBrowserColumnItem>();
            var displayIndex = 0;
            foreach (KeyValuePair<string, ISessionBrowserColumnItem> columnSource in defaultColumns)
            {
                var column = columnSource.Value;
                string columnName = columnSource.Key;
                // An exact, case-sensitive match. When nothing matches, the settings lookup below
                // receives null as the name.
                string columnInstanceName = columnInstanceNames.FirstOrDefault(x => x == columnName);
                var columnDetailSettings = configurationService.GetColumnDetailSettings(columnInstanceName);

                if (string.IsNullOrEmpty(columnInstanceName) || columnDetailSettings == null)
                {
                    if (columnDetailSettings == null)
                    {
                        columnDetailSettings = new Dictionary<string, string>();
                    }

                    column.DisplayIndex = displayIndex;
                    configurationService.WriteColumnDetailSetting(Resources.SettingDisplayIndex, columnName, displayIndex.ToString());
                    columnDetailSettings.Add(Resources.SettingDisplayIndex, displayIndex.ToString());

                    configurationService.WriteColumnDetailSetting(Resources.SettingWidth, columnName, column.Width.ToString());
                    columnDetailSettings.Add(Resources.SettingWidth, column.Width.ToString());

                    configurationService.WriteColumnDetailSetting(Resources.SettingIsVisible, columnName, column.IsVisible.ToString());
                    columnDetailSettings.Add(Resources.SettingIsVisible, column.IsVisible.ToString());
                }

                SetupSessionBrowserColumn(columnDetailSettings, column, columnInstanceName);
                columns.Add(column);
                displayIndex++;
            }

            return columns;
        }
        /// <summary>
        /// Each change is queued as an old and new pair before the queue processor is asked to run
        /// DataSourceItemProcessor.
        /// </summary>
        private void OnDataSourceChanged(object sender, DataSourceEventArgs eventArgs)
        {
            var dataSourceItem = new DataSourceItemProcess(eventArgs.OldDataSource, eventArgs.NewDataSource);
            queueProcessor.Enqueue(dataSourceItem);
            logger.Trace($"En-queued DataSourceChanged item for: {eventArgs.OldDataSource?.InstanceIdentifier} {eventArgs.NewDataSource?.InstanceIdentifier}");

            queueProcessor.Execute(DataSourceItemProcessor);
        }
        /// <summary>
        /// Uses Directory.Exists directly, while the other context menu commands ask
        /// fileSystemProvider.
        /// </summary>
        private bool OpenInWindowsExplorerCanExecute() => Directory.Exists(selectedFolderPath);
        /// <summary>
        /// An empty path does nothing. An exception from starting the process is logged and not
        /// rethrown.
        /// </summary>
        private void OpenInWindowsExplorerExecuted()
        {
            string folderName = selectedFolderPath;
            try
            {
                if (!string.IsNullOrEmpty(folderName))
                {
                    systemProcessService.Start(folderName);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error opening Windows Explorer to " + folderName, ex);
            }
        }
        private void ReadAllConfigurationSettings()
        {
            recorderLocation = configurationService.GetRecorderLocation();

            SelectedDataSourceTabIndex = configurationService.GetSelectedDataSourceTabIndex();
        }
        /// <summary>
        /// Works in three passes. First it strips the given levels from existing recorders. Next it
        /// makes sure each workbook recorder is present with the Workbook level, creating it from
        /// the recorder type whose Id text matches its RegistrationId. Last it removes recorders
        /// left at exactly None and sends RecorderRemoved for each. A recorder left with System
        /// after the strip stays in the list.
        /// </summary>
        private void RefreshRecorders(PersistenceLevel persistenceLevelToRemove)
        {
            // Remove all the corresponding persistence levels from the existing local recorders
            foreach (RecorderItemViewModel existingRecorder in LocalRecorders.Recorders)
            {
                existingRecorder.RemovePersistenceLevel(persistenceLevelToRemove);
            }

            // First, add all the original recording sessions
            foreach (IRecorder recorder in workbookService.Recorders)
            {
                RecorderItemViewModel existing = LocalRecorders.Recorders.SingleOrDefault(r => r.Model.InstanceIdentifier == recorder.InstanceIdentifier);
                if (existing != null)
                {
                    existing.AddPersistenceLevel(PersistenceLevel.Workbook);
                }
                else
                {
                    // Single throws if zero or several recorder types match the registration id.
                    RecorderTypeViewModel recorderTypeModel = LocalRecorders.RecorderTypeControllers.Single(rt => rt.Model.Id.ToString() == recorder.RegistrationId);
                    RecorderItemViewModel recorderModel = LocalRecorders.CreateRecorder(recorderTypeModel.Model, recorder);
                    recorderModel.AddPersistenceLevel(PersistenceLevel.Workbook);
                    LocalRecorders.Recorders.Add(recorderModel);
                }
            }

            // Only keep the remaining ones.
            foreach (RecorderItemViewModel toRemove in LocalRecorders.Recorders.Where(r => r.PersistenceLevel == PersistenceLevel.None).ToList())
            {
                LocalRecorders.Recorders.Remove(toRemove);
                signalBus.Send(new RecorderRemoved(toRemove.Model));
            }
        }
        private bool ReindexFolderCanExecute() => fileSystemProvider.FolderExists(SelectedFolderPath);
        /// <summary>
        /// The existence and busy checks are repeated because the command can be invoked directly.
        /// Reindexing is followed by a reload, failures are logged, and the flags are restored from
        /// the summaries view model.
        /// </summary>
        private async void ReindexFolderExecuted()
        {
            if (!fileSystemProvider.FolderExists(SelectedFolderPath))
            {
                return;
            }

            // check lock state, return if already LOADING
            if (SessionListIsLoading)
            {
                return;
            }

            try
            {
                LoadingText = Resources.ProcessingTextReindexing;

                SessionListIsLoading = true;
                FilterListIsLoading = true;

                // CancellationToken.None means that changing folder selection does not stop a
                // reindex already in progress.
                await sessionBrowserController.ReindexFolder(selectedFolderPath, CancellationToken.None);
                await DataSourceSessionSummariesViewModel.ReloadCurrentDataSources();
            }
            catch (Exception ex)
            {
                logger.Error("Failed to re-index folder " + selectedFolderPath, ex);
            }
            finally
            {
                SessionListIsLoading = dataSourceSessionSummariesViewModel.IsProcessingSessionLoad;
                FilterListIsLoading = dataSourceSessionSummariesViewModel.IsProcessingFilterLoad;
            }
        }
        /// <summary>
        /// Runs through the shutdown registry. It writes each shown column's display index, width
        /// and visibility, then the selected data source tab.
        /// </summary>
        private void SaveConfigurationChanges()
        {
            foreach (ISessionBrowserColumnItem columnItem in ColumnItemViewModels)
            {
                configurationService.WriteColumnDetailSetting(Resources.SettingDisplayIndex, columnItem.Name, columnItem.DisplayIndex.ToString());
                configurationService.WriteColumnDetailSetting(Resources.SettingWidth, columnItem.Name, columnItem.Width.ToString());
                configurationService.WriteColumnDetailSetting(Resources.SettingIsVisible, columnItem.Name, columnItem.IsVisible.ToString());
            }

            configurationService.SetSelectedDataSourceTabIndex(SelectedDataSourceTabIndex);
        }
        /// <summary>
        /// Parses the display index as an int, the width as an invariant-culture double, and
        /// visibility as a bool. Values that fail to parse are logged and leave the column
        /// unchanged.
        /// </summary>
        private void SetupSessionBrowserColumn(IDictionary<string, string> columnDetailSettings, ISessionBrowserColumnItem column, string columnName)
        {
            if (columnDetailSettings.TryGetValue(Resources.SettingDisplayIndex, out string displayIndexSetting))
            {
                if (int.TryParse(displayIndexSetting, out int displayIndex))
                {
                    column.DisplayIndex = displayIndex;
                }
                else
                {
                    logger.Error("Failed to set the width of column '{0}' to '{1}' as it is not a valid integer.", columnName, displayIndexSetting);
                }
            }

            if (columnDetailSettings.TryGetValue(Resources.SettingWidth, out string columnWidthSetting))
            {
                // NumberStyles.Any with the invariant culture accepts group separators, so "1,200"
                // parses as 1200. A width of zero or below becomes NaN, so "0" gives NaN and
                // "120.5" stays 120.5.
                if (double.TryParse(columnWidthSetting, NumberStyles.Any, CultureInfo.InvariantCulture, out double columnWidth))
                {
                    column.Width = columnWidth > 0 ? columnWidth : double.NaN;
                }
                else
                {
                    logger.Error("Failed to set the width of column '{0}' to '{1}' as it is not a valid double.", columnName, columnWidthSetting);
                }
            }

            if (columnDetailSettings.TryGetValue(Resources.SettingIsVisible, out string isVisibleSetting))
            {
                if (bool.TryParse(isVisibleSetting, out bool isVisible))
                {
                    column.IsVisible = isVisible;
                }
                else
                {
                    logger.Error("Failed to set the visibility of column '{0}' to '{1}' as it is not a valid boolean.", columnName, isVisibleSetting);
                }
            }
        }
        /// <summary>
        /// Every subscription made here is undone in UnsubscribeFromEvents.
        /// </summary>
        private void SubscribeToEvents()
        {
            DataSourceService.DataSourceSelectionChanged += OnDataSourceChanged;
            folderFavouriteController.SelectedFolderChanged += HandleFolderFavouriteControllerSelectedFolderChanged;

            configurationService.ShouldAutoRefreshChanged += HandleConfigurationServiceShouldAutoRefreshChanged;
            configurationService.AutoRefreshIntervalChanged += HandleConfigurationServiceAutoRefreshIntervalChanged;

            autoRefreshTimer.Elapsed += HandleAutoRefreshTimerElapsed;

            // Uses the view model from InitialiseDataSourceView; one set later by a workbook load
            // is subscribed by the DataSourceSessionSummariesViewModel setter.
            dataSourceSessionSummariesViewModel.PropertyChanged += HandleDataSourceSessionSummariesPropertyChanged;
        }
        private void SubscribeToSignals()
        {
            // Each handler runs on the UI thread, and the subscriptions are kept in Disposables.
            Disposables
                .AddSubscriptionOnUiThread<SelectedSessionSummaryChanged>(signalBus, HandleSelectedSessionSummaryChanged)
                .AddSubscriptionOnUiThread<WorkbookCreated>(signalBus, HandleWorkbookCreated)
                .AddSubscriptionOnUiThread<WorkbookSessionsLoaded>(signalBus, HandleWorkbookSessionsLoaded);
        }
        private void UnsubscribeFromEvents()
        {
            DataSourceService.DataSourceSelectionChanged -= OnDataSourceChanged;
            folderFavouriteController.SelectedFolderChanged -= HandleFolderFavouriteControllerSelectedFolderChanged;

            configurationService.ShouldAutoRefreshChanged -= HandleConfigurationServiceShouldAutoRefreshChanged;
            configurationService.AutoRefreshIntervalChanged -= HandleConfigurationServiceAutoRefreshIntervalChanged;
            autoRefreshTimer.Elapsed -= HandleAutoRefreshTimerElapsed;

            // Detaches from whichever summaries view model is current at disposal time, which may
            // be one created by a later workbook load.
            dataSourceSessionSummariesViewModel.PropertyChanged -= HandleDataSourceSessionSummariesPropertyChanged;
        }
        /// <summary>
        /// Clears the summaries and the loading text. For the File tab it loads the tree's selected
        /// folder as a transient source, and does nothing if there is none. For the Indexed tab it
        /// loads the enabled, checked sources. Any other type throws.
        /// </summary>
        private async void UpdateActiveDataSource()
        {
            // reset state, ready for transition to the indexed or file tab
            DataSourceSessionSummariesViewModel.UnloadAllDataSources();
            UpdateLoadingText(null);

            switch (ActiveDataSourceType)
            {
                case ActiveDataSourceType.File:
                    var transientFolderDataSource = GetTransientFolderDataSource();
                    if (transientFolderDataSource != null)
                    {
                        int? filesToProcess = transientFolderDataSource.GetNumberOfFiles();
                        UpdateLoadingText(filesToProcess);

                        await DataSourceSessionSummariesViewModel.LoadDataSources(new List<ITransientFolderDataSource>() { transientFolderDataSource }, refreshSelectedFilter: true, progress: null);
                    }
                    break;
                case ActiveDataSourceType.Indexed:
                    // The data source query runs on a thread-pool thread through Task.Run, so the
                    // dispatcher stays free while the list is filtered.
                    var indexedDataSources = await Task.Run(() => DataSourceService.GetDataSources().Where(s => s.IsEnabled && s.IsChecked).ToList());
                    await DataSourceSessionSummariesViewModel.LoadDataSources(indexedDataSources, refreshSelectedFilter: true, progress: null);
                    break;
                default:
                    throw new NotImplementedException("Unhandled ActiveDataSourceType");
            }
        }
        private void UpdateAutoRefreshTimer()
        {
            autoRefreshTimer.Enabled = configurationService.GetShouldAutoRefresh();
            // The enabled flag is applied before the interval, and both are read fresh from
            // configuration each time.
            autoRefreshTimer.Interval = configurationService.GetAutoRefreshInterval().ToNanoseconds();
        }
        /// <summary>
        /// A null total clears the text. A total alone gives the file-count text. A total with a
        /// processed count gives the progress text, for example 3 of 10 files. Every caller in this
        /// class passes a total or null, never a processed count.
        /// </summary>
        private void UpdateLoadingText(int? filesToProcess, int? filesProcessed = null)
        {
            if (filesToProcess != null)
            {
                if (filesProcessed != null)
                {
                    LoadingText = string.Format(Resources.UpdateLoadingText, filesProcessed.Value, filesToProcess.Value);
                }
                else
                {
                    LoadingText = string.Format(Resources.ProcessingTextFileCount, filesToProcess);
                }
            }
            else
            {
                LoadingText = null;
            }
        }
    }
}
