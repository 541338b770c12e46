/*
 * Autofac module exported through MEF as an IModule. The plugin gets a new instance per
 * resolution, while the view model and window are singletons, so every Show reuses one window. The
 * window hides instead of closing, which keeps that shared instance usable.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Autofac;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.ParameterBrowser.Interfaces;
using ZenteRix.Plugins.ParameterBrowser.ViewModels;
using ZenteRix.Plugins.ParameterBrowser.Views;

namespace ZenteRix.Plugins.ParameterBrowser
{
    [Export(typeof(global::Autofac.Core.IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>()
                   .As<IAtlasParameterBrowserPlugin>();
            
            builder.RegisterType<ParameterBrowserViewModel>()
                   .As<IParameterBrowserViewModel>().SingleInstance();

            builder.RegisterType<ParameterBrowserWindow>()
                   .As<IParameterBrowserWindow>().SingleInstance();

            // Picks up by reflection every type in this assembly that implements
            // IKeyInputCommandInfo, so new command info classes need no change here.
            builder.RegisterTypes(typeof(PluginModule).Assembly.GetTypes()
                                                      .Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo)))
                                                      .ToArray())
                   .As<IKeyInputCommandInfo>();
        }
    }
}
