
/*
 * Holds the current SqlRace configuration, which Set can swap out at any time; callers receive
 * whichever instance was set most recently.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

internal class SqlRaceConfigurationProvider : ISqlRaceConfigurationProvider
{
    /// <summary>
    /// Not readonly, because Set replaces it after construction.
    /// </summary>
    private SqlRaceConfiguration sqlRaceConfiguration;

    public SqlRaceConfigurationProvider(SqlRaceConfiguration sqlRaceConfiguration)
    {
        this.sqlRaceConfiguration = sqlRaceConfiguration;
    }

    public SqlRaceConfiguration Provide()
    {
        return sqlRaceConfiguration;
    }
    
    public void Set(SqlRaceConfiguration newSqlRaceConfiguration)
    {
        sqlRaceConfiguration = newSqlRaceConfiguration;
    }
}
