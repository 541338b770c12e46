// Stand-in for ActiproSoftware.Windows.Controls.Gauge.LinearRange (Actipro WPF gauges): a band of its tick set between two values, in a colour.
using System.Windows;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class LinearRange : FrameworkElement
    {
        public static readonly DependencyProperty StartValueProperty = DependencyProperty.Register(nameof(StartValue), typeof(double), typeof(LinearRange));

        public static readonly DependencyProperty EndValueProperty = DependencyProperty.Register(nameof(EndValue), typeof(double), typeof(LinearRange));

        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(nameof(Background), typeof(Brush), typeof(LinearRange));

        public double StartValue
        {
            get => (double)GetValue(StartValueProperty);
            set => SetValue(StartValueProperty, value);
        }

        public double EndValue
        {
            get => (double)GetValue(EndValueProperty);
            set => SetValue(EndValueProperty, value);
        }

        public Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }
    }
}
