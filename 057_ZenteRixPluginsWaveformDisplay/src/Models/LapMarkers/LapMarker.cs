/*
 * Records where one lap starts: its start time in nanoseconds, its absolute nano value on the
 * generic X axis, its marker text and an X-axis start value. Update overwrites all four, so a pool
 * can refresh an existing marker. Update's last argument is stored as LapXAxisStartValue.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers
{
    internal sealed class LapMarker
    {
        public LapMarker(long lapStartTimeInNs, long lapStartGenericAxisXNanoValue, string lapMarkerText, double lapXAxisStartValue)
        {
            LapStartTimeInNs = lapStartTimeInNs;
            LapStartGenericXAxisAbsoluteNanoValue = lapStartGenericAxisXNanoValue;
            LapMarkerDisplayText = lapMarkerText;
            LapXAxisStartValue = lapXAxisStartValue;
        }

        public string LapMarkerDisplayText { get; private set; }
        public long LapStartGenericXAxisAbsoluteNanoValue { get; private set; }
        public long LapStartTimeInNs { get; private set; }
        public double LapXAxisStartValue { get; private set; }

        public void Update(long lapStartTimeInNs, long lapStartGenericAxisXNanoValue, string lapMarkerText, double lapStartGenericXAxisError)
        {
            LapStartTimeInNs = lapStartTimeInNs;
            LapStartGenericXAxisAbsoluteNanoValue = lapStartGenericAxisXNanoValue;
            LapMarkerDisplayText = lapMarkerText;
            LapXAxisStartValue = lapStartGenericXAxisError;
        }
    }
}
