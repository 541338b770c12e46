using ZenteRix.Plugins.BitDisplay.Views;

namespace ZenteRix.Plugins.BitDisplay
{
    using System.ComponentModel.Composition;
    using Autofac;
    using ZenteRix.Api.Core.Autofac;
    using ZenteRix.Api.Presentation.Plugins;
    using ZenteRix.Plugins.BitDisplay.Interfaces;
    using ZenteRix.Plugins.BitDisplay.ViewModels;
    using ZenteRix.Plugins.BitDisplay.Services;

    /// <summary>
    /// Module that register types to be used by the container.
    /// </summary>
    [Export(typeof(Autofac.Core.IModule))]
    public sealed class PluginModule : Module
    {
        #region Methods

        /// <summary>
        /// Load types using the container builder.
        /// </summary>
        /// <param name="builder">
        /// The builder.
        /// </param>
        protected override void Load(ContainerBuilder builder)
        {
            // The plugin is resolved as IAtlasDisplayPlugin, which lets the host find and
            // initialise it.
            builder.RegisterType<Plugin, IAtlasDisplayPlugin>();

            builder.RegisterType<BitDisplayView>();
            builder.RegisterType<BitDisplayViewModel>();
            // One properties view model is shared by every bit display, while each display gets
            // its own view and view model.
            builder.RegisterSingleInstance<BitDisplayPropertiesViewModel>();
            builder.RegisterType<BitParameterPropertiesViewModel>();
            // Single instance, so the settings page and the displays share one configuration
            // service and one file path.
            builder.RegisterSingleInstance<BitConfigurationService, IBitConfigurationService>();
        }
        #endregion
    }
}
