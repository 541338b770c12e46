/*
 * Creates SQL Race conversions: one for a parameter definition and a list for an event definition.
 * The event definition type is named in full because the imported SQL Race namespace also defines
 * EventDefinition.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories
{
    internal interface IConversionFactory
    {
        ConversionBase CreateParameterConversionBase(ParameterDefinition parameterDefinition);
        
        IReadOnlyList<ConversionBase> CreateEventConversionBases(MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration.EventDefinition eventDefinition);
    }
}
