/*
 * Holds one car's entry in a run monitor car status reply: its car number, lock car number, driver
 * initials and monitor state, all as settable properties.
 */
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.Dashboard.Viewer.RunMonitor
{
    [ExcludeFromCodeCoverage]
    [System.Diagnostics.DebuggerDisplay("Car {CarNumber}:{LockCarNumber}:{DriverInitials} = {Status}")]
    internal sealed class CarStatus
    {
        public string CarNumber { get; set; }
        public string DriverInitials { get; set; }
        public string LockCarNumber { get; set; }
        public CarMonitorState Status { get; set; }
    }
}
