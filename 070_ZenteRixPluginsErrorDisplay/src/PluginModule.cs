/*
 * Autofac module, exported through MEF as IModule, that wires up the error display's types. Load
 * registers the plugin under its display-plugin interface and the view and view model with the
 * default lifetime. It registers the properties view model as one shared instance, and every type
 * in this assembly that implements the key command interface.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.ErrorDisplay.Interfaces;
using ZenteRix.Plugins.ErrorDisplay.ViewModels;

namespace ZenteRix.Plugins.ErrorDisplay
{
    [Export(typeof(IModule))]
    public sealed class PluginModule : Module
    {
        #region IModule Overrides

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();

            //register views
            builder.RegisterType<Views.ErrorDisplayView>();

            //register viewmodels
            builder.RegisterType<ErrorDisplayViewModel>();
            // A single instance is shared by every error display resolved from the container.
            builder.RegisterSingleInstance<ErrorDisplayPropertiesViewModel>();

            RegisterKeyHandlingCommands(builder);
        }

        #endregion

        #region KeyService Registration

        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            builder.RegisterTypes(typeof(PluginModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray()).As<IKeyInputCommandInfo>();
        }

        #endregion
    }
}
