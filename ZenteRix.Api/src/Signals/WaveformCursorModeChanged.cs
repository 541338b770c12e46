using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Cursors;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sets the cursor of the active waveform display (cross-hair, gradient or value).
    /// </summary>
    public sealed class WaveformCursorModeChanged : SignalBase<CursorMode>
    {
        public WaveformCursorModeChanged(CursorMode data) : base(data)
        {
        }
    }
}
