/*
 * Registers the bit display with the host when the plugin is initialised. The constructor only
 * stores the injected services and passes version, assembly info, licence service and the option
 * "Bit" to the base class. Initialise runs the base initialisation, then registers the display
 * view and view model, its menu and toolbar entries, the display and parameter property view
 * models, the options view, key handlers and the configuration page.
 */
using ZenteRix.Api.Plugins;

namespace ZenteRix.Plugins.BitDisplay
{
    using System.ComponentModel.Composition;
    using Autofac;
    using ZenteRix.Api;
    using ZenteRix.Api.Core.Autofac;
    using ZenteRix.Api.Presentation.Displays;
    using ZenteRix.Api.Presentation.Input;
    using ZenteRix.Api.Presentation.Plugins;
    using ZenteRix.Api.Presentation.Views;
    using ZenteRix.Plugins.BitDisplay.Interfaces;
    using ZenteRix.Plugins.BitDisplay.Properties;
    using ZenteRix.Plugins.BitDisplay.Services;
    using ZenteRix.Plugins.BitDisplay.Views;
    using ZenteRix.Plugins.BitDisplay.ViewModels;

    /// <summary>
    /// Class to represent the Bit display plugin.
    /// </summary>
    internal sealed class Plugin
        : AtlasLicencedPluginBase, IAtlasDisplayPlugin
    {
        #region Constructor

        private readonly IBitConfigurationService bitConfigurationService;
        private readonly IConfigurationViewRegister configurationViewRegister;
        private readonly IDisplayRegistry displayRegistry;
        private readonly IKeyActionService keyActionService;
        private readonly IViewService viewService;

        /// <summary>
        /// Pack URI to a 16x16 image built into this assembly; the menu and toolbar entries share
        /// it.
        /// </summary>
        private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.BitDisplay;component/Resources/Images/MetroDark/BitDisplay16x16.png";
        /// <summary>
        /// Licence option name handed to the base class constructor.
        /// </summary>
        private const string PluginLicenceOption = "Bit";

        public Plugin(
            IDisplayRegistry displayRegistry,
            IViewService viewService, 
            IKeyActionService keyActionService,
            IPluginVersion pluginVersion,
            IAssemblyInfoProvider assemblyInfoProvider,
            IConfigurationViewRegister configurationViewRegister,
            IBitConfigurationService bitConfigurationService,
            ILicenceService licenceService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            this.displayRegistry = displayRegistry;
            this.viewService = viewService;
            this.keyActionService = keyActionService;
            this.configurationViewRegister = configurationViewRegister;
            this.bitConfigurationService = bitConfigurationService;
        }

        #endregion

        /// <summary>
        /// Every registration below is keyed by this plugin's Name, so the menu, toolbar and
        /// property entries all refer to the same display.
        /// </summary>
        public override void Initialise()
        {
            // Base initialisation runs before any registration, ahead of the calls that use Name
            // and DisplayName.
            base.Initialise();

            // Bit display 

            this.displayRegistry.Register<BitDisplayView, BitDisplayViewModel>(Name);
            // Menu entry reuses the plugin's name, display name, description and icon.
            this.displayRegistry.RegisterMenu(
                this.Name,
                this.DisplayName,
                Resources.PluginDescription,
                PluginIconPath);

            // Toolbar entry carries the same name, text and icon as the menu entry above.
            this.displayRegistry.RegisterToolbar(
                this.Name,
                this.DisplayName,
                Resources.PluginDescription,
                PluginIconPath,
                true);

            // register the Properties Viewmodel
            this.displayRegistry.RegisterDisplayProperties<BitDisplayPropertiesViewModel>(this.Name);

            // register the parameter properties that requires the Template selector property in parameter browser
            this.displayRegistry.RegisterParameterProperties<BitParameterPropertiesViewModel>(this.Name);

            // bit options
            this.viewService.Register<BitOptionsView, BitOptionsViewModel>(Resources.BitOptionView);

            // Both key handlers target BitDisplayViewModel, the view model registered with the
            // display.
            this.keyActionService.RegisterParameterBrowserKeyHandler<BitDisplayViewModel>();
            this.keyActionService.RegisterDisplayPropertiesKeyHandler<BitDisplayViewModel>();

            // Adds the configuration page, titled with the plugin description, whose view model
            // reads and sets the bit configuration file path.
            this.configurationViewRegister.RegisterPlugin<BitDisplayConfigurationView, BitDisplayConfigurationViewModel>(Resources.PluginDescription);
        }
    }
}
