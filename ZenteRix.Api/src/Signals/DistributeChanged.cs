using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Spreads the active waveform display's parameters out (true) or resets their distribution (false).
    /// </summary>
    public sealed class DistributeChanged : SignalBase<bool>
    {
        public DistributeChanged(bool data) : base(data)
        {
        }
    }
}
