/*
 * Plugs the dashboard viewer into the host application. Initialise takes the plugin's name and
 * display name from resources, registers two view/view-model pairs and builds a nested menu tree
 * under the Tools and Dashboard Viewer resource paths. Eight of the menu entries wrap a private
 * handler in a DelegateCommand. Every handler does nothing but send a new signal on the shared
 * signal bus, so the real work happens wherever those signals are handled. Two handlers first look
 * up their own menu item by path and pass on its checked state, which ties them to the exact path
 * strings used when the menu is registered.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.Dashboard.Viewer.Commands;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Views;
using ZenteRix.Plugins.Dashboard.Viewer.Signals;

namespace ZenteRix.Plugins.Dashboard.Viewer
{
    internal sealed class Plugin : AtlasPluginBase
    {
        /// <summary>
        /// Parsed once, when the type is first used. The PluginId resource must hold a valid GUID
        /// string, or the Guid constructor throws and the type fails to initialise. Identifier
        /// returns this same value for every menu registration.
        /// </summary>
        private static readonly Guid UniqueId = new Guid(Properties.Resources.PluginId);
        private readonly IMenuManager menuManager;
        private readonly IMenuRegistry menuRegistry;
        private readonly ISignalBus signalBus;
        private readonly IViewRegistry viewRegistry;

        /// <summary>
        /// Only the version and assembly info go to the base class. The four host services are kept
        /// for registration in Initialise and for the menu handlers.
        /// </summary>
        public Plugin(ISignalBus signalBus, IViewRegistry viewRegistry, IMenuRegistry menuRegistry, IMenuManager menuManager, IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider) : base(pluginVersion, assemblyInfoProvider)
        {
            this.signalBus = signalBus;
            this.viewRegistry = viewRegistry;
            this.menuRegistry = menuRegistry;
            this.menuManager = menuManager;
        }

        public override string DisplayName { get; protected set; }

        public override Guid Identifier
        {
            get { return UniqueId; }
        }

        public override string Name { get; protected set; }

        /// <summary>
        /// Name and DisplayName have no value until this method assigns them, so they read as null
        /// if used earlier.
        /// </summary>
        public override void Initialise()
        {
            Name = Properties.Resources.Title;
            DisplayName = Properties.Resources.DashboardViewerPluginDescription;
            RegisterViews();
            RegisterMenuItems();
        }

        private void ClearStaleSessions()
        {
            signalBus.Send(new ClearStaleSessions());
        }

        /// <summary>
        /// Each path array lists menu levels from the top down. The numeric argument is 300 for the
        /// Dashboard Viewer entry itself and 281–288, 294 and 295 for entries at the level below
        /// it. A separate series, 1–5, is used inside the Data Logging path. Entries with a null
        /// command only add structure, and the entries ending in "---" use a literal rather than a
        /// resource string.
        /// </summary>
        private void RegisterMenuItems()
        {
            // Registers the two-level Dashboard Viewer path with no command; every entry below
            // extends this path.
            menuRegistry.Register(Identifier, null, 300, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer });
            // This generic overload names the command type, ShowDashboardWindowCommand, instead of
            // passing a command instance.
            menuRegistry.Register<ShowDashboardWindowCommand>(Identifier, 281, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemShow });
            menuRegistry.Register(Identifier, null, 282, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, "---" });
            menuRegistry.Register(Identifier, new DelegateCommand(SelectConfigurationFile), string.Empty, false, false, 283, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemSelectConfigurationFile });
            // This entry and the throttle data rate entry are the only ones with the fifth
            // argument true. They are also the only two whose handlers read IsChecked. This path
            // must stay identical to the one looked up in SetLockCarsToGrid.
            menuRegistry.Register(Identifier, new DelegateCommand(SetLockCarsToGrid), string.Empty, false, true, 284, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemLockCarsToGrid });
            menuRegistry.Register(Identifier, new DelegateCommand(ClearStaleSessions), string.Empty, false, false, 285, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemClearStaleSessions });
            menuRegistry.Register(Identifier, new DelegateCommand(SaveDashboardConfiguration), string.Empty, false, false, 286, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemSaveDashboardConfiguration });
            menuRegistry.Register(Identifier, null, 287, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, "---" });

            // Parent entry for the four-level Data Logging paths below, whose numbers start again
            // at 1.
            menuRegistry.Register(Identifier, null, 288, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemDataLogging });
            menuRegistry.Register(Identifier, new DelegateCommand(StartDataLogging), string.Empty, false, false, 1, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemDataLogging, Properties.Resources.MenuItemStart });
            menuRegistry.Register(Identifier, new DelegateCommand(StopDataLogging), string.Empty, false, false, 2, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemDataLogging, Properties.Resources.MenuItemStop });
            menuRegistry.Register(Identifier, null, 3, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemDataLogging, "---" });
            // Its four path strings must match the lookup in SetThrottleDataRate.
            menuRegistry.Register(Identifier, new DelegateCommand(SetThrottleDataRate), string.Empty, false, true, 4, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemDataLogging, Properties.Resources.MenuItemThrottleDataRate });
            menuRegistry.Register(Identifier, new DelegateCommand(SetThrottleInterval), string.Empty, false, false, 5, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemDataLogging, Properties.Resources.MenuItemSetThrottleInterval });

            menuRegistry.Register(Identifier, null, 294, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, "---" });
            // The Session Loaders entry uses the longer overload with a null command, and no child
            // entries are registered under it here.
            menuRegistry.Register(Identifier, null, string.Empty, false, false, 295, new[] { Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemSessionLoaders });
        }

        private void RegisterViews()
        {
            // Maps a resource string to a view interface and its view-model interface.
            // PluginModule registers IDashboardWindow and IDashboardViewModel as single instances,
            // but registers the interval window and view model without SingleInstance.
            viewRegistry.RegisterView(Properties.Resources.Name, typeof(IDashboardWindow), typeof(IDashboardViewModel));
            viewRegistry.RegisterView(Properties.Resources.SetDataLoggingIntervalWindow, typeof(ISetDataLoggingIntervalWindow), typeof(ISetDataLoggingIntervalViewModel));
        }

        private void SaveDashboardConfiguration()
        {
            signalBus.Send(new SaveConfigurationFile());
        }

        private void SelectConfigurationFile()
        {
            signalBus.Send(new SelectConfigurationFile());
        }

        private void SetLockCarsToGrid()
        {
            // Finds the item by the same three resource strings used at registration and sends its
            // current IsChecked value. A path that differs from the registration would not reach
            // this entry.
            var menuItem = menuManager.FindMenuItemFromPath(Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, Properties.Resources.MenuItemLockCarsToGrid);
            signalBus.Send(new SetLockCarsToGrid(menuItem.IsChecked));
        }

        private void SetThrottleDataRate()
        {
            // Same pattern as SetLockCarsToGrid, but with the four-level Data Logging path.
            var menuItem = menuManager.FindMenuItemFromPath(Properties.Resources.MenuItemTools, Properties.Resources.MenuItemDashboardViewer, 
                Properties.Resources.MenuItemDataLogging, Properties.Resources.MenuItemThrottleDataRate);
            signalBus.Send(new SetThrottleDataRate(menuItem.IsChecked));
        }

        private void SetThrottleInterval()
        {
            // Sends an empty signal; unlike SetThrottleDataRate, this handler reads no menu state.
            signalBus.Send(new SetThrottleInterval());
        }

        private void StartDataLogging()
        {
            signalBus.Send(new StartDataLogging());
        }

        private void StopDataLogging()
        {
            signalBus.Send(new StopDataLogging());
        }
    }
}
