// Stand-in for SciChart.Charting.ChartModifiers.ChartModifierBase (SciChart WPF charts): base of the chart modifiers (interaction added to a surface).
using System.Windows;

namespace SciChart.Charting.ChartModifiers
{
    public abstract class ChartModifierBase : FrameworkElement
    {
    }
}
