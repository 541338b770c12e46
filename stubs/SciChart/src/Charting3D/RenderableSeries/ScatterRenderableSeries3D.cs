// Stand-in for SciChart.Charting3D.RenderableSeries.ScatterRenderableSeries3D (SciChart WPF 3D charts): draws a point series as markers.
namespace SciChart.Charting3D.RenderableSeries
{
    public class ScatterRenderableSeries3D : BaseRenderableSeries3D
    {
    }
}
