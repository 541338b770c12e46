namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// The event definition data access for server databases from schema 1.44. It reads and writes the
    /// columns of <see cref="SqlServerEventDefinitionDal"/>.
    /// </summary>
    internal class SqlServerEventDefinitionDalV2 : SqlServerEventDefinitionDal
    {
        public SqlServerEventDefinitionDalV2(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }
    }
}
