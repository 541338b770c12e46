/*
 * Selects the left-to-right overlay lap: previous or fastest.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    internal enum LeftToRightOverlay
    {
        PreviousLap = 0,
        FastestLap = 1
    }
}
