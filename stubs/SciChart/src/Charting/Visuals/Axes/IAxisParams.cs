// Stand-in for SciChart.Charting.Visuals.Axes.IAxisParams (SciChart WPF charts): what a tick provider reads of an axis.
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Axes
{
    public interface IAxisParams
    {
        IRange VisibleRange { get; set; }
    }
}
