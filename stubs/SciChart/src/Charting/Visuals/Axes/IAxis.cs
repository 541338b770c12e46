// Stand-in for SciChart.Charting.Visuals.Axes.IAxis (SciChart WPF charts): an axis of a chart surface.
using System.Windows;

namespace SciChart.Charting.Visuals.Axes
{
    public interface IAxis : IAxisCore
    {
        string Id { get; set; }

        Visibility Visibility { get; set; }
    }
}
