using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the displays to undo their zooms.
    /// </summary>
    public sealed class UndoZoomBox : SignalBase
    {
    }
}
