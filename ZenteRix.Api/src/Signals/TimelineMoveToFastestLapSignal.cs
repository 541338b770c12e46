using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Moves the timeline to the fastest lap of a composite session.
    /// </summary>
    public sealed class TimelineMoveToFastestLapSignal : SignalBase<ICompositeSessionController>
    {
        public TimelineMoveToFastestLapSignal(ICompositeSessionController compositeSessionController)
            : base(compositeSessionController)
        {
        }
    }
}
