/*
 * Catches up on streams by reading packets from the packet reader service and passing the
 * non-configuration ones, through a bounded buffer, to the main handler packet filter. Each stream
 * is registered once, either by the stream notifier's new-stream event or by its first packet read
 * here, with the submit time it was registered at. A stream counts as caught up once a read packet
 * reaches that time. When every registered stream has caught up, CatchUpCompleted is raised and
 * Stop runs. Handle does nothing until Start has run, and Stop lets the buffer drain in the
 * background before stopping it.
 */
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using ILogger = MELRONIX.DataPlatforms.Abstractions.Logging.ILogger;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Constants;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Providers;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

internal class CatchUpPacketReader : ICatchUpPacketReader, MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions.IHandler<IReceivedPacketDto>, IBufferConsumer<IReceivedPacketDto>
{
    private readonly IPacketReaderService packetReaderService;
    private readonly MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions.IHandler<IReceivedPacketDto> dataFeeder;
    private readonly IStreamNotifier streamNotifier;
    private readonly ILogger logger;
    private readonly string sessionKey;
    private readonly string dataSource;

    private readonly BoundedRunnableBuffer<IReceivedPacketDto> writeBuffer;
    /// <summary>
    /// Keyed by stream name. Each value holds the submit time, packet type and message id the
    /// stream was registered with, plus a flag set once catch-up reaches that time. Entries are
    /// only added, never removed, so a repeat registration of a stream is ignored.
    /// </summary>
    private readonly Dictionary<string, (DateTime, string, ulong, bool)> firstPacketDictionary = new();

    public CatchUpPacketReader(IPacketReaderService packetReaderService,
        IPacketHandlerProvider packetHandlerProvider,
        IStreamNotifier streamNotifier,
        ILogger logger,
        string sessionKey,
        string dataSource)
    {
        this.packetReaderService = packetReaderService;
        dataFeeder = packetHandlerProvider.MainHandlerPacketFilter;
        this.streamNotifier = streamNotifier;
        this.logger = logger;
        this.sessionKey = sessionKey;
        this.dataSource = dataSource;

        // Subscribed here rather than in Start, so streams announced before Start are also
        // registered and wait for catch-up.
        this.streamNotifier.NewStreamDetected += StreamNotifier_NewStreamDetected;

        IsStarted = false;
        // This instance is the buffer's consumer, so items written in Handle come back through
        // Consume to the main handler packet filter.
        writeBuffer = new BoundedRunnableBuffer<IReceivedPacketDto>(logger, "catch_up_writing_bounded_buffer",
                                                                    null, this, new BoundingOptions(500, 1000, 75, 50, 50, 5, 25, 1));
    }

    public event EventHandler<CatchUpInfoEventArgs>? CatchUpStarted;
    public event EventHandler<CatchUpInfoEventArgs>? CatchUpCompleted;

    public bool IsStarted { get; private set; }

    public async Task Consume(IReceivedPacketDto item)
    {
        dataFeeder.Handle(item);
        await Task.CompletedTask;
    }

    public void Start()
    {
        if (IsStarted)
        {
            return;
        }

        // Any packet delivered to Handle before IsStarted is set below is dropped.
        packetReaderService.AddHandler(this);
        packetReaderService.Initialise();
        packetReaderService.Start();
        writeBuffer.Run();

        logger.Info("Stream Catch Up Started.");
        IsStarted = true;
        CatchUpStarted?.Invoke(this, new CatchUpInfoEventArgs(dataSource, sessionKey));
    }

    public void Stop()
    {
        if (!IsStarted)
        {
            return;
        }

        streamNotifier.NewStreamDetected -= StreamNotifier_NewStreamDetected;
        packetReaderService.RemoveHandler(this);
        packetReaderService.Stop();
        packetReaderService.Dispose();

        // Runs in the background so Stop, which Handle itself calls, returns at once. The buffer
        // is polled once a second and stopped only when it is empty, so packets already queued
        // still reach the main handler.
        _ = Task.Run(async () =>
        {
            while (!writeBuffer.IsEmpty)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            writeBuffer.Stop();
        });

        IsStarted = false;
    }

    public void Handle(IReceivedPacketDto obj)
    {
        if (!IsStarted)
        {
            return;
        }

        if (!firstPacketDictionary.TryGetValue(obj.Stream, out var value))
        {
            // A stream first seen here is registered with this packet's own submit time, so the
            // comparison below flags it at once. Only streams registered earlier by the notifier,
            // with a later time, keep catching up.
            if (!TryAddStreamToCatchUp(obj.Stream, obj.SubmitTime, obj.Packet.Type, obj.Packet.Id))
            {
                return;
            }

            value = firstPacketDictionary[obj.Stream];
        }

        if (value.Item4)
        {
            return;
        }

        // Example: a stream registered by the notifier at 12.0 s stays open while packets stamped
        // 11.5 s pass. The first packet at or after 12.0 s sets the flag and is still buffered.
        // Later packets of that stream return at the check above.
        if (obj.SubmitTime >= value.Item1)
        {
            firstPacketDictionary[obj.Stream] = new ValueTuple<DateTime, string, ulong, bool>(value.Item1, value.Item2, value.Item3, true);
        }

        if (obj.Packet.Type != PacketTypeConstants.ConfigurationType)
        {
            writeBuffer.Write(obj);
        }

        // Catch-up ends only when every registered stream is flagged. The dictionary is not empty
        // here, because this packet's stream was just found or added.
        if (firstPacketDictionary.Count(x => x.Value.Item4) != firstPacketDictionary.Count)
        {
            return;
        }

        CatchUpCompleted?.Invoke(this, new CatchUpInfoEventArgs(dataSource, sessionKey));
        logger.Info("Stream Catch Up ended.");

        Stop();
    }

    private void StreamNotifier_NewStreamDetected(object? sender, NewStreamEventArgs e)
    {
        TryAddStreamToCatchUp(e.StreamName, e.SubmitTime, e.PacketType, e.MessageId);
    }

    private bool TryAddStreamToCatchUp(string streamName, DateTime submitTime, string packetType, ulong messageId)
    {
        // Returning false also makes Handle drop this stream's packets without registering the
        // stream.
        if (streamName == "Reading_End_Stream")
        {
            return false;
        }

        return firstPacketDictionary.TryAdd(streamName, new ValueTuple<DateTime, string, ulong, bool>(submitTime, packetType, messageId, false));
    }
}
