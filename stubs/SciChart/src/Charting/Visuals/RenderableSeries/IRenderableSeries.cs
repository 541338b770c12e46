// Stand-in for SciChart.Charting.Visuals.RenderableSeries.IRenderableSeries (SciChart WPF charts): a series a chart surface draws from its data series.
using SciChart.Charting.Model.DataSeries;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; set; }

        bool IsVisible { get; set; }

        IHitTestProvider HitTestProvider { get; }
    }
}
