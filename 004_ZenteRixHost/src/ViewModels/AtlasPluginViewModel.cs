/*
 * Pairs a plugin with a selection flag the view can set, so the About list can mark which plugins
 * to copy.
 */
using ZenteRix.Api.Plugins;
using ZenteRix.Host.Interfaces.Presentation;

namespace ZenteRix.Host.ViewModels
{
    internal sealed class AtlasPluginViewModel : IAtlasPluginViewModel
    {
        public AtlasPluginViewModel(IAtlasPlugin plugin)
        {
            AtlasPlugin = plugin;
        }

        public IAtlasPlugin AtlasPlugin { get; }

        public bool IsSelected { get; set; }
    }
}
