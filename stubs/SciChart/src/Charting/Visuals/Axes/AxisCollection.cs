// Stand-in for SciChart.Charting.Visuals.Axes.AxisCollection (SciChart WPF charts): the axes of a chart surface.
using System.Collections.ObjectModel;

namespace SciChart.Charting.Visuals.Axes
{
    public class AxisCollection : ObservableCollection<IAxis>
    {
    }
}
