/*
 * Builds a SQL Race application group with its parameter groups, either from a named config
 * processing item or from a group definition; both overloads return the same tuple.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories
{
    internal interface IApplicationGroupFactory
    {
        (ApplicationGroup applicationGroup, IReadOnlyList<ParameterGroup> parameterGroups) Create(ConfigItemNameInfo itemNameInfo, ConfigProcessingItem configProcessingItem);
        
        (ApplicationGroup applicationGroup, IReadOnlyList<ParameterGroup> parameterGroups) Create(GroupDefinition groupDefinition);
    }
}
