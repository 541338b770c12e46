// Stand-in for SciChart.Charting.Visuals.RenderableSeries.FastUniformHeatmapRenderableSeries (SciChart WPF charts): draws a uniform heatmap series in the colours of its palette.
namespace SciChart.Charting.Visuals.RenderableSeries
{
    public class FastUniformHeatmapRenderableSeries : BaseRenderableSeries
    {
    }
}
