/*
 * Builds the list of SQL Race parameter groups described by one group definition.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories
{
    internal interface IParameterGroupFactory
    {
        IReadOnlyList<ParameterGroup> Create(GroupDefinition groupDefinition);
    }
}
