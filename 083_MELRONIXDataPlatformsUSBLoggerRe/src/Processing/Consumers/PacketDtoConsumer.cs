/*
 * Consumes batches of packet DTOs. Each DTO is turned into a packet container by the injected
 * factory, counted in the processing metrics, and then handed to the data feeder. For each item
 * the metrics are updated first, so a packet is counted before the feeder sees it. Items are
 * handled one at a time in list order, and the whole batch runs synchronously before the already
 * completed task is awaited.
 */
#region

using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.PromMetrics;

#endregion

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Consumers;

internal class PacketDtoConsumer : IBufferConsumer<IReadOnlyList<IPacketDto>>
{
    private readonly IProcessingServiceMetricsUpdater processingServiceMetricsUpdater;
    private readonly IHandler<IPacketContainer> dataFeeder;
    private readonly IPacketContainerFactory<IPacketDto> packetContainerContainerFactory;

    public PacketDtoConsumer(IPacketContainerFactory<IPacketDto> packetContainerContainerFactory,
        IProcessingServiceMetricsUpdater processingServiceMetricsUpdater, IHandler<IPacketContainer> dataFeeder)
    {
        this.processingServiceMetricsUpdater = processingServiceMetricsUpdater;
        this.dataFeeder = dataFeeder;
        this.packetContainerContainerFactory = packetContainerContainerFactory;
    }

    public async Task Consume(IReadOnlyList<IPacketDto> item)
    {
        // An empty list does nothing. An exception from the factory or the feeder leaves the
        // method, so later items in the same list are not handled.
        foreach (IPacketDto packetDto in item)
        {
            IPacketContainer packet = this.packetContainerContainerFactory.Create(packetDto);
            // The processed-messages counter goes up by exactly one per DTO, keyed by the
            // container's session key, data source and type.
            this.processingServiceMetricsUpdater.IncrementProcessedMessagesCounter(packet.SessionKey,
                packet.DataSource, packet.Type, 1);

            this.UpdateSampleCounter(packetDto, packet);
            this.dataFeeder.Handle(packet);
        }

        await Task.CompletedTask;
    }

    private void UpdateSampleCounter(IPacketDto packet, IPacketContainer message)
    {
        switch (packet)
        {
            // Periodic packets count every value across all columns, so three columns of 10 values
            // add 30.
            case PeriodicDataPacketDto periodicDataPacket:
                this.processingServiceMetricsUpdater.IncrementSamplesCounter(
                    packet.SessionKey,
                    packet.DataSource,
                    message.Type, periodicDataPacket.Columns.Sum(i => i.Values.Length));
                break;

            case RowDataPacketDto rowDataPacket:
                this.processingServiceMetricsUpdater.IncrementSamplesCounter(
                    packet.SessionKey,
                    packet.DataSource,
                    message.Type,
                    rowDataPacket.Row.Values.Length);
                break;

            case SynchroDataPacketDto synchroDataPacket:
                this.processingServiceMetricsUpdater.IncrementSamplesCounter(
                    packet.SessionKey,
                    packet.DataSource,
                    message.Type,
                    synchroDataPacket.SampleColumn.Values.Length);
                break;

            // Any DTO that is not periodic, row or synchro data, such as a lap, event or session
            // marker, counts as a single sample.
            default:
                this.processingServiceMetricsUpdater.IncrementSamplesCounter(
                    packet.SessionKey,
                    packet.DataSource,
                    message.Type,
                    1);
                break;
        }
    }
}
