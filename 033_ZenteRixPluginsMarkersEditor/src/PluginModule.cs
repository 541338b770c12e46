/*
 * Autofac registrations for the plugin. The class is exported as an IModule through MEF so the
 * host can discover it. The top-level editor view model is a single shared instance, while the
 * user, lap and single-marker view models get Autofac's default lifetime.
 */
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Plugins;
using ZenteRix.Plugins.MarkersEditor.Interfaces;
using ZenteRix.Plugins.MarkersEditor.ViewModels;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.MarkersEditor
{
    [ExcludeFromCodeCoverage]
    [Export(typeof(IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin, IAtlasPlugin>();
            // SingleInstance makes every resolve of IMarkersEditorViewModel return the same
            // object.
            builder.RegisterType<MarkersEditorViewModel>()
                   .As<IMarkersEditorViewModel>()
                   .SingleInstance();
            // These three registrations have no lifetime call, so Autofac creates a new instance
            // for each dependency that asks for one.
            builder.RegisterType<UserMarkersViewModel>()
                   .As<IUserMarkersViewModel>();
            builder.RegisterType<LapMarkersViewModel>()
                   .As<ILapMarkersViewModel>();
            builder.RegisterType<MarkerEditorViewModel>()
                   .As<IMarkerEditorViewModel>();
        }
    }
}
