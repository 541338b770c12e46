using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the timeline to move to the next lap.
    /// </summary>
    public sealed class TimelineMoveToNextLapSignal : SignalBase
    {
    }
}
