// Stand-in for SciChart.Charting.ChartModifiers.LegendModifier (SciChart WPF charts): shows the series' legend.
namespace SciChart.Charting.ChartModifiers
{
    public class LegendModifier : ChartModifierBase
    {
    }
}
