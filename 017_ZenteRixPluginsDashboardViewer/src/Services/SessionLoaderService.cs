/*
 * Keeps a set of named session loaders, lets the user pick one through a menu, and sends session
 * load requests to the chosen loader. The constructor registers one menu item per loader, all
 * bound to the same command. It then restores the last chosen loader from configuration. Choosing
 * a loader, whether by command, setting or direct call, goes through SetCurrentSessionLoader,
 * which persists the name and moves the menu check mark on the dispatcher. The loaders are
 * disposed together with this service.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using ZenteRix.Plugins.Dashboard.Viewer.Properties;
using Resources = ZenteRix.Plugins.Dashboard.Viewer.Properties.Resources;

namespace ZenteRix.Plugins.Dashboard.Viewer.Services
{
    internal sealed class SessionLoaderService : DisposableBase, ISessionLoaderService
    {
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IConfigurationService configurationService;
        private readonly IDialogProvider dialogProvider;
        private readonly System.Reactive.Disposables.CompositeDisposable disposables;
        private readonly ILogger logger;
        private readonly IMenuManager menuManager;
        private readonly IMenuRegistry menuRegistry;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        /// <summary>
        /// Lookup from loader name to loader; menu command parameters and the stored setting both
        /// resolve through it.
        /// </summary>
        private readonly ConcurrentDictionary<string, ISessionLoader> sessionLoadersByName;
        private readonly ISessionService sessionService;

        public SessionLoaderService(
            ILogger logger,
            IEnumerable<ISessionLoader> sessionLoaders,
            IMenuRegistry menuRegistry,
            IMenuManager menuManager,
            IConfigurationService configurationService,
            IDialogProvider dialogProvider,
            IDispatcherSchedulerProvider schedulerProvider,
            ISessionService sessionService,
            IActiveDisplayManager activeDisplayManager)
        {
            this.logger = logger;
            this.menuRegistry = menuRegistry;
            this.menuManager = menuManager;
            this.configurationService = configurationService;
            this.dialogProvider = dialogProvider;
            this.schedulerProvider = schedulerProvider;
            this.sessionService = sessionService;
            this.activeDisplayManager = activeDisplayManager;
            sessionLoadersByName = new ConcurrentDictionary<string, ISessionLoader>();
            disposables = new System.Reactive.Disposables.CompositeDisposable();
            // The command must exist before ProcessSessionLoaders registers menu items with it,
            // and the default setting must be registered before InitialiseSettings reads it.
            InitialiseCommands();
            ProcessSessionLoaders(sessionLoaders);
            RegisterDefaultSettings();
            InitialiseSettings();
        }

        public ISessionLoader CurrentSessionLoader { get; private set; }
        public IDelegateCommand<string> SetCurrentSessionLoaderCommand { get; set; }

        /// <summary>
        /// Returns an empty list when no loader is selected, so callers never receive null from
        /// here.
        /// </summary>
        public IList<IContextMenuItemViewModel> GetContextMenuItemsForCurrentLoader(string selectedSessionKey)
        {
            if (CurrentSessionLoader == null)
            {
                return new List<IContextMenuItemViewModel>();
            }
            return CurrentSessionLoader.GetContextMenuItems(selectedSessionKey);
        }

        public IEnumerable<string> GetSessionLoaderNames()
        {
            return sessionLoadersByName.Keys;
        }

        public void LoadSession(IDashboardLiveSession liveSession,
            IList<string> parameterIdentifersToLoad,
            SessionLoadStrategy sessionLoadStrategy)
        {
            // These checks are backup checks in case the user uses the keyboard shortcut or has the menu open
            // when the events happen.  The menu isn't enough to protect it, because CanExecute is not called
            // when the command is invoked via the keyboard shortcut.
            if (CurrentSessionLoader == null)
            {
                dialogProvider.ShowOkMessageBox(Resources.MessageSelectSessionLoader);
                logger.Error("Cannot load session as there is no default session loader selected.");
                return;
            }

            logger.Trace("Loading session: {0} with session loader: {1}", liveSession.Identifier,
                CurrentSessionLoader.Name);

            // Stays null for default-parameter loads, and also when there is neither an active
            // display nor any composite session container controller.
            ICompositeSessionContainerController destinationController = null;

            // We don't want to use active display when only loading default parameters
            if ((sessionLoadStrategy & SessionLoadStrategy.DefaultParameters) != SessionLoadStrategy.DefaultParameters)
            {
                destinationController = activeDisplayManager.GetActiveDisplay()?.CompositeSessionContainerController;
                // Falls back to the most recently listed controller in the session service.
                destinationController = destinationController ?? sessionService.CompositeSessionContainerControllers.LastOrDefault();
            }

            CurrentSessionLoader.Load(liveSession, parameterIdentifersToLoad, sessionLoadStrategy,
                destinationController);
        }

        /// <summary>
        /// Empty names and names not in the lookup are logged and ignored, leaving the current
        /// loader as it was.
        /// </summary>
        public void SetCurrentSessionLoader(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                logger.Error("Cannot set current sesson loader without a name.");
                return;
            }

            if (!sessionLoadersByName.TryGetValue(name, out ISessionLoader sessionLoader))
            {
                logger.Error("Cannot set current session loader as it was not found: {0}", name);
                return;
            }

            logger.Trace("Setting current dashboard session loader to: {0} ({1})", sessionLoader.Name,
                sessionLoader.InstanceIdentifier);

            // The new loader is set before the setting is written, because
            // SetSelectedSessionLoaderSetting reads CurrentSessionLoader.Name.
            CurrentSessionLoader = sessionLoader;
            SetSelectedSessionLoaderSetting();
            SetSelectedSessionLoaderMenuItem(name);
        }

        /// <summary>
        /// Disposing the composite disposes every loader added in ProcessSessionLoaders.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            disposables.Dispose();
        }

        private void InitialiseCommands()
        {
            SetCurrentSessionLoaderCommand = new DelegateCommand<string>(OnSetCurrentSessionLoader);
        }

        private void InitialiseSettings()
        {
            // Only the stored name is read here; an empty stored value is rejected and logged by
            // SetCurrentSessionLoader.
            if (configurationService.TryGetStringValue(Resources.SettingsCategoryDashboardViewer,
                Resources.SettingsSubCategoryGeneral, Resources.SettingSelectedSessionLoader,
                out string sessionLoader))
            {
                SetCurrentSessionLoader(sessionLoader);
            }
        }

        private void OnSetCurrentSessionLoader(string sessionLoaderName)
        {
            SetCurrentSessionLoader(sessionLoaderName);
        }

        private void ProcessSessionLoaders(IEnumerable<ISessionLoader> sessionLoaders)
        {
            // Parses the plugin identifier from resources, which must hold valid GUID text or the
            // constructor throws.
            var pluginId = new Guid(Resources.PluginId);
            // Menu order starts at 286 and increases per loader, so three loaders get 286, 287 and
            // 288 in enumeration order.
            int menuItemOrder = 286;
            foreach (var sessionLoader in sessionLoaders)
            {
                logger.Trace("Processing Dashboard Session Loader: {0} ({1})", sessionLoader.Name,
                    sessionLoader.InstanceIdentifier);

                // The loader name is both the menu text and the command parameter, so clicking the
                // item calls SetCurrentSessionLoader with that name.
                menuRegistry.Register(
                    pluginId,
                    SetCurrentSessionLoaderCommand,
                    sessionLoader.Name,
                    string.Empty,
                    true,
                    true,
                    menuItemOrder++,
                    Resources.MenuItemTools,
                    Resources.MenuItemDashboardViewer,
                    Resources.MenuItemSessionLoaders,
                    sessionLoader.Name);
                // On a repeated name the later loader is not added to the lookup, though it still
                // gets a menu item and is still disposed.
                sessionLoadersByName.TryAdd(sessionLoader.Name, sessionLoader);
                // Each loader is owned and disposed by this service.
                disposables.Add(sessionLoader);
            }

            // Enable menu items on the dispatcher
            System.Reactive.Concurrency.Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
                {
                    menuManager.SetIsEnabled(
                        true,
                        Resources.MenuItemTools,
                        Resources.MenuItemDashboardViewer,
                        Resources.MenuItemSessionLoaders);
                }
            );
        }

        private void RegisterDefaultSettings()
        {
            // The empty default is not persisted, so the setting is only written once a loader is
            // actually chosen.
            configurationService.RegisterDefaultValue(
                Resources.SettingsCategoryDashboardViewer,
                Resources.SettingsSubCategoryGeneral,
                Resources.SettingSelectedSessionLoader,
                string.Empty,
                persistDefaultValue: false);
        }

        /// <summary>
        /// Runs on the dispatcher and checks only the item whose name matches, unchecking every
        /// other registered loader.
        /// </summary>
        private void SetSelectedSessionLoaderMenuItem(string sessionLoader)
        {
            System.Reactive.Concurrency.Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
                {
                    foreach (var key in sessionLoadersByName.Keys)
                    {
                        menuManager.SetIsChecked(
                            key == sessionLoader,
                            Resources.MenuItemTools,
                            Resources.MenuItemDashboardViewer,
                            Resources.MenuItemSessionLoaders,
                            key);
                    }
                }
            );
        }

        /// <summary>
        /// Persists the chosen name so InitialiseSettings can restore it the next time the service
        /// is created.
        /// </summary>
        private void SetSelectedSessionLoaderSetting()
        {
            configurationService.WriteValue(
                Resources.SettingsCategoryDashboardViewer,
                Resources.SettingsSubCategoryGeneral,
                Resources.SettingSelectedSessionLoader,
                CurrentSessionLoader.Name,
                false);
        }
    }
}
