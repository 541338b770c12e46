namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Pipelining.Node;

using System.Collections.Concurrent;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using Logger = MELRONIX.DataPlatforms.Abstractions.Logging.ILogger;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.Abstractions;
using System.Threading.Tasks;

/// <summary>
/// Keeps one RunnableBuffer per session key and forwards buffered items to Next through Consume.
/// </summary>
internal class SessionBasedRunnableBufferNode
    : SyncNode<IReadOnlyList<IPacketContainer>, IReadOnlyList<IPacketContainer>>, IBufferConsumer<IReadOnlyList<IPacketContainer>>
{
    private readonly Logger logger;

    private readonly ConcurrentDictionary<string, RunnableBuffer<IReadOnlyList<IPacketContainer>>>
        sessionBuffers = new();

    /// <summary>
    /// Keys whose session has stopped and not started again; their packets are dropped.
    /// </summary>
    private readonly ConcurrentDictionary<string, bool> stoppedSessions = new();

    /// <summary>
    /// A null next node is passed to the base, so forwarding relies on Next being set when the
    /// pipeline is chained.
    /// </summary>
    public SessionBasedRunnableBufferNode(Logger logger)
        : base(null!)
    {
        this.logger = logger;
    }

    public async Task Consume(IReadOnlyList<IPacketContainer> item)
    {
        // Each buffered item is passed to Next on a thread-pool task.
        await Task.Run(() => { this.Next?.Invoke(item); });
    }

    /// <summary>
    /// Each container is written as its own one-element list, so a batch with mixed session keys is
    /// split across buffers.
    /// </summary>
    public override void Process(IReadOnlyList<IPacketContainer> input)
    {
        foreach (var packetContainer in input)
        {
            // A packet that arrives after its session's stop would wait in a buffer that is never
            // run or removed, so it is dropped.
            if (stoppedSessions.ContainsKey(packetContainer.SessionKey))
            {
                continue;
            }

            // A buffer created here is not run yet; data waits in it until StartBuffer for that
            // session calls Run.
            if (!sessionBuffers.TryGetValue(packetContainer.SessionKey, out var buffer))
            {
                buffer = new RunnableBuffer<IReadOnlyList<IPacketContainer>>(logger,
                    $"session_buffer_{packetContainer.SessionKey}", null, this);
                // If a concurrent caller stores its buffer first, that stored buffer is used
                // instead, so all items for the key go to one buffer.
                buffer = sessionBuffers.GetOrAdd(packetContainer.SessionKey, buffer);
                logger.Info($"Created new session buffer for session {packetContainer.SessionKey}");
            }
            buffer.Write(new [] {packetContainer});
        }
    }

    public void StartBuffer(WritingSessionStarted writingSessionStarted)
    {
        // A key started again takes packets again.
        stoppedSessions.TryRemove(writingSessionStarted.SessionKey, out _);
        // A start may arrive before any packet, so it creates the buffer itself and the two paths
        // share one buffer per key.
        if (!sessionBuffers.TryGetValue(writingSessionStarted.SessionKey, out var buffer))
        {
            logger.Info($"Created new session buffer for session {writingSessionStarted.SessionKey}.");
            buffer = new RunnableBuffer<IReadOnlyList<IPacketContainer>>(logger,
                $"session_buffer_{writingSessionStarted.SessionKey}", null, this);
            buffer = sessionBuffers.GetOrAdd(writingSessionStarted.SessionKey, buffer);
        }
        buffer.Run();
        logger.Info($"Session Buffer started for session {writingSessionStarted.SessionKey}");
    }

    public void StopBuffer(WritingSessionStopped writingSessionStopped)
    {
        // The key is marked stopped first, so a later packet for it creates no fresh buffer that
        // is never run. An unknown key is otherwise ignored.
        stoppedSessions[writingSessionStopped.SessionKey] = true;
        if (!sessionBuffers.TryRemove(writingSessionStopped.SessionKey, out var buffer))
        {
            return;
        }
        buffer.Stop();
        logger.Info($"Session Buffer stopped for session {writingSessionStopped.SessionKey}");
    }
}
