/*
 * Autofac module, exported through MEF as IModule. It registers the plugin as IAtlasDisplayPlugin,
 * the view and both view models as their own types, and each key-input command class in this
 * assembly.
 */
using System.Linq;
using System.ComponentModel.Composition;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.CountdownTimerDisplay.View;
using ZenteRix.Plugins.CountdownTimerDisplay.ViewModel;
using ZenteRix.Api.Presentation.Input;
using System;

namespace ZenteRix.Plugins.CountdownTimerDisplay
{
  [Export(typeof(IModule))]

	public sealed class PluginModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();

			builder.RegisterType<CountdownTimerDisplayView>();
			builder.RegisterType<CountdownTimerDisplayViewModel>();
			builder.RegisterType<CountdownTimerDisplayPropertiesViewModel>();

			RegisterKeyHandlingCommands(builder);
		}

        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // Any type in this assembly whose interfaces include IKeyInputCommandInfo is
            // registered as that service; if none match, nothing is added.
            builder.RegisterTypes(typeof(PluginModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray()).As<IKeyInputCommandInfo>();
        }
	}
}
