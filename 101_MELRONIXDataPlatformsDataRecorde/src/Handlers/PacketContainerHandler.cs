using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers
{
    /// <summary>
    /// The reader's output end for one session: each packet container goes to the handler of its
    /// packet type, and the result to the processed-packet handler. Configuration is processed
    /// off the caller's thread by the configuration handler; packets that wait for it come back
    /// here once it is processed.
    /// </summary>
    internal class PacketContainerHandler : Abstractions.Handlers.IPacketContainerHandler, Core.Abstractions.IPacketContainerHandler
    {
        private readonly IDataPacketHandler<PeriodicData> periodicDataHandler;
        private readonly IRowDataPacketHandler rowDataHandler;
        private readonly IDataPacketHandler<MarkerData> markerDataHandler;
        private readonly IEventDataPacketHandler eventDataHandler;
        private readonly IErrorDataPacketHandler errorDataHandler;
        private readonly IDataPacketHandler<RawCanData> rawCanDataHandler;
        private readonly ISynchroDataPacketHandler synchroDataHandler;
        private readonly IConfigurationPacketHandler configurationHandler;
        private readonly ILogger logger;
        private readonly string sessionKey;
        private readonly IProcessedPacketContainerHandler processedPacketContainerHandler;
        private bool disposed;

        public PacketContainerHandler(IDataPacketHandler<PeriodicData> periodicDataHandler, IRowDataPacketHandler rowDataHandler,
            IDataPacketHandler<MarkerData> markerDataHandler, IEventDataPacketHandler eventDataHandler,
            IErrorDataPacketHandler errorDataHandler, IDataPacketHandler<RawCanData> rawCanDataHandler,
            ISynchroDataPacketHandler synchroDataHandler, IConfigurationPacketHandler configurationHandler, ILogger logger,
            ISessionStateChangeNotifier sessionStateChangeNotifier, string sessionKey,
            IProcessedPacketContainerHandler processedPacketContainerHandler)
        {
            this.periodicDataHandler = periodicDataHandler;
            this.rowDataHandler = rowDataHandler;
            this.markerDataHandler = markerDataHandler;
            this.eventDataHandler = eventDataHandler;
            this.errorDataHandler = errorDataHandler;
            this.rawCanDataHandler = rawCanDataHandler;
            this.synchroDataHandler = synchroDataHandler;
            this.configurationHandler = configurationHandler;
            this.logger = logger;
            this.sessionKey = sessionKey;
            this.processedPacketContainerHandler = processedPacketContainerHandler;
            // Both subscriptions are undone in Dispose. After that, this handler no longer
            // re-raises ConfigurationProcessed or re-handles retried packets.
            configurationHandler.ConfigurationProcessed += ConfigurationHandler_ConfigurationProcessed;
            processedPacketContainerHandler.RetryPacketsAvailable += ProcessedPacketContainerHandler_RetryPacketsAvailable;
        }

        public event EventHandler<IReadOnlyList<ISqlRaceDto>> SqlRaceDtosReady;
        public event EventHandler<ConfigurationProcessedEventArgs> StartingConfigurationProcessing;
        public event EventHandler<ConfigurationProcessedEventArgs> ConfigurationProcessed;

        public void Handle(IPacketContainer packetContainer)
        {
            var dataSource = packetContainer.DataSource;
            var key = packetContainer.SessionKey;
            try
            {
                switch (packetContainer)
                {
                    // The first matching case wins, so the order of these cases decides which
                    // branch handles a container that fits more than one pattern.
                    case SessionStartMessage:
                        Forward(new PacketContainerHandleResult(dataSource, key, HandleResultType.StartSessionResult), packetContainer);
                        break;
                    case SessionEndMessage:
                        Forward(new PacketContainerHandleResult(dataSource, key, HandleResultType.EndSessionResult), packetContainer);
                        break;
                    case IPacketContainer<ConfigurationData> configuration:
                        // StartingConfigurationProcessing is raised before the configuration
                        // handler is called. Listeners therefore see the start before
                        // ConfigurationProcessed, which may arrive from another thread.
                        StartingConfigurationProcessing?.Invoke(this, new ConfigurationProcessedEventArgs(
                            new PacketContainerHandleResult(dataSource, key, HandleResultType.ProcessingResult), configuration));
                        // Configuration is not forwarded to the processed-packet handler here. Its
                        // outcome is reported through ConfigurationProcessed.
                        configurationHandler.Handle(configuration);
                        break;
                    case IPacketContainer<PeriodicData> periodic:
                        Forward(periodicDataHandler.Handle(dataSource, key, periodic.Packet), packetContainer);
                        break;
                    case IPacketContainer<RowData> row:
                        Forward(rowDataHandler.Handle(dataSource, key, row.Packet), packetContainer);
                        break;
                    case IPacketContainer<SynchroData> synchro:
                        Forward(synchroDataHandler.Handle(dataSource, key, synchro.Packet), packetContainer);
                        break;
                    case IPacketContainer<EventData> eventData:
                        Forward(eventDataHandler.Handle(dataSource, key, eventData.Packet), packetContainer);
                        break;
                    case IPacketContainer<MarkerData> marker:
                        Forward(markerDataHandler.Handle(dataSource, key, marker.Packet), packetContainer);
                        break;
                    case IPacketContainer<ErrorData> error:
                        Forward(errorDataHandler.Handle(dataSource, key, error.Packet), packetContainer);
                        break;
                    case IPacketContainer<RawCanData> rawCan:
                        Forward(rawCanDataHandler.Handle(dataSource, key, rawCan.Packet), packetContainer);
                        break;
                    default:
                        // Unknown containers are only logged. They are not forwarded, so they are
                        // never retried.
                        logger.Debug($"Packet container of type {packetContainer.Type} is not recorded.");
                        break;
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed so the caller can go on with the next
                // container. The failed container is not forwarded and is therefore not retried.
                logger.Error($"Failed to handle {packetContainer.Type} of session {key}: {e}");
            }
        }

        public void Dispose()
        {
            // A second Dispose does nothing.
            if (disposed)
            {
                return;
            }

            disposed = true;
            configurationHandler.ConfigurationProcessed -= ConfigurationHandler_ConfigurationProcessed;
            processedPacketContainerHandler.RetryPacketsAvailable -= ProcessedPacketContainerHandler_RetryPacketsAvailable;
            configurationHandler.ClearCache();
            logger.Info($"Packet handling for session {sessionKey} stopped.");
        }

        private void Forward(PacketContainerHandleResult result, IPacketContainer packetContainer)
        {
            // SqlRaceDtosReady is raised only for results that carry values. Retry and rejected
            // results carry none, but still reach the processed-packet handler below.
            if (result.Values.Count > 0)
            {
                SqlRaceDtosReady?.Invoke(this, result.Values);
            }

            // Every forwarded container reaches the processed-packet handler, whatever its result
            // type. That handler decides which containers come back as retries.
            processedPacketContainerHandler.Handle((result, packetContainer));
        }

        private void ConfigurationHandler_ConfigurationProcessed(object sender, ConfigurationProcessedEventArgs e)
        {
            // The event is re-raised with this handler as the sender.
            ConfigurationProcessed?.Invoke(this, e);
        }

        private void ProcessedPacketContainerHandler_RetryPacketsAvailable(object sender, IReadOnlyList<IPacketContainer> packets)
        {
            // Retried containers go through the whole dispatch again. Each one may be retried
            // again, or fail and be logged on its own.
            foreach (var packet in packets)
            {
                Handle(packet);
            }
        }
    }
}
