/*
 * Where a deselection came from: dock site, legend or waveform display.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Views.Enums
{
    internal enum DeselectSource
    {
        DockSite,
        Legend,
        WaveformDisplay
    }
}
