// Stand-in for SciChart.Charting.Model.ChartSeries.LineRenderableSeriesViewModel (SciChart WPF charts): a line series view model.
namespace SciChart.Charting.Model.ChartSeries
{
    public class LineRenderableSeriesViewModel : BaseRenderableSeriesViewModel
    {
        private double[] strokeDashArray;

        public double[] StrokeDashArray
        {
            get => strokeDashArray;
            set => Set(ref strokeDashArray, value);
        }
    }
}
