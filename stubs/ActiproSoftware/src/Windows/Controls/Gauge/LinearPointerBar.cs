// Stand-in for ActiproSoftware.Windows.Controls.Gauge.LinearPointerBar (Actipro WPF gauges): a bar from the scale's start to the pointer's value, PointerAscent across the scale.
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class LinearPointerBar : LinearPointerBase
    {
        public static readonly DependencyProperty PointerAscentProperty = DependencyProperty.Register(nameof(PointerAscent), typeof(Unit), typeof(LinearPointerBar));

        public Unit PointerAscent
        {
            get => (Unit)GetValue(PointerAscentProperty);
            set => SetValue(PointerAscentProperty, value);
        }
    }
}
