/*
 * Run monitor reply to a car status request, carrying the returned list of per-car status entries.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor;

namespace ZenteRix.Plugins.Dashboard.Viewer.RunMonitor
{
    [ExcludeFromCodeCoverage]
    internal sealed class CarStatusResponse : RunMonitorResponseBase, ICarStatusResponse
    {
        public IList<CarStatus> CarStatusDetails { get; set; }
    }
}
