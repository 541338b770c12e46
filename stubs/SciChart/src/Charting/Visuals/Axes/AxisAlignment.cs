// Stand-in for SciChart.Charting.Visuals.Axes.AxisAlignment (SciChart WPF charts): the side of the chart an axis sits on.
namespace SciChart.Charting.Visuals.Axes
{
    public enum AxisAlignment
    {
        Default,
        Left,
        Right,
        Top,
        Bottom
    }
}
