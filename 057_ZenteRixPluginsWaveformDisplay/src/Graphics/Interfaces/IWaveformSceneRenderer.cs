/*
 * Two display calls: one clears the display, the other invalidates it and can also send legend
 * data. That option defaults to false.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IWaveformSceneRenderer
    {
        void ClearTheDisplay();
        void InvalidateTheDisplay(bool sendLegendData = false);
    }
}
