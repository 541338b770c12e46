/*
 * Makes a new ConfigurationPacketMonitor on each call and passes the wait time through unchanged
 * as the monitor's notify delay in seconds.
 */
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Monitors;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories;

internal class ConfigurationPacketMonitorFactory : IConfigurationPacketMonitorFactory
{
    public IConfigurationPacketMonitor Create(int waitTimeUntilCatchupStartsInSeconds)
    {
        return new ConfigurationPacketMonitor(waitTimeUntilCatchupStartsInSeconds);
    }
}
