using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to refresh the list of page groups.
    /// </summary>
    public sealed class ShowPageGroups : SignalBase
    {
    }
}
