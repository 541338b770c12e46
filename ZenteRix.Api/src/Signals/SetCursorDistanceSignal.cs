using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals.Messages;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Puts the cursor at a distance.
    /// </summary>
    public sealed class SetCursorDistanceSignal : SignalBase<CursorDistanceMessage>
    {
        public SetCursorDistanceSignal(CursorDistanceMessage message)
            : base(message)
        {
        }
    }
}
