// Stand-in for SciChart.Charting.Visuals.Axes.DefaultTickLabel (SciChart WPF charts): the control that shows an axis's tick label (styled by the callers).
using System.Windows.Controls;

namespace SciChart.Charting.Visuals.Axes
{
    public class DefaultTickLabel : ContentControl
    {
    }
}
