using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to import a display from a file onto the active page.
    /// </summary>
    public sealed class ImportDisplay : SignalBase
    {
    }
}
