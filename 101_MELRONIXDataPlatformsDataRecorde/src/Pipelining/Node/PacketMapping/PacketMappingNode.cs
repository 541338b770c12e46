using System.Collections.Concurrent;
using MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Node.PacketMapping;

/// <summary>
/// Maps each session's packet containers to SQL Race DTOs through one packet container handler a
/// session, built over the session's config processor, definitions, session config and retry
/// buffer from the shared providers. Packets of a session that has no SQL Race session yet wait in
/// its retry buffer until one is open. A session's end waits for the configuration processing it
/// started, so that the packets held for that configuration are written before the session ends.
/// </summary>
internal class PacketMappingNode : SyncNode<IReadOnlyList<IPacketContainer>, IReadOnlyList<ISqlRaceDto>>
{
    private const long NanosecondsPerTick = 100;
    private readonly ISqlRaceWriterContext context;
    private readonly ISessionCompletionMonitor sessionCompletionMonitor;
    private readonly ConcurrentDictionary<string, PacketContainerHandler> packetContainerHandlers = new();
    private readonly Dictionary<string, int> configurationsInProcessing = new();
    private readonly Dictionary<string, IPacketContainer> waitingSessionEnds = new();
    private readonly object configurationProcessingLock = new();

    public PacketMappingNode(ISqlRaceWriterContext context, ISessionCompletionMonitor sessionCompletionMonitor) : base(null)
    {
        this.context = context;
        this.sessionCompletionMonitor = sessionCompletionMonitor;
    }

    public override void Process(IReadOnlyList<IPacketContainer> input)
    {
        foreach (var packetContainer in input)
        {
            switch (packetContainer)
            {
                case StreamStartedMessage:
                    sessionCompletionMonitor.OnStreamStarted(packetContainer.SessionKey, packetContainer.StreamName);
                    continue;
                case StreamStoppedMessage:
                    sessionCompletionMonitor.OnStreamStopped(packetContainer);
                    continue;
                case SessionStartMessage:
                    sessionCompletionMonitor.OnSessionStarted(packetContainer.SessionKey, packetContainer.StreamName);
                    break;
            }

            var handler = GetPacketContainerHandler(packetContainer.DataSource, packetContainer.SessionKey);
            if (handler != null)
            {
                if (packetContainer is SessionEndMessage && WaitForConfigurationProcessing(packetContainer))
                {
                    continue;
                }

                handler.Handle(packetContainer);
            }
            else if (packetContainer is SessionEndMessage)
            {
                // No session was opened for it: its end still completes its writing.
                Next?.Invoke(new ISqlRaceDto[] { new SqlRaceSessionEndDto(packetContainer.DataSource, packetContainer.SessionKey) });
            }
            else
            {
                context.PacketContainerRetryBufferProvider.GetRetryBuffer(packetContainer.SessionKey).AddPacket(packetContainer);
            }
        }
    }

    /// <summary>
    /// The session's handler, made when its SQL Race session is first open; the packets that
    /// waited for it are handled first.
    /// </summary>
    private PacketContainerHandler GetPacketContainerHandler(string dataSource, string sessionKey)
    {
        if (packetContainerHandlers.TryGetValue(sessionKey, out var handler))
        {
            return handler;
        }

        if (!context.ClientSessionWrapperProvider.TryGetClientSession(sessionKey, out var clientSessionWrapper) || clientSessionWrapper == null
            || !context.SqlRaceSessionConfigProvider.TryGetSessionConfig(sessionKey, out var sqlRaceSessionConfig) || sqlRaceSessionConfig == null)
        {
            return null;
        }

        handler = CreatePacketContainerHandler(dataSource, sessionKey, clientSessionWrapper, sqlRaceSessionConfig);
        packetContainerHandlers[sessionKey] = handler;
        foreach (var waiting in context.PacketContainerRetryBufferProvider.GetRetryBuffer(sessionKey).GetRetryPackets())
        {
            handler.Handle(waiting);
        }

        return handler;
    }

    private PacketContainerHandler CreatePacketContainerHandler(string dataSource, string sessionKey, IClientSessionWrapper clientSessionWrapper,
        ISqlRaceSessionConfig sessionConfig)
    {
        var logger = context.Logger;
        var dataFormatInfoProvider = context.DataFormatInfoProvider;
        var configProcessor = context.ConfigProcessorProvider.GetConfigProcessor(sessionKey);
        var configDefinitionRepository = context.ConfigDefinitionRepositoryProvider.GetRepository(sessionKey);
        var configurationHandler = new ConfigurationHandler(configDefinitionRepository, configProcessor, logger);
        var timestampMapper = new TimestampMapper(TimeSpan.FromTicks(clientSessionWrapper.UtcOffset / NanosecondsPerTick));

        var committer = new PacketMappingCommitter(dataSource, sessionKey, dtos => Next?.Invoke(dtos));
        committer.SessionStopped += Committer_SessionStopped;

        var handler = new PacketContainerHandler(
            new PeriodicDataHandler(sessionConfig, dataFormatInfoProvider, new PeriodicPacketToSqlRaceParameterMapper(logger, timestampMapper), logger),
            new RowDataHandler(sessionConfig, dataFormatInfoProvider, new RowPacketToSqlRaceParameterMapper(logger, timestampMapper)),
            new MarkerDataHandler(new MarkerPacketToSqlRaceMarkerMapper(timestampMapper)),
            new EventDataHandler(sessionConfig, dataFormatInfoProvider, new EventPacketToSqlRaceEventMapper(logger, timestampMapper)),
            new ErrorDataHandler(sessionConfig, configProcessor, new ErrorPacketToSqlRaceErrorMapper(logger, timestampMapper), configDefinitionRepository),
            new RawCanDataHandler(new RawCanPacketToSqlRaceRawCanMapper(logger, timestampMapper)),
            new SynchroDataHandler(sessionConfig, dataFormatInfoProvider, new SynchroPacketToSqlRaceSynchroMapper(logger, timestampMapper)),
            configurationHandler,
            logger,
            null,
            sessionKey,
            new ProcessedPacketContainerHandler(context.PacketContainerRetryBufferProvider.GetRetryBuffer(sessionKey), configurationHandler, committer));
        handler.StartingConfigurationProcessing += (_, _) =>
        {
            lock (configurationProcessingLock)
            {
                configurationsInProcessing[sessionKey] = configurationsInProcessing.GetValueOrDefault(sessionKey) + 1;
            }
        };
        // Raised after the packets held for the configuration have been handed on again.
        handler.ConfigurationProcessed += (_, _) =>
        {
            IPacketContainer sessionEnd;
            lock (configurationProcessingLock)
            {
                var inProcessing = configurationsInProcessing.GetValueOrDefault(sessionKey) - 1;
                configurationsInProcessing[sessionKey] = inProcessing;
                if (inProcessing > 0 || !waitingSessionEnds.Remove(sessionKey, out sessionEnd))
                {
                    return;
                }
            }

            handler.Handle(sessionEnd);
        };
        return handler;
    }

    /// <summary>
    /// Keeps a session's end back while configuration of the session is being processed.
    /// </summary>
    private bool WaitForConfigurationProcessing(IPacketContainer sessionEnd)
    {
        lock (configurationProcessingLock)
        {
            if (configurationsInProcessing.GetValueOrDefault(sessionEnd.SessionKey) <= 0)
            {
                return false;
            }

            waitingSessionEnds[sessionEnd.SessionKey] = sessionEnd;
            return true;
        }
    }

    /// <summary>
    /// A session whose end has been passed on is handled no more; a later packet of its key waits
    /// for a new session.
    /// </summary>
    private void Committer_SessionStopped(object sender, string sessionKey)
    {
        ((PacketMappingCommitter)sender).SessionStopped -= Committer_SessionStopped;
        if (packetContainerHandlers.TryRemove(sessionKey, out var handler))
        {
            handler.Dispose();
        }

        lock (configurationProcessingLock)
        {
            configurationsInProcessing.Remove(sessionKey);
        }
    }
}
