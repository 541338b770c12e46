/*
 * Request contract for the run monitor that exposes only a read-only command string.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor
{
    interface IRunMonitorRequest
    {
        string Command { get; }
    }
}
