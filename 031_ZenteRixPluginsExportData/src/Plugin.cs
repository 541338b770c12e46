/*
 * Connects the export feature to the host application, with all of the work happening in
 * Initialise. Initialise runs the licensed base setup first. It then registers the export manager
 * command with the menu and binds a key input handler that opens the export manager window. Next
 * it registers both export windows with the view service and loads the saved export data. The
 * constructor only stores its services in read-only fields, apart from handing the licence option
 * to the base class.
 */
using ZenteRix.Api;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.ExportData.Commands;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Properties;
using ZenteRix.Plugins.ExportData.Views;
using System;
using ZenteRix.Plugins.ExportData.ViewModels;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.ExportData.Input;

namespace ZenteRix.Plugins.ExportData
{
    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
    {
        private const string PluginInitialiseDebug = "Initialising Export Manager";
        /// <summary>
        /// Passed to the base constructor, which receives it together with the licence service.
        /// </summary>
        private const string PluginLicenceOption = "CSV/ASCII Export";

        /// <summary>
        /// Fixed identity given to the key handling factory, so this plugin always gets the same
        /// key handling service instance key.
        /// </summary>
        private static readonly Guid PluginGuid = new Guid("2213AD59-9DDE-416D-A9AC-7776FB7B8F4F");

        private readonly ILogger logger;
        private readonly IMenuRegistry menuRegistry;
        private readonly IExportPersistenceService exportPersistenceService;
        private readonly IViewService viewService;
        private readonly IKeyHandlingServiceFactory keyHandlingServiceFactory;

        public Plugin(ILogger logger,
                      IViewService viewService,
                      IPluginVersion pluginVersion,
                      IAssemblyInfoProvider assemblyInfoProvider,
                      IMenuRegistry menuRegistry,
                      IExportPersistenceService exportPersistenceService,
                      ILicenceService licenceService,
                      IKeyHandlingServiceFactory keyHandlingServiceFactory)
            : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            this.logger = logger;
            this.menuRegistry = menuRegistry;
            this.exportPersistenceService = exportPersistenceService;
            this.viewService = viewService;
            this.keyHandlingServiceFactory = keyHandlingServiceFactory;
        }

        public override void Initialise()
        {
            // Called before any registration here, so whatever the base class sets up already
            // exists when the menu, keys and views are registered.
            base.Initialise();

            logger.Debug(PluginInitialiseDebug);

            menuRegistry.Register<ShowDataExportManagerCommand>(Identifier, "Ctrl + E", 290,
                                                                Resources.MenuItemTools, Resources.MenuItemExportData);

            // The handler receives the sender and key info but ignores both, and opening the
            // window is its only action.
            keyHandlingServiceFactory.Create(PluginGuid).RegisterKeyInputHandler(InputCommandId.OpenExportManager, OpenExportManager, false);

            viewService.Register<ExportDataView, ExportDataViewModel>(Resources.ExportDataWindow);
            // The window key registered here must match the one OpenExportManager opens, or the
            // key handler would name an unregistered window.
            viewService.Register<ExportManagerView, ExportManagerViewModel>(Resources.ExportManagerWindow);
            // Loading comes after the views are registered, so the view service already knows both
            // windows when the stored data arrives.
            exportPersistenceService.Load();
        }

        private void OpenExportManager(object sender, KeyInputInfo keyInputInfo)
        {
            viewService.OpenOrActivateWindow(Resources.ExportManagerWindow);
        }
    }
}
