// Stand-in for SciChart.Charting.ChartModifiers.ShowTooltipOptions (SciChart WPF charts): when a rollover tooltip shows.
namespace SciChart.Charting.ChartModifiers
{
    public enum ShowTooltipOptions
    {
        Auto,
        Always,
        MouseHover,
        Never
    }
}
