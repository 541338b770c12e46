// Stand-in for ActiproSoftware.Windows.Controls.Gauge.LinearPointerBar (Actipro WPF gauges): a bar from the scale's start to the pointer's value.
namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class LinearPointerBar : LinearPointerBase
    {
    }
}
