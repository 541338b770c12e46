/*
 * Keeps one active session reader container for each (data source, session type) pair and queues
 * any later container created for the same pair. It also records, for each session key, which
 * streams are still open, so it can raise start and completion events and send stream-stopped
 * packets. Initialise must succeed first, because it fetches the reading and essentials module
 * APIs that CreatePacketReader needs. CreatePacketReader builds the main, essentials and optional
 * catch-up readers, subscribes to their events, and then either installs the container or queues
 * it. TryStartPacketReader starts the installed container, or first swaps in the queue head.
 * StopPacketReader detaches the container, closes its open streams, removes it and promotes the
 * next queued container.
 */
using System.Collections.Concurrent;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Constants;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Monitors;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.PacketReaderContainers;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Providers;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.Essentials;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

/// <summary>
///     Manages packet readers.
/// </summary>
internal class PacketReaderManager : IPacketReaderManager
{
    /// <summary>
    /// Stream name under which the catch-up reader's stream is tracked, announced and stopped.
    /// SessionReadingCompleted leaves it open, so it is closed by its own completion event.
    /// </summary>
    private const string CatchUpStream = "CatchUp";
    private const string EssentialsStream = "Essentials";
    /// <summary>
    /// Receives the session-start DTOs and the stream-stopped packets this manager builds.
    /// </summary>
    private readonly IHandler<IReceivedPacketDto> dataFeeder;
    private readonly IPacketHandlerProvider packetHandlerProvider;
    private readonly ISupportLibApi supportLibApi;
    private readonly ICatchUpPacketReaderFactory catchUpPacketReaderFactory;
    /// <summary>
    /// Passed to every configuration monitor built in CreatePacketReader; it defaults to 20.
    /// </summary>
    private readonly int waitTimeToCatchUpInSeconds;
    private readonly IConfigurationPacketMonitorFactory configurationPacketMonitorFactory;
    /// <summary>
    /// Stays null until Initialise has obtained both APIs; CreatePacketReader throws while either
    /// is null.
    /// </summary>
    private IPacketReadingModuleApi packetReadingModuleApi;
    private IEssentialsModuleApi essentialsModuleApi;
    /// <summary>
    /// Holds the current container for each key; containers created while a key is taken wait in
    /// queuedPacketReaders in FIFO order.
    /// </summary>
    private readonly ConcurrentDictionary<(string dataSource, string sessionType), SessionPacketReaderContainer> packetReaders = new();
    /// <summary>
    /// Queues are plain Queue instances, so enqueue and dequeue on the same key lock on the
    /// queue itself.
    /// </summary>
    private readonly ConcurrentDictionary<(string dataSource, string sessionType), Queue<SessionPacketReaderContainer>> queuedPacketReaders = new();
    /// <summary>
    /// Maps a session key to stream name → closed flag, where true means the stream has completed.
    /// A session with no entry counts as fully closed. The inner dictionaries are plain Dictionary
    /// instances.
    /// </summary>
    private readonly ConcurrentDictionary<string, Dictionary<string, bool>> activeStreamsDictionary = new();

    /// <summary>
    /// Initializes a new instance of the PacketReaderManager class.
    /// </summary>
    public PacketReaderManager(IPacketHandlerProvider packetHandlerProvider,
        ISupportLibApi supportLibApi,
        ICatchUpPacketReaderFactory catchUpPacketReaderFactory,
        IConfigurationPacketMonitorFactory configurationPacketMonitorFactory,
        int waitTimeToCatchUpInSeconds = 20)
    {
        dataFeeder = packetHandlerProvider.DataFeeder;
            this.packetHandlerProvider = packetHandlerProvider;
            this.supportLibApi = supportLibApi;
            packetReadingModuleApi = null;
            essentialsModuleApi = null;
            this.catchUpPacketReaderFactory = catchUpPacketReaderFactory;
            this.configurationPacketMonitorFactory = configurationPacketMonitorFactory;
            this.waitTimeToCatchUpInSeconds = waitTimeToCatchUpInSeconds;
            IsInitialized = false;
    }

    /// <inheritdoc />
    public event EventHandler<IStreamInfo> StreamReadingStarted;

    /// <inheritdoc />
    public event EventHandler<IStreamInfo> StreamReadingCompleted;

    /// <inheritdoc />
    public event EventHandler<ICoverageCursorInfo> CoverageCursorUpdated;

    /// <inheritdoc />
    public bool IsInitialized { get; private set; }

    /// <inheritdoc />
    public bool CheckAllStreamsAreClosed(string sessionKey)
    {
        // Reads only the flags, so {"Main": true, "CatchUp": false} gives false, while an unknown
        // session key gives true.
        if (activeStreamsDictionary.TryGetValue(sessionKey, out var dictionary))
        {
            return dictionary.All(x => x.Value);
        }
        
        return true;
    }

    /// <inheritdoc />
    public void CreatePacketReader(string dataSource, string sessionKey, string sessionType)
    {
        // Initialise must have found both module APIs before any reader can be built.
        if (!IsInitialized)
            throw new InvalidOperationException("Service is not initialised!");

        if (packetReadingModuleApi is null || essentialsModuleApi is null)
            throw new InvalidOperationException("Either packet reading module api and essentials module api is null.");

        // Configures the main reader for live reading of this data source and session key; the
        // other positional arguments are fixed values.
        var essentialsConfig = new PacketReadingConfiguration(
            dataSource,
            "*",
            default(ReadingType),
            null,
            false,
            30,
            sessionKey,
            liveType: LiveReadingType.ReadingModeLive
        );

        var createMainReaderResult =
            packetReadingModuleApi.CreateService(essentialsConfig);
        if (!createMainReaderResult.Success || createMainReaderResult.Data is null)
            throw new InvalidOperationException("Failed to create main packet reader.");

        var mainPacketReaderService = createMainReaderResult.Data;
        var createEssentialsReaderResult = essentialsModuleApi.CreateService(dataSource, sessionKey);
        if (!createEssentialsReaderResult.Success || createEssentialsReaderResult.Data is null)
            throw new InvalidOperationException("Failed to create essentials packet reader.");

        var essentialsPacketReaderService = createEssentialsReaderResult.Data;
        ICatchUpPacketReader catchUpPacketReader = null;
        IStreamNotifier streamNotifier = null;

        // A catch-up reader exists only when a factory was supplied. It shares a new
        // StreamNotifier with the container and feeds the catch-up handlers below.
        if (catchUpPacketReaderFactory is not null)
        {
            streamNotifier = new StreamNotifier();
            catchUpPacketReader = catchUpPacketReaderFactory.Create(dataSource, sessionKey, streamNotifier);
            catchUpPacketReader.CatchUpStarted += CatchUpPacketReader_CatchUpStarted;
            catchUpPacketReader.CatchUpCompleted += PacketReaderManager_CatchUpCompleted;
        }

        var configurationMonitor = configurationPacketMonitorFactory.Create(waitTimeToCatchUpInSeconds);
        var packetReaderContainer = new SessionPacketReaderContainer(
            mainPacketReaderService,
            essentialsPacketReaderService,
            sessionKey,
            dataSource,
            sessionType,
            packetHandlerProvider,
            catchUpPacketReader,
            streamNotifier,
            configurationMonitor
        );

        // These four subscriptions are removed in StopPacketReader.
        packetReaderContainer.MainPacketReaderService.StreamReadingStarted += MainPacketReader_StreamReadingStarted;
        packetReaderContainer.MainPacketReaderService.StreamReadingCompleted += MainPacketReader_StreamReadingCompleted;
        packetReaderContainer.MainPacketReaderService.CoverageCursorReceived += MainPacketReader_CoverageCursorReceived;
        packetReaderContainer.MainPacketReaderService.SessionReadingCompleted += MainPacketReaderService_SessionReadingCompleted;

        // The first container for a key becomes current. If the key already holds a container,
        // this one is queued without being started.
        if (packetReaders.TryAdd((dataSource, sessionType), packetReaderContainer))
            return;

        // The queue is created lazily per key and locked on its own instance, the same lock
        // TryDequeueLocked takes.
        var queue = queuedPacketReaders.GetOrAdd((dataSource, sessionType), _ => new Queue<SessionPacketReaderContainer>());
        lock (queue)
            queue.Enqueue(packetReaderContainer);
    }

    /// <inheritdoc />
    public void StopPacketReader(string dataSource, string sessionKey, string sessionType)
    {
        // Nothing happens for a key that has no current container.
        if (!packetReaders.TryGetValue((dataSource, sessionType), out var sessionPacketReaderContainer))
            return;
        // When the current container belongs to another session, the session to stop can only be
        // queued. The queue is rebuilt without that session key and keeps the order of the rest,
        // so [A, B, C] stopping B becomes [A, C].
        if (sessionPacketReaderContainer.SessionKey != sessionKey)
        {
            if (queuedPacketReaders.TryGetValue((dataSource, sessionType), out var pending))
                lock (pending)
                {
                    var remaining = pending.Where(x => x.SessionKey != sessionKey).ToList();
                    pending.Clear();
                    foreach (var item in remaining)
                        pending.Enqueue(item);
                }
            return;
        }
        // Detaching before Stop means events the main reader raises while stopping no longer reach
        // this manager.
        sessionPacketReaderContainer.MainPacketReaderService.StreamReadingStarted -= MainPacketReader_StreamReadingStarted;
        sessionPacketReaderContainer.MainPacketReaderService.StreamReadingCompleted -= MainPacketReader_StreamReadingCompleted;
        sessionPacketReaderContainer.MainPacketReaderService.CoverageCursorReceived -= MainPacketReader_CoverageCursorReceived;
        sessionPacketReaderContainer.MainPacketReaderService.SessionReadingCompleted -= MainPacketReaderService_SessionReadingCompleted;
        if (sessionPacketReaderContainer.CatchUpPacketReaderService is not null)
            sessionPacketReaderContainer.CatchUpPacketReaderService.CatchUpCompleted -= PacketReaderManager_CatchUpCompleted;
        // With an empty exclude list, every stream of the session still open, including CatchUp,
        // is marked closed, gets a stream-stopped packet and raises a completed event.
        CheckAndCloseActiveStreams(dataSource, sessionKey, new List<string>());
        sessionPacketReaderContainer.Stop();
        packetReaders.TryRemove((dataSource, sessionType), out _);

        // Promotes the queue head into the freed slot without starting it; TryStartPacketReader
        // starts it later.
        if (!queuedPacketReaders.TryGetValue((dataSource, sessionType), out var queuedPackets))
        {
            return;
        }

        if (!TryDequeueLocked(queuedPackets, out var queuedPacketReaderContainer))
        {
            return;
        }

        packetReaders[(dataSource, sessionType)] = queuedPacketReaderContainer;
    }

    /// <inheritdoc />
    public bool TryStartPacketReader(string dataSource, string sessionKey, string sessionType)
    {
        // Returns false when no container is held for the key.
        if (!packetReaders.TryGetValue((dataSource, sessionType), out var packetReaderContainer))
        {
            return false;
        }

        // The current container belongs to another session; what happens depends on that
        // container's state.
        if (packetReaderContainer.SessionKey != sessionKey)
        {
            switch (packetReaderContainer.State)
            {
                // Stopping the running container promotes the queue head, which is then started.
                // With A running and the queue holding [B, C], a call for B stops A and starts B.
                case SessionPacketReaderContainerState.Started:
                    StopPacketReader(dataSource, packetReaderContainer.SessionKey, sessionType);
                    if (!packetReaders.TryGetValue((dataSource, sessionType), out packetReaderContainer))
                    {
                        return false;
                    }

                    packetReaderContainer.Start();
                    return true;
                // With the current container stopped, the queue head replaces it. The break leaves
                // the switch so the Start call below runs on the promoted container.
                case SessionPacketReaderContainerState.Stopped:
                {
                    if (queuedPacketReaders.TryGetValue((dataSource, sessionType), out var queue))
                    {
                        if (TryDequeueLocked(queue, out var queuedPacketReaderContainer))
                        {
                            packetReaders[(dataSource, sessionType)] = queuedPacketReaderContainer;
                            packetReaderContainer = queuedPacketReaderContainer;
                            break;
                        }
                    }
                    return false;
                }
                // Any other state leaves everything unchanged and reports false.
                default:
                    return false;
            }
        }
        // Reached when the session key matches, or after a promotion in the Stopped case.
        packetReaderContainer.Start();
        return true;
    }

    /// <inheritdoc />
    public void Initialise()
    {
        // Repeat calls after success do nothing.
        if (IsInitialized)
        {
            return;
        }

        // Both APIs are fetched into locals and stored only when both are non-null. A partial
        // result leaves the fields as they were and IsInitialized false, so a later call can
        // retry.
        var packetReadingModuleApi = supportLibApi.GetReadingPacketApi();
        if (packetReadingModuleApi is null)
        {
            IsInitialized = false;
            return;
        }

        var essentialsModuleApi = supportLibApi.GetEssentialsApi();
        if (essentialsModuleApi is null)
        {
            IsInitialized = false;
            return;
        }

        this.packetReadingModuleApi = packetReadingModuleApi;
        this.essentialsModuleApi = essentialsModuleApi;
        IsInitialized = true;
    }

    /// <inheritdoc />
    public void Stop()
    {
        if (!IsInitialized)
        {
            return;
        }

        // Passes each container's own session key, so StopPacketReader takes the path that stops
        // and removes the current container.
        foreach (var packetReaderPair in packetReaders)
        {
            StopPacketReader(packetReaderPair.Key.dataSource, packetReaderPair.Value.SessionKey, packetReaderPair.Key.sessionType);
        }

        // After this, CreatePacketReader throws until Initialise runs again.
        IsInitialized = false;
    }

    /// <summary>
    /// When a session finishes, every still-open stream except CatchUp is closed with a packet and
    /// an event.
    /// </summary>
    private void MainPacketReaderService_SessionReadingCompleted(object sender, ISessionInfo e)
    {
        var dataSource = e.DataSource;
        var sessionKey = e.SessionKey;
        var excludeStreamsList = new List<string>() { CatchUpStream };
        CheckAndCloseActiveStreams(dataSource, sessionKey, excludeStreamsList);
    }

    /// <summary>
    /// Creates the session's stream map if needed and marks CatchUp open. This overwrites any
    /// earlier flag, so a new catch-up reopens it. It then sends a session-start DTO and raises
    /// StreamReadingStarted.
    /// </summary>
    private void CatchUpPacketReader_CatchUpStarted(object sender, CatchUpInfoEventArgs e)
    {
        if (!activeStreamsDictionary.TryGetValue(e.SessionKey, out var dictionary))
        {
            dictionary = new Dictionary<string, bool>();
            activeStreamsDictionary[e.SessionKey] = dictionary;
        }
        dictionary[CatchUpStream] = false;

        dataFeeder.Handle(new SessionStartReceivePacketDto(
            e.DataSource,
            e.SessionKey,
            CatchUpStream));
        StreamReadingStarted?.Invoke(this, new StreamInfo(e.DataSource, e.SessionKey, CatchUpStream));
    }

    /// <summary>
    /// Indexes the session entry directly, so it expects an entry for this session key, created by
    /// CatchUpStarted or by a main stream start.
    /// </summary>
    private void PacketReaderManager_CatchUpCompleted(object sender, CatchUpInfoEventArgs e)
    {
        activeStreamsDictionary[e.SessionKey][CatchUpStream] = true;
        StreamReadingCompleted?.Invoke(this, new StreamInfo(e.DataSource, e.SessionKey, CatchUpStream));
        SendEndSessionPacket(e.DataSource, e.SessionKey, CatchUpStream);
    }
    
    private void MainPacketReader_CoverageCursorReceived(object sender, ICoverageCursorInfo e)
    {
        // Forwards the cursor unchanged to this manager's subscribers.
        CoverageCursorUpdated?.Invoke(this, e);
    }

    /// <summary>
    /// Completions for sessions with no recorded streams are dropped.
    /// </summary>
    private void MainPacketReader_StreamReadingCompleted(object sender, IStreamInfo e)
    {
        if (!activeStreamsDictionary.TryGetValue(e.SessionKey, out var dictionary))
            return;

        var stream = e.Stream;
        // A null or empty stream name is tracked as "Main", matching the start handler.
        if (string.IsNullOrEmpty(stream))
        {
            stream = "Main";
        }

        // Together with the assignment below, this leaves the stream's flag true whether or not it
        // was known. The event is raised even if the stream was already closed.
        if (!dictionary.TryGetValue(stream, out _))
        {
            dictionary.Add(stream, true);
        }
        dictionary[stream] = true;
        StreamReadingCompleted?.Invoke(this, e);
    }

    /// <summary>
    /// Raises StreamReadingStarted only the first time a stream name appears for a session. A
    /// stream already recorded, even a closed one, is not reopened. So Main started, completed,
    /// then started again raises no second event, and its flag stays true.
    /// </summary>
    private void MainPacketReader_StreamReadingStarted(object sender, IStreamInfo e)
    {
        if (!activeStreamsDictionary.TryGetValue(e.SessionKey, out var dictionary))
        {
            dictionary = new Dictionary<string, bool>();
            activeStreamsDictionary[e.SessionKey] = dictionary;
        }

        var stream = e.Stream;
        if (string.IsNullOrEmpty(stream))
        {
            stream = "Main";
        }
        if (dictionary.TryGetValue(stream, out _))
            return;

        dictionary.Add(stream, false);
        StreamReadingStarted?.Invoke(this, e);
    }
    
    /// <summary>
    /// Takes the same per-queue lock used when queuing and filtering, so a dequeue cannot
    /// interleave with them.
    /// </summary>
    private static bool TryDequeueLocked(Queue<SessionPacketReaderContainer> queue, out SessionPacketReaderContainer container)
    {
        lock (queue)
            return queue.TryDequeue(out container);
    }

    /// <summary>
    /// Serialises a StreamStoppedPacket with a UTC stop timestamp into the packet content, then
    /// hands it to the data feeder tagged with the stream name. The DTO's own time is local
    /// DateTime.Now.
    /// </summary>
    private void SendEndSessionPacket(string dataSource, string sessionKey, string streamName)
    {
        dataFeeder.Handle(new ReceivedPacketDto(dataSource, sessionKey,
            new Packet
            {
                Type = PacketTypeConstants.StreamStoppedType,
                SessionKey = sessionKey,
                Content = new StreamStoppedPacket
                {
                    DataSource = dataSource,
                    SessionKey = sessionKey,
                    StreamName = streamName,
                    StopTime = DateTime.UtcNow.ToTimestamp()
                }.ToByteString()
            }, DateTime.Now, streamName));
    }

    /// <summary>
    /// Closes every open stream of the session that is not excluded. For example, {"Main": false,
    /// "CatchUp": false} with [CatchUp] excluded closes Main, sends its stream-stopped packet and
    /// raises its completion, while CatchUp stays open.
    /// </summary>
    private void CheckAndCloseActiveStreams(string dataSource, string sessionKey, List<string> excludeStreams)

    {
        if (CheckAllStreamsAreClosed(sessionKey))
            return;
        
        foreach (var stream in activeStreamsDictionary[sessionKey])
        {
            if (stream.Value || excludeStreams.Exists(x => x == stream.Key))
            {
                continue;
            }
            activeStreamsDictionary[sessionKey][stream.Key] = true;
            SendEndSessionPacket(dataSource, sessionKey, stream.Key);
            StreamReadingCompleted?.Invoke(this, new StreamInfo(dataSource, sessionKey, stream.Key));
        }
    }
}
