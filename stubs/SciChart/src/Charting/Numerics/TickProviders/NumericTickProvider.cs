// Stand-in for SciChart.Charting.Numerics.TickProviders.NumericTickProvider (SciChart WPF charts): the major ticks of a numeric axis: round steps across its visible range.
using System;
using System.Collections.Generic;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace SciChart.Charting.Numerics.TickProviders
{
    public class NumericTickProvider
    {
        /// <summary>
        /// About ten ticks at a round step (1, 2 or 5 times a power of ten) across the axis's visible range.
        /// </summary>
        public virtual IList<double> GetMajorTicks(IAxisParams axis)
        {
            var ticks = new List<double>();
            if (!(axis.VisibleRange is DoubleRange range) || !(range.Diff > 0))
            {
                return ticks;
            }

            var rough = range.Diff / 10;
            var magnitude = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            var step = rough / magnitude >= 5 ? 5 * magnitude : rough / magnitude >= 2 ? 2 * magnitude : magnitude;
            for (var tick = Math.Ceiling(range.Min / step) * step; tick <= range.Max; tick += step)
            {
                ticks.Add(tick);
            }

            return ticks;
        }
    }
}
