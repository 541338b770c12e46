using PRIDETIX.SqlRace.Domain;
using ZenteRix.Platform.Recorders;

namespace ZenteRix.Client.Platform.Recorders
{
    /// <summary>
    /// A SQL Race database engine: SQLite connection strings name their file as 105 reads them ("DbEngine=SQLite"),
    /// SQL Server ones name the server, signed in as the user.
    /// </summary>
    public sealed class SqlRaceDbEngine : IDbEngine
    {
        private readonly DbEngine engine;

        public SqlRaceDbEngine(DbEngine engine)
        {
            this.engine = engine;
        }

        public string GetConnectionString(string dataSource)
        {
            return engine == DbEngine.SqLite
                ? $"DbEngine=SQLite;Data Source={dataSource};Pooling=False"
                : $"Data Source={dataSource};Integrated Security=True";
        }
    }
}
