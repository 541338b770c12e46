// Stand-in for SciChart.Charting.Model.DataSeries.Heatmap2DArrayDataSeries.UniformHeatmapDataSeries (SciChart WPF charts): a heatmap's cell values on a uniform grid (start and step along x and y), with optional metadata per cell (the renderer reads the cells).
using System.Collections.Generic;
using System.Linq;
using SciChart.Charting.Visuals;

namespace SciChart.Charting.Model.DataSeries.Heatmap2DArrayDataSeries
{
    public class UniformHeatmapDataSeries<TX, TY, TZ> : IDataSeries
    {
        private readonly TZ[,] zValues;
        private readonly TX xStart;
        private readonly TX xStep;
        private readonly TY yStart;
        private readonly TY yStep;
        private readonly IPointMetadata[,] cellMetadata;

        public UniformHeatmapDataSeries(TZ[,] zValues, TX xStart, TX xStep, TY yStart, TY yStep, IPointMetadata[,] metadata)
        {
            this.zValues = zValues;
            this.xStart = xStart;
            this.xStep = xStep;
            this.yStart = yStart;
            this.yStep = yStep;
            cellMetadata = metadata;
        }

        public string SeriesName { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// The cells' metadata row by row; empty when none was given.
        /// </summary>
        public IList<IPointMetadata> Metadata => cellMetadata == null ? new List<IPointMetadata>() : cellMetadata.Cast<IPointMetadata>().ToList();

        public ISciChartSurface ParentSurface { get; set; }
    }
}
