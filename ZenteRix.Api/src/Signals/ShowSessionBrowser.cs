using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to open the session browser.
    /// </summary>
    public sealed class ShowSessionBrowser : SignalBase
    {
    }
}
