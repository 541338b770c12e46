// Stand-in for SciChart.Charting.Model.DataSeries.IDataSeries (SciChart WPF charts): a chart's data series.
using System.Collections.Generic;
using SciChart.Charting.Visuals;

namespace SciChart.Charting.Model.DataSeries
{
    public interface IDataSeries
    {
        string SeriesName { get; set; }

        object Tag { get; set; }

        IList<IPointMetadata> Metadata { get; }

        /// <summary>
        /// The surface that shows the series; null while none does.
        /// </summary>
        ISciChartSurface ParentSurface { get; set; }
    }
}
