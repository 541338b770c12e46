/*
 * Autofac module, exported to MEF as an IModule, that registers the plugin, its view and view
 * models, its helpers and every key command type found in this assembly.
 */
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.NumericDisplay.Control;
using ZenteRix.Plugins.NumericDisplay.Controllers;
using ZenteRix.Plugins.NumericDisplay.Helpers;
using ZenteRix.Plugins.NumericDisplay.ParameterProperties;
using ZenteRix.Plugins.NumericDisplay.View;
using ZenteRix.Plugins.NumericDisplay.ViewModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace ZenteRix.Plugins.NumericDisplay
{
    [ExcludeFromCodeCoverage]
    [Export(typeof(IModule))]
    public sealed class PluginModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();

            builder.RegisterType<NumericDisplayView>();

            builder.RegisterType<NumericDisplayViewModel>();

            // One properties view model instance is shared by every resolve, unlike the display
            // view model registered above.
            builder.RegisterSingleInstance<NumericDisplayPropertiesViewModel>();

            builder.RegisterType<NumericDisplayParameterPropertiesViewModel>();

            builder.RegisterType<NumericDisplayVariables, INumericDisplayVariables>();
            // The controller factory is likewise registered as a single shared instance.
            builder.RegisterSingleInstance<NumericDisplayControllerFactory, INumericDisplayControllerFactory>();
            builder.RegisterType<SnapshotHelper, ISnapshotHelper>();
            builder.RegisterType<DataExportHelper, IDataExportHelper>();

            RegisterKeyHandlingCommands(builder);
        }

        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // Scans this assembly for every type that implements IKeyInputCommandInfo and
            // registers each one as that interface, so a new command class is picked up without
            // any edit here.
            builder.RegisterTypes(typeof(PluginModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray()).As<IKeyInputCommandInfo>();
        }
    }
}
