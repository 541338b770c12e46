/*
 * Registers the load map plugin's types with the Autofac container, exported through MEF as an
 * IModule so it can be discovered. The plugin, scene, display view and view model, parameter
 * properties view model and data controller types use Autofac's default of a new instance per
 * resolution. The display-options managers, display-set services, and selected-parameter presenter
 * view and view model are single instances shared by every consumer. The display properties view
 * model goes through a RegisterSingleInstance helper. Finally, each type in this assembly
 * implementing IKeyInputCommandInfo is registered against that interface.
 */
using System.ComponentModel.Composition;
using System.Linq;

using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.LoadmapDisplay.Interfaces;
using ZenteRix.Plugins.LoadmapDisplay.Loadmap;
using ZenteRix.Plugins.Controls;
using ZenteRix.Plugins.Controls.Interfaces;
using ZenteRix.Plugins.DisplaySetHelper;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
using ZenteRix.Plugins.DisplaySetHelper.Data;
using ZenteRix.Plugins.DisplaySetHelper.Views;
using ZenteRix.Plugins.DisplaySetHelper.ParameterBrowser;
using Autofac;
using Autofac.Core;

namespace ZenteRix.Plugins.LoadmapDisplay
{
    /// <summary>
    /// Atlas Autofac module to register plugin types for dependency injection.
    /// </summary>
    [Export(typeof(IModule))]
    public sealed class PluginModule
        : Module
    {
        #region IModule Methods

        /// <summary>
        /// Registers types for use with Autofac's dependency injection.
        /// </summary>
        /// <param name="builder">An instance of <see cref="ContainerBuilder"/>.</param>
        protected override void Load(ContainerBuilder builder)
        {
            // Plugin is exposed only as IAtlasDisplayPlugin, so it cannot be resolved by its
            // concrete type.
            builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();
            builder.RegisterType<LoadmapScene>().As<ILoadmapScene>();
            builder.RegisterType<Loadmap.LoadmapDisplayView>();
            builder.RegisterType<LoadmapDisplayViewModel>();
            builder.RegisterType<DataController>().As<IDataController>();
            builder.RegisterType<DataControllerFactory>().As<IDataControllerFactory>();
            builder.RegisterSingleInstance<LoadmapDisplayPropertiesViewModel>();
            builder.RegisterType<LoadmapParameterPropertiesViewModel>();
            // Being single instances means the Initialise calls in Plugin's signal handler reach
            // the same managers that each display later resolves.
            builder.RegisterType<DisplayOptionsToolbarManager>().As<IDisplayOptionsToolbarManager>().SingleInstance();
            builder.RegisterType<DisplayOptionsMenuManager>().As<IDisplayOptionsMenuManager>().SingleInstance();
            builder.RegisterType<DataSetControllerFactory>().As<IDataSetControllerFactory>().SingleInstance();           
            builder.RegisterType<DisplaySetManager>().As<IDisplaySetManager>().SingleInstance();
            builder.RegisterType<DisplaySetFactory>().As<IDisplaySetFactory>().SingleInstance();
            builder.RegisterType<DisplaySetProviderFactory>().As<IDisplaySetProviderFactory>().SingleInstance();
            builder.RegisterType<DisplaySetViewModelFactory>().As<IDisplaySetViewModelFactory>().SingleInstance();
            // Plugin passes these two interface types to the selected-parameter presenter
            // registry, which resolves this one shared view and view model pair.
            builder.RegisterType<DisplaySetSelectedParameterPresenterView>().As<IDisplaySetSelectedParameterPresenterView>().SingleInstance();
            builder.RegisterType<DisplaySetSelectedParameterPresenterViewModel>().As<IDisplaySetSelectedParameterPresenterViewModel>().SingleInstance();

            RegisterKeyHandlingCommands(builder);
        }

        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // Find the key handling commands
            var commandAssemblyTypes = typeof(PluginModule).Assembly.GetTypes();

            // GetInterfaces matches types that implement IKeyInputCommandInfo directly or through
            // a base class; each match is exposed only as that interface, so consumers receive
            // them together, for example as IEnumerable<IKeyInputCommandInfo>, and GetTypes throws
            // ReflectionTypeLoadException if any type fails to load.
            builder.RegisterTypes(commandAssemblyTypes
                .Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo)))
                .ToArray())
                .As<IKeyInputCommandInfo>();
        }
        #endregion
    }
}
