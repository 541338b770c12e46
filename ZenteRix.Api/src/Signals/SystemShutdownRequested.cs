using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the program to shut down; the user may still be asked to save.
    /// </summary>
    public sealed class SystemShutdownRequested : SignalBase
    {
    }
}
