using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    /// <summary>
    /// The waveform scene's text layer item (the scene's text items drawn above the traces).
    /// </summary>
    internal interface ITextLayer : IGraphicsItem
    {
    }
}
