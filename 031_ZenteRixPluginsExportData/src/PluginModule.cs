/*
 * Autofac module that is exported through MEF as IModule so the host can find it and add the
 * plugin's registrations to its container. It registers the plugin, the two windows with their
 * view models, and the export services. All of these use Autofac's default of a new instance per
 * resolve, except the configuration collection, which every consumer shares. Key input commands
 * are found by scanning this assembly, so new ones need no entry here.
 */
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.ExportData.Factories;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Service;
using ZenteRix.Plugins.ExportData.Storage;
using ZenteRix.Plugins.ExportData.ViewModels;
using ZenteRix.Plugins.ExportData.Views;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace ZenteRix.Plugins.ExportData
{
    [Export(typeof(IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();

            builder.RegisterType<ExportDataView>();
            builder.RegisterType<ExportDataViewModel>();
            builder.RegisterType<ExportManagerView>();
            builder.RegisterType<ExportManagerViewModel>();

            // SingleInstance gives the persistence service, controllers and view models one shared
            // collection, so configurations loaded in one place are visible in the others.
            builder.RegisterType<ExportConfigurationCollection>().As<IExportConfigurationCollection>().SingleInstance();
            builder.RegisterType<ExportPersistenceService>().As<IExportPersistenceService>();
            builder.RegisterType<ExportControllerFactory>().As<IExportControllerFactory>();
            builder.RegisterType<ExportController>().As<IExportController>();
            RegisterKeyHandlingCommands(builder);
        }

        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {

            // Every type in this assembly whose interfaces include IKeyInputCommandInfo is
            // registered under that interface, so resolving a collection of IKeyInputCommandInfo
            // yields all of them.
            builder.RegisterTypes(typeof(PluginModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray()).As<IKeyInputCommandInfo>();

        }
    }
}
