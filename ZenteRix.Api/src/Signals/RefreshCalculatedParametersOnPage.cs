using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to recalculate the calculated parameters of the active page.
    /// </summary>
    public sealed class RefreshCalculatedParametersOnPage : SignalBase
    {
    }
}
