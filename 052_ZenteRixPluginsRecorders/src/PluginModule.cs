/*
 * Sets up Autofac registrations for the plugin, its decode DLL path service and its configuration
 * views and view models. The module is exported through MEF as IModule.
 */
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Plugins;
using ZenteRix.Plugins.Recorders.Configuration;
using ZenteRix.Plugins.Recorders.EthernetTelemetry;
using ZenteRix.Plugins.Recorders.Interfaces;
using System.ComponentModel.Composition;

namespace ZenteRix.Plugins.Recorders
{
    [Export(typeof(IModule))]
    internal sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // A single instance means that Plugin and the configuration views share one decode DLL
            // paths service and its defaults.
            builder.RegisterSingleInstance<DecodeDllPathsConfigurationService, IDecodeDllPathsConfigurationService>();

            builder.RegisterType<Plugin, IAtlasRecorderPlugin>();

            builder.RegisterType<SqlRaceListenerConfigurationView, ISqlRaceListenerConfigurationView>();
            // The listener view is created per resolve, but every view shares one view model and
            // therefore its state.
            builder.RegisterSingleInstance<SqlRaceListenerConfigurationViewModel, ISqlRaceListenerConfigurationViewModel>();

            builder.RegisterType<UnitDefinitionConfigurationViewModel>().As<IUnitDefinitionConfigurationViewModel>().SingleInstance();
            builder.RegisterType<UnitDefinitionConfigurationWindow>().As<IUnitDefinitionConfigurationWindow>().SingleInstance();
        }
    }
}
