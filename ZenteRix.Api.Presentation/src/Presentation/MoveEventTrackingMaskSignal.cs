using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Presentation
{
    /// <summary>
    /// Moves the event tracking mask to the next event, leftwards or rightwards.
    /// </summary>
    public sealed class MoveEventTrackingMaskSignal : SignalBase<bool>
    {
        public MoveEventTrackingMaskSignal(bool isGoingLeftwards)
            : base(isGoingLeftwards)
        {
        }
    }
}
