/*
 * Moves received packets through a per-session pipeline. Handle counts each packet in the metrics
 * and writes it into the session's reading buffer. That buffer's consumer is this class's Consume,
 * which moves the packet into the session's running buffer. A RunningDataBufferConsumer built with
 * the session's container handler and the shared data factories consumes the running buffer. A
 * packet whose session has no handler yet is held in a per-session retry buffer until Start
 * registers one and replays it. Every map is guarded by one lock, and Stop tears a session down in
 * pipeline order.
 */
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.Core.PrometheusMetrics;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using ILogger = MELRONIX.DataPlatforms.Abstractions.Logging.ILogger;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions.Buffers;
using MELRONIX.DataPlatforms.DataRecorder.Core.Buffers;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Data;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

internal class DataFeeder : IDataFeeder, IBufferConsumer<IReceivedPacketDto>, MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions.IHandler<IReceivedPacketDto>
{
    /// <summary>
    /// Per session key: the container handler given to Start, the reading buffer fed by Handle, and
    /// the running buffer filled by Consume.
    /// </summary>
    private readonly Dictionary<string, IPacketContainerHandler> packetContainerHandlers = new();
    private readonly Dictionary<string, AutoStartBuffer<IReceivedPacketDto>> readingBuffer = new();
    private readonly Dictionary<string, RunnableBuffer<IReceivedPacketDto>> runningBuffers = new();

    /// <summary>
    /// Holds packets of sessions that have no handler yet. Handle creates it on demand and Start
    /// replays it.
    /// </summary>
    private readonly Dictionary<string, IRetryBuffer<IReceivedPacketDto>> retryBuffers = new();

    /// <summary>
    /// One lock guards all four maps. Consume, Start and Handle call Handle or
    /// CheckBuffersAndCreateIfNeeded while holding it. The C# lock is reentrant for the owning
    /// thread, so these nested acquisitions do not deadlock.
    /// </summary>
    private readonly object creationBufferLock = new();
    private readonly ILogger logger;
    private readonly IReadingModuleMetricsUpdater readingModuleMetricsUpdater;
    private readonly TextConversionDefinitionFactory textConversionFactory = new();

    /// <summary>
    /// One instance of each factory is shared by the running consumers of all sessions.
    /// </summary>
    private readonly EventDataFactory eventDataFactory = new();
    private readonly RowDataFactory rowDataFactory = new();
    private readonly ErrorDataFactory errorDataFactory = new();
    private readonly PeriodicDataFactory periodicDataFactory = new();
    private readonly SynchroDataFactory synchroDataFactory = new();
    private readonly MarkerDataFactory markerDataFactory = new();
    private readonly RawCanDataFactory rawCanDataFactory = new();
    private readonly ConfigurationDataFactory configurationDataFactory;

    public DataFeeder(ILogger logger, IReadingModuleMetricsUpdater readingModuleMetricsUpdater)
    {
        this.logger = logger;
        this.readingModuleMetricsUpdater = readingModuleMetricsUpdater;

        // The event and parameter definition factories share the single text conversion factory
        // above.
        configurationDataFactory = new ConfigurationDataFactory(new EventDefinitionFactory(textConversionFactory),
            new ParameterDefinitionFactory(textConversionFactory), new GroupDefinitionFactory());
    }

    /// <summary>
    /// Reading buffer consumer: it moves the packet to the same session's running buffer. If the
    /// session was stopped after the packet entered the reading buffer, the packet is routed again
    /// through Handle, which holds it until the session is started again.
    /// </summary>
    public async Task Consume(IReceivedPacketDto packetDto)
    {
        lock (creationBufferLock)
        {
            if (runningBuffers.TryGetValue(packetDto.SessionKey, out var runningBuffer))
            {
                runningBuffer.Write(packetDto);
            }
            else
            {
                Handle(packetDto);
            }
        }
        await Task.CompletedTask;
    }

    public void Start(string dataSource, string sessionKey, IPacketContainerHandler packetContainerHandler)
    {
        lock (creationBufferLock)
        {
            // The first Start for a session creates its buffers. The running consumer keeps the
            // handler it was built with, which Stop disposes, so a repeat Start's other handler goes
            // unused and is disposed at once.
            if (!packetContainerHandlers.TryGetValue(sessionKey, out _))
            {
                // The handler must be added before the buffers are built, because
                // CheckBuffersAndCreateIfNeeded reads it from the map by session key and would
                // throw KeyNotFoundException without it.
                packetContainerHandlers.Add(sessionKey, packetContainerHandler);

                CheckBuffersAndCreateIfNeeded(dataSource, sessionKey);

                // Only the running buffer is run explicitly. The reading buffer is an
                // AutoStartBuffer and is not started anywhere in this class.
                runningBuffers[sessionKey].Run();
            }
            else if (packetContainerHandlers[sessionKey] != packetContainerHandler)
            {
                packetContainerHandler.Dispose();
            }

            // A session has a retry buffer only if Handle held at least one of its packets.
            if (!retryBuffers.TryGetValue(sessionKey, out var retryBuffer))
            {
                return;
            }

            // Packets held before Start are replayed under the lock through Handle, which now finds
            // the handler and buffers them ahead of any later packet.
            foreach (var receivedPacketDto in retryBuffer.GetRetryPackets())
            {
                Handle(receivedPacketDto);
            }
        }
    }

    public void Stop(string sessionKey)
    {
        lock (creationBufferLock)
        {
            // Buffers are stopped in pipeline order, reading buffer first and then running buffer,
            // before the handler the running consumer writes to is disposed.
            if (readingBuffer.TryGetValue(sessionKey, out var buffer))
            {
                buffer.Stop();
                readingBuffer.Remove(sessionKey);
            }

            if (runningBuffers.TryGetValue(sessionKey, out var runningBuffer))
            {
                runningBuffer.Stop();
                runningBuffers.Remove(sessionKey);
            }

            // A session without a handler returns here, so its retry buffer, if any, is kept and
            // its held packets are replayed by a later Start.
            if (!packetContainerHandlers.TryGetValue(sessionKey, out var containerHandler))
            {
                return;
            }

            containerHandler.Dispose();
            packetContainerHandlers.Remove(sessionKey);

            if (!retryBuffers.TryGetValue(sessionKey, out var retryBuffer))
            {
                return;
            }

            retryBuffer.Dispose();
            retryBuffers.Remove(sessionKey);
        }
    }

    public void Handle(IReceivedPacketDto packetDto)
    {
        lock (creationBufferLock)
        {
            // No handler means Start has not run for this session, or Stop has since removed it.
            if (!packetContainerHandlers.TryGetValue(packetDto.SessionKey, out _))
            {
                if (!retryBuffers.TryGetValue(packetDto.SessionKey, out var retryBuffer))
                {
                    retryBuffer = new RetryBuffer<IReceivedPacketDto>();
                    retryBuffers[packetDto.SessionKey] = retryBuffer;
                }

                retryBuffer.AddPacket(packetDto);
                return;
            }

            // Metrics count only packets passed on to the reading buffer. Held packets are counted
            // when Start replays them through here.
            readingModuleMetricsUpdater.IncrementReadMessagesCounter(packetDto.SessionKey, packetDto.DataSource,
                                                                     packetDto.Packet.Type, 1);
            readingModuleMetricsUpdater.IncrementStreamReadMessagesCounter(packetDto.SessionKey, packetDto.DataSource,
                                                                           packetDto.Stream, 1);

            // Returns at once when Start has already built this session's buffers.
            CheckBuffersAndCreateIfNeeded(packetDto.DataSource, packetDto.SessionKey);

            readingBuffer[packetDto.SessionKey].Write(packetDto);
        }
    }

    private void CheckBuffersAndCreateIfNeeded(string dataSource, string sessionKey)
    {
        lock (creationBufferLock)
        {
            // The reading buffer stands for both buffers, since the two are added and removed
            // together.
            if (readingBuffer.TryGetValue(sessionKey, out _))
            {
                return;
            }

            // Embedding the session key keeps the buffers and their metric names apart per
            // session.
            var receivePacketDtoBufferKey = $"receive_packet_dto_{sessionKey}";
            var runningPacketDtoBufferKey = $"running_packet_dto_{sessionKey}";

            var buffer = new AutoStartBuffer<IReceivedPacketDto>(logger, receivePacketDtoBufferKey,
                                                                 new BufferMetricUpdater(receivePacketDtoBufferKey), this);

            // Indexing the handler map throws KeyNotFoundException if no handler has been
            // registered for the session.
            var runningDataBufferConsumer = new RunningDataBufferConsumer(logger,
                    packetContainerHandlers[sessionKey],
                    dataSource,
                    errorDataFactory,
                    eventDataFactory,
                    periodicDataFactory,
                    rowDataFactory,
                    synchroDataFactory,
                    markerDataFactory,
                    configurationDataFactory,
                    rawCanDataFactory);

            var runningBuffer = new RunnableBuffer<IReceivedPacketDto>(logger, runningPacketDtoBufferKey, 
                                                                       new BufferMetricUpdater(runningPacketDtoBufferKey), runningDataBufferConsumer);

            readingBuffer.Add(sessionKey, buffer);
            runningBuffers.Add(sessionKey, runningBuffer);

            // The session start marker is the first item in the new reading buffer, so it reaches
            // the running consumer ahead of any data packet of the session.
            buffer.Write(new SessionStartReceivePacketDto(dataSource, sessionKey, ""));
        }
    }
}
