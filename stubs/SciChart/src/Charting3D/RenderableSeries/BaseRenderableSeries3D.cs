// Stand-in for SciChart.Charting3D.RenderableSeries.BaseRenderableSeries3D (SciChart WPF 3D charts): a series a 3D surface draws.
using System.Windows;

namespace SciChart.Charting3D.RenderableSeries
{
    public abstract class BaseRenderableSeries3D : FrameworkElement
    {
    }
}
