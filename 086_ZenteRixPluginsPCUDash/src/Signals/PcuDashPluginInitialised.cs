/*
 * Signal sent on the signal bus, carrying no data.
 */
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.PCUDash.Signals
{
    internal class PcuDashPluginInitialised : SignalBase
    {
    }
}
