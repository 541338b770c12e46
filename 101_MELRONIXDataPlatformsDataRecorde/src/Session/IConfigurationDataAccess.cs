/*
 * Commits a configuration set built from a config result, reporting success by bool, and checks
 * whether an identifier already exists.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session
{
    internal interface IConfigurationDataAccess
    {
        bool TryCreateAndCommitConfigurationSet(ConfigResult configResult);
        
        bool IsConfigurationSetExist(string configurationId);
    }
}
