namespace PRIDETIX.SqlRace.Domain.Repositories.Laps
{
    /// <summary>
    /// Lap data access for server databases from the schema version this class is registered at
    /// in DataAccessFactory. The lap procedures it calls keep the names and parameters of
    /// <see cref="SqlServerLapDalV3"/>.
    /// </summary>
    internal class SqlServerLapDalV4 : SqlServerLapDalV3
    {
        public SqlServerLapDalV4(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }
    }
}
