/*
 * Maps one event packet to a SQL Race event DTO after resolving which event definition it belongs
 * to. The identifier comes from the data format provider when the packet has a data format id, and
 * otherwise from the packet itself. An unresolved identifier or definition gives a retry result,
 * and a packet with neither a data format id nor an identifier gives a rejected one.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using EventData = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets.EventData;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers
{
    internal class EventDataHandler : IEventDataPacketHandler
    {
        private readonly ISqlRaceSessionConfig sqlRaceSessionConfig;
        private readonly IDataFormatInfoProvider dataFormatInfoProvider;
        private readonly IEventPacketToSqlRaceEventMapper eventMapper;

        public EventDataHandler(ISqlRaceSessionConfig sqlRaceSessionConfig, IDataFormatInfoProvider dataFormatInfoProvider, IEventPacketToSqlRaceEventMapper eventMapper)
        {
            this.sqlRaceSessionConfig = sqlRaceSessionConfig;
            this.dataFormatInfoProvider = dataFormatInfoProvider;
            this.eventMapper = eventMapper;
        }

        public PacketContainerHandleResult Handle(string dataSource, string sessionKey, EventData packet)
        {
            string? eventIdentifier;
            // A data format id takes priority, so a packet carrying both a data format id and an
            // event identifier is resolved through the provider, and its own identifier is
            // ignored.
            if (packet.HasDataFormatId && packet.DataFormatId != null)
            {
                eventIdentifier = dataFormatInfoProvider.GetEventIdentifier(dataSource, packet.DataFormatId.Value);
            }
            else
            {
                if (packet.EventIdentifier == null)
                {
                    return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RejectedResult);
                }
                eventIdentifier = packet.EventIdentifier;
            }
            
            // An empty identifier from either source is retried rather than rejected; only a null
            // identifier with no data format id is rejected.
            if (eventIdentifier == "")
            {
                return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RetryResult);
            }
            
            List<ISqlRaceDto> sqlRaceDtos = new List<ISqlRaceDto>();
            
            if(!sqlRaceSessionConfig.TryGetEventDefinition((dataSource, sessionKey, eventIdentifier), out var eventDefinition) || eventDefinition == null)
            {
                return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RetryResult);
            }
           
            sqlRaceDtos.Add(eventMapper.Map(dataSource, sessionKey, packet, eventIdentifier, eventDefinition));
        
            // Event packets add no config results, only the single mapped DTO.
            return new PacketContainerHandleResult(dataSource, sessionKey, [], sqlRaceDtos, HandleResultType.ProcessingResult);
        }
    }
}
