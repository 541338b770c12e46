// Stand-in for SciChart.Charting.Model.ChartSeries.StackedColumnRenderableSeriesViewModel (SciChart WPF charts): a column series view model; columns of one stacked group are drawn on top of each other.
using System.Windows.Media;

namespace SciChart.Charting.Model.ChartSeries
{
    public class StackedColumnRenderableSeriesViewModel : BaseRenderableSeriesViewModel
    {
        private Brush fill;
        private string stackedGroupId;

        public Brush Fill
        {
            get => fill;
            set => Set(ref fill, value);
        }

        public string StackedGroupId
        {
            get => stackedGroupId;
            set => Set(ref stackedGroupId, value);
        }
    }
}
