using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api
{
    /// <summary>
    /// Asks to open the session browser.
    /// </summary>
    public sealed class ShowSessionBrowser : SignalBase
    {
    }
}
