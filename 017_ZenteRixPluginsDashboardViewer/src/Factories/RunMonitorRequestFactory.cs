using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor;
using ZenteRix.Plugins.Dashboard.Viewer.RunMonitor;

namespace ZenteRix.Plugins.Dashboard.Viewer.Factories
{
    /// <summary>
    /// Creates the requests sent to the run monitor.
    /// </summary>
    internal sealed class RunMonitorRequestFactory : IRunMonitorRequestFactory
    {

        /// <summary>
        /// Each call returns a new request. No request instance is reused between calls.
        /// </summary>
        public ICarStatusRequest CreateCarStatusRequest()
        {
            return new CarStatusRequest();
        }

        public IPingRequest CreatePingRequest()
        {
            return new PingRequest();
        }
    }
}
