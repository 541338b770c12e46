// Stand-in for SciChart's TickCoordinates (SciChart WPF charts): the minor and major tick values of an axis with their pixel coordinates.
namespace SciChart.Charting.Numerics.CoordinateProviders
{
    public sealed class TickCoordinates
    {
        public TickCoordinates(double[] minorTicks, double[] majorTicks, float[] minorTickCoordinates, float[] majorTickCoordinates)
        {
            MinorTicks = minorTicks;
            MajorTicks = majorTicks;
            MinorTickCoordinates = minorTickCoordinates;
            MajorTickCoordinates = majorTickCoordinates;
        }

        public double[] MinorTicks { get; }

        public double[] MajorTicks { get; }

        public float[] MinorTickCoordinates { get; }

        public float[] MajorTickCoordinates { get; }
    }
}
