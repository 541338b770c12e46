/*
 * Registers the numeric display with the host. The constructor hands the licence option to the
 * licenced base class. Initialise then records the display's view and view model, its menu and
 * toolbar entries, its display and parameter property view models, and the presenter used for
 * selected parameters. The display, menu, toolbar and presenter registrations are keyed by the
 * inherited Name.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.NumericDisplay.ParameterProperties;
using ZenteRix.Plugins.NumericDisplay.Properties;
using ZenteRix.Plugins.NumericDisplay.ViewModel;
using ZenteRix.Plugins.NumericDisplay.View;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.NumericDisplay
{
    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
    {
        /// <summary>
        /// Pack URI of the 16x16 icon shown on both the menu entry and the toolbar button.
        /// </summary>
        const string PluginIconPath = @"pack://application:,,,/ZenteRix.Plugins.NumericDisplay;component/Resources/Images/MetroDark/NumericDisplay16x16.png";

        const string PluginInitialiseDebug = "Initialising new Numeric Display";
        /// <summary>
        /// Licence option passed to the licenced base class together with the version, assembly
        /// info and licence service.
        /// </summary>
        const string PluginLicenceOption = "Numeric";

        private readonly IDisplayRegistry displayRegistry;
        private readonly ILogger logger;
        private readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;
        private readonly IViewRegistry viewRegistry;

        public Plugin(ILogger logger, IDisplayRegistry displayRegistry, IViewRegistry viewRegistry, IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry, ILicenceService licenceService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            this.logger = logger;
            this.displayRegistry = displayRegistry;
            this.viewRegistry = viewRegistry;
            this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
        }

        public override void Initialise()
        {
            // The base setup runs before the registrations below, which read the inherited Name
            // and DisplayName.
            base.Initialise();

            logger.Debug(PluginInitialiseDebug);

            displayRegistry.Register<NumericDisplayView, NumericDisplayViewModel>(Name);
            displayRegistry.RegisterMenu(Name, DisplayName, DisplayName, PluginIconPath);
            displayRegistry.RegisterToolbar(Name, DisplayName, DisplayName, PluginIconPath, true);

            viewRegistry.RegisterDisplayPropertiesViewModel<NumericDisplayPropertiesViewModel>(Resources.DisplayPropertiesViewName);
            viewRegistry.RegisterParameterPropertiesViewModel<NumericDisplayParameterPropertiesViewModel>(Resources.ParameterPropertiesViewName);

            // Uses the platform's default selected-parameter presenter view and view model instead
            // of types defined in this plugin.
            selectedParameterPresenterRegistry.Register(Name, typeof(IDefaultSelectedParameterPresenterView), typeof(IDefaultSelectedParameterPresenterViewModel), true);
        }
    }
}
