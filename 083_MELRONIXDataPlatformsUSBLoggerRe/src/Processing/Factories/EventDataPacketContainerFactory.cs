/*
 * Turns an event packet from the USB logger into recorder event data and wraps it in a packet
 * container with the event data type name and the "USBLogger" source label.
 */
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Factories;

internal sealed class EventDataPacketContainerFactory : IPacketContainerFactory<EventPacketDto>
{
    public IPacketContainer Create(EventPacketDto packet)
    {
        // The three event data fields become a three-element array in the order 1, 2, 3. The
        // boolean argument is always passed as false here.
        var eventData = new EventData(packet.NanosecondsSinceEpoch, [packet.EventData1, packet.EventData2, packet.EventData3], false, packet.EventIdentifier);
        return new PacketContainer<EventData>(packet.DataSource, packet.SessionKey, nameof(DataType.EventData), eventData, "USBLogger");
    }
}
