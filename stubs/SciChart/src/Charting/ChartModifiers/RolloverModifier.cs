// Stand-in for SciChart.Charting.ChartModifiers.RolloverModifier (SciChart WPF charts): shows the series' values under the mouse.
namespace SciChart.Charting.ChartModifiers
{
    public class RolloverModifier : ChartModifierBase
    {
    }
}
