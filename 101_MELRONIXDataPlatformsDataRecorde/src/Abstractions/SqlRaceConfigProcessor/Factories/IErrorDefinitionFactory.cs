/*
 * Builds an error definition record for a data source and session from a config item's name info
 * and its processing item.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories
{
    internal interface IErrorDefinitionFactory
    {
        ErrorDefinitionDto Create(string dataSource, string sessionKey, ConfigItemNameInfo nameInfo, ConfigProcessingItem itemInfo);
    }
}
