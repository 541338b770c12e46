namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor
{
    /// <summary>
    /// Asks the run monitor for the status of every car.
    /// </summary>
    interface ICarStatusRequest : IRunMonitorRequest
    {
    }
}
