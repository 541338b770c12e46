using System.ComponentModel.Composition;
using System.Linq;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.BarDisplay.ParameterProperties;
using ZenteRix.Plugins.BarDisplay.ViewModels;
using ZenteRix.Plugins.BarDisplay.Views;

namespace ZenteRix.Plugins.BarDisplay
{
    /// <summary>
    /// Exported through MEF so the host can find this module and load its Autofac registrations.
    /// </summary>
    [Export(typeof(IModule))]
    public sealed class PluginModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();
            builder.RegisterType<BarDisplayView>();
            builder.RegisterType<BarDisplayViewModel>();
            // A single instance is shared by every bar display, while views and view models get a
            // new instance per resolve.
            builder.RegisterSingleInstance<BarDisplayPropertiesViewModel>();
            builder.RegisterType<BarDisplayParameterPropertiesViewModel>();
            RegisterKeyHandlingCommands(builder);

        }

        /// <summary>
        /// Every type in this assembly that implements IKeyInputCommandInfo is registered, so a new
        /// key command only has to implement the interface.
        /// </summary>
        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            builder.RegisterTypes(typeof(PluginModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray()).As<IKeyInputCommandInfo>();
        }
    }
}
