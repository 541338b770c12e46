using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals.Messages;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Puts the cursor at a time.
    /// </summary>
    public sealed class TimelineSetCursorSignal : SignalBase<CursorMessage>
    {
        public TimelineSetCursorSignal(CursorMessage message)
            : base(message)
        {
        }
    }
}
