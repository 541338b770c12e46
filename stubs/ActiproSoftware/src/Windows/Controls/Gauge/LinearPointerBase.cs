// Stand-in for ActiproSoftware.Windows.Controls.Gauge.LinearPointerBase (Actipro WPF gauges): a pointer at a value of its tick set, in a colour.
using System.Windows;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public abstract class LinearPointerBase : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(LinearPointerBase));

        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(nameof(Background), typeof(Brush), typeof(LinearPointerBase));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }
    }
}
