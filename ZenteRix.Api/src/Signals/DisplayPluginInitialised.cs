using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Plugins;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// A display plug-in was initialised (sent by the plug-in manager).
    /// </summary>
    public sealed class DisplayPluginInitialised : SignalBase<IAtlasPlugin>
    {
        public DisplayPluginInitialised(IAtlasPlugin plugin)
            : base(plugin)
        {
        }
    }
}
