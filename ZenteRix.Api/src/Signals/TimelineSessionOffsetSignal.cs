using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals.Messages;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sets the compare offset of a composite session.
    /// </summary>
    public sealed class TimelineSessionOffsetSignal : SignalBase<SessionOffsetMessage>
    {
        public TimelineSessionOffsetSignal(SessionOffsetMessage message)
            : base(message)
        {
        }
    }
}
