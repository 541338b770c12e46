// Stand-in for SciChart.Charting.ChartModifiers.LegendPlacement (SciChart WPF charts): where the legend sits.
namespace SciChart.Charting.ChartModifiers
{
    public enum LegendPlacement
    {
        Inside,
        Left,
        Right,
        Top,
        Bottom
    }
}
