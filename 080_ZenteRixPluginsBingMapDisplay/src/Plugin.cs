using System;
using System.ComponentModel.Composition;
using System.Linq;

using Autofac;

using ZenteRix.Api;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.BingMapDisplay.Properties;
using ZenteRix.Plugins.BingMapDisplay.View;
using ZenteRix.Plugins.BingMapDisplay.ViewModel;

namespace ZenteRix.Plugins.BingMapDisplay
{
    /// <summary>
    /// Not exported through MEF itself; PluginModule registers it with Autofac, which supplies the
    /// constructor arguments below.
    /// </summary>
    internal sealed class Plugin : AtlasPluginBase, IAtlasDisplayPlugin
    {
        /// <summary>
        /// Plugin GUID
        /// </summary>
        private static readonly Guid PluginGuid = new Guid("A028FB18-1D33-441E-BB86-E87BE58C0BED");

        /// <summary>
        /// Plugin Name
        /// </summary>
        private const string PluginName = "BingMapDisplay";

        /// <summary>
        /// Plugin description
        /// </summary>
        private const string PluginDescription = "Bing Map Display";

        /// <summary>
        /// Deferred plugin initialization message
        /// </summary>
        private const string PluginInitialiseDebug = "Initialising new Bing Map Display";

        /// <summary>
        /// Plugin display icon path
        /// </summary>
        private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.BingMapDisplay;" + "component/Resources/Images/" + "MetroDark/MapDisplay16x16.png";

        /// <summary>
        /// Display registry
        /// </summary>
        private readonly IDisplayRegistry displayRegistry;

        /// <summary>
        /// Logger
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Registry of views / plugins
        /// </summary>
        private readonly IViewRegistry viewRegistry;

        /// <summary>
        /// Deferred plugin constructor
        /// </summary>
        /// <param name="logger">Logger</param>
        /// <param name="displayRegistry">Display registry</param>
        /// <param name="viewRegistry">View registry</param>
        /// <param name="pluginVersion">Plugin version</param>
        /// <param name="assemblyInfoProvider">Assembly info provider</param>
        public Plugin(
            ILogger logger,
            IDisplayRegistry displayRegistry,
            IViewRegistry viewRegistry,
            IPluginVersion pluginVersion,
            IAssemblyInfoProvider assemblyInfoProvider) : base(pluginVersion, assemblyInfoProvider)
        {
            this.logger = logger;
            this.displayRegistry = displayRegistry;
            this.viewRegistry = viewRegistry;
        }

        /// <summary>
        /// Display name
        /// </summary>
        /// <remarks>For Atlas internal purposes only</remarks>
        public override string DisplayName { get; protected set; }

        /// <summary>
        /// Plugin identifier
        /// </summary>
        /// <remarks>For Atlas internal purposes only</remarks>
        public override Guid Identifier => PluginGuid;

        /// <summary>
        /// Plugin name
        /// </summary>
        /// <remarks>For Atlas internal purposes only</remarks>
        public override string Name { get; protected set; }

        /// <summary>
        /// Initialize plugin, including view registration
        /// </summary>
        public override void Initialise()
        {
            this.logger.Debug(PluginInitialiseDebug);

            // Name and DisplayName are only set here, not in the constructor, so they stay null
            // until the workbench calls Initialise; the registrations below read this.Name and
            // must come after it.
            this.Name = PluginName;
            this.DisplayName = PluginDescription;

            // The display is registered under this.Name, and the menu and toolbar entries refer to
            // it by the same key, so the view and view model pair must be registered first and all
            // three must use one name.
            this.displayRegistry.Register<BingMapDisplayView, BingMapDisplayViewModel>(this.Name);
            this.displayRegistry.RegisterMenu(this.Name, PluginDescription, PluginDescription, PluginIconPath);
            this.displayRegistry.RegisterToolbar(this.Name, PluginDescription, PluginDescription, PluginIconPath, true);

            // The properties view model is a single instance in the container, so this one
            // registration serves every open map display.
            this.viewRegistry.RegisterDisplayPropertiesViewModel<BingMapDisplayPropertiesViewModel>(Resources.DisplayPropertiesViewName);
        }
    }

    /// <summary>
    /// MEF discovers this module through the Autofac IModule export, and the module then wires the
    /// plugin into the container.
    /// </summary>
    [Export(typeof(Autofac.Core.IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();
            builder.RegisterType<BingMapDisplayView>();
            builder.RegisterType<BingMapDisplayViewModel>();
            // One shared properties view model for all displays; it reads and writes whichever
            // display view model is current through DisplayViewModel.
            builder.RegisterSingleInstance<BingMapDisplayPropertiesViewModel>();
            this.RegisterKeyHandlingCommands(builder);
        }

        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // Every type in this assembly that implements IKeyInputCommandInfo is registered
            // automatically, so a new key command only needs to implement the interface.
            builder.RegisterTypes(
                    typeof(PluginModule).Assembly.GetTypes()
                        .Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray())
                .As<IKeyInputCommandInfo>();
        }
    }
}
