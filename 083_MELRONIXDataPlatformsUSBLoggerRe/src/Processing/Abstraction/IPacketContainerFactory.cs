/*
 * Turns one packet DTO of type T into a packet container; the interface is contravariant in T.
 */
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

internal interface IPacketContainerFactory<in T> where T : IPacketDto
{
    IPacketContainer Create(T packet);
}
