/*
 * Contract that returns configuration data access for a given connection string.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers
{
    internal interface IConfigurationDataAccessProvider
    {
        IConfigurationDataAccess GetConfigurationDataAccess(string connectionString);
    }
}
