/*
 * Autofac module, exported through MEF as an IModule. DistanceModeMapping uses the default
 * per-dependency lifetime, so each resolve builds a new mapping with its own view and view model.
 * The plugin and all three factories are single shared instances.
 */
using System.ComponentModel.Composition;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Plugins;

namespace ZenteRix.Plugins.DistanceModeMapping;

[Export(typeof(IModule))]
public sealed class PluginModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<DistanceModeMapping>();
        builder.RegisterType<Plugin>().As<IAtlasXAxisMappingPlugin>().SingleInstance();
        builder.RegisterType<ConfigurationViewFactory>().As<IConfigurationViewFactory>().SingleInstance();
        builder.RegisterType<ConfigurationViewModelFactory>().As<IConfigurationViewModelFactory>().SingleInstance();
        builder.RegisterType<DistanceModeAxisFactory>().As<IDistanceModeAxisFactory>().SingleInstance();
    }
}
