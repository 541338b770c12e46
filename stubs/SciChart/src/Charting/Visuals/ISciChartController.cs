// Stand-in for SciChart.Charting.Visuals.ISciChartController (SciChart WPF charts): a chart surface as a view model drives it.
using SciChart.Core.Framework;

namespace SciChart.Charting.Visuals
{
    public interface ISciChartController : ISuspendable
    {
    }
}
