/*
 * Routes a packet DTO to whichever of nine type-specific container factories matches its runtime
 * type and returns the container that factory builds. PacketDtoConsumerFactory injects this
 * dispatcher into each PacketDtoConsumer, which calls it once for every DTO in a batch.
 */
#region

using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

#endregion

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Factories;

using System;

internal class PacketContainerContainerFactory(
    IPacketContainerFactory<PeriodicDataPacketDto> periodicDataPacketContainerFactory,
    IPacketContainerFactory<SynchroDataPacketDto> synchroDataPacketContainerFactory,
    IPacketContainerFactory<RowDataPacketDto> rowDataPacketContainerFactory,
    IPacketContainerFactory<LapPacketDto> lapDataPacketContainerFactory,
    IPacketContainerFactory<EventPacketDto> eventDataPacketContainerFactory,
    IPacketContainerFactory<ErrorPacketDto> errorDataPacketContainerFactory,
    IPacketContainerFactory<CanPacketDto> canDataPacketContainerFactory,
    IPacketContainerFactory<SessionStartDto> sessionStartPacketContainerFactory,
    IPacketContainerFactory<SessionEndDto> sessionEndPacketContainerFactory)
    : IPacketContainerFactory<IPacketDto>
{
    /// <summary>
    /// A null packet matches no type pattern, so it falls to the discard arm and fails on GetType
    /// with a NullReferenceException rather than the NotImplementedException raised for unknown
    /// types.
    /// </summary>
    public IPacketContainer Create(IPacketDto packet)
    {
        // Arms are tried from top to bottom, so a DTO whose type matches more than one pattern
        // goes to the first. Supporting a new DTO type needs both a new constructor parameter and
        // a new arm.
        return packet switch
        {
            PeriodicDataPacketDto periodicDataPacketDto =>
                periodicDataPacketContainerFactory.Create(periodicDataPacketDto),
            RowDataPacketDto rowDataPacketDto => rowDataPacketContainerFactory.Create(rowDataPacketDto),
            SynchroDataPacketDto synchroDataPacketDto => synchroDataPacketContainerFactory.Create(
                synchroDataPacketDto),
            LapPacketDto lapDataPacketDto => lapDataPacketContainerFactory.Create(lapDataPacketDto),
            EventPacketDto eventDataPacketDto => eventDataPacketContainerFactory.Create(eventDataPacketDto),
            ErrorPacketDto errorDataPacketDto => errorDataPacketContainerFactory.Create(errorDataPacketDto),
            CanPacketDto canDataPacketDto => canDataPacketContainerFactory.Create(canDataPacketDto),
            SessionStartDto sessionStartPacket => sessionStartPacketContainerFactory.Create(sessionStartPacket),
            SessionEndDto sessionEndPacket => sessionEndPacketContainerFactory.Create(sessionEndPacket),
            _ => throw new NotImplementedException("factory for " + packet.GetType().Name + " not implemented yet")
        };
    }
}
