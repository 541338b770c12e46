/*
 * Registers the plugin and its view models with Autofac, and the Export attribute lets MEF
 * discover the module so the host can load it.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Plugins;
using ZenteRix.Plugins.GoTo.ViewModels;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;
using ZenteRix.Plugins.GoTo.Interfaces;
using ZenteRix.Plugins.GoTo.Views;

namespace ZenteRix.Plugins.GoTo
{
    [Export(typeof(IModule))]
    [ExcludeFromCodeCoverage]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin, IAtlasPlugin>();

            // No lifetime is set, so under Autofac's default each consumer gets its own component
            // instance rather than a shared one.
            builder.RegisterType<GotoLapMarkersComponentViewModel>().As<IGotoLapMarkersComponentViewModel>();
            builder.RegisterType<GotoCustomMarkersComponentViewModel>().As<IGotoCustomMarkersComponentViewModel>();

            // As single instances, the window and page view models, and any state they hold, live
            // as long as the container and persist across repeated openings of the window.
            builder.RegisterType<GoToWindowViewModel>().As<IGoToWindowViewModel>().SingleInstance();
            builder.RegisterType<GoToCustomMarkersViewModel>().As<IGoToCustomMarkersViewModel>().SingleInstance();
            builder.RegisterType<GoToLapMarkersViewModel>().As<IGoToLapMarkersViewModel>().SingleInstance();
            builder.RegisterType<GoToExactSettingsViewModel>().As<IGoToExactSettingViewModel>().SingleInstance();
        }
    }
}
