using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the timeline to move to the lap under the cursor.
    /// </summary>
    public sealed class TimelineMoveToCurrentLapSignal : SignalBase
    {
    }
}
