namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Monitors;

internal interface IConfigurationPacketMonitorFactory
{
    /// <summary>
    /// The wait before catch-up starts is given in seconds.
    /// </summary>
    IConfigurationPacketMonitor Create(int waitTimeUntilCatchupStartsInSeconds);
}
