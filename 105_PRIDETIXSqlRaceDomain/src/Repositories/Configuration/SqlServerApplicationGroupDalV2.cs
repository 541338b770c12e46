namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// The application group data access for server databases from schema 1.44. It reads and writes the
    /// columns of <see cref="SqlServerApplicationGroupDal"/>.
    /// </summary>
    internal class SqlServerApplicationGroupDalV2 : SqlServerApplicationGroupDal
    {
        public SqlServerApplicationGroupDalV2(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }
    }
}
