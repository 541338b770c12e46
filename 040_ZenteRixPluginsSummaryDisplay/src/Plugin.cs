using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.SummaryDisplay.Configuration;
using ZenteRix.Plugins.SummaryDisplay.ParameterProperties;
using ZenteRix.Plugins.SummaryDisplay.Properties;
using ZenteRix.Plugins.SummaryDisplay.Snapshots.Interfaces;
using ZenteRix.Plugins.SummaryDisplay.View;
using ZenteRix.Plugins.SummaryDisplay.ViewModel;

namespace ZenteRix.Plugins.SummaryDisplay
{
    /// <summary>
    /// The summary display plugin
    /// </summary>
    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
    {
        #region Constants

        private const string PluginInitialiseDebug = "Initialising new Summary Display";

        /// <summary>
        /// Pack URI into this assembly's resources; it breaks if the assembly is renamed or the
        /// image moves.
        /// </summary>
        private const string PluginIconPath =
            "pack://application:,,,/ZenteRix.Plugins.SummaryDisplay;component/Resources/Images/MetroDark/SummaryDisplay16x16.png";

        /// <summary>
        /// Licence option checked by the base class; the plugin is licensed only when this option
        /// is granted.
        /// </summary>
        private const string PluginLicenceOption = "Lap Summary";

        #endregion

        #region Fields

        readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;
        readonly IViewRegistry viewRegistry;
        readonly IDisplayRegistry displayRegistry;
        readonly ILogger logger;
        private readonly IConfigurationViewRegister configurationViewRegister;
        private readonly ISummaryDisplayConfigurationService summaryDisplayConfigurationService;

        #endregion

        /// <summary>Initialises a new instance of the <see cref="Plugin" /> class.</summary>
        /// <param name="logger">Logger instance used for capturing log messages</param>
        /// <param name="pluginVersion">Current plugin version details</param>
        /// <param name="displayRegistry">Lookup for registered display plugins</param>
        /// <param name="viewRegistry">Lookup for registered view models and their views</param>
        /// <param name="selectedParameterPresenterRegistry">Lookup for registered selected parameter presenters</param>
        /// <param name="assemblyInfoProvider">Assembly info provider</param>
        /// <param name="licenceService">Licence service instance used to verify this plugins licence</param>
        /// <param name="configurationViewRegister">Configuration view register</param>
        /// <param name="summaryDisplayConfigurationService">Configuration service for the summary display</param>
        /// <param name="summaryDisplayDataHandlerService">Summary display data handler service</param>
        /// <remarks>Instance of this plugin is created by Autofac IoC container</remarks>
        public Plugin(
            ILogger logger,
            IPluginVersion pluginVersion,
            IDisplayRegistry displayRegistry,
            IViewRegistry viewRegistry,
            ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry,
            IAssemblyInfoProvider assemblyInfoProvider,
            ILicenceService licenceService,
            IConfigurationViewRegister configurationViewRegister,
            ISummaryDisplayConfigurationService summaryDisplayConfigurationService,
            ISummaryDisplayDataHandlerService summaryDisplayDataHandlerService
        ) : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            // The data handler service is injected but not stored; asking for it makes the
            // container create its single instance when the plugin is built.
            this.logger = logger;
            this.displayRegistry = displayRegistry;
            this.viewRegistry = viewRegistry;
            this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
            this.configurationViewRegister = configurationViewRegister;
            this.summaryDisplayConfigurationService = summaryDisplayConfigurationService;
        }

        /// <summary>Initialise this plugin</summary>
        /// <remarks>
        /// Here we register all the required objects with the U.I. like
        /// views and view models.
        /// </remarks>
        public override void Initialise()
        {
            // The base initialisation runs first so the licence and plugin details it sets up are
            // in place before anything is registered.
            base.Initialise();

            // Write to logger to know we are loading
            logger.Debug(PluginInitialiseDebug);

            // Register Display Plugin
            displayRegistry.Register<SummaryDisplayView, SummaryDisplayViewModel>(Name);
            // The same name ties the display, its menu, toolbar entry and selected parameter
            // presenter together, so all registrations must use Name.
            displayRegistry.RegisterMenu(Name, DisplayName, DisplayName, PluginIconPath);
            displayRegistry.RegisterToolbar(Name, DisplayName, DisplayName, PluginIconPath, true);

            // Register display view model for display properties
            viewRegistry.RegisterDisplayPropertiesViewModel<SummaryDisplayPropertiesViewModel>(Resources.DisplayPropertiesViewName);
            // Display and parameter property panels are registered under separate view names, so
            // each panel is looked up independently.
            viewRegistry.RegisterParameterPropertiesViewModel<SummaryDisplayParameterPropertiesViewModel>(Resources.ParameterPropertiesViewName);

            // Initialise the Selected Parameter Presenter
            selectedParameterPresenterRegistry.Register(
                Name,
                typeof (IDefaultSelectedParameterPresenterView),
                typeof(IDefaultSelectedParameterPresenterViewModel),
                true
                );

            // Register to configuration view
            configurationViewRegister.RegisterPlugin<SummaryDisplayConfigurationView, SummaryDisplayConfigurationViewModel>(DisplayName);

            // Initialize the summary display configuration service
            summaryDisplayConfigurationService.Initialise();
        }
    }
}
