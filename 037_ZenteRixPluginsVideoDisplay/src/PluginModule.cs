/*
 * Autofac module, exported through MEF so the host can find it, that wires this plugin's types
 * into the container. Plugin is exposed as IAtlasDisplayPlugin. The display view and view model
 * use Autofac's default of a new instance per resolve. Every type in this assembly that implements
 * IKeyInputCommandInfo is registered under that interface.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Autofac;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.VideoDisplay.Interfaces;
using ZenteRix.Plugins.VideoDisplay.View;
using ZenteRix.Plugins.VideoDisplay.ViewModel;

namespace ZenteRix.Plugins.VideoDisplay
{
    [Export(typeof(Autofac.Core.IModule))]
    public sealed class PluginModule : Autofac.Module
    {
        #region Protected Methods

        protected override void Load(Autofac.ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();

            // SingleInstance means every display shares one factory and its captured services.
            builder.RegisterType<VideoPlayerFactory>().As<IVideoPlayerFactory>().SingleInstance();

            builder.RegisterType<VideoDisplayView>();
            builder.RegisterType<VideoDisplayViewModel>();

            builder.RegisterSingleInstance<VideoDisplayPropertiesViewModel>();

            RegisterKeyHandlingCommands(builder);
        }

        private void RegisterKeyHandlingCommands(Autofac.ContainerBuilder builder)
        {
            // Register all the key input commands specific to this plugin.
            builder.RegisterTypes(GetType().Assembly.GetTypes().Where((Type t) => { return t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo)); }).ToArray()).As<IKeyInputCommandInfo>();
        }

        #endregion
    }
}
