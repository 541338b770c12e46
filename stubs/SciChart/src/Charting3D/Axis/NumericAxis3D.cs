// Stand-in for SciChart.Charting3D.Axis.NumericAxis3D (SciChart WPF 3D charts): a numeric axis of a 3D surface.
using System.Windows;

namespace SciChart.Charting3D.Axis
{
    public class NumericAxis3D : FrameworkElement
    {
    }
}
