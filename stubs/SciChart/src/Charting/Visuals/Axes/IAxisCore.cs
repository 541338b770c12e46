// Stand-in for SciChart.Charting.Visuals.Axes.IAxisCore (SciChart WPF charts): an axis as its grid lines are styled.
using System.Windows;

namespace SciChart.Charting.Visuals.Axes
{
    public interface IAxisCore : IAxisParams
    {
        Style MajorGridLineStyle { get; set; }
    }
}
