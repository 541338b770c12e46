/*
 * Keeps the session browser's list of data sources in step with data connections, licensed service
 * connections and watched folders, and remembers which sources are checked. Each trigger
 * (initialisation, folder or service connection events, a new recorder database, or a network
 * availability signal) sets a busy flag, rebuilds the combined source list on a background task,
 * then clears the flag. UpdateDataConnections compares the new list with the current one by data
 * source key, raising removed, added or changed events, carrying checked and enabled state over to
 * replacements, and refreshing connection status. Checked sources are tracked in a key-indexed
 * dictionary, and their keys are saved to configuration.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using ActiproSoftware.Windows.Extensions;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Api.SignalSubscriptionExtensions;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.SessionBrowser.CustomEventArgs;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Properties;

namespace ZenteRix.Plugins.SessionBrowser
{
    internal sealed class DataSourceService : DisposableBase, IDataSourceService
    {
        #region Fields

        private readonly ISessionBrowserConfigurationService configurationService;

        private readonly IDataConnectionController dataConnectionController;

        /// <summary>
        /// Guards changes to dataSources and the snapshot taken by GetDataSources; the lookups in
        /// UpdateDataConnections that use FirstOrDefault and IndexOf run outside it.
        /// </summary>
        private readonly object dataSourceLock = new object();

        /// <summary>
        /// Combined current list; when a source with an existing key reappears, the new instance
        /// takes the old one's index rather than being appended.
        /// </summary>
        private readonly ObservableCollection<IDataSource> dataSources;

        private readonly IFileSessionWatcherService fileSessionWatcherService;

        private readonly ILicenceService licenceService;

        private readonly ILogger logger;

        /// <summary>
        /// Makes saves of the selected keys run one at a time, since each save is started on its
        /// own thread pool task.
        /// </summary>
        private readonly object saveLocker = new object();

        private readonly IRecorderConfigurationService recorderConfigurationService;

        private readonly IDispatcherSchedulerProvider schedulerProvider;

        /// <summary>
        /// Sources recorded as checked, keyed by GetDataSourceKey; only
        /// UpdateSelectedDataSourcesCollection and the replacement step in UpdateDataConnections
        /// change it.
        /// </summary>
        private readonly ConcurrentDictionary<string, IDataSource> selectedDataSources;

        private readonly IServiceConnectionController serviceConnectionController;

        private readonly ISessionService sessionService;

        private readonly IShortcutHelper shortcutHelper;

        private readonly ISignalBus signalBus;

        private readonly CompositeDisposable signalSubscriptions = new CompositeDisposable();

        /// <summary>
        /// Set by SignalIsBusy and cleared by SignalIsComplete; every refresh entry point returns
        /// at once while it is true, so a trigger arriving during a refresh is dropped, not queued.
        /// </summary>
        private bool isBusy;

        #endregion

        public DataSourceService(ILogger logger, ISignalBus signalBus, IShortcutHelper shortcutHelper, ISessionService sessionService, IDispatcherSchedulerProvider schedulerProvider, ISessionBrowserConfigurationService configurationService, IDataConnectionController dataConnectionController, IServiceConnectionController serviceConnectionController, IRecordersService recordersService, IFileSessionWatcherService fileSessionWatcherService, IRecorderConfigurationService recorderConfigurationService, ILicenceService licenceService)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.shortcutHelper = shortcutHelper;
            this.configurationService = configurationService;
            this.dataConnectionController = dataConnectionController;
            this.serviceConnectionController = serviceConnectionController;
            this.sessionService = sessionService;
            this.schedulerProvider = schedulerProvider;
            this.fileSessionWatcherService = fileSessionWatcherService;
            this.recorderConfigurationService = recorderConfigurationService;
            this.licenceService = licenceService;

            dataSources = new ObservableCollection<IDataSource>();
            selectedDataSources = new ConcurrentDictionary<string, IDataSource>();

            // Hooked here and unhooked in OnDisposeManagedResources, so the handler stays attached
            // for the service's lifetime.
            this.recorderConfigurationService.NewDatabaseAdded += HandleRecorderConfigurationServiceNewDatabaseAdded;

            SubscribeToSignals();
            SubscribeToEvents();
        }

        #region IDataSourceService Members

        public event EventHandler<DataSourceEventArgs> DataSourceAdded;

        public event EventHandler<DataSourceEventArgs> DataSourceChanged;

        public event EventHandler<DataSourceEventArgs> DataSourceRemoved;

        public event EventHandler<DataSourceEventArgs> DataSourceSelectionChanged;

        public event EventHandler<DataSourceEventArgs> DataSourceStatusChanged;

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while a refresh adds,
        /// removes or replaces entries.
        /// </summary>
        public IReadOnlyList<IDataSource> GetDataSources()
        {
            lock (dataSourceLock)
                return dataSources.ToList();
        }

        /// <summary>
        /// Both controllers are initialised before the first refresh reads their connection lists;
        /// a call made while a refresh is running does nothing.
        /// </summary>
        public async Task InitialiseDataSources()
        {
            if (isBusy)
                return;

            SignalIsBusy();

            serviceConnectionController.Initialise();
            dataConnectionController.Initialise();

            await RefreshDataConnections();

            SignalIsComplete();
        }

        /// <summary>
        /// Null is ignored; otherwise, on the background dispatcher, IsChecked is cleared and then
        /// set, so the source always ends checked whatever its prior state.
        /// </summary>
        public void Refresh(IDataSource dataSource)
        {
            if (dataSource == null)
                return;

            Scheduler.Schedule(schedulerProvider.BackgroundDispatcher, () =>
            {
                dataSource.IsChecked = false;
                dataSource.IsChecked = true;
            });
        }

        /// <summary>
        /// The selection event fires only when the tracked dictionary actually changed, with the
        /// source as new value when checked and as old value when unchecked; the selected keys are
        /// saved on every call, even when nothing changed.
        /// </summary>
        public async Task UpdateCheckedDataSourcesAsync(IDataSource dataSource)
        {
            if (UpdateSelectedDataSourcesCollection(dataSource))
            {
                if (dataSource.IsChecked)
                    DataSourceSelectionChanged?.Invoke(this, new DataSourceEventArgs(null, dataSource));
                else
                    DataSourceSelectionChanged?.Invoke(this, new DataSourceEventArgs(dataSource, null));
            }

            await SaveDataSourcesForSettingAsync<IDataSource>(Resources.SettingSelectedDataConnections);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes the recorder handler, ends the signal subscription, disposes the shortcut helper
        /// and unhooks folder and service connection handlers.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            recorderConfigurationService.NewDatabaseAdded -= HandleRecorderConfigurationServiceNewDatabaseAdded;
            signalSubscriptions.Dispose();
            shortcutHelper.Dispose();

            UnsubscribeFromEvents();
        }

        /// <summary>
        /// Marks every current source disabled and raises a status event for each, with the source
        /// as the old value; the whole loop holds dataSourceLock, so those event handlers run under
        /// the lock.
        /// </summary>
        private async Task DisableDataConnections()
        {
            await Task.Run(() =>
            {
                logger.Trace("Disabling data connection data sources...");
                lock (dataSourceLock)
                    foreach (var dataSource in dataSources)
                    {
                        dataSource.IsEnabled = false;
                        DataSourceStatusChanged?.Invoke(this, new DataSourceEventArgs(dataSource, null));
                    }

                logger.Trace("Disabling data connection data sources completed.");
            });
        }

        /// <summary>
        /// Returns the saved keys unchanged when each one matches a current source. Otherwise,
        /// matching keys are kept, and the rest are matched by Name or Value and replaced with that
        /// source's key, which sets forceSaveSelection; keys that match nothing are dropped.
        /// Example: saved ["A", "OldName"], with a source named OldName whose key is K, gives ["A",
        /// "K"] and sets the flag.
        /// </summary>
        private ICollection<string> GetSelectedDataSourcesForSetting(IList<IDataSource> sources, out bool forceSaveSelection)
        {
            var selectedDataConnections = configurationService.GetSelectedDataSourcesForSetting(Resources.SettingSelectedDataConnections).ToList();
            forceSaveSelection = false;

            // All is true for an empty list, so an empty saved selection is returned as is.
            if (selectedDataConnections.All(key => sources.Any(s => s.GetDataSourceKey() == key)))
                return selectedDataConnections;

            var updatedSelectedDataConnections = new List<string>();
            foreach (var selectedKey in selectedDataConnections)
            {
                var source = sources.FirstOrDefault(x => x.GetDataSourceKey() == selectedKey);
                if (source != null)
                    updatedSelectedDataConnections.Add(selectedKey);
                else
                {
                    // The key may not have been upgraded. So try to find the source by name/key...
                    // The old saved key may or may not still exist, so check the source key value first, then the name, then the value.
                    source = sources.FirstOrDefault(x => x.Name == selectedKey || x.Value == selectedKey);
                    if (source != null)
                    {
                        // Found the source, update the key, and set the force save selection flag.
                        updatedSelectedDataConnections.Add(source.GetDataSourceKey());
                        forceSaveSelection = true;
                    }
                }
            }

            return updatedSelectedDataConnections;
        }

        private async void HandleFolderEvent(object sender, EventArgs e)
        {
            if (isBusy)
                return;

            SignalIsBusy();

            await RefreshDataConnections();

            SignalIsComplete();
        }

        /// <summary>
        /// On loss, every source is disabled before the refresh; UpdateDataConnections then copies
        /// IsEnabled from each existing entry onto its replacement, so replacements start disabled
        /// too.
        /// </summary>
        private async void HandleNetworkAvailabilityChanged(NetworkAvailabilityChanged networkAvailabilityChanged)
        {
            if (isBusy)
                return;

            SignalIsBusy();

            if (networkAvailabilityChanged.Data)
            {
                logger.Trace("Network connection has been re-established.");
                signalBus.SendStatusMessage(Resources.StatusNetworkConnectionRestored);
                await RefreshDataConnections();
            }
            else
            {
                logger.Trace("Network connection has been lost.");
                signalBus.SendStatusMessage(Resources.StatusNetworkConnectionLost, StatusMessageState.Warning);
                await DisableDataConnections();
                await RefreshDataConnections();
            }

            SignalIsComplete();
        }

        private async void HandleRecorderConfigurationServiceNewDatabaseAdded(object sender, IDbConfiguration dbConfiguration)
        {
            if (isBusy)
                return;

            SignalIsBusy();

            // Do a full refresh, so that the new Dbfile is assigned to an DataConnection
            await RefreshDataConnections();

            SignalIsComplete();
        }

        private async void HandleServiceConnectionEvent(object sender, Guid e)
        {
            if (isBusy)
                return;

            SignalIsBusy();

            await RefreshDataConnections();

            SignalIsComplete();
        }

        /// <summary>
        /// Connection state is refreshed only for sources that are already checked or whose key is
        /// in the saved selection. For example, a checked source whose key is not saved is still
        /// refreshed, but the last step then leaves it unchecked.
        /// </summary>
        private async Task RefreshConnectionStatus(IDataSource dataSource, ICollection<string> initiallySelectedDataConnections)
        {
            logger.Trace("Getting data connection status for: {0}...", dataSource.FriendlyName);

            if (dataSource.IsChecked || initiallySelectedDataConnections.Contains(dataSource.GetDataSourceKey()))
            {
                logger.Trace("Getting data connection status for: {0} completed.", dataSource.FriendlyName);
                await dataSource.RefreshConnectionState(CancellationToken.None);
            }

            // Update the checked state.
            dataSource.IsChecked = dataSource.IsEnabled && initiallySelectedDataConnections.Contains(dataSource.GetDataSourceKey());
        }

        /// <summary>
        /// Refreshes the controllers first, then gathers data connections, service connections and
        /// folder connections in that order, which is the order new sources are appended in.
        /// Exceptions are logged and swallowed, so callers still reach SignalIsComplete.
        /// </summary>
        private async Task RefreshDataConnections()
        {
            await Task.Run(async () =>
            {
                try
                {
                    logger.Trace("Refreshing data connection data sources...");

                    dataConnectionController.Refresh();
                    fileSessionWatcherService.Refresh();

                    IList<IDataSource> sources = new List<IDataSource>();
                    sources.AddRange(dataConnectionController.DataConnections);
                    // Service connections are listed only while their licence option validates.
                    if (licenceService.ValidateLicenceOption("RTA Data Service Connections"))
                        sources.AddRange(serviceConnectionController.ServiceConnections);
                    sources.AddRange(fileSessionWatcherService.FolderConnections);

                    await UpdateDataConnections(sources);

                    logger.Trace("Refreshing data connection data sources completed.");
                }
                catch (Exception ex)
                {
                    logger.Error("Error refreshing data connection data sources.", ex);
                }
            });
        }

        /// <summary>
        /// Saves the keys of tracked sources that are still checked, filtered to T; with
        /// IDataSource as T, every non-null entry passes the filter.
        /// </summary>
        private void SaveDataSourcesForSetting<T>(string settingName) where T : IDataSource
        {
            lock (saveLocker)
            {
                var settings = selectedDataSources.Values
                    .Where(x => x.IsChecked)
                    .OfType<T>()
                    .Select(dataSource => dataSource.GetDataSourceKey())
                    .ToList();

                configurationService.SetDataSourceForSetting(settingName, new List<string>(settings));
            }
        }

        /// <summary>
        /// Runs the save on the thread pool; saveLocker keeps overlapping saves from interleaving.
        /// </summary>
        private Task SaveDataSourcesForSettingAsync<T>(string settingName) where T : IDataSource
        {
            return Task.Run(() => { SaveDataSourcesForSetting<T>(settingName); });
        }

        /// <summary>
        /// The flag is set before the signals go out, so re-entrant triggers raised by them are
        /// already blocked.
        /// </summary>
        private void SignalIsBusy()
        {
            isBusy = true;
            signalBus.Send(new SessionSummaryBusy(new BusyMessageDetails(true)));
            signalBus.SendStatusMessage(Resources.StatusRetrievingDataConnections, StatusMessageState.Busy);
        }

        private void SignalIsComplete()
        {
            isBusy = false;
            signalBus.Send(new SessionSummaryBusy(new BusyMessageDetails(false)));
            signalBus.SendStatusMessageReady();
        }

        private void SubscribeToEvents()
        {
            fileSessionWatcherService.FolderAdded += HandleFolderEvent;
            fileSessionWatcherService.FolderRemoved += HandleFolderEvent;
            fileSessionWatcherService.FolderUpdated += HandleFolderEvent;
            serviceConnectionController.ConnectionAdded += HandleServiceConnectionEvent;
            serviceConnectionController.ConnectionRemoved += HandleServiceConnectionEvent;
            serviceConnectionController.ConnectionModified += HandleServiceConnectionEvent;
        }

        /// <summary>
        /// Each subscription goes into signalSubscriptions, so disposing the service ends it.
        /// </summary>
        private void SubscribeToSignal<TSignal>(Action<TSignal> handler) where TSignal : ISignal
        {
            signalSubscriptions.Add(signalBus.Subscribe(handler, schedulerProvider.Dispatcher, schedulerProvider.NewThread));
        }

        private void SubscribeToSignals()
        {
            SubscribeToSignal<NetworkAvailabilityChanged>(HandleNetworkAvailabilityChanged);
        }

        private void UnsubscribeFromEvents()
        {
            fileSessionWatcherService.FolderAdded -= HandleFolderEvent;
            fileSessionWatcherService.FolderRemoved -= HandleFolderEvent;
            fileSessionWatcherService.FolderUpdated -= HandleFolderEvent;
            serviceConnectionController.ConnectionAdded -= HandleServiceConnectionEvent;
            serviceConnectionController.ConnectionRemoved -= HandleServiceConnectionEvent;
            serviceConnectionController.ConnectionModified -= HandleServiceConnectionEvent;
        }

        /// <summary>
        /// Works in three passes: removes sources absent from the new list, adds or replaces each
        /// new source, then saves again if any saved key had to be upgraded.
        /// </summary>
        private async Task UpdateDataConnections(IList<IDataSource> sources)
        {
            var selectedDataConnections = GetSelectedDataSourcesForSetting(sources, out var forceSaveSelection);

            // Updates the list of DataSources.
            // Removes the sources that currently exist but are not in the new list of sources.
            var removedItems = new List<IDataSource>();
            // Stale entries are copied to a separate list first, because removing them while
            // enumerating dataSources would break the enumeration.
            removedItems.AddRange(dataSources.Where(dataConnection => !sources.Any(x => x.GetDataSourceKey().Equals(dataConnection.GetDataSourceKey()))));
            foreach (var removedItem in removedItems)
            {
                // Clearing IsChecked first makes the next call take its remove branch, so the
                // stale key leaves the selected dictionary.
                removedItem.IsChecked = false;
                lock (dataSourceLock)
                    dataSources.Remove(removedItem);

                UpdateSelectedDataSourcesCollection(removedItem);

                var eventArgs = new DataSourceEventArgs(removedItem, null);
                DataSourceRemoved?.Invoke(this, eventArgs);
            }

            foreach (var dataConnection in sources)
            {
                var existingDataSource = dataSources.FirstOrDefault(x => x.GetDataSourceKey().Equals(dataConnection.GetDataSourceKey()));
                // When no entry matches, existingDataSource is null and IndexOf gives -1, which
                // selects the add branch.
                var indexOfExistingDataSource = dataSources.IndexOf(existingDataSource);

                // New item, so add it to collection.
                if (indexOfExistingDataSource < 0)
                {
                    lock (dataSourceLock)
                        dataSources.Add(dataConnection);

                    await RefreshConnectionStatus(dataConnection, selectedDataConnections);

                    var eventArgs = new DataSourceEventArgs(null, dataConnection);
                    DataSourceAdded?.Invoke(this, eventArgs);
                }
                // Exists already, replace it so the old one can be disposed of.
                else
                {
                    lock (dataSourceLock)
                    {
                        // The replacement inherits the old instance's checked and enabled flags
                        // before its status is refreshed.
                        dataConnection.IsChecked = dataSources[indexOfExistingDataSource].IsChecked;
                        dataConnection.IsEnabled = dataSources[indexOfExistingDataSource].IsEnabled;
                    }

                    // Removed by key, matching how entries are added.
                    selectedDataSources.TryRemove(dataSources[indexOfExistingDataSource].GetDataSourceKey(), out _);
                    
                    // The changed event fires before the swap, so its handlers still find the old
                    // instance in dataSources.
                    var eventArgs = new DataSourceEventArgs(dataSources[indexOfExistingDataSource], dataConnection);
                    DataSourceChanged?.Invoke(this, eventArgs);

                    lock (dataSourceLock)
                        dataSources[indexOfExistingDataSource] = dataConnection;

                    await RefreshConnectionStatus(dataConnection, selectedDataConnections);
                }

                // Called for every source, added or replaced, so one refresh saves the selection
                // once per source.
                await UpdateCheckedDataSourcesAsync(dataConnection);
            }

            if (forceSaveSelection)
            {
                await SaveDataSourcesForSettingAsync<IDataSource>(Resources.SettingSelectedDataConnections);
            }
        }

        /// <summary>
        /// Returns true only when the dictionary changed: a checked source whose key is absent is
        /// added, and an unchecked source whose key is present is removed. A checked source whose
        /// key is already tracked returns false and leaves the earlier instance in place.
        /// </summary>
        private bool UpdateSelectedDataSourcesCollection(IDataSource dataSource)
        {
            // Workaround for temporarily allowing the use of cached data sources when a previously selected data source is un-selected then re-selected.
            // Single file data connections come from the dataConnectionController and only get updated when the 'Refresh' button is clicked.
            if (dataSource.IsChecked)
            {
                // Add or get existing data source.
                if (selectedDataSources.TryAdd(dataSource.GetDataSourceKey(), dataSource))
                {
                    return true;
                }
            }
            else
            {
                if (selectedDataSources.TryRemove(dataSource.GetDataSourceKey(), out _))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
