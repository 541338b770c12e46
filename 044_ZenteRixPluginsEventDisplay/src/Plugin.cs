/*
 * Defines the Event Display plugin and the Autofac module that wires it up. Load registers the
 * plugin only under IAtlasDisplayPlugin and registers the view and view model as plain types. It
 * registers the properties view model through RegisterSingleInstance, then registers every type in
 * this assembly that implements IKeyInputCommandInfo. When Initialise is called, the plugin first
 * runs the licensed base initialisation. It then uses the registries from its constructor to
 * register the view and view-model pair, a menu entry, a toolbar entry and the display properties
 * view model.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Autofac;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Plugins.EventDisplay.Properties;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.EventDisplay.ViewModel;

namespace ZenteRix.Plugins.EventDisplay
{
    /// <summary>
    /// The Event Display plugin
    /// </summary>
    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
    {
        private const string PluginInitialiseDebug = "Initialising new Event Display";
        private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.EventDisplay;component/Resources/Images/MetroDark/EventDisplay16x16.png";

        /// <summary>
        /// Passed unchanged to the licensed base constructor together with the version, assembly
        /// info and licence services.
        /// </summary>
        private const string PluginLicenceOption = "Event";

        private readonly IDisplayRegistry displayRegistry;
        private readonly ILogger logger;
        private readonly IViewRegistry viewRegistry;

        public Plugin(ILogger logger, IPluginVersion pluginVersion, IDisplayRegistry displayRegistry, IViewRegistry viewRegistry,
            IAssemblyInfoProvider assemblyInfoProvider, ILicenceService licenceService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            this.logger = logger;
            this.displayRegistry = displayRegistry;
            this.viewRegistry = viewRegistry;
        }

        #region Public Methods

        public override void Initialise()
        {
            // The base initialisation runs before any entry is added to the display or view
            // registries.
            base.Initialise();

            this.logger.Debug(PluginInitialiseDebug);

            // Name keys the view and view-model pair and is reused as the key for the menu and
            // toolbar entries. DisplayName fills both text arguments of those two calls.
            this.displayRegistry.Register<View.EventDisplayView, EventDisplayViewModel>(Name);
            this.displayRegistry.RegisterMenu(this.Name, this.DisplayName, this.DisplayName, PluginIconPath);
            this.displayRegistry.RegisterToolbar(this.Name, this.DisplayName, this.DisplayName, PluginIconPath, true);

            //Register display properties
            viewRegistry.RegisterDisplayPropertiesViewModel<EventDisplayPropertiesViewModel>(Properties.Resources.DisplayPropertiesViewName);
        }

        #endregion
    }

    /// <summary>
    /// Autofac module for the plugin module.
    /// </summary>
    [Export(typeof(IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Resolving the concrete Plugin type is not possible; it is reachable only through the
            // display plugin interface.
            builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();
            builder.RegisterType<View.EventDisplayView>();
            builder.RegisterType<EventDisplayViewModel>();
            builder.RegisterSingleInstance<EventDisplayPropertiesViewModel>();

            RegisterKeyHandlingCommands(builder);
        }

        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // GetTypes returns every type in the assembly, whatever its visibility, and each one
            // implementing the interface is registered under it. A new key command class is
            // therefore picked up without editing this module.
            builder.RegisterTypes(GetType().Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray()).As<IKeyInputCommandInfo>();
        }
    }

}
