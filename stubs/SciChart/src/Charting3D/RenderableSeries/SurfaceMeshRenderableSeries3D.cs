// Stand-in for SciChart.Charting3D.RenderableSeries.SurfaceMeshRenderableSeries3D (SciChart WPF 3D charts): draws a grid series as a surface mesh, drawn and coloured as set.
using System.Windows;

namespace SciChart.Charting3D.RenderableSeries
{
    public class SurfaceMeshRenderableSeries3D : BaseRenderableSeries3D
    {
        public static readonly DependencyProperty DrawMeshAsProperty = DependencyProperty.Register(nameof(DrawMeshAs), typeof(DrawMeshAs), typeof(SurfaceMeshRenderableSeries3D));

        public static readonly DependencyProperty MeshPaletteModeProperty = DependencyProperty.Register(nameof(MeshPaletteMode), typeof(MeshPaletteMode), typeof(SurfaceMeshRenderableSeries3D));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(SurfaceMeshRenderableSeries3D));

        public DrawMeshAs DrawMeshAs
        {
            get => (DrawMeshAs)GetValue(DrawMeshAsProperty);
            set => SetValue(DrawMeshAsProperty, value);
        }

        public MeshPaletteMode MeshPaletteMode
        {
            get => (MeshPaletteMode)GetValue(MeshPaletteModeProperty);
            set => SetValue(MeshPaletteModeProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }
    }
}
