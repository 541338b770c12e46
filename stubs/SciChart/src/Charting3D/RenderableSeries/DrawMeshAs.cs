// Stand-in for SciChart.Charting3D.RenderableSeries.DrawMeshAs (SciChart WPF 3D charts): how a surface mesh is drawn.
namespace SciChart.Charting3D.RenderableSeries
{
    public enum DrawMeshAs
    {
        SolidMesh,
        Wireframe,
        SolidWireFrame
    }
}
