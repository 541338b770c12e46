/*
 * Spreads validated message block lists across several parallel batch handlers. Handle queues each
 * list in a main buffer that this class consumes. Consume takes the start-of-session and
 * end-of-session entries out of the list. Each of those markers is written to every worker buffer,
 * while the remaining data list goes whole to one worker buffer, picked round-robin. Each worker
 * buffer raises ItemReady, which calls its own batch handler built by
 * BatchValidatedMessageBlockInfoHandlerFactory.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.Contracts.MessageValidator;
using MELRONIX.DataPlatforms.Contracts.MessageValidator.Entities;
using MELRONIX.DataPlatforms.Contracts.Specification;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.EngineeringConversion.Core.Abstractions;
using MELRONIX.DataPlatforms.EngineeringConversion.Core.Factories;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Utilities;
using MELRONIX.DataPlatforms.MessageValidator.Component.Abstraction;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Handlers;

internal class ProcessingConcurrentValidatedMessageBlockInfoHandler : IValidatedMessageBlockInfoHandler, IBufferConsumer<IReadOnlyList<IValidatedMessageBlockInfo>>
{
    /// <summary>
    /// There is one worker buffer per instance, and index i here matches the round-robin index in
    /// WriteLoadBalancedBuffers.
    /// </summary>
    private readonly List<AutoStartBuffer<IReadOnlyList<IValidatedMessageBlockInfo>>> loadingBuffers = new();
    private readonly AutoStartBuffer<IReadOnlyList<IValidatedMessageBlockInfo>> mainBuffer;
    private readonly int numberOfInstances;
    /// <summary>
    /// The round-robin position. It is used only inside Consume, which the main buffer calls.
    /// </summary>
    private int counter;

    public ProcessingConcurrentValidatedMessageBlockInfoHandler(
        ILogger logger,
        ISessionBasedEssentialsService sessionBasedEssentialsService,
        IHandler<IReadOnlyList<IPacketDto>> packetDtoHandler,
        IDataFormatManagerServiceClient dataFormatManagerService,
        int numberOfInstances = 1,
        IEngineeringConversionMetricUpdater engineeringConversionMetricUpdater = null,
        IBufferMetricUpdaterFactory bufferMetricUpdaterFactory = null)
    {
        this.numberOfInstances = numberOfInstances;
        // This class is the main buffer's consumer, so lists written by Handle arrive later in
        // Consume rather than on the caller's thread.
        this.mainBuffer = new AutoStartBuffer<IReadOnlyList<IValidatedMessageBlockInfo>>(logger, "processing_validated_block_entry",
            bufferMetricUpdaterFactory?.Create(new BufferMetricUpdaterCreationOption("processing_validated_block_entry")), this);

        for (int i = 0; i < numberOfInstances; i++)
        {
            // Each worker gets its own batch handler instance, but all of them share the same
            // services and packet DTO handler.
            var batchValidatedBlockHandler = new BatchValidatedMessageBlockInfoHandlerFactory()
                .Create(new BatchValidatedMessageBlockInfoHandlerFactoryOption(logger, dataFormatManagerService, sessionBasedEssentialsService, new TimestampUtilities(), engineeringConversionMetricUpdater, packetDtoHandler));

            // No consumer is passed to the worker buffers. Their items reach the batch handler
            // only through the ItemReady subscription below.
            var buffer = new AutoStartBuffer<IReadOnlyList<IValidatedMessageBlockInfo>>(logger,
                $"{"processing_validated_block_process"}_{i}",
                bufferMetricUpdaterFactory?.Create(new BufferMetricUpdaterCreationOption($"{"processing_validated_block_process"}_{i}")));
            loadingBuffers.Add(buffer);
            buffer.ItemReady += (_, items) => batchValidatedBlockHandler.Handle(items);
        }
    }

    /// <summary>
    /// If a list holds more than one start or end marker, only the last of each kind is kept and
    /// sent.
    /// </summary>
    public async Task Consume(IReadOnlyList<IValidatedMessageBlockInfo> item)
    {
        // Holds every entry that is neither a start nor an end marker, in its original order.
        var messages = new List<IValidatedMessageBlockInfo>();
        IValidatedMessageBlockInfo sessionStartMessage = null;
        IValidatedMessageBlockInfo sessionEndMessage = null;

        foreach (var message in item)
        {
            switch (message)
            {
                case ValidatedStartOfSessionInfo start:
                    sessionStartMessage = start;
                    continue;
                case ValidatedEndOfSessionInfo end:
                    sessionEndMessage = end;
                    continue;
            }

            messages.Add(message);
        }

        // Start is sent before the data and end after it, so when one list holds start, data and
        // end, each worker sees that data inside the session boundaries.
        if (sessionStartMessage != null) SendStartSessionMessageToAllBuffers(sessionStartMessage);
        if (messages.Count > 0) WriteLoadBalancedBuffers(messages);
        if (sessionEndMessage != null) SendEndSessionMessageToAllBuffers(sessionEndMessage);

        await Task.CompletedTask;
    }

    public void Handle(IReadOnlyList<IValidatedMessageBlockInfo> validatedMessageBlockInfos)
        => mainBuffer.Write(validatedMessageBlockInfos);

    /// <summary>
    /// Every worker needs the session start, because any of them may receive that session's data.
    /// </summary>
    private void SendStartSessionMessageToAllBuffers(IValidatedMessageBlockInfo sessionStartMessage)
    {
        foreach (var loadingBuffer in loadingBuffers)
            loadingBuffer.Write([sessionStartMessage]);
    }

    /// <summary>
    /// Every worker gets the end marker too, each in its own one-element list, just as with the
    /// start marker.
    /// </summary>
    private void SendEndSessionMessageToAllBuffers(IValidatedMessageBlockInfo sessionEndMessage)
    {
        foreach (var loadingBuffer in loadingBuffers)
            loadingBuffer.Write([sessionEndMessage]);
    }

    /// <summary>
    /// The whole data list goes to a single buffer. With 3 instances, successive calls write to
    /// buffers 0, 1, 2, 0 and so on. The counter is reset to 0 when it reaches the instance count,
    /// so it never grows past that count.
    /// </summary>
    private void WriteLoadBalancedBuffers(IReadOnlyList<IValidatedMessageBlockInfo> dataList)
    {
        loadingBuffers[counter % numberOfInstances].Write(dataList);
        counter++;

        if (counter == numberOfInstances)
            counter = 0;
    }
}
