namespace ZenteRix.Plugins.WebBrowser
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Autofac;
    using Autofac.Core;
    using ZenteRix.Api.Core.Autofac;
    using ZenteRix.Api.Presentation.Input;
    using ZenteRix.Api.Presentation.Plugins;
    using ZenteRix.Plugins.WebBrowser.View;
    using ZenteRix.Plugins.WebBrowser.ViewModel;

    /// <summary>
    /// Exported through MEF so the host can discover this Autofac module and load the registrations
    /// below.
    /// </summary>
    [Export(typeof(IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Register the plugin class and export it as an IAtlasDisplayPlugin.
            builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();

            // Register the WebBrowser View and ViewModel to allow Autofac to inject their dependencies.
            builder.RegisterType<WebBrowserView>();
            // View and view model are registered without a lifetime, so each display opened gets
            // its own pair.
            builder.RegisterType<WebBrowserViewModel>();

            // Register the view model associated with the properties view.
            builder.RegisterSingleInstance<WebBrowserDisplayDisplayPropertiesViewModel>();

            // Register any key handling commands in the assembly that use the [KeyHandling] attribute.
            RegisterKeyHandlingCommands(builder);
        }

        /// <summary>
        /// Scans this assembly for every type implementing IKeyInputCommandInfo and registers them
        /// all under that interface; a new command class is picked up without being listed here.
        /// </summary>
        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // GetTypes throws if any type in the assembly cannot be loaded, which would abort the
            // whole module load.
            IEnumerable<Type> types = typeof(PluginModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo)));
            builder.RegisterTypes(types.ToArray()).As<IKeyInputCommandInfo>();
        }
    }
}
