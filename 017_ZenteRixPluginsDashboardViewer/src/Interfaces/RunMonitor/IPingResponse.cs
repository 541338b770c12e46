namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor
{
    /// <summary>
    /// The run monitor's answer to a ping.
    /// </summary>
    interface IPingResponse : IRunMonitorResponse
    {
    }
}
