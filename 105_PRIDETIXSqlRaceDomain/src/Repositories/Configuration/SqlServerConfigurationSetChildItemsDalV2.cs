namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// The configuration set child item data access for server databases from schema 1.49. It reads and writes the
    /// columns of <see cref="SqlServerConfigurationSetChildItemsDal"/>.
    /// </summary>
    internal class SqlServerConfigurationSetChildItemsDalV2 : SqlServerConfigurationSetChildItemsDal
    {
        public SqlServerConfigurationSetChildItemsDalV2(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }
    }
}
