/*
 * Decodes packets read from the stream and passes each one, as a typed message, to the packet
 * container handler. Consume first checks whether the DTO is a session start, and otherwise
 * compares the packet's type string against the reader's type constants. Data packets are parsed
 * from their protobuf bytes, converted by the matching factory and wrapped with the original DTO
 * in a PacketContainer. Session end and stream started or stopped packets become lifecycle
 * messages instead. Any exception during parsing or handling is logged and swallowed, so one bad
 * packet does not fault the consumer.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Constants;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MA.Streaming.OpenData;
using System;
using System.Threading.Tasks;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader
{
    internal class RunningDataBufferConsumer : IBufferConsumer<IReceivedPacketDto>
    {
        private readonly ILogger logger;
        private readonly IPacketContainerHandler packetContainerHandler;
        /// <summary>
        /// Data source name used only for session end messages; every other message takes its data
        /// source from the DTO or from the parsed packet.
        /// </summary>
        private readonly string dataSource;

        /// <summary>
        /// One factory per kind of data packet; each turns a parsed protobuf packet into the
        /// matching core data object, and only the branch for that kind calls it.
        /// </summary>
        private readonly IErrorDataFactory errorDataFactory;
        private readonly IEventDataFactory eventDataFactory;
        private readonly IPeriodicDataFactory periodicDataFactory;
        private readonly IRowDataFactory rowDataFactory;
        private readonly ISynchroDataFactory synchroDataFactory;
        private readonly IMarkerDataFactory markerDataFactory;
        private readonly IConfigurationDataFactory configurationDataFactory;
        private readonly IRawCanDataFactory rawCanDataFactory;

        public RunningDataBufferConsumer(ILogger logger, IPacketContainerHandler packetContainerHandler, string dataSource, IErrorDataFactory errorDataFactory, IEventDataFactory eventDataFactory, IPeriodicDataFactory periodicDataFactory, IRowDataFactory rowDataFactory, ISynchroDataFactory synchroDataFactory, IMarkerDataFactory markerDataFactory, IConfigurationDataFactory configurationDataFactory, IRawCanDataFactory rawCanDataFactory)
        {
            this.logger = logger;
            this.packetContainerHandler = packetContainerHandler;
            this.dataSource = dataSource;
            this.errorDataFactory = errorDataFactory;
            this.eventDataFactory = eventDataFactory;
            this.periodicDataFactory = periodicDataFactory;
            this.rowDataFactory = rowDataFactory;
            this.synchroDataFactory = synchroDataFactory;
            this.markerDataFactory = markerDataFactory;
            this.configurationDataFactory = configurationDataFactory;
            this.rawCanDataFactory = rawCanDataFactory;
        }


        public async Task Consume(IReceivedPacketDto packetDto)
        {
            try
            {
                // A session start arrives as its own DTO type and is matched before any packet
                // type is read, so its data source and session key come from the DTO rather than
                // from parsed content.
                if (packetDto is SessionStartReceivePacketDto sessionStartPacket)
                {
                    packetContainerHandler.Handle(new SessionStartMessage(sessionStartPacket.DataSource, sessionStartPacket.SessionKey, packetDto.Stream));
                }
                else
                {
                    // The type string selects one branch, checked in order. A type that matches no
                    // constant falls through without being handled or logged, so that packet has
                    // no effect.
                    if (packetDto.Packet.Type == PacketTypeConstants.PeriodicType)
                    {
                        // A periodic packet, for example, has its content bytes parsed as a
                        // PeriodicDataPacket and converted by the periodic factory; the container
                        // keeps the original DTO alongside the result so both travel together to
                        // the handler.
                        var packet = PeriodicDataPacket.Parser.ParseFrom(packetDto.Packet.Content);
                        packetContainerHandler.Handle(new PacketContainer<PeriodicData>(packetDto, periodicDataFactory.Create(packet)));
                    }
                    else
                    if (packetDto.Packet.Type == PacketTypeConstants.RowType)
                    {
                        var packet = RowDataPacket.Parser.ParseFrom(packetDto.Packet.Content);
                        packetContainerHandler.Handle(new PacketContainer<RowData>(packetDto, rowDataFactory.Create(packet)));
                    }

                    else
                    if (packetDto.Packet.Type == PacketTypeConstants.SynchroType)
                    {
                        var packet = SynchroDataPacket.Parser.ParseFrom(packetDto.Packet.Content);
                        packetContainerHandler.Handle(new PacketContainer<SynchroData>(packetDto, synchroDataFactory.Create(packet)));
                    }

                    else
                    if (packetDto.Packet.Type == PacketTypeConstants.EventType)
                    {
                        var packet = EventPacket.Parser.ParseFrom(packetDto.Packet.Content);
                        packetContainerHandler.Handle(new PacketContainer<EventData>(packetDto, eventDataFactory.Create(packet)));
                    }

                    else
                    if (packetDto.Packet.Type == PacketTypeConstants.ErrorType)
                    {
                        var packet = ErrorPacket.Parser.ParseFrom(packetDto.Packet.Content);
                        packetContainerHandler.Handle(new PacketContainer<ErrorData>(packetDto, errorDataFactory.Create(packet)));
                    }

                    else
                    if (packetDto.Packet.Type == PacketTypeConstants.MarkerType)
                    {
                        var packet = MarkerPacket.Parser.ParseFrom(packetDto.Packet.Content);
                        packetContainerHandler.Handle(new PacketContainer<MarkerData>(packetDto, markerDataFactory.Create(packet)));
                    }

                    else
                    if (packetDto.Packet.Type == PacketTypeConstants.ConfigurationType)
                    {
                        var packet = ConfigurationPacket.Parser.ParseFrom(packetDto.Packet.Content);
                        packetContainerHandler.Handle(new PacketContainer<Core.Contracts.Configuration.ConfigurationData>(packetDto, configurationDataFactory.Create(packet)));
                    }

                    else
                    if(packetDto.Packet.Type == PacketTypeConstants.RawCanType)
                    {
                        var packet = RawCANDataPacket.Parser.ParseFrom(packetDto.Packet.Content);
                        packetContainerHandler.Handle(new PacketContainer<RawCanData>(packetDto, rawCanDataFactory.Create(packet)));
                    }

                    else
                    if (packetDto.Packet.Type == PacketTypeConstants.EndOfSessionType)
                    {
                        // End of session parses no content: the message is built from this
                        // consumer's data source plus the DTO's session key and stream.
                        packetContainerHandler.Handle(new SessionEndMessage(dataSource, packetDto.SessionKey, packetDto.Stream));
                    }

                    else
                    if (packetDto.Packet.Type == PacketTypeConstants.StreamStartedType)
                    {
                        var packet = StreamStartedPacket.Parser.ParseFrom(packetDto.Packet.Content);
                        // Stream start and stop packets carry their own data source, session key
                        // and stream name, and these are used instead of the DTO's values;
                        // ToDateTime turns the protobuf start timestamp into a UTC DateTime.
                        packetContainerHandler.Handle(new StreamStartedMessage(packet.DataSource, packet.SessionKey, packet.StreamName, packet.StartTime.ToDateTime()));
                    }

                    else
                    if (packetDto.Packet.Type == PacketTypeConstants.StreamStoppedType)
                    {
                        var packet = StreamStoppedPacket.Parser.ParseFrom(packetDto.Packet.Content);
                        // When the packet has no stop time, the current local time from
                        // DateTime.Now is used in its place.
                        packetContainerHandler.Handle(new StreamStoppedMessage(packet.DataSource, packet.SessionKey, packet.StreamName, packet.StopTime?.ToDateTime() ?? DateTime.Now));
                    }
                }
            }

            catch (Exception ex)
            {
                // Parse failures and handler exceptions end here; the exception text is logged and
                // not rethrown, so the task returned to the caller still completes normally.
                logger.Error($"consuming message exception in feeder {ex}");
            }

            // All of the work above is synchronous, and awaiting the completed task only satisfies
            // the async Task signature.
            await Task.CompletedTask;
        }
    }
}
