using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Monitors;

/// <summary>
/// Watches configuration packets and reports when no new configuration has arrived for a while.
/// </summary>
internal interface IConfigurationPacketMonitor : IHandler<IReceivedPacketDto>
{
    event EventHandler<EventArgs> ConfigurationPacketCompleted;
}
