/*
 * A waveform item that can be invalidated and updated against a border configuration. A flag marks
 * the first pass of the border update.
 */
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IWaveformGraphicsItem
    {
        void Invalidate();
        void UpdateBorder(IGraphicsMeasurement measurement, IBorderConfiguration border, bool firstPass);
    }
}
