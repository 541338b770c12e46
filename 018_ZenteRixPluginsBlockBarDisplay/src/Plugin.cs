/*
 * Wires the block bar display into the host application. The constructor only stores the logger
 * and registries and passes the version, assembly information, licence service and a licence
 * option name to the base class. Initialise then registers the view and view model pair, menu and
 * toolbar entries, two properties view models and a selected-parameter presenter, keyed by the
 * plugin's Name.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.BlockBarDisplay.Properties;
using ZenteRix.Plugins.BlockBarDisplay.ViewModels;
using ZenteRix.Plugins.BlockBarDisplay.Views;

namespace ZenteRix.Plugins.BlockBarDisplay
{
    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
    {
        private const string PluginInitialiseDebug = "Initialising new Block Bar Display";
        private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.BlockBarDisplay;component/Resources/Images/MetroDark/BlockBarDisplay16x16.png";
        /// <summary>
        /// Handed to the base constructor as the licence option for this plugin.
        /// </summary>
        private const string PluginLicenceOption = "Block Bar";

        private readonly IDisplayRegistry displayRegistry;
        private readonly ILogger logger;
        private readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;
        private readonly IViewRegistry viewRegistry;

        public Plugin(ILogger logger, IDisplayRegistry displayRegistry, IViewRegistry viewRegistry,
            IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider,
            ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry, ILicenceService licenceService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
#pragma warning disable S4586 // Non-nullable fields should not be "null"
            this.logger = logger;
            this.displayRegistry = displayRegistry;
            this.viewRegistry = viewRegistry;
#pragma warning restore S4586 // Non-nullable fields should not be "null"
            this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
        }

        public override void Initialise()
        {
            // The base initialisation runs before any registration is made.
            base.Initialise();

            logger.Debug(PluginInitialiseDebug);

            // Register with display registry
            displayRegistry.Register<BlockBarDisplayView, BlockBarDisplayViewModel>(Name);
            displayRegistry.RegisterMenu(Name, DisplayName, DisplayName, PluginIconPath);
            displayRegistry.RegisterToolbar(Name, DisplayName, DisplayName, PluginIconPath, true);
            // The display and parameter properties view models are registered under names read
            // from resources.
            viewRegistry.RegisterDisplayPropertiesViewModel<BlockBarDisplayPropertiesViewModel>(Resources.DisplayPropertiesViewName);
            viewRegistry.RegisterParameterPropertiesViewModel<BlockBarDisplayParameterPropertiesViewModel>(Resources.ParameterPropertiesViewName);

            // The presenter is registered with the default selected-parameter view and view model
            // interfaces, not with types from this plugin.
            selectedParameterPresenterRegistry.Register(Name, typeof(IDefaultSelectedParameterPresenterView),
                typeof(IDefaultSelectedParameterPresenterViewModel), true);
        }
    }
}
