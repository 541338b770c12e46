// Stand-in for SciChart.Charting3D.RenderableSeries.SurfaceMeshRenderableSeries3D (SciChart WPF 3D charts): draws a grid series as a surface mesh.
namespace SciChart.Charting3D.RenderableSeries
{
    public class SurfaceMeshRenderableSeries3D : BaseRenderableSeries3D
    {
    }
}
