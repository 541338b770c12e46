/*
 * Converts the recorder's event definition into the SQL Race one plus its conversions; both
 * namespaces define EventDefinition, hence the full names.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories
{
    internal interface IEventDefinitionFactory
    {
        (PRIDETIX.SqlRace.Domain.EventDefinition eventDefinition, IReadOnlyList<ConversionBase> conversions) Create(MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration.EventDefinition eventDefinition);
    }
}
