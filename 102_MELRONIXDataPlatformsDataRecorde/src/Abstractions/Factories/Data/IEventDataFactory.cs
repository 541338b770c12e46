using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;

/// <summary>
/// Converts a streamed EventPacket into the recorder's EventData.
/// </summary>
internal interface IEventDataFactory
{
    EventData Create(EventPacket packet);
}
