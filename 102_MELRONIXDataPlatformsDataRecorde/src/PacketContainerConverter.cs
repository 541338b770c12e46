/*
 * Converts each received packet DTO into a one-element list holding a message or packet container,
 * and raises PacketContainerReady with it. Session-start DTOs are recognised by their runtime
 * type. Every other DTO goes to ProcessGeneral, which routes on Packet.Type, parses the protobuf
 * content with the matching OpenData parser and passes the result to the injected factory for that
 * kind. Subscribers run synchronously inside Handle, so failures from parsing, factories or
 * subscribers are all caught and logged there. A DTO whose type matches no branch raises no event.
 */
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

using System;
using Constants;
using Contracts;
using Abstractions.Factories.Data;
using Abstractions.Factories.Configuration;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

/// <summary>
/// The dataSource argument is used only for session-end messages, and the logger only for failures.
/// </summary>
internal class PacketContainerConverter(
    MELRONIX.DataPlatforms.Abstractions.Logging.ILogger logger,
    string dataSource,
    IErrorDataFactory errorDataFactory,
    IEventDataFactory eventDataFactory,
    IPeriodicDataFactory periodicDataFactory,
    IRowDataFactory rowDataFactory,
    ISynchroDataFactory synchroDataFactory,
    IMarkerDataFactory markerDataFactory,
    IConfigurationDataFactory configurationDataFactory,
    IRawCanDataFactory rawCanDataFactory)
    : IPacketContainerConverter, IHandler<IReceivedPacketDto>
{
    /// <summary>
    /// Each raise carries exactly one item. With no subscribers, the null-conditional Invoke
    /// discards the converted result.
    /// </summary>
    public event EventHandler<System.Collections.Generic.IReadOnlyList<Core.Abstractions.IPacketContainer>>? PacketContainerReady;

    public void Handle(IReceivedPacketDto packetDto)
    {
        try
        {
            switch (packetDto)
            {
                case SessionStartReceivePacketDto packetContainer:
                    // The start message takes its data source from the DTO itself, unlike the end
                    // message, which uses the constructor's dataSource. Returning here keeps
                    // session-start DTOs out of ProcessGeneral.
                    PacketContainerReady?.Invoke(this, new [] {new Core.Contracts.SessionStartMessage(packetContainer.DataSource, packetContainer.SessionKey, packetDto.Stream)});
                    return;
                default:
                    ProcessGeneral(packetDto);
                    break;
            }
        }
        catch (Exception e)
        {
            // The exception is swallowed, so the caller of Handle never sees it and the packet is
            // lost without an event.
            logger.Error($"consuming message exception in feeder {e}");
        }
    }
    
    private void ProcessGeneral(IReceivedPacketDto packetDto)
    {
        // The branches test the same type string in turn and the first match wins.
        if (packetDto.Packet.Type == PacketTypeConstants.PeriodicType)
        {
            var incomingPacket = MA.Streaming.OpenData.PeriodicDataPacket.Parser.ParseFrom(packetDto.Packet.Content);
            PacketContainerReady?.Invoke(this, new [] {new PacketContainer<Core.Contracts.DataPackets.PeriodicData>(packetDto, periodicDataFactory.Create(incomingPacket))});
        }
        else if (packetDto.Packet.Type == PacketTypeConstants.RowType)
        {
            var incomingPacket = MA.Streaming.OpenData.RowDataPacket.Parser.ParseFrom(packetDto.Packet.Content);
            PacketContainerReady?.Invoke(this, new [] {new PacketContainer<Core.Contracts.DataPackets.RowData>(packetDto, rowDataFactory.Create(incomingPacket))});
        }
        else if (packetDto.Packet.Type == PacketTypeConstants.SynchroType)
        {
            var incomingPacket = MA.Streaming.OpenData.SynchroDataPacket.Parser.ParseFrom(packetDto.Packet.Content);
            PacketContainerReady?.Invoke(this, new [] {new PacketContainer<Core.Contracts.DataPackets.SynchroData>(packetDto, synchroDataFactory.Create(incomingPacket))});
        }
        else if (packetDto.Packet.Type == PacketTypeConstants.EventType)
        {
            var incomingPacket = MA.Streaming.OpenData.EventPacket.Parser.ParseFrom(packetDto.Packet.Content);
            PacketContainerReady?.Invoke(this, new [] {new PacketContainer<Core.Contracts.DataPackets.EventData>(packetDto, eventDataFactory.Create(incomingPacket))});
        }
        else if (packetDto.Packet.Type == PacketTypeConstants.ErrorType)
        {
            var incomingPacket = MA.Streaming.OpenData.ErrorPacket.Parser.ParseFrom(packetDto.Packet.Content);
            PacketContainerReady?.Invoke(this, new [] {new PacketContainer<Core.Contracts.DataPackets.ErrorData>(packetDto, errorDataFactory.Create(incomingPacket))});
        }
        else if (packetDto.Packet.Type == PacketTypeConstants.MarkerType)
        {
            var incomingPacket = MA.Streaming.OpenData.MarkerPacket.Parser.ParseFrom(packetDto.Packet.Content);
            PacketContainerReady?.Invoke(this, new [] {new PacketContainer<Core.Contracts.DataPackets.MarkerData>(packetDto, markerDataFactory.Create(incomingPacket))});
        }
        else if (packetDto.Packet.Type == PacketTypeConstants.ConfigurationType)
        {
            var incomingPacket = MA.Streaming.OpenData.ConfigurationPacket.Parser.ParseFrom(packetDto.Packet.Content);
            PacketContainerReady?.Invoke(this, new [] {new PacketContainer<Core.Contracts.Configuration.ConfigurationData>(packetDto, configurationDataFactory.Create(incomingPacket))});
        }
        else if (packetDto.Packet.Type == PacketTypeConstants.RawCanType)
        {
            var incomingPacket = MA.Streaming.OpenData.RawCANDataPacket.Parser.ParseFrom(packetDto.Packet.Content);
            PacketContainerReady?.Invoke(this, new [] {new PacketContainer<Core.Contracts.DataPackets.RawCanData>(packetDto, rawCanDataFactory.Create(incomingPacket))});
        }
        else if (packetDto.Packet.Type == PacketTypeConstants.EndOfSessionType || packetDto is SessionEndReceivePacketDto)
        {
            // Besides the end-of-session type, this branch also accepts a
            // SessionEndReceivePacketDto by runtime type, but only when its Packet.Type matched
            // none of the earlier branches.
            PacketContainerReady?.Invoke(this, new [] {new Core.Contracts.SessionEndMessage(dataSource, packetDto.SessionKey, packetDto.Stream)});
        }
        else if (packetDto.Packet.Type == PacketTypeConstants.StreamStartedType)
        {
            var incomingPacket = MA.Streaming.OpenData.StreamStartedPacket.Parser.ParseFrom(packetDto.Packet.Content);
            // Protobuf Timestamp.ToDateTime yields a UTC DateTime.
            PacketContainerReady?.Invoke(this, new [] {new Core.Contracts.StreamStartedMessage(incomingPacket.DataSource, incomingPacket.SessionKey, incomingPacket.StreamName, incomingPacket.StartTime.ToDateTime())});
        }
        else if (packetDto.Packet.Type == PacketTypeConstants.StreamStoppedType)
        {
            var incomingPacket = MA.Streaming.OpenData.StreamStoppedPacket.Parser.ParseFrom(packetDto.Packet.Content);
            // A missing stop time is replaced by the local clock time at the moment of conversion.
            PacketContainerReady?.Invoke(this, new [] {new Core.Contracts.StreamStoppedMessage(incomingPacket.DataSource, incomingPacket.SessionKey, incomingPacket.StreamName, incomingPacket.StopTime?.ToDateTime() ?? DateTime.Now)});
        }
    }
}
