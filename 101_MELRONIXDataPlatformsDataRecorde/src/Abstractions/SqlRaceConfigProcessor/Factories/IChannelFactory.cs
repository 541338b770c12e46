/*
 * Creates channels either as a list from a parameter definition, which may need several, or as a
 * single channel from a config processing item.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories
{
    internal interface IChannelFactory
    {
        IReadOnlyList<Channel> Create(ParameterDefinition parameterDefinition);
        
        Channel Create(ConfigProcessingItem configProcessingItem);
    }
}
