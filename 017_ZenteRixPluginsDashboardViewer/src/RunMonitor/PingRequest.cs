/*
 * Run monitor request whose constructor sets the command text to PING on the shared request base.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor;

namespace ZenteRix.Plugins.Dashboard.Viewer.RunMonitor
{
    [ExcludeFromCodeCoverage]
    internal sealed class PingRequest : RunMonitorRequestBase, IPingRequest
    {
        public PingRequest()
        {
            Command = "PING";
        }
    }
}
