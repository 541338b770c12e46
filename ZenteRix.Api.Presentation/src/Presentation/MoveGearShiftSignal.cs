using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Presentation
{
    /// <summary>
    /// Moves the cursor to the next gear shift, leftwards or rightwards.
    /// </summary>
    public sealed class MoveGearShiftSignal : SignalBase<bool>
    {
        public MoveGearShiftSignal(bool isGoingLeftwards)
            : base(isGoingLeftwards)
        {
        }
    }
}
