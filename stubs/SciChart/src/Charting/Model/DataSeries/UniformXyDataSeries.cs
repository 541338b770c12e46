// Stand-in for SciChart.Charting.Model.DataSeries.UniformXyDataSeries (SciChart WPF charts): Y values at one X step apart, in the order appended.
using System.Collections.Generic;
using SciChart.Charting.Visuals;

namespace SciChart.Charting.Model.DataSeries
{
    public class UniformXyDataSeries<T> : IUniformXyDataSeries<T>
    {
        private readonly List<T> yValues;
        private readonly List<IPointMetadata> metadata = new List<IPointMetadata>();

        public UniformXyDataSeries(T[] yValues, UniformDataDistributionArgs<T> distribution)
        {
            // The points are spread at one X step apart whatever the distribution says; nothing here draws them.
            this.yValues = new List<T>(yValues);
        }

        public string SeriesName { get; set; }

        public object Tag { get; set; }

        public IList<IPointMetadata> Metadata => metadata;

        public ISciChartSurface ParentSurface { get; set; }

        public void Clear(bool trimCapacity)
        {
            yValues.Clear();
            metadata.Clear();
            if (trimCapacity)
            {
                yValues.TrimExcess();
                metadata.TrimExcess();
            }
        }

        public void Append(IEnumerable<T> values)
        {
            yValues.AddRange(values);
        }
    }
}
