/*
 * Autofac module, exported through MEF as an IModule, that registers the plugin, its views and
 * view models, and every key input command type found in this assembly.
 */
using System.ComponentModel.Composition;
using System.Linq;

using Autofac;
using Autofac.Core;

using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.ErrorFilterDisplay.Interfaces;
using ZenteRix.Plugins.ErrorFilterDisplay.View;
using ZenteRix.Plugins.ErrorFilterDisplay.ViewModel;

namespace ZenteRix.Plugins.ErrorFilterDisplay
{
#pragma warning disable CS8618

    [Export(typeof(IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasErrorFilterPlugin>();
            builder.RegisterType<ErrorFilterView>();
            // The display view model and the window are single instances, so every Show reuses one
            // window and one set of state.
            builder.RegisterType<ErrorFilterDisplayViewModel>().As<IErrorFilterDisplayViewModel>().SingleInstance();
            builder.RegisterType<ErrorFilterWindow>().As<IErrorFilterWindow>().SingleInstance();
            // Not a single instance, so each call to the Func factory in the display view model
            // yields a separate filter view model.
            builder.RegisterType<ErrorFilterViewModel>().As<IErrorFilterViewModel>();

            RegisterKeyHandlingCommands(builder);
        }

        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            builder.RegisterTypes(typeof(PluginModule).Assembly.GetTypes()
                                         .Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo)))
                                         .ToArray()).As<IKeyInputCommandInfo>();
        }
    }
}
