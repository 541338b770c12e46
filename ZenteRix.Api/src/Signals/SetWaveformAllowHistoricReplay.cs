using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Allows or forbids the waveform displays to replay historic data.
    /// </summary>
    public sealed class SetWaveformAllowHistoricReplay : SignalBase<bool>
    {
        public SetWaveformAllowHistoricReplay(bool data) : base(data)
        {
        }
    }
}
