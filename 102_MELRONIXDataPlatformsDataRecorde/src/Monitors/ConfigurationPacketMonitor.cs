/*
 * Watches incoming packets and raises ConfigurationPacketCompleted after no new configuration id
 * has arrived for the configured number of seconds. The first new id starts a background loop that
 * checks once a second whether that quiet period has passed. The set of ids is never cleared, so
 * the loop starts once per monitor and the event fires at most once.
 */
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Constants;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Monitors;

internal class ConfigurationPacketMonitor : IConfigurationPacketMonitor, IHandler<IReceivedPacketDto>
{
    public event EventHandler<EventArgs> ConfigurationPacketCompleted;

    private readonly HashSet<string> knownConfigurations = new();
    private readonly object hashLock = new();
    private DateTime lastUpdated;

    private readonly int waitTimeToNotifyInSeconds;

    public ConfigurationPacketMonitor(int waitTimeToNotifyInSeconds)
    {
        this.waitTimeToNotifyInSeconds = waitTimeToNotifyInSeconds;
    }

    public void Handle(IReceivedPacketDto obj)
    {
        if (obj.Packet.Type != PacketTypeConstants.ConfigurationType)
        {
            return;
        }
        ConfigurationPacket packet = ConfigurationPacket.Parser.ParseFrom(obj.Packet.Content);

        lock (hashLock)
        {
            // A repeated ConfigId returns here without touching lastUpdated, so a configuration
            // that is sent again does not extend the wait.
            if (!knownConfigurations.Add(packet.ConfigId))
                return;

            lastUpdated = DateTime.Now;

            if (knownConfigurations.Count == 1)
            {
                _ = Task.Run(NotifyIfFinished);
            }
        }
    }

    private async Task NotifyIfFinished()
    {
        var timeout = TimeSpan.FromSeconds(waitTimeToNotifyInSeconds);

        // With a 5-second wait, if new ids arrive at 0s and 3s, the loop keeps waiting until about
        // 8s. The one-second delay can push the event up to a second later than that.
        while (DateTime.Now - lastUpdated < timeout)
        {
            await Task.Delay(1000);
        }

        ConfigurationPacketCompleted?.Invoke(this, EventArgs.Empty);
    }
}
