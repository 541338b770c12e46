// Stand-in for SciChart.Charting.Visuals.Axes.NumericAxis (SciChart WPF charts): a numeric axis.
namespace SciChart.Charting.Visuals.Axes
{
    public class NumericAxis : AxisBase
    {
    }
}
