using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when start-up is complete.
    /// </summary>
    public sealed class SystemInitialised : SignalBase
    {
    }
}
