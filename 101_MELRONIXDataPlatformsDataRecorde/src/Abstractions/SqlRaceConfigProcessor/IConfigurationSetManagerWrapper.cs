/*
 * Creates SQL Race configuration sets by identifier and checks whether one already exists.
 */
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor
{
    internal interface IConfigurationSetManagerWrapper
    {
        ConfigurationSet Create(string identifier);
        
        bool ConfigurationExists(string identifier);
    }
}
