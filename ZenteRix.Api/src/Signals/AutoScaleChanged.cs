using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the displays to scale their axes to the data (true) or to go back to the parameters' own ranges (false).
    /// </summary>
    public sealed class AutoScaleChanged : SignalBase<bool>
    {
        public AutoScaleChanged(bool autoScale)
            : base(autoScale)
        {
        }
    }
}
