/*
 * Copies an EventPacket's timestamp and raw values into EventData.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Data;

internal class EventDataFactory : IEventDataFactory
{
    public EventData Create(EventPacket packet)
    {
        // HasDataFormatIdentifier picks which identifier is passed. When it is true, the event
        // identifier is null and the data format identifier is passed; when it is false, the
        // reverse applies.
        return new EventData(packet.Timestamp, packet.RawValues, packet.DataFormat.HasDataFormatIdentifier,  
             packet.DataFormat.HasDataFormatIdentifier ? null : packet.DataFormat.EventIdentifier,!packet.DataFormat.HasDataFormatIdentifier ? null : packet.DataFormat.DataFormatIdentifier);
    }
}
