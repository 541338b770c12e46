using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals.Messages;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Moves the timeline to a range of laps.
    /// </summary>
    public sealed class TimelineMoveToLapsSignal : SignalBase<LapsMessage>
    {
        public TimelineMoveToLapsSignal(LapsMessage message)
            : base(message)
        {
        }
    }
}
