/*
 * Autofac module that wires the surface map plugin and the display set services it uses. It is
 * exported to MEF as an IModule. Load registers the plugin, scene, view, view model and data
 * controller without a lifetime, so each resolve creates a new instance. The display set
 * factories, the manager and the selected parameter presenter pair are single instances.
 */
using Autofac;
using Autofac.Core;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.SurfaceMapDisplay.Views;
using ZenteRix.Plugins.SurfaceMapDisplay.SurfaceMap;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
using ZenteRix.Plugins.DisplaySetHelper.Data;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
using ZenteRix.Plugins.DisplaySetHelper;
using ZenteRix.Plugins.DisplaySetHelper.Views;
using ZenteRix.Plugins.DisplaySetHelper.ParameterBrowser;
using ZenteRix.Api.Presentation.Input;
using IDataController = ZenteRix.Plugins.DisplaySetHelper.Interfaces.IDataController;
using DataController = ZenteRix.Plugins.DisplaySetHelper.DisplaySets.DataController;

namespace ZenteRix.Plugins.SurfaceMapDisplay;

/// <summary>
/// The MEF export under the IModule contract lets a composition catalog discover this module.
/// </summary>
[Export(typeof(IModule))]
public class PluginModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<Plugin, IAtlasDisplayPlugin>();

        builder.RegisterType<SurfaceMapScene>().As<Interfaces.ISurfaceMapScene>();
        builder.RegisterType<SurfaceMapDisplayView>();
        builder.RegisterType<SurfaceMapDisplayViewModel>();
        builder.RegisterType<DataController>().As<IDataController>();

        builder.RegisterType<DataControllerFactory>().As<IDataControllerFactory>();
        // SingleInstance means one shared factory for every resolution from this container.
        builder.RegisterType<DataSetControllerFactory>().As<IDataSetControllerFactory>().SingleInstance();
        builder.RegisterType<DisplaySetManager>().As<IDisplaySetManager>().SingleInstance();
        builder.RegisterType<DisplaySetFactory>().As<IDisplaySetFactory>().SingleInstance();
        builder.RegisterType<DisplaySetProviderFactory>().As<IDisplaySetProviderFactory>().SingleInstance();
        builder.RegisterType<DisplaySetViewModelFactory>().As<IDisplaySetViewModelFactory>().SingleInstance();

        // One presenter view and one view model instance are shared by every display resolved from
        // this container.
        builder.RegisterType<DisplaySetSelectedParameterPresenterView>().As<IDisplaySetSelectedParameterPresenterView>().SingleInstance();
        builder.RegisterType<DisplaySetSelectedParameterPresenterViewModel>().As<IDisplaySetSelectedParameterPresenterViewModel>().SingleInstance();

        builder.RegisterType<SurfaceMapDisplayPropertiesViewModel>();
        builder.RegisterType<SurfaceMapDisplayParameterPropertiesViewModel>();

        // Scans the assembly that defines DisplaySetSelectedParameterPresenterView and registers
        // each type implementing IKeyInputCommandInfo under that interface, so
        // IEnumerable<IKeyInputCommandInfo> resolves all of them.
        builder.RegisterTypes(typeof(DisplaySetSelectedParameterPresenterView).Assembly.GetTypes()
            .Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray())
            .As<IKeyInputCommandInfo>();
    }
}
