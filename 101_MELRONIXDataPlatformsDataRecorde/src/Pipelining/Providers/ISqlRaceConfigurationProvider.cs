/*
 * Public contract for reading and replacing the current SqlRace configuration.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers
{
    public interface ISqlRaceConfigurationProvider
    {
        SqlRaceConfiguration Provide();
        void Set(SqlRaceConfiguration newSqlRaceConfiguration);
    }
}
