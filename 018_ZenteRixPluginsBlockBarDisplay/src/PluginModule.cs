/*
 * Exported through MEF as an IModule so the host can discover it and add this plugin's types to
 * its Autofac container. Load registers the plugin, the view, the view models and every key-input
 * command class in this assembly.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.BlockBarDisplay.ViewModels;
using ZenteRix.Plugins.BlockBarDisplay.Views;

namespace ZenteRix.Plugins.BlockBarDisplay
{
    [Export(typeof(IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Register with container
            builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();
            builder.RegisterType<BlockBarDisplayView>();
            builder.RegisterType<BlockBarDisplayViewModel>();
            // This one goes through RegisterSingleInstance, while the other types use plain
            // RegisterType.
            builder.RegisterSingleInstance<BlockBarDisplayPropertiesViewModel>();
            builder.RegisterType<BlockBarDisplayParameterPropertiesViewModel>();
            RegisterKeyHandlingCommands(builder);
        }

        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // Scans every type in this assembly, so a new class implementing IKeyInputCommandInfo
            // is registered without editing this module.
            builder.RegisterTypes(typeof(PluginModule).Assembly.GetTypes().Where(
                t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray()).As<IKeyInputCommandInfo>();
        }
    }
}
