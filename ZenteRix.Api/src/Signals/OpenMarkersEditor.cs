using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks for the markers editor to open.
    /// </summary>
    public sealed class OpenMarkersEditor : SignalBase
    {
    }
}
