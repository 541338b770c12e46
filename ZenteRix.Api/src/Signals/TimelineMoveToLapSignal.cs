using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals.Messages;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Moves the timeline to a lap.
    /// </summary>
    public sealed class TimelineMoveToLapSignal : SignalBase<LapMessage>
    {
        public TimelineMoveToLapSignal(LapMessage message)
            : base(message)
        {
        }
    }
}
