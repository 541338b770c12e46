/*
 * Produces config results either from name info already paired with processing items, or directly
 * from a configuration packet for a data source and session. ClearCache drops cached state.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor
{
    internal interface IConfigProcessor
    {
        IReadOnlyList<ConfigResult> Process(IReadOnlyList<(ConfigItemNameInfo nameInfo, ConfigProcessingItem definition)> items);
        
        IReadOnlyList<ConfigResult> Process(string dataSource, string sessionKey, ConfigurationData packet);
        
        void ClearCache();
    }
}
