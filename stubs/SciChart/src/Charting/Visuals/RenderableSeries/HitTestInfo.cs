// Stand-in for SciChart.Charting.Visuals.RenderableSeries.HitTestInfo (SciChart WPF charts): what a hit test found.
using SciChart.Charting.Model.DataSeries;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public class HitTestInfo
    {
        public bool IsHit { get; set; }

        public IPointMetadata Metadata { get; set; }
    }
}
