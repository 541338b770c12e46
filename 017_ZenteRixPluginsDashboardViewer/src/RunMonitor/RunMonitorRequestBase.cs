using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor;

namespace ZenteRix.Plugins.Dashboard.Viewer.RunMonitor
{
    /// <summary>
    /// Base class for all requests to the Run Monitor web server.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal abstract class RunMonitorRequestBase : IRunMonitorRequest
    {
        /// <summary>
        /// Gets the command.
        /// </summary>
        public string Command { get; protected set; }
    }
}
