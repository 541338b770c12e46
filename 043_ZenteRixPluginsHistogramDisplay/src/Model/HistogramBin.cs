/*
 * Holds one bin's edges and its filled results: Absolute is the span summed into this bin,
 * Percentage is its rounded share of the total, and the Aggregated values are running totals up to
 * and including this bin. Clear resets only the results and keeps the edges.
 */
using SciChart.Core.Extensions;

namespace ZenteRix.Plugins.HistogramDisplay.Model {
    internal sealed class HistogramBin {
        public double Absolute { get; set; }
        public double AggregatedAbsolute { get; set; }
        public double AggregatedPercentage { get; set; }
        public double Delta { get { return UpperEdge - LowerEdge; } }
        public double LowerEdge { get; set; }
        public double Percentage { get; set; }
        public double UpperEdge { get; set; }

        public void Clear() {
            Absolute = 0;
            AggregatedAbsolute = 0;
            Percentage = 0;
            AggregatedPercentage = 0;
        }
    }
}
