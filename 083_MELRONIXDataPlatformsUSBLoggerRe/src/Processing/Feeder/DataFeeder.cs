/*
 * Sends packet containers through per-session buffers. Handle writes a packet to the session's
 * reading buffer, and this class consumes that buffer. Consume then forwards the packet to the
 * session's feeding buffer, whose FeederBufferConsumer passes it to the handler registered in
 * Start. Packets that arrive before a handler is registered wait in a per-session retry buffer and
 * are replayed when Start runs. Packets also arrive from the configuration processor's
 * ConfigProcessed event. Stop removes every dictionary entry for a session, so any later packets
 * for that session go back to the retry path.
 */
using System.Collections.Concurrent;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.Core.PrometheusMetrics;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions.Buffers;
using MELRONIX.DataPlatforms.DataRecorder.Core.Buffers;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Consumers;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Feeder;

internal class DataFeeder : IDataFeeder,
    IBufferConsumer<IPacketContainer>,
    IHandler<IPacketContainer>
{
    /// <summary>
    /// Guards CheckAndCreateBuffers so that two threads handling the same new session cannot both
    /// build and register a reading and feeding buffer pair.
    /// </summary>
    private readonly object bufferCreationLock = new();
    private readonly ILogger logger;
    /// <summary>
    /// Feeding buffers are keyed by session key. Their consumer passes packets to the session
    /// handler.
    /// </summary>
    private readonly ConcurrentDictionary<string, AutoStartBuffer<IPacketContainer>> feedingBuffers = new();
    /// <summary>
    /// Reading buffers are keyed by session key and consumed by this class through Consume. A
    /// session has buffers here only if it also has an entry in feedingBuffers.
    /// </summary>
    private readonly ConcurrentDictionary<string, AutoStartBuffer<IPacketContainer>> readingBuffers = new();
    private readonly ConcurrentDictionary<string, IPacketContainerHandler> packetContainerHandlers = new();
    /// <summary>
    /// Holds packets that arrived for a session with no registered handler, until Start replays
    /// them.
    /// </summary>
    private readonly ConcurrentDictionary<string, IRetryBuffer<IPacketContainer>> retryBuffers = new();

    public DataFeeder(ILogger logger, IConfigurationProcessor configurationProcessor)
    {
        this.logger = logger;
        configurationProcessor.ConfigProcessed += ConfigurationProcessor_ConfigProcessed;
    }

    public async Task Consume(IPacketContainer item)
    {
        // If the session was stopped after the packet entered the reading buffer, the packet is
        // routed again through Handle, which holds it until the session is started again.
        if (feedingBuffers.TryGetValue(item.SessionKey, out var feedingBuffer))
        {
            feedingBuffer.Write(item);
        }
        else
        {
            Handle(item);
        }
        await Task.CompletedTask;
    }

    /// <summary>
    /// Only the first handler registered for a session key is kept. A repeated Start with the same
    /// key does nothing until Stop removes it.
    /// </summary>
    public void Start(string dataSource, string sessionKey, IPacketContainerHandler packetContainerHandler)
    {
        if (!packetContainerHandlers.TryGetValue(sessionKey, out _))
        {
            packetContainerHandlers[sessionKey] = packetContainerHandler;
            // Buffer creation reads packetContainerHandlers[sessionKey], so the handler has to be
            // stored first.
            CheckAndCreateBuffers(sessionKey);

           if (retryBuffers.TryGetValue(sessionKey, out var retryBuffer))
           {
               // The replay runs on a background task. By then the handler is registered, so each
               // replayed packet goes through Handle into the reading buffer instead of back into
               // the retry buffer.
               Task.Run(() =>
               {
                   foreach (var retryPacket in retryBuffer.GetRetryPackets())
                   {
                       Handle(retryPacket);
                   }
               });
           }
        }
    }

    public void Stop(string sessionKey)
    {
        feedingBuffers.Remove(sessionKey, out _);
        readingBuffers.Remove(sessionKey, out _);
        packetContainerHandlers.Remove(sessionKey, out _);
        retryBuffers.Remove(sessionKey, out _);
    }

    /// <summary>
    /// Handle is also the target for packets rerouted from Consume and for replayed retry packets.
    /// It never throws for an unknown session; it holds the packet instead.
    /// </summary>
    public void Handle(IPacketContainer obj)
    {
        var sessionKey = obj.SessionKey;
        if (!packetContainerHandlers.TryGetValue(sessionKey, out var handler))
        {
            // The retry buffer is created on the first packet of a session that has no handler
            // yet.
            if (!retryBuffers.TryGetValue(sessionKey, out var retryBuffer))
            {
                retryBuffer = new RetryBuffer<IPacketContainer>();
                retryBuffers.TryAdd(sessionKey, retryBuffer);
            }
            retryBuffer.AddPacket(obj);

            return;
        }

        // This covers a handler that is registered but whose buffers are not built yet.
        CheckAndCreateBuffers(sessionKey);

        if (readingBuffers.TryGetValue(sessionKey, out var buffer))
        {
            buffer.Write(obj);
        }
    }

    /// <summary>
    /// Packets produced by configuration processing take the same path as any other packet,
    /// including retry when their session has not started.
    /// </summary>
    private void ConfigurationProcessor_ConfigProcessed(object sender, IPacketContainer e)
    {
        Handle(e);
    }

    private void CheckAndCreateBuffers(string sessionKey)
    {
        lock (bufferCreationLock)
        {
            if (readingBuffers.TryGetValue(sessionKey, out _) == false)
            {
                // The session key goes into both buffer names, so each session gets its own metric
                // names.
                var readerBufferName = "reading_buffer_dto_" + sessionKey;
                var writerBufferName = "feeding_buffer_dto_" + sessionKey;

                // Passing this as the consumer makes the reading buffer drain into Consume, which
                // is the step that checks whether the session still exists.
                var readingBuffer = new AutoStartBuffer<IPacketContainer>(logger, readerBufferName, new BufferMetricUpdater(readerBufferName), this);

                var feedingBufferConsumer = new FeederBufferConsumer(logger, packetContainerHandlers[sessionKey]);

                var feedingBuffer = new AutoStartBuffer<IPacketContainer>(logger, writerBufferName, new BufferMetricUpdater(writerBufferName), feedingBufferConsumer);

                // The reading buffer is registered as well as the feeding buffer, and the check
                // above looks only at reading buffers.
                readingBuffers[sessionKey] = readingBuffer;
                feedingBuffers[sessionKey] = feedingBuffer;
            }
        }
    }
}
