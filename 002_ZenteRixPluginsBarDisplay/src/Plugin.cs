using ZenteRix.Api;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.BarDisplay.ParameterProperties;
using ZenteRix.Plugins.BarDisplay.Properties;
using ZenteRix.Plugins.BarDisplay.ViewModels;
using ZenteRix.Plugins.BarDisplay.Views;

namespace ZenteRix.Plugins.BarDisplay
{
    /// <summary>
    /// Display plugin gated by the "Bar" licence option, which is passed to the base class.
    /// </summary>
    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
    {
        private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.BarDisplay;component/Resources/Images/MetroDark/BarDisplay16x16.png";
        private const string PluginLicenceOption = "Bar";

        private readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;
        private readonly IDisplayRegistry displayRegistry;
        private readonly IViewService viewService;

        public Plugin(IDisplayRegistry displayRegistry, ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry,
            IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, IViewService viewService, ILicenceService licenceService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            this.displayRegistry = displayRegistry;
            this.viewService = viewService;
            this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
        }

        public override void Initialise()
        {
            // The base initialisation runs first, so Name and DisplayName are available before the
            // registrations below use them.
            base.Initialise();

            // The display, its menu and toolbar entries, and both property panels are all keyed by
            // Name, so they must share the same Name.
            displayRegistry.Register<BarDisplayView, BarDisplayViewModel>(Name);
            // Each parameter's gauge is resolved by this key, so the string must match the key
            // used where gauges are requested.
            viewService.Register<BarDisplayGaugeView, ParameterViewModel>("BarDisplayGaugeView");

            displayRegistry.RegisterMenu(Name, DisplayName, Resources.PluginDescription,
                 PluginIconPath);

            displayRegistry.RegisterToolbar(Name, DisplayName, Resources.PluginDescription,
                 PluginIconPath, true);

            displayRegistry.RegisterDisplayProperties<BarDisplayPropertiesViewModel>(Name);
            displayRegistry.RegisterParameterProperties<BarDisplayParameterPropertiesViewModel>(Name);

            // Selected parameters use the platform's default presenter view and view model rather
            // than one from this plugin.
            selectedParameterPresenterRegistry.Register(Name, typeof(IDefaultSelectedParameterPresenterView), typeof(IDefaultSelectedParameterPresenterViewModel), true);
        }
    }
}
