// Stand-in for SciChart.Charting3D.Axis.NumericAxis3D (SciChart WPF 3D charts): a numeric axis of a 3D surface: its range and title.
using System.Windows;
using SciChart.Data.Model;

namespace SciChart.Charting3D.Axis
{
    public class NumericAxis3D : FrameworkElement
    {
        public static readonly DependencyProperty VisibleRangeProperty = DependencyProperty.Register(nameof(VisibleRange), typeof(IRange), typeof(NumericAxis3D));

        public static readonly DependencyProperty AxisTitleProperty = DependencyProperty.Register(nameof(AxisTitle), typeof(string), typeof(NumericAxis3D));

        public IRange VisibleRange
        {
            get => (IRange)GetValue(VisibleRangeProperty);
            set => SetValue(VisibleRangeProperty, value);
        }

        public string AxisTitle
        {
            get => (string)GetValue(AxisTitleProperty);
            set => SetValue(AxisTitleProperty, value);
        }
    }
}
