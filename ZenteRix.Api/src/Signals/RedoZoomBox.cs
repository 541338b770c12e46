using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the displays to redo the zoom undone last.
    /// </summary>
    public sealed class RedoZoomBox : SignalBase
    {
    }
}
