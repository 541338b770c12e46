/*
 * Wraps a plugin in a view model through a single Create call.
 */
using ZenteRix.Api.Plugins;
using ZenteRix.Host.Interfaces.Presentation;

namespace ZenteRix.Host.Interfaces;

internal interface IAtlasPluginViewModelFactory
{
    IAtlasPluginViewModel Create(IAtlasPlugin plugin);
}
