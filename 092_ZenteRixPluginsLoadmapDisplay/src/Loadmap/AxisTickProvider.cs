/*
 * Places major ticks evenly across the axis's visible range at every bucket boundary, so a bucket
 * size of n yields n + 1 ticks running from the range minimum to its maximum inclusive.
 */
using System.Collections.Generic;

using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Data.Model;

namespace ZenteRix.Plugins.LoadmapDisplay.Loadmap
{
    internal sealed class AxisTickProvider : NumericTickProvider
    {
        private readonly int bucketSize;

        public AxisTickProvider(int bucketSize) : base()
        {
            this.bucketSize = bucketSize;
        }

        public override IList<double> GetMajorTicks(IAxisParams axis)
        {
            // The cast throws InvalidCastException if the axis range is not a DoubleRange.
            var range = (DoubleRange)axis.VisibleRange;
            var values = new double[bucketSize + 1];
            // A range 0 to 8 with bucketSize 4 gives increment 2 and ticks 0, 2, 4, 6, 8.
            double increment = range.Diff / bucketSize;
            double value = range.Min;
            for (int count = 0; count < bucketSize + 1; ++count)
            {
                values[count] = value + (increment * count);
            }
            return values;
        }
    }
}
