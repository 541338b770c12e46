/*
 * Registers the plugin's types with the Autofac container when the module loads, and the MEF
 * export lets the module be discovered. The plugin, window and initialiser are single instances,
 * while each resolve of the view model creates a new one. Every type in this assembly that
 * implements IKeyInputCommandInfo is registered under that interface.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Autofac;
using ZenteRix.Api.Plugins;
using ZenteRix.Plugins.QuickAccess.ViewModel;
using ZenteRix.Plugins.QuickAccess.Interfaces;
using ZenteRix.Plugins.QuickAccess.Views;
using ZenteRix.Plugins.QuickAccess.Models;
using ZenteRix.Api.Initialisation;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation.Input;

namespace ZenteRix.Plugins.QuickAccess
{
    [Export(typeof(Autofac.Core.IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasPlugin>().SingleInstance();
            builder.RegisterType<QuickAccessViewModel>().As<IQuickAccessViewModel>();
            builder.RegisterType<QuickAccessWindow>().As<IQuickAccessWindow>().SingleInstance();
            builder.RegisterType<QuickAccessInitialiser>().As<IInitialise>().SingleInstance();

            RegisterKeyHandlingCommands(builder);
        }

        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // Scans by reflection, so a new command class is picked up without editing this
            // method.
            builder.RegisterTypes(
                GetType().Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray()
            ).As<IKeyInputCommandInfo>();
        }
    }
}
