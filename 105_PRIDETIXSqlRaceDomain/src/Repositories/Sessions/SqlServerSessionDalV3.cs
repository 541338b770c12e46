using System.Data;
namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Session data access for server databases from schema 1.51. The session columns it reads and
    /// writes are those of the base class, which reads each row by column name.
    /// </summary>
    internal class SqlServerSessionDalV3 : SqlServerSessionDal
    {
        public SqlServerSessionDalV3(ConnectionContextBase context)
            : base(context)
        {
        }
    }
}
