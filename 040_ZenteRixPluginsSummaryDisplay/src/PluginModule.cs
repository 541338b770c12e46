/*
 * Registers the summary display's types with the Autofac container: the plugin under
 * IAtlasDisplayPlugin, the snapshot formatter factory, the view, the view models, three services,
 * and the key input commands found in this assembly. The Plugin constructor's service arguments
 * are resolved from these registrations.
 */
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.SummaryDisplay.Configuration;
using ZenteRix.Plugins.SummaryDisplay.Interfaces;
using ZenteRix.Plugins.SummaryDisplay.ParameterProperties;
using ZenteRix.Plugins.SummaryDisplay.Services;
using ZenteRix.Plugins.SummaryDisplay.Snapshots.Interfaces;
using ZenteRix.Plugins.SummaryDisplay.Snapshots.Services;
using ZenteRix.Plugins.SummaryDisplay.View;
using ZenteRix.Plugins.SummaryDisplay.ViewModel;
using ZenteRix.Platform.Services;
using System.ComponentModel.Composition;
using System.Linq;

namespace ZenteRix.Plugins.SummaryDisplay
{
    /// <summary>
    /// Exported through MEF as an IModule so the host can discover this module and call Load.
    /// </summary>
    [Export(typeof(IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // register plugin
            builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();

            // register snapshot formatter
            builder.RegisterType<SnapshotFormatterFactory>().As<ISnapshotFormatterFactory>();

            // register view
            builder.RegisterType<SummaryDisplayView>();

            // register view models
            builder.RegisterType<SummaryDisplayViewModel>();
            // The plain RegisterType lines give a new instance per resolve, which is the Autofac
            // default; this view model and the three services below go through
            // RegisterSingleInstance instead.
            builder.RegisterSingleInstance<SummaryDisplayPropertiesViewModel>();
            builder.RegisterType<SummaryDisplayParameterPropertiesViewModel>();

            builder.RegisterSingleInstance<SummaryDisplayDataHandlerService, ISummaryDisplayDataHandlerService>();

            builder.RegisterSingleInstance<SummaryDisplayConfigurationService, ISummaryDisplayConfigurationService>();

            builder.RegisterSingleInstance<SummarySnapshotService, ISummarySnapshotService>();

            RegisterKeyHandlingCommands(builder);
        }

        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // Picks every type in this assembly whose interfaces include IKeyInputCommandInfo, so
            // a new command class is registered without editing this module.
            builder
                .RegisterTypes(
                    typeof (PluginModule).Assembly.GetTypes()
                        .Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo)))
                        .ToArray()
                ).As<IKeyInputCommandInfo>();
        }
    }
}
