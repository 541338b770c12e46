/*
 * Builds a view model around a given plugin, handing the plugin straight to a new
 * AtlasPluginViewModel on each call with no caching or checks.
 */
namespace ZenteRix.Host.Factories
{
    using Api.Plugins;
    using ZenteRix.Host.Interfaces;
    using ZenteRix.Host.Interfaces.Presentation;
    using ViewModels;

    internal sealed class AtlasPluginViewModelFactory : IAtlasPluginViewModelFactory
    {
        #region IAtlasPluginViewModelFactory Members

        public IAtlasPluginViewModel Create(IAtlasPlugin plugin)
        {
            return new AtlasPluginViewModel(plugin);
        }
        #endregion
    }
}
