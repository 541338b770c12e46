/*
 * Autofac module, exported through MEF as an IModule, that wires this plugin's types into the
 * container. Load registers the plugin under its display-plugin interface, the shared services and
 * view models as single instances, and the data service through the host's monitor-instance
 * helper. It also registers the display view and its view models without a single-instance
 * lifetime, and the simulator factory as its static instance. Key-handling commands are found by
 * reflection over this assembly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Autofac;
using Autofac.Core;
using CDSimClient.Interop;
using CDSimClient.Interop.Interfaces;
using CDSimClient.Interop.Pcu;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.PCUDash.Interfaces;
using ZenteRix.Plugins.PCUDash.Services;
using ZenteRix.Plugins.PCUDash.ViewModels;
using ZenteRix.Plugins.PCUDash.Views;
using ContainerBuilderExtensions = ZenteRix.Api.Core.Autofac.ContainerBuilderExtensions;

namespace ZenteRix.Plugins.PCUDash
{
    [System.ComponentModel.Composition.Export(typeof(IModule))]
    [ExcludeFromCodeCoverage]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin, IAtlasDisplayPlugin>();

            builder.RegisterSingleInstance<PcuDashSelectedParameterPresenterView>();
            builder.RegisterSingleInstance<PcuDashSelectedParameterPresenterViewModel>();
            builder.RegisterSingleInstance<PcuDashGraphicsInteractionFactory, IPcuDashGraphicsInteractionFactory>();
            // Lifetime is chosen by the host's RegisterMonitorInstance extension rather than by
            // SingleInstance.
            builder.RegisterMonitorInstance<PcuDashDataService, IPcuDashDataService>();

            builder.RegisterSingleInstance<PcuDashConfigurationService, IPcuDashConfigurationService>();
            builder.RegisterSingleInstance<PcuDashInfoSerializer, IPcuDashInfoSerializer>();
            builder.RegisterSingleInstance<PcuDashInfoPersistenceService, IPcuDashInfoPersistenceService>();

            RegisterKeyHandlingCommands(builder);
            
            // No lifetime is set on these plain Autofac registrations, so each resolve creates a
            // new instance and every open display gets its own view and view model.
            builder.RegisterType<PcuDashDisplayView>();
            builder.RegisterType<PcuDashViewModel>();
            builder.RegisterSingleInstance<PcuDashPropertiesViewModel>();
            builder.RegisterType<PcuDashParameterPropertiesViewModel>();
            
            // The lambda returns the existing static factory, and SingleInstance means it runs at
            // most once.
            builder.Register(_ => PcuSimulatorFactory.Instance)
                .As<IPcuSimulatorFactory>().SingleInstance();
        }

        /// <summary>
        /// Every type in this assembly that implements IKeyInputCommandInfo is registered under
        /// that interface, so a new command class is picked up without editing this module.
        /// </summary>
        private static void RegisterKeyHandlingCommands(ContainerBuilder builder) => 
            builder.RegisterTypes(typeof(PluginModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray()).As<IKeyInputCommandInfo>();
    }
}
