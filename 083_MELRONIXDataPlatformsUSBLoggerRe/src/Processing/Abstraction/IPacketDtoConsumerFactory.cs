/*
 * Creates consumers that take batches of packet DTOs, as read-only lists, from a buffer.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

internal interface IPacketDtoConsumerFactory
{
    IBufferConsumer<IReadOnlyList<IPacketDto>> Create();
}
