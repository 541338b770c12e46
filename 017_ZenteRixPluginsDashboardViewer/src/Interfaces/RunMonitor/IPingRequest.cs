namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor
{
    /// <summary>
    /// Checks that the run monitor answers.
    /// </summary>
    interface IPingRequest : IRunMonitorRequest
    {
    }
}
