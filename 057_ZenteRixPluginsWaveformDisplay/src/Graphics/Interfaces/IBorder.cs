using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    /// <summary>
    /// The waveform scene's border item (frame, event marks and cursor edges around the plot).
    /// </summary>
    internal interface IBorder : IGraphicsItem
    {
    }
}
