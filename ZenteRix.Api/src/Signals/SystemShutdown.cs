using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when the program is shutting down, so that services stop.
    /// </summary>
    public sealed class SystemShutdown : SignalBase
    {
    }
}
