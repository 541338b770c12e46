using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals.Messages;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sets the compare mode of a set.
    /// </summary>
    public sealed class TimelineCompareModeSignal : SignalBase<CompareModeMessage>
    {
        public TimelineCompareModeSignal(CompareModeMessage message)
            : base(message)
        {
        }
    }
}
