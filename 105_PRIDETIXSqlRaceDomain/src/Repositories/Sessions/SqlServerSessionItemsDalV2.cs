namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Session item data access for server databases from schema 1.55. The session attribute
    /// procedures it calls keep the names and parameters of <see cref="SqlServerSessionItemsDal"/>.
    /// </summary>
    internal class SqlServerSessionItemsDalV2 : SqlServerSessionItemsDal
    {
        public SqlServerSessionItemsDalV2(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }
    }
}
