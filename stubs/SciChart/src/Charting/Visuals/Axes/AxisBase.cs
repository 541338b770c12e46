// Stand-in for SciChart.Charting.Visuals.Axes.AxisBase (SciChart WPF charts): an axis control: its range, title, look, label and tick providers (a renderer: nothing is drawn here).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Axes
{
    public abstract class AxisBase : Control, IAxis
    {
        /// <summary>
        /// Null unless set in this stub; SciChart gives it a default axis id.
        /// </summary>
        public string Id { get; set; }

        public static readonly DependencyProperty VisibleRangeProperty = DependencyProperty.Register(nameof(VisibleRange), typeof(IRange), typeof(AxisBase));

        public static readonly DependencyProperty AxisTitleProperty = DependencyProperty.Register(nameof(AxisTitle), typeof(object), typeof(AxisBase));

        public static readonly DependencyProperty LabelProviderProperty = DependencyProperty.Register(nameof(LabelProvider), typeof(ILabelProvider), typeof(AxisBase));

        public static readonly DependencyProperty TickProviderProperty = DependencyProperty.Register(nameof(TickProvider), typeof(NumericTickProvider), typeof(AxisBase));

        public IRange VisibleRange
        {
            get => (IRange)GetValue(VisibleRangeProperty);
            set => SetValue(VisibleRangeProperty, value);
        }

        public AxisAlignment AxisAlignment { get; set; }

        public object AxisTitle
        {
            get => GetValue(AxisTitleProperty);
            set => SetValue(AxisTitleProperty, value);
        }

        public bool DrawMinorGridLines { get; set; }

        public bool DrawMajorGridLines { get; set; }

        public bool DrawMajorBands { get; set; }

        public Style MajorGridLineStyle { get; set; }

        public Brush TickTextBrush { get; set; }

        public Style TickLabelStyle { get; set; }

        public ILabelProvider LabelProvider
        {
            get => (ILabelProvider)GetValue(LabelProviderProperty);
            set => SetValue(LabelProviderProperty, value);
        }

        public NumericTickProvider TickProvider
        {
            get => (NumericTickProvider)GetValue(TickProviderProperty);
            set => SetValue(TickProviderProperty, value);
        }

        private bool IsVertical => AxisAlignment == AxisAlignment.Left || AxisAlignment == AxisAlignment.Right;

        public double GetAxisSize()
        {
            return IsVertical ? ActualHeight : ActualWidth;
        }

        public ICoordinateCalculator<double> GetCurrentCoordinateCalculator()
        {
            // In this stub a range other than a DoubleRange, or no range at all, gives 0 to 0.
            var range = VisibleRange as DoubleRange ?? new DoubleRange(0, 0);
            return new LinearCoordinateCalculator(range.Min, range.Max, GetAxisSize(), IsVertical);
        }
    }
}
