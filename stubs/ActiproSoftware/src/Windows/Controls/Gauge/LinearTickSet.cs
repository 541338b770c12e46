// Stand-in for ActiproSoftware.Windows.Controls.Gauge.LinearTickSet (Actipro WPF gauges): a set of ticks on a linear scale.
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class LinearTickSet : FrameworkElement
    {
    }
}
