using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to import a page from a file.
    /// </summary>
    public sealed class ImportPage : SignalBase
    {
    }
}
