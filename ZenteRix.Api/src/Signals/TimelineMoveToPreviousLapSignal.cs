using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the timeline to move to the previous lap.
    /// </summary>
    public sealed class TimelineMoveToPreviousLapSignal : SignalBase
    {
    }
}
