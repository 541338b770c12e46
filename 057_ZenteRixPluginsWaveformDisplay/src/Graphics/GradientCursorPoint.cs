/*
 * An immutable pair of a whole-number x-axis value and a fractional vertical position.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal struct GradientCursorPoint
    {
        public GradientCursorPoint(long x, double y)
        {
            X = x;
            Y = y;
        }

        public long X  { get; }
        public double Y { get; }
    }
}
