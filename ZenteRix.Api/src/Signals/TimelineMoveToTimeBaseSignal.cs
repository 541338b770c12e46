using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals.Messages;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Moves the timeline to a time range.
    /// </summary>
    public sealed class TimelineMoveToTimeBaseSignal : SignalBase<TimeBaseMessage>
    {
        public TimelineMoveToTimeBaseSignal(TimeBaseMessage message)
            : base(message)
        {
        }
    }
}
