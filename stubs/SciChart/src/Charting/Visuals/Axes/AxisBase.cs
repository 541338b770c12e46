// Stand-in for SciChart.Charting.Visuals.Axes.AxisBase (SciChart WPF charts): an axis control: its range, look and label provider (a renderer: nothing is drawn here).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Axes
{
    public abstract class AxisBase : Control, IAxis
    {
        public string Id { get; set; }

        public IRange VisibleRange { get; set; }

        public AxisAlignment AxisAlignment { get; set; }

        public object AxisTitle { get; set; }

        public bool DrawMinorGridLines { get; set; }

        public bool DrawMajorGridLines { get; set; }

        public bool DrawMajorBands { get; set; }

        public Style MajorGridLineStyle { get; set; }

        public Brush TickTextBrush { get; set; }

        public Style TickLabelStyle { get; set; }

        public ILabelProvider LabelProvider { get; set; }

        private bool IsVertical => AxisAlignment == AxisAlignment.Left || AxisAlignment == AxisAlignment.Right;

        public double GetAxisSize()
        {
            return IsVertical ? ActualHeight : ActualWidth;
        }

        public ICoordinateCalculator<double> GetCurrentCoordinateCalculator()
        {
            var range = VisibleRange as DoubleRange ?? new DoubleRange(0, 0);
            return new LinearCoordinateCalculator(range.Min, range.Max, GetAxisSize(), IsVertical);
        }
    }
}
