/*
 * Creates a SQL Race parameter either from a conversion name and a parameter definition, or from
 * config item name info and a processing item.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories
{
    internal interface IParameterFactory
    {
        Parameter Create(string conversionName, ParameterDefinition parameterDefinition);
        
        Parameter Create(ConfigItemNameInfo itemName, ConfigProcessingItem configProcessingItem);
    }
}
