/*
 * Response contract with a settable error code and error message, which ICarStatusResponse builds
 * on.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor
{
    interface IRunMonitorResponse
    {
        int ErrorCode { get; set; }
        string ErrorMessage { get; set; }
    }
}
