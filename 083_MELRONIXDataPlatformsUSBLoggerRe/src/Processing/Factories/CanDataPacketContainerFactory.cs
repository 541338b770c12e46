/*
 * Turns a CAN packet from the USB logger into a raw CAN record and wraps it in a packet container.
 * The container is tagged with the packet's data source and session key, the raw CAN data type
 * name and the source label "USBLogger".
 */
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Factories;

internal class CanDataPacketContainerFactory: IPacketContainerFactory<CanPacketDto>
{
    public IPacketContainer Create(CanPacketDto packet)
    {
        // Only a Tx direction maps to AllCan. Every other direction value, including any future
        // one, becomes RxCan.
        var rawEventData = new RawCanData(packet.NanosecondsSinceEpoch, packet.CanBus, packet.CanId, packet.Payload,
            packet.TxRx == MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations.CanTxRx.Tx ? DataRecorder.Core.Contracts.DataPackets.CanType.AllCan : DataRecorder.Core.Contracts.DataPackets.CanType.RxCan);
        return new PacketContainer<RawCanData>(packet.DataSource, packet.SessionKey, nameof(DataRecorder.Core.Abstractions.DataType.RawCanData), rawEventData, "USBLogger");
    }
}
