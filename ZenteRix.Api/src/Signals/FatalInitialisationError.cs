using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when start-up failed with a fatal initialisation error.
    /// </summary>
    public sealed class FatalInitialisationError : SignalBase
    {
    }
}
