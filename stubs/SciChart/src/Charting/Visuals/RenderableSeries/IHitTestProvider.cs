// Stand-in for SciChart.Charting.Visuals.RenderableSeries.IHitTestProvider (SciChart WPF charts): finds the drawn point of a series under a position.
using System.Windows;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public interface IHitTestProvider
    {
        HitTestInfo HitTest(Point point, bool interpolate);
    }
}
