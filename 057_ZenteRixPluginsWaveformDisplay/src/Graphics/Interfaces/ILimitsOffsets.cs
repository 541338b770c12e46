/*
 * Critical and warning dash line start offsets, updated from the number of timebase sample
 * intervals moved.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface ILimitsOffsets
    {
        int DashLineCriticalStartOffset { get; }

        int DashLineWarningStartOffset { get; }

        void UpdateCriticalWarningLineStartOffsets(int timebaseSamplesIntervalMovedBy);
    }
}
