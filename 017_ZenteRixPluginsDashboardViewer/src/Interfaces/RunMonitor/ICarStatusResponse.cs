/*
 * Run monitor response contract that adds a settable list of car status entries to the inherited
 * error code and message.
 */
using System.Collections.Generic;

using ZenteRix.Plugins.Dashboard.Viewer.RunMonitor;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor
{
    interface ICarStatusResponse : IRunMonitorResponse
    {
        IList<CarStatus> CarStatusDetails { get; set; }
    }
}
