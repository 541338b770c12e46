using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the active display to hide its cursor.
    /// </summary>
    public sealed class HideDisplayCursor : SignalBase
    {
    }
}
