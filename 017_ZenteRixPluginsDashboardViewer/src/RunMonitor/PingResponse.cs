/*
 * Run monitor reply to a ping, adding nothing beyond the shared response base.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor;

namespace ZenteRix.Plugins.Dashboard.Viewer.RunMonitor
{
    [ExcludeFromCodeCoverage]
    internal sealed class PingResponse : RunMonitorResponseBase, IPingResponse
    {
    }
}
