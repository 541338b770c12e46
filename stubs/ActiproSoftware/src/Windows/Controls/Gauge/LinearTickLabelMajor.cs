// Stand-in for ActiproSoftware.Windows.Controls.Gauge.LinearTickLabelMajor (Actipro WPF gauges): the text of a major tick, from the tick's value.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class LinearTickLabelMajor : TextBlock
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(LinearTickLabelMajor),
            new PropertyMetadata(0d, (d, e) => ((LinearTickLabelMajor)d).Text = ((LinearTickLabelMajor)d).GetValueText((double)e.NewValue)));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        protected virtual string GetValueText(double value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
