// Stand-in for SciChart's hit-test provider (SciChart WPF charts): hit tests against the points drawn; the stand-in draws none (a renderer), so nothing is hit.
using System.Windows;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public class HitTestProvider : IHitTestProvider
    {
        public HitTestInfo HitTest(Point point, bool interpolate)
        {
            return new HitTestInfo { IsHit = false };
        }
    }
}
