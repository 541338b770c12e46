namespace PRIDETIX.SqlRace.Domain.Repositories.Laps
{
    /// <summary>
    /// Lap data access for server databases from the schema version this class is registered at
    /// in DataAccessFactory. The lap procedures it calls keep the names and parameters of
    /// <see cref="SqlServerLapDalV2"/>.
    /// </summary>
    internal class SqlServerLapDalV3 : SqlServerLapDalV2
    {
        public SqlServerLapDalV3(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }
    }
}
