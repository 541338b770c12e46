/*
 * Indicator levels OK, Warning and Critical, valued 0, 1 and 2.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Models.WarningIndicator
{
    internal enum WarningIndicatorStatus
    {
        OK,
        Warning,
        Critical
    }
}
