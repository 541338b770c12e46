/*
 * Turns an error packet from the USB logger into recorder error data and wraps it in a packet
 * container tagged with the packet's data source, session key, the error data type name and
 * "USBLogger".
 */
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Factories;

internal sealed class ErrorDataPacketContainerFactory : IPacketContainerFactory<ErrorPacketDto>
{
    public IPacketContainer Create(ErrorPacketDto packet)
    {
        // The two enums are mapped by a single comparison each, not value by value. A Yellow type
        // stays Yellow and any other type becomes Red. An Active status stays Active and any other
        // status becomes Reset.
        var errorData = new ErrorData(packet.Identifier, packet.TimeSinceEpoch, packet.AppName, packet.Group,
            packet.Name, packet.Description,
            packet.Type == MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations.ErrorType.Yellow ? DataRecorder.Core.Contracts.DataPackets.ErrorType.Yellow : DataRecorder.Core.Contracts.DataPackets.ErrorType.Red,
            packet.Status == MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations.ErrorStatus.Active ? DataRecorder.Core.Contracts.DataPackets.ErrorStatus.Active : DataRecorder.Core.Contracts.DataPackets.ErrorStatus.Reset);
        return new PacketContainer<ErrorData>(packet.DataSource, packet.SessionKey, nameof(DataType.ErrorData), errorData, "USBLogger");
    }
}
