// Stand-in for SciChart.Charting3D.RenderableSeries.MeshPaletteMode (SciChart WPF 3D charts): how a surface mesh is coloured.
namespace SciChart.Charting3D.RenderableSeries
{
    public enum MeshPaletteMode
    {
        HeightMapInterpolated,
        Textured,
        TexturedSolidCells
    }
}
