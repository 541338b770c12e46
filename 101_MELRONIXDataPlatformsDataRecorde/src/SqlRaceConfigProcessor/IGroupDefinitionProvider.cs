/*
 * Extracts the group definitions from a configuration packet for the given data source and
 * session.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor
{
    internal interface IGroupDefinitionProvider
    {
        IReadOnlyList<GroupDefinition> Provide(string dataSource, string sessionKey, ConfigurationData packet);
    }
}
