namespace PRIDETIX.SqlRace.Domain.Repositories.Laps
{
    /// <summary>
    /// Lap data access for server databases from the schema version this class is registered at
    /// in DataAccessFactory. The lap procedures it calls keep the names and parameters of
    /// <see cref="SqlServerLapDal"/>.
    /// </summary>
    internal class SqlServerLapDalV2 : SqlServerLapDal
    {
        public SqlServerLapDalV2(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }
    }
}
