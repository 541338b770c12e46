// Stand-in for the coordinate calculator of SciChart's numeric axes (SciChart WPF charts): the visible range laid linearly over the axis's pixels, upwards on a vertical axis.
namespace SciChart.Charting.Numerics.CoordinateCalculators
{
    internal sealed class LinearCoordinateCalculator : ICoordinateCalculator<double>
    {
        private readonly double min;
        private readonly double max;
        private readonly double size;
        private readonly bool isVertical;

        public LinearCoordinateCalculator(double min, double max, double size, bool isVertical)
        {
            this.min = min;
            this.max = max;
            this.size = size;
            this.isVertical = isVertical;
        }

        public double GetCoordinate(double dataValue)
        {
            var fraction = max > min ? (dataValue - min) / (max - min) : 0d;
            // Screen Y grows downwards, so the minimum of a vertical axis sits at the bottom.
            return isVertical ? size - fraction * size : fraction * size;
        }
    }
}
