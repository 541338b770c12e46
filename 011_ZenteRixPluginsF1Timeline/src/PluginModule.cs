namespace ZenteRix.Plugins.F1Timeline
{
    using Autofac;
    using ZenteRix.Api.Core.Autofac;
    using ZenteRix.Api.Presentation.Input;
    using ZenteRix.Api.Presentation.Plugins;
    using System.ComponentModel.Composition;
    using ZenteRix.Plugins.F1Timeline.CanvasManagerAndItems;
    using ZenteRix.Plugins.F1Timeline.Helpers;
    using ZenteRix.Plugins.F1Timeline.Interfaces;
    using ZenteRix.Plugins.F1Timeline.View;
    using ZenteRix.Plugins.F1Timeline.ViewModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    /// <summary>
    /// Module pertaining to the F1 Timeline plugin.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Export(typeof(Autofac.Core.IModule))]
    public sealed class PluginModule : Module
    {
        /// <inheritdoc />
        protected override void Load(ContainerBuilder builder)
        {
            // Not registered as a single instance, so every resolve of IAtlasTimelinePlugin builds
            // a new Plugin with a new menu source.
            builder.RegisterType<Plugin>().As<IAtlasTimelinePlugin>();

            //Autofac Factory
            builder.RegisterSingleInstance<CompareSetItemViewModelFactory, ICompareSetItemViewModelFactory>();
            // Single instances are shared by every timeline view model that resolves them.
            builder.RegisterSingleInstance<SetCompareService, ISetCompareService>();
            builder.RegisterSingleInstance<CompositeSessionCompareModeSetupProvider, ICompositeSessionCompareModeSetupProvider>();
            builder.RegisterSingleInstance<TimelineViewModelServices, ITimelineViewModelServices>();

            builder.RegisterSingleInstance<CompositeSessionItemFactory, ICompositeSessionItemFactory>();
            builder.RegisterSingleInstance<CompositeSessionItemViewModelFactory, ICompositeSessionItemViewModelFactory>();
            builder.RegisterSingleInstance<MarkerViewModelFactory, IMarkerViewModelFactory>();

            builder.RegisterSingleInstance<LapMarkerViewModelFactory, ILapMarkerViewModelFactory>();
            builder.RegisterSingleInstance<SessionDetailsDefaultsConfigurationService, ISessionDetailsDefaultsConfigurationService>();
            builder.RegisterSingleInstance<TimebaseHelperAdapter, ITimebaseHelperAdapter>();

            // View models
            builder.RegisterType<F1TimelineViewModel>().As<IF1TimelineViewModel>();

            // Views
            builder.RegisterType<F1TimelineView>().As<IF1TimelineView>();

            // Untargeted registration with autofac.

            builder.RegisterType<LapMarkerViewModelFactory>()
                    .Named<ILapMarkerViewModelFactory>("lapTrigger")
                    .SingleInstance();

            // Key command discovery runs after the explicit registrations.
            this.RegisterKeyHandlingCommands(builder);
        }

        /// <summary>
        /// Discovers and registers commands that should participate in context-sensitive key-handling.
        /// </summary>
        /// <param name="builder">The autofac container builder.</param>
        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // This is dynamic discovery -- you don't need to modify this code at all if you merely add a new Key Input Command.
            builder
                .RegisterTypes(typeof(PluginModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray())
                .As<IKeyInputCommandInfo>();
        }
    }
}
