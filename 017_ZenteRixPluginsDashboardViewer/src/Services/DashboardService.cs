/*
 * Loads a dashboard configuration from a file path kept in the application settings, builds one
 * server connection per configured server, and keeps live sessions and their parameter values
 * current from incoming status and data messages. Changing ConfigurationFilePath runs the whole
 * chain: the file is loaded, the servers are rebuilt, the parameter list is refreshed and sent to
 * each server, and then the connections are started. A session status message creates a live
 * session the first time its key is seen and switches on a 5-second timer that ages every session
 * and reports changes in staleness. Parameter data messages update only sessions that already
 * exist. Menu actions arrive as signals on the bus, and the settings they change are written back
 * to the configuration service, with menu check marks updated on the dispatcher.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Timers;
using ZenteRix.Plugins.Dashboard.Viewer.Communication.Messages;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Views;
using ZenteRix.Plugins.Dashboard.Viewer.Models;
using ZenteRix.Plugins.Dashboard.Viewer.Properties;
using ZenteRix.Plugins.Dashboard.Viewer.Signals;

namespace ZenteRix.Plugins.Dashboard.Viewer.Services
{
    internal sealed class DashboardService : DisposableBase, IDashboardService
    {
        /// <summary>
        /// The timer period, and also the amount added to each session's update time on every tick,
        /// so the two always stay equal.
        /// </summary>
        private const int SessionStaleTimerIntervalMs = 5000;
        private readonly IConfigurationService configurationService;
        private readonly IDashboardConfigurationService dashboardConfigurationService;
        private readonly IDialogProvider dialogProvider;
        private readonly CompositeDisposable disposables;
        private readonly ILiveSessionFactory liveSessionFactory;
        /// <summary>
        /// Sessions are created and cleared under liveSessionLock, but UpdateParameterData and the
        /// timer tick read this dictionary without taking the lock.
        /// </summary>
        private readonly ConcurrentDictionary<string, IDashboardLiveSession> liveSessionsByKey;
        private readonly ILogger logger;
        private readonly IMenuManager menuManager;
        private readonly IParameterDataFactory parameterDataFactory;
        /// <summary>
        /// Keyed by display name rather than identifier, so two parameters that share a display
        /// name keep only the first one added.
        /// </summary>
        private readonly ConcurrentDictionary<string, IDashboardParameter> parameters;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly IServerConnectionFactory serverConnectionFactory;
        /// <summary>
        /// Holds the same connection objects as serverConnectionsByName, indexed by IP address so
        /// that status, version and session messages, which carry only an address, can find their
        /// server.
        /// </summary>
        private readonly ConcurrentDictionary<string, IServerConnection> serverConnectionsByIpAddress;
        private readonly ConcurrentDictionary<string, IServerConnection> serverConnectionsByName;
        private readonly ITimer sessionStaleTimer;
        private readonly ISignalBus signalBus;
        private readonly IViewFactory viewFactory;

        /// <summary>
        /// Guards creating and clearing sessions, so two status messages for a new key cannot each
        /// create a session.
        /// </summary>
        private readonly object liveSessionLock = new object();

        /// <summary>
        /// Starts as null. When Initialise assigns string.Empty, the setter's equality check sees a
        /// change, so the load chain runs even when no path was ever saved.
        /// </summary>
        private string configurationFilePath;
        private bool dataLoggingThrottleEnabled;
        private int dataLoggingThrottleHz;
        private bool lockCarsToGrid;

        public DashboardService(ILogger logger,
                                IConfigurationService configurationService,
                                IDialogProvider dialogProvider,
                                IMenuManager menuManager,
                                ISignalBus signalBus,
                                IDashboardConfigurationService dashboardConfigurationService,
                                IServerConnectionFactory serverConnectionFactory,
                                ILiveSessionFactory liveSessionFactory,
                                IParameterDataFactory parameterDataFactory,
                                IDispatcherSchedulerProvider schedulerProvider,
                                ITimerFactory timerFactory,
                                IViewFactory viewFactory)
        {
            this.logger = logger;
            this.configurationService = configurationService;
            this.dialogProvider = dialogProvider;
            this.menuManager = menuManager;
            this.signalBus = signalBus;
            this.dashboardConfigurationService = dashboardConfigurationService;
            this.serverConnectionFactory = serverConnectionFactory;
            this.liveSessionFactory = liveSessionFactory;
            this.parameterDataFactory = parameterDataFactory;
            this.schedulerProvider = schedulerProvider;
            this.viewFactory = viewFactory;

            // The dictionaries are created before Initialise runs, because Initialise sets
            // ConfigurationFilePath, which configures servers and parameters straight away.
            disposables = new CompositeDisposable();
            serverConnectionsByName = new ConcurrentDictionary<string, IServerConnection>();
            serverConnectionsByIpAddress = new ConcurrentDictionary<string, IServerConnection>();
            parameters = new ConcurrentDictionary<string, IDashboardParameter>();
            liveSessionsByKey = new ConcurrentDictionary<string, IDashboardLiveSession>();

            // 5000 ms is converted with the ToNanoseconds extension. The timer is only enabled
            // once UpdateSessionStatus creates the first session.
            sessionStaleTimer = timerFactory.Create(TimeSpan.FromMilliseconds(SessionStaleTimerIntervalMs).ToNanoseconds(), false);
            sessionStaleTimer.Elapsed += OnSessionStaleTimerElapsed;

            // Defaults are registered before Initialise reads the same setting keys back.
            RegisterDefaultSettings();

            // Signal subscriptions are added to disposables so that disposal removes all five of
            // them together.
            SubscribeToSignals();
            Initialise();
        }

        public event EventHandler ConfigurationFilePathChanged;
        public event EventHandler DataLoggingThrottleEnabledChanged;
        public event EventHandler DataLoggingThrottleHzChanged;
        public event EventHandler LockCarsToGridChanged;
        public event EventHandler<ParameterDataMessageProcessedEventArgs> ParameterDataMessageProcessed;
        public event EventHandler<ParameterDataUpdatedEventArgs> ParameterDataUpdated;
        public event EventHandler<ServerStatusUpdatedEventArgs> ServerStatusUpdated;
        public event EventHandler<SessionStaleStateChangedEventArgs> SessionStaleStateChanged;
        public event EventHandler<SessionStatusUpdatedEventArgs> SessionStatusUpdated;
        public event EventHandler StaleSessionsCleared;

        /// <summary>
        /// Replaced on every path change. ConfigureServers and RefreshParameters both allow for it
        /// being null.
        /// </summary>
        public IDashboardConfiguration Configuration { get; private set; }

        public string ConfigurationFilePath
        {
            get => configurationFilePath;
            set
            {
                // Assigning the current path again does nothing, so choosing the same file does
                // not reload it or reconnect.
                if (configurationFilePath == value)
                {
                    return;
                }

                configurationFilePath = value;

                // The setting is written and the reload chain finishes before the event is raised,
                // so subscribers already see the new Configuration and servers.
                SetConfigurationFilePathSetting();

                OnConfigurationFilePathChanged();

                ConfigurationFilePathChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool DataLoggingThrottleEnabled
        {
            get => dataLoggingThrottleEnabled;
            set
            {
                if (dataLoggingThrottleEnabled == value)
                {
                    return;
                }

                dataLoggingThrottleEnabled = value;
                SetDataLoggingThrottleEnabledSetting();
                // The menu check mark follows the value whether it was changed from the menu
                // signal or from Initialise.
                SetThrottleDataRateMenuItem(dataLoggingThrottleEnabled);

                DataLoggingThrottleEnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int DataLoggingThrottleHz
        {
            get => dataLoggingThrottleHz;
            set
            {
                if (dataLoggingThrottleHz == value)
                {
                    return;
                }

                // Any value is stored as given. The setting write is followed by SaveChanges.
                dataLoggingThrottleHz = value;
                SetDataLoggingThrottleHzSetting();

                DataLoggingThrottleHzChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool LockCarsToGrid
        {
            get => lockCarsToGrid;
            set
            {
                if (lockCarsToGrid == value)
                {
                    return;
                }

                lockCarsToGrid = value;
                SetLockCarsToGridSetting();
                // The check mark is set on the dispatcher, so it may appear slightly after the
                // event below has been raised.
                SetLockCarsToGridMenuItem(lockCarsToGrid);

                LockCarsToGridChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs the same clearing path as the menu signal, and so raises StaleSessionsCleared.
        /// </summary>
        public void ClearStaleSessions()
        {
            ResetSessions();
        }

        public string GetServerStatus()
        {
            // Gives one bracketed entry per named server, joined by ", ", with the last update in
            // long-time format, for example "[<status>, Last Status: 14:05:09]". A server with no
            // status shows the not-connected resource text. With no servers the result is an empty
            // string.
            return string.Join(", ", serverConnectionsByName.Values.Select(x => string.Format("[{0}, Last Status: {1:T}]", string.IsNullOrEmpty(x.Status) ? Resources.ServerStatusNotConnected : x.Status, x.LastStatusUpdate)));
        }

        public IDashboardLiveSession GetSession(string sessionKey)
        {
            lock (liveSessionLock)
            {
                // Returns null for an unknown key, so callers must check the result.
                return !liveSessionsByKey.TryGetValue(sessionKey, out var session) ? null : session;
            }
        }

        public void SaveConfiguration(IList<IPageViewModel> pages)
        {
            // Saves to whatever path is current, which can be an empty string if no file was ever
            // chosen.
            dashboardConfigurationService.SaveConfiguration(ConfigurationFilePath, Configuration, pages);
        }

        public void SelectConfigurationFile()
        {
            var configurationFilePath = dialogProvider.ShowOpenFileDialog(Resources.SelectConfigurationFileFilterText);
            // A cancelled dialog or an empty path leaves the current configuration untouched.
            if (string.IsNullOrEmpty(configurationFilePath))
            {
                return;
            }

            logger.Trace("User changed dashboard configuration file path to {0}", configurationFilePath);
            // Goes through the property, so a different path reloads the configuration and
            // restarts the servers.
            ConfigurationFilePath = configurationFilePath;
        }

        public void SetServerStatus(string serverIpAddress, string status)
        {
            // Addresses that are not in the current configuration are ignored without any message.
            if (serverConnectionsByIpAddress.TryGetValue(serverIpAddress, out var server))
            {
                // The stored status is prefixed with the address, in the form "<ip>:<status>", and
                // that whole string is what GetServerStatus shows.
                server.Status = string.Format("{0}:{1}", serverIpAddress, status);
            }
        }

        public void SetServerVersion(string serverIpAddress, string version)
        {
            if (serverConnectionsByIpAddress.TryGetValue(serverIpAddress, out var server))
            {
                server.Version = version;
            }
        }

        /// <summary>
        /// Data for a session that no status message has created yet is dropped, as is any
        /// identifier the session does not hold. The order in which sessions are created therefore
        /// controls what gets recorded.
        /// </summary>
        public void UpdateParameterData(string serverIpAddress, IDictionary<string, DashboardData> dashboardDataByIdentifier)
        {
            foreach (var kvp in dashboardDataByIdentifier)
            {
                var data = kvp.Value;

                if (!liveSessionsByKey.TryGetValue(data.SessionKey, out var session))
                {
                    continue;
                }

                var parameterData = session[data.Identifier];
                if (parameterData == null)
                {
                    continue;
                }

                // The old raw value is moved to PreviousRawData before it is overwritten, so
                // consumers can compare the two readings from one update.
                parameterData.PreviousRawData = parameterData.RawData;
                parameterData.RawData = data.RawData;
                parameterData.ConvertedValue = data.ConvertedValue;
                parameterData.Timestamp = data.Timestamp;

                ParameterDataUpdated?.Invoke(this, new ParameterDataUpdatedEventArgs(session, parameterData));
            }

            // Raised once for each message, even when no entry matched or the dictionary was
            // empty.
            ParameterDataMessageProcessed?.Invoke(this, new ParameterDataMessageProcessedEventArgs(serverIpAddress));
        }

        public void UpdateSessionStatus(string ipAddress, SessionStatusMessage sessionStatusMessage)
        {
            lock (liveSessionLock)
            {
                // Looked up against the configuration that is current now, so a reload between
                // messages can change the name given to a later message.
                var serverName = GetServerName(ipAddress);

                if (!liveSessionsByKey.TryGetValue(sessionStatusMessage.Key, out var session))
                {
                    // The new session gets its own fresh parameter data built from the current
                    // parameter set. The timeout is read in seconds and converted, so a value of
                    // 30 becomes 30000 ms.
                    session = liveSessionFactory.Create(sessionStatusMessage.Key, GetParameters(), (int)TimeSpan.FromSeconds(Configuration.Options.LiveSessionLastUpdateDisplayTimeout).TotalMilliseconds);
                    liveSessionsByKey.TryAdd(sessionStatusMessage.Key, session);

                    // Enabled again for every new session. Nothing in this class switches it off,
                    // except disposal.
                    sessionStaleTimer.Enabled = true;
                }

                // If parsing fails, endTime is 0. That never causes a reset, and 0 is still stored
                // below.
                long.TryParse(sessionStatusMessage.EndTime, out long endTime);
                // Only an advancing end time marks the session as freshly updated. For example, a
                // stored 100 and an incoming "150" reset the timer, but an incoming "150" when 200
                // is stored does not.
                if (endTime > session.EndTime)
                {
                    session.ResetLastUpdatedTime();
                }

                session.EndTime = endTime;
                session.Identifier = sessionStatusMessage.Identifier;
                session.ConnectionString = sessionStatusMessage.ConnectionString;
                session.ServerIpAddress = ipAddress;
                session.ServerName = serverName;

                // Raised while liveSessionLock is still held, so handlers run inside the lock.
                SessionStatusUpdated?.Invoke(this, new SessionStatusUpdatedEventArgs(session));
            }
        }

        protected override void OnDisposeManagedResources()
        {
            // The timer is stopped and unhooked first, so no tick can run against sessions during
            // teardown.
            sessionStaleTimer.Enabled = false;
            sessionStaleTimer.Elapsed -= OnSessionStaleTimerElapsed;
            sessionStaleTimer.Dispose();

            // Removes the signal subscriptions before the connections are stopped, so menu actions
            // can no longer start a reload.
            disposables.Dispose();

            // Connections are stopped while they are still referenced in the dictionaries, and
            // only then unsubscribed and dropped.
            CloseAndStopServerConnections();
            ClearServerConnections();
        }

        private void ClearServerConnections()
        {
            // Only the name index is walked to unsubscribe. The address index is then cleared as
            // well.
            foreach (var server in serverConnectionsByName.Values)
            {
                UnsubscribeFromServerEvents(server);
            }

            serverConnectionsByName.Clear();
            serverConnectionsByIpAddress.Clear();
        }

        private void CloseAndStopServerConnections()
        {
            foreach (var server in serverConnectionsByName.Values)
            {
                server.Stop();
            }
        }

        private void ConfigureServers()
        {
            // Existing connections are stopped before they are unsubscribed and dropped, so none
            // keeps running unreferenced once a new configuration replaces it or fails to load.
            if (serverConnectionsByName.Any())
            {
                CloseAndStopServerConnections();

                ClearServerConnections();
            }

            // On these early returns both connection dictionaries are left empty, so the parameter
            // refresh and ConnectToServers that follow do nothing.
            if (Configuration == null)
            {
                logger.Information("Dashboard Configuration: no configuration loaded.");
                return;
            }

            if (Configuration.Servers == null)
            {
                logger.Information("Dashboard Configuration: no servers found.");
                return;
            }

            var servers = Configuration.Servers.ToList();

            foreach (var server in servers)
            {
                // One connection is created for each configured server. If a name or address is
                // repeated, TryAdd keeps the first entry for that key and leaves the later one out
                // of that index.
                var serverConnection = serverConnectionFactory.Create(server);

                serverConnectionsByName.TryAdd(server.UniqueName, serverConnection);
                serverConnectionsByIpAddress.TryAdd(server.IPAddress, serverConnection);

                // Subscribed here and unsubscribed in ClearServerConnections, so each connection
                // is hooked once for as long as it is held.
                SubscribeToServerEvents(serverConnection);
            }
        }

        private void ConnectToServers()
        {
            // Runs after RefreshParametersForServers in the reload chain, so every connection
            // already has its parameter list when it starts.
            foreach (var server in serverConnectionsByName)
            {
                server.Value.Start();
            }
        }

        /// <summary>
        /// Builds new parameter data objects on each call, so live sessions never share parameter
        /// state. Each one carries the parameter's grey-out time.
        /// </summary>
        private IList<IDashboardParameterData> GetParameters()
        {
            var parameterDataList = new List<IDashboardParameterData>();

            foreach (var kvp in parameters)
            {
                var parameter = kvp.Value;
                var parameterData = parameterDataFactory.Create(parameter.Identifier, parameter.ParameterGreyOutTime);

                parameterDataList.Add(parameterData);
            }

            return parameterDataList;
        }

        private string GetServerName(string ipAddress)
        {
            // Returns the first configured server with that address. With no configuration, no
            // servers or no match, the result is an empty string.
            var server = Configuration?.Servers?.FirstOrDefault(x => x.IPAddress == ipAddress);
            if (server != null)
            {
                return server.Name;
            }

            return string.Empty;
        }

        private void HandleClearStaleSessions(ClearStaleSessions payload)
        {
            ClearStaleSessions();
        }

        private void HandleSelectConfigurationFile(SelectConfigurationFile payload)
        {
            SelectConfigurationFile();
        }

        private void HandleSetLockCarsToGrid(SetLockCarsToGrid payload)
        {
            // The payload's Data carries the new checked state, which goes through the setter so
            // it is saved and mirrored to the menu.
            LockCarsToGrid = payload.Data;
        }

        private void HandleSetThrottleDataRate(SetThrottleDataRate payload)
        {
            DataLoggingThrottleEnabled = payload.Data;
        }

        private void HandleSetThrottleInterval(SetThrottleInterval payload)
        {
            // The payload is not used. The dialog reads the current rate itself.
            SetThrottleInterval();
        }

        private void Initialise()
        {
            // A setting that cannot be read leaves the field at its default value, and the setter
            // is not called.
            if (configurationService.TryGetBooleanValue(Resources.SettingsCategoryDashboardViewer, Resources.SettingsSubCategoryGeneral, Resources.SettingLockCarsToGrid, out var lockCarsToGrid))
            {
                LockCarsToGrid = lockCarsToGrid;
            }

            // Assigned even when the setting is missing. Because the field starts as null, this
            // always triggers the first configuration load.
            ConfigurationFilePath = configurationService.TryGetStringValue(Resources.SettingsCategoryDashboardViewer, Resources.SettingsSubCategoryGeneral, Resources.SettingConfigurationFilePath, out var configurationFilePath) ? configurationFilePath : string.Empty;

            if (configurationService.TryGetBooleanValue(Resources.SettingsCategoryDashboardViewer, Resources.SettingsSubCategoryDataLogging, Resources.SettingDataLoggingThrottleEnabled, out var dataLoggingThrottleEnabled))
            {
                DataLoggingThrottleEnabled = dataLoggingThrottleEnabled;
            }

            if (configurationService.TryGetInt32Value(Resources.SettingsCategoryDashboardViewer, Resources.SettingsSubCategoryDataLogging, Resources.SettingDataLoggingThrottleHz, out int dataLoggingThrottleHz))
            {
                DataLoggingThrottleHz = dataLoggingThrottleHz;
            }

            // Menu items are UI objects, so they are enabled on the dispatcher rather than on the
            // thread that builds the service.
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                menuManager.FindMenuItemFromPath(Resources.MenuItemTools, Resources.MenuItemDashboardViewer, Resources.MenuItemLockCarsToGrid).IsEnabled = true;
                menuManager.FindMenuItemFromPath(Resources.MenuItemTools, Resources.MenuItemDashboardViewer, Resources.MenuItemSelectConfigurationFile).IsEnabled = true;
                menuManager.FindMenuItemFromPath(Resources.MenuItemTools, Resources.MenuItemDashboardViewer, Resources.MenuItemClearStaleSessions).IsEnabled = true;
                menuManager.FindMenuItemFromPath(Resources.MenuItemTools, Resources.MenuItemDashboardViewer, Resources.MenuItemSaveDashboardConfiguration).IsEnabled = true;
                menuManager.FindMenuItemFromPath(Resources.MenuItemTools, Resources.MenuItemDashboardViewer, Resources.MenuItemDataLogging).IsEnabled = true;
                menuManager.FindMenuItemFromPath(Resources.MenuItemTools, Resources.MenuItemDashboardViewer, Resources.MenuItemDataLogging, Resources.MenuItemStart).IsEnabled = true;
                menuManager.FindMenuItemFromPath(Resources.MenuItemTools, Resources.MenuItemDashboardViewer, Resources.MenuItemDataLogging, Resources.MenuItemThrottleDataRate).IsEnabled = true;
                menuManager.FindMenuItemFromPath(Resources.MenuItemTools, Resources.MenuItemDashboardViewer, Resources.MenuItemDataLogging, Resources.MenuItemSetThrottleInterval).IsEnabled = true;
            });
        }

        private void LoadDashboardConfiguration()
        {
            Configuration = dashboardConfigurationService.LoadConfiguration(ConfigurationFilePath);
        }

        /// <summary>
        /// Order matters. ConfigureServers reads Configuration, RefreshParameters sends identifiers
        /// to the connections that were just created, and ConnectToServers starts them last.
        /// </summary>
        private void OnConfigurationFilePathChanged()
        {
            LoadDashboardConfiguration();
            ConfigureServers();
            RefreshParameters();
            ConnectToServers();
        }

        private void OnServerStatusUpdated(object sender, EventArgs e)
        {
            // Events from any sender that is not a server connection are ignored, so the re-raised
            // event always carries a connection.
            if (!(sender is IServerConnection connection))
            {
                return;
            }

            ServerStatusUpdated?.Invoke(this, new ServerStatusUpdatedEventArgs(connection));
        }

        private void OnSessionStaleTimerElapsed(object sender, TimerEventArgs args)
        {
            // The concurrent dictionary can be walked while sessions are being added or cleared. A
            // session added during the walk may or may not be aged on this tick.
            foreach (var kvp in liveSessionsByKey)
            {
                var session = kvp.Value;

                // Staleness is captured before the update time is aged, so the event fires only
                // when IsStale flips, in either direction, and not on every 5-second tick.
                bool stale = session.IsStale;

                session.IncrementUpdateTime(SessionStaleTimerIntervalMs);

                if (session.IsStale != stale)
                {
                    SessionStaleStateChanged?.Invoke(this, new SessionStaleStateChangedEventArgs(session));
                }
            }
        }

        private void RefreshParameters()
        {
            if (Configuration == null)
            {
                logger.Information("Cannot refresh dashboard parameters as configuration has not been loaded.");
                return;
            }

            var pages = Configuration.Pages;
            if (pages == null)
            {
                logger.Information("Cannot refresh dashboard parameters as there are no pages in the configuration.");
                return;
            }

            // Pages and parameters with no list are skipped, and the rest are still merged.
            foreach (var page in pages)
            {
                if (page.Parameters == null)
                {
                    logger.Debug("No parameters found for page: {0} whilst refreshing parameters.", page.Name);
                    continue;
                }

                foreach (var parameter in page.Parameters)
                {
                    // Parameters from earlier configurations stay in the dictionary, because
                    // nothing in this class removes them. After a file change the set is the union
                    // of old and new parameters, keyed by display name.
                    parameters.TryAdd(parameter.DisplayName, parameter);
                }
            }

            RefreshParametersForServers();
        }

        private void RefreshParametersForServers()
        {
            // Identifiers can appear more than once if two display names map to the same
            // identifier. The same list is sent to every server.
            var parameterIdentifiers = parameters.Select(x => x.Value.Identifier).ToList();

            foreach (var server in serverConnectionsByName)
            {
                server.Value.SetParameters(parameterIdentifiers);
            }
        }

        private void RegisterDefaultSettings()
        {
            // These defaults cover an empty path, both flags off and a throttle rate of 10 Hz.
            configurationService.RegisterDefaultValue(Resources.SettingsCategoryDashboardViewer, Resources.SettingsSubCategoryGeneral, Resources.SettingConfigurationFilePath, string.Empty);
            configurationService.RegisterDefaultValue(Resources.SettingsCategoryDashboardViewer, Resources.SettingsSubCategoryGeneral, Resources.SettingLockCarsToGrid, false);
            configurationService.RegisterDefaultValue(Resources.SettingsCategoryDashboardViewer, Resources.SettingsSubCategoryDataLogging, Resources.SettingDataLoggingThrottleEnabled, false);
            configurationService.RegisterDefaultValue(Resources.SettingsCategoryDashboardViewer, Resources.SettingsSubCategoryDataLogging, Resources.SettingDataLoggingThrottleHz, 10);
        }

        private void ResetSessions()
        {
            lock (liveSessionLock)
            {
                // Only the dictionary is cleared. The stale timer stays enabled and goes on
                // ticking over an empty set until a new session arrives.
                liveSessionsByKey.Clear();
            }

            // Raised outside the lock, so handlers that call GetSession or UpdateSessionStatus
            // cannot deadlock on it.
            StaleSessionsCleared?.Invoke(this, EventArgs.Empty);
        }

        private void SetConfigurationFilePathSetting()
        {
            configurationService.WriteValue(Resources.SettingsCategoryDashboardViewer, Resources.SettingsSubCategoryGeneral, Resources.SettingConfigurationFilePath, ConfigurationFilePath);
        }

        private void SetDataLoggingThrottleEnabledSetting()
        {
            configurationService.WriteValue(Resources.SettingsCategoryDashboardViewer, Resources.SettingsSubCategoryDataLogging, Resources.SettingDataLoggingThrottleEnabled, DataLoggingThrottleEnabled);
        }

        private void SetDataLoggingThrottleHzSetting()
        {
            configurationService.WriteValue(Resources.SettingsCategoryDashboardViewer, Resources.SettingsSubCategoryDataLogging, Resources.SettingDataLoggingThrottleHz, DataLoggingThrottleHz);
            configurationService.SaveChanges();
        }

        private void SetLockCarsToGridMenuItem(bool value)
        {
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                // A missing menu item is skipped here instead of failing.
                var menuItem = menuManager.FindMenuItemFromPath(Resources.MenuItemTools, Resources.MenuItemDashboardViewer, Resources.MenuItemLockCarsToGrid);
                if (menuItem != null)
                {
                    menuItem.IsChecked = value;
                }
            });
        }

        private void SetLockCarsToGridSetting()
        {
            configurationService.WriteValue(Resources.SettingsCategoryDashboardViewer, Resources.SettingsSubCategoryGeneral, Resources.SettingLockCarsToGrid, LockCarsToGrid);
            configurationService.SaveChanges();
        }

        private void SetThrottleDataRateMenuItem(bool value)
        {
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                var menuItem = menuManager.FindMenuItemFromPath(Resources.MenuItemTools, Resources.MenuItemDashboardViewer, Resources.MenuItemDataLogging, Resources.MenuItemThrottleDataRate);
                if (menuItem != null)
                {
                    menuItem.IsChecked = value;
                }
            });
        }

        private void SetThrottleInterval()
        {
            // The view is looked up by its resource name. If creation fails, the error is logged
            // and the rate stays as it is.
            var window = viewFactory.CreateView<ISetDataLoggingIntervalWindow>(Resources.SetDataLoggingIntervalWindow);
            if (window == null)
            {
                logger.Error("Failed to create window for Set Data Logging Interval window");
                return;
            }

            if (!(window.DataContext is ISetDataLoggingIntervalViewModel vm))
            {
                return;
            }

            // The dialog is seeded with the current rate, so cancelling shows no change.
            vm.Interval = DataLoggingThrottleHz;

            var result = window.ShowDialog();
            // A null result and a false result both count as cancel.
            if (!result.HasValue || !result.Value)
            {
                return;
            }

            // Goes through the setter, so an unchanged value is neither saved nor raised.
            DataLoggingThrottleHz = vm.Interval;
        }

        private void SubscribeToServerEvents(IServerConnection server)
        {
            server.StatusUpdated += OnServerStatusUpdated;
        }

        private void SubscribeToSignals()
        {
            disposables.Add(signalBus.Subscribe<SetLockCarsToGrid>(HandleSetLockCarsToGrid));
            disposables.Add(signalBus.Subscribe<SelectConfigurationFile>(HandleSelectConfigurationFile));
            disposables.Add(signalBus.Subscribe<ClearStaleSessions>(HandleClearStaleSessions));
            disposables.Add(signalBus.Subscribe<SetThrottleDataRate>(HandleSetThrottleDataRate));
            disposables.Add(signalBus.Subscribe<SetThrottleInterval>(HandleSetThrottleInterval));
        }

        private void UnsubscribeFromServerEvents(IServerConnection server)
        {
            // Removes the same handler that SubscribeToServerEvents added, so a connection that
            // has been dropped no longer raises ServerStatusUpdated here.
            server.StatusUpdated -= OnServerStatusUpdated;
        }
    }
}
