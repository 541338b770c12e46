/*
 * Pairs a plugin with a settable selected flag for presentation.
 */
using ZenteRix.Api.Plugins;

namespace ZenteRix.Host.Interfaces.Presentation;

internal interface IAtlasPluginViewModel
{
    IAtlasPlugin AtlasPlugin { get; }
    bool IsSelected { get; set; }
}
