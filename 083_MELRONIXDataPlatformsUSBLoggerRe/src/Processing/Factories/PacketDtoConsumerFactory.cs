/*
 * Builds packet DTO consumers on demand. Each consumer is wired to a fresh set of the nine
 * type-specific container factories, a fresh metrics updater, and the single handler passed to
 * this factory.
 */
#region

using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Consumers;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.PromMetrics;

#endregion

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Factories;

internal class PacketDtoConsumerFactory(
    IHandler<IPacketContainer> packetContainerHandler) :IPacketDtoConsumerFactory
{
    public IBufferConsumer<IReadOnlyList<IPacketDto>> Create()
    {
        // Only the handler is shared between consumers from repeated Create calls; the factories
        // and the metrics updater are new objects each time.
        return new PacketDtoConsumer(
            new PacketContainerContainerFactory(
                new PeriodicDataPacketContainerFactory(),
                new SynchroDataPacketContainerFactory(),
                new RowDataPacketContainerFactory(),
                new LapDataPacketContainerFactory(),
                new EventDataPacketContainerFactory(),
                new ErrorDataPacketContainerFactory(),
                new CanDataPacketContainerFactory(),
                new SessionStartPacketContainerFactory(),
                new SessionEndPacketContainerFactory()),
                new ProcessingServiceMetricsUpdater(),
                packetContainerHandler);
    }
}
