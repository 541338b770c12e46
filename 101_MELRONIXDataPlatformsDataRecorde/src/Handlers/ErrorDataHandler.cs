/*
 * Turns one error packet into a SQL Race error DTO for a session, creating the error's definition
 * through the config processor when the session does not have it yet. Handle resolves the
 * definition first, then the current and logged parameter channels, and returns a retry result
 * whenever a group, definition or channel is not yet known.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;


namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers
{
    internal class ErrorDataHandler : IErrorDataPacketHandler
    {
        private readonly ISqlRaceSessionConfig sqlRaceSessionConfig;
        private readonly IConfigProcessor configProcessor;
        private readonly IErrorPacketToSqlRaceErrorMapper errorMapper;
        private readonly IConfigDefinitionRepository configDefinitionRepository;

        public ErrorDataHandler(ISqlRaceSessionConfig sqlRaceSessionConfig, IConfigProcessor configProcessor, IErrorPacketToSqlRaceErrorMapper errorMapper, IConfigDefinitionRepository configDefinitionRepository)
        {
            this.sqlRaceSessionConfig = sqlRaceSessionConfig;
            this.configProcessor = configProcessor;
            this.errorMapper = errorMapper;
            this.configDefinitionRepository = configDefinitionRepository;
        }

        public PacketContainerHandleResult Handle(string dataSource, string sessionKey, ErrorData packet)
        {
            List<ConfigResult> allConfigItems = new List<ConfigResult>();
            List<ISqlRaceDto> sqlRaceDtos = new List<ISqlRaceDto>();

            // A missing definition can be created only when the group for the packet's AppName is
            // already registered; otherwise the packet is retried.
            if(!sqlRaceSessionConfig.TryGetErrorDefinitionDto((dataSource, sessionKey, packet.Name), out ErrorDefinitionDto errorDefinitionDto) || errorDefinitionDto == null)
            {
                if (configDefinitionRepository.ContainsKey((dataSource, sessionKey, packet.AppName)))
                {
                    // A single Error item is built from the packet's name, error identifier and
                    // description, and its config results are kept so they can be returned
                    // alongside the DTO.
                    var errorDefinitionConfigResult = configProcessor.Process([
                        (new ConfigItemNameInfo(packet.AppName, packet.Name), 
                        new ConfigProcessingItem(dataSource, sessionKey, packet.Name, packet.ErrorIdentifier, 0, ValueItemType.Error, packet.Description))
                    ]);
                    
                    allConfigItems.AddRange(errorDefinitionConfigResult);
                    
                    // Requires the processor to return at least one result holding at least one
                    // error definition, or the indexing throws.
                    errorDefinitionDto = errorDefinitionConfigResult[0].ErrorDefinitions[0];
                }
                else
                {
                    return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RetryResult);
                }
            }

            // If either channel is missing or null, the error cannot be mapped yet and is retried.
            if (!sqlRaceSessionConfig.TryGetChannel((dataSource, sessionKey, errorDefinitionDto.CurrentParameter.Identifier, 0u, ValueItemType.Row), out var currentParameter) ||
                !sqlRaceSessionConfig.TryGetChannel((dataSource, sessionKey, errorDefinitionDto.LoggedParameter.Identifier, 0u, ValueItemType.Row), out var loggedParameter) ||
                currentParameter == null || loggedParameter == null)
            {
                return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RetryResult);
            }
            
            // The definition is rebuilt so the mapper receives the resolved channel objects
            // alongside the original parameter definitions.
            errorDefinitionDto = new ErrorDefinitionDto(errorDefinitionDto.ErrorDefinition, currentParameter, loggedParameter, errorDefinitionDto.CurrentParameter, errorDefinitionDto.LoggedParameter);
            
            sqlRaceDtos.Add(errorMapper.Map(dataSource, sessionKey, packet, errorDefinitionDto));
            return new PacketContainerHandleResult(dataSource, sessionKey, allConfigItems, sqlRaceDtos, HandleResultType.ProcessingResult);
        }
    }
}
