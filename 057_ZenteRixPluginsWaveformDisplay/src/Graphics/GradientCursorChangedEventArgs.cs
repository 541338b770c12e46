/*
 * Carries a computed gradient together with the x-axis start and end nanosecond values that
 * applied when it was computed, as read-only properties.
 */
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class GradientCursorChangedEventArgs : EventArgs
    {
        public GradientCursorChangedEventArgs(double gradient, long xAxisStartNanoValue, long xAxisEndNanoValue)
        {
            Gradient = gradient;
            XAxisStartNanoValue = xAxisStartNanoValue;
            XAxisEndNanoValue = xAxisEndNanoValue;
        }

        public double Gradient { get; }
        public long XAxisEndNanoValue { get; }
        public long XAxisStartNanoValue { get; }
    }
}
