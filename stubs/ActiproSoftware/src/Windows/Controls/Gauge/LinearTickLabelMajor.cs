// Stand-in for ActiproSoftware.Windows.Controls.Gauge.LinearTickLabelMajor (Actipro WPF gauges): the text of a major tick, from the tick's value, with its font size and offset from the scale.
using System.Globalization;
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class LinearTickLabelMajor : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(LinearTickLabelMajor),
            new PropertyMetadata(0d, (d, e) => ((LinearTickLabelMajor)d).Text = ((LinearTickLabelMajor)d).GetValueText((double)e.NewValue)));

        public static readonly DependencyProperty ScaleOffsetProperty = DependencyProperty.Register(nameof(ScaleOffset), typeof(Unit), typeof(LinearTickLabelMajor));

        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register(nameof(FontSize), typeof(Unit), typeof(LinearTickLabelMajor));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string Text { get; private set; }

        public Unit ScaleOffset
        {
            get => (Unit)GetValue(ScaleOffsetProperty);
            set => SetValue(ScaleOffsetProperty, value);
        }

        public Unit FontSize
        {
            get => (Unit)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        protected virtual string GetValueText(double value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
