/*
 * Turns one parameter definition into a SQL Race parameter together with its channels and its
 * conversion.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories
{
    internal interface IParameterDefinitionFactory
    {
        (Parameter parameter, IReadOnlyList<Channel> channels, ConversionBase conversion) Create(ParameterDefinition parameterDefinition);
    }
}
