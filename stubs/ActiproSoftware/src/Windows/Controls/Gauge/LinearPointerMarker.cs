// Stand-in for ActiproSoftware.Windows.Controls.Gauge.LinearPointerMarker (Actipro WPF gauges): a marker at the pointer's value.
namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class LinearPointerMarker : LinearPointerBase
    {
    }
}
