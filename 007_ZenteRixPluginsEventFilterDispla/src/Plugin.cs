/*
 * Registers the event filter plugin's types with Autofac and defines the plugin that opens the
 * event filter window. The module is exported so the host can find it. It registers the plugin,
 * the view and window, the two view model types and every key-input command class in the assembly.
 * Initialise maps the "EventFilterWindow" view name to the window type and its view model type.
 * Show creates that view through the view factory, so Initialise has to run before Show.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using Autofac;
using System.ComponentModel.Composition;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Api.Presentation.Input;
using System.Linq;
using ZenteRix.Plugins.EventFilterDisplay.Interfaces;
using ZenteRix.Plugins.EventFilterDisplay.Properties;

namespace ZenteRix.Plugins.EventFilterDisplay
{
    /// <summary>
    /// Exported under Autofac's IModule contract so a host that composes exports of that type can
    /// load this module.
    /// </summary>
    [Export(typeof(Autofac.Core.IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasEventFilterPlugin>();
            builder.RegisterType<View.EventFilterView>();
            // SingleInstance means every consumer shares one display view model, so the window's
            // layout and filter state outlive each show and hide.
            builder.RegisterType<ViewModel.EventFilterDisplayViewModel>().As<IEventFilterDisplayViewModel>().SingleInstance();
            // A single window instance is reused. This works because the window hides itself
            // instead of closing.
            builder.RegisterType<View.EventFilterWindow>().As<IEventFilterWindow>().SingleInstance();
            // Left at Autofac's default lifetime, so each resolve, including each call of an
            // injected Func factory, yields a new instance.
            builder.RegisterType<ViewModel.EventFilterViewModel>().As<IEventFilterViewModel>();

            this.RegisterKeyHandlingCommands(builder);
        }
        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // Reflects over every type in this assembly and registers each one that implements
            // IKeyInputCommandInfo under that interface, so a new command class is picked up
            // without an explicit registration here.
            builder.RegisterTypes(this.GetType().Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo)))
                .ToArray()).As<IKeyInputCommandInfo>();
        }
    }

    internal sealed class Plugin : AtlasPluginBase, IAtlasEventFilterPlugin
    {
        private const string PluginName = "EventFilterDisplay";
        private static readonly Guid PluginGuid = new("E2FC4CD9-9BA8-4B4E-96D4-22920828475F");
        private const string PluginDescription = "Event Filter Display";
        private const string PluginInitialiseDebug = "Initialising new Event Filter Display";
        private const string PluginIconPath = @"pack://application:,,,/ZenteRix.Plugins.EventDisplay;component/Resources/Images/MetroDark/EventDisplay16x16.png";
        private readonly ILogger logger;
        private readonly IToolbarRegistry toolbarRegistry;
        private readonly IViewFactory viewFactory;
        private readonly IViewRegistry viewRegistry;

        public Plugin(ILogger logger, IPluginVersion pluginVersion, IToolbarRegistry toolbarRegistry,
            IViewRegistry viewRegistry, IAssemblyInfoProvider assemblyInfoProvider, IViewFactory viewFactory) :
            base(pluginVersion, assemblyInfoProvider)
        {
            this.logger = logger;
            this.toolbarRegistry = toolbarRegistry;
            this.viewRegistry = viewRegistry;
            this.viewFactory = viewFactory;
        }

        public override string DisplayName { get; protected set; }
        public override Guid Identifier => PluginGuid;

        public override string Name { get; protected set; }

        /// <summary>
        /// Resolves the window through the view factory by the name registered in Initialise. If
        /// the factory returns null, it logs an error and shows nothing.
        /// </summary>
        public void Show()
        {
            var eventFilterWindow = this.viewFactory.CreateView<IEventFilterWindow>("EventFilterWindow", null);
            if (eventFilterWindow is null)
            {
                this.logger.Error("Failed to create view for the Event Filter.");
                return;
            }
            // The host window is set before Show, so the window is parented when it first appears.
            this.viewRegistry.SetHostWindowOn(eventFilterWindow);
            eventFilterWindow.Show();
            eventFilterWindow.Activate();
        }

        /// <summary>
        /// Sets the names reported to the host and registers the view mapping that Show depends on.
        /// </summary>
        public override void Initialise()
        {
            this.logger.Debug(PluginInitialiseDebug);
            this.Name = PluginName;
            this.DisplayName = PluginDescription;
            this.viewRegistry.RegisterView("EventFilterWindow", typeof(IEventFilterWindow), typeof(IEventFilterDisplayViewModel));
        }
    }
}
