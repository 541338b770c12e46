/*
 * Copies a MarkerPacket's timestamp, label, type, description, source, value and end time, in that
 * order, into a new MarkerData with no conversion or checks.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Data;

internal class MarkerDataFactory : IMarkerDataFactory
{
    public MarkerData Create(MarkerPacket packet)
    {
        return new MarkerData(packet.Timestamp, packet.Label, packet.Type, packet.Description, packet.Source,
            packet.Value, packet.EndTime);
    }
}
