// Stand-in for SciChart.Charting.Model.DataSeries.XyDataSeries (SciChart WPF charts): x-y points in the order appended, with the metadata beside each point.
using System.Collections.Generic;
using SciChart.Charting.Visuals;

namespace SciChart.Charting.Model.DataSeries
{
    public class XyDataSeries<TX, TY> : IDataSeries<TX, TY>
    {
        private readonly List<TX> xValues = new List<TX>();
        private readonly List<TY> yValues = new List<TY>();
        private readonly List<IPointMetadata> metadata = new List<IPointMetadata>();

        public string SeriesName { get; set; }

        public object Tag { get; set; }

        public IList<IPointMetadata> Metadata => metadata;

        public ISciChartSurface ParentSurface { get; set; }

        public void Append(TX x, TY y, IPointMetadata pointMetadata)
        {
            xValues.Add(x);
            yValues.Add(y);
            metadata.Add(pointMetadata);
        }
    }
}
