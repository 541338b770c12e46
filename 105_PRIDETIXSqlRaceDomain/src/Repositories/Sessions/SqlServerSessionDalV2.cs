using System.Data;
namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Session data access for server databases from schema 1.49. The session columns it reads and
    /// writes are those of the base class, which reads each row by column name.
    /// </summary>
    internal class SqlServerSessionDalV2 : SqlServerSessionDal
    {
        public SqlServerSessionDalV2(ConnectionContextBase context)
            : base(context)
        {
        }
    }
}
