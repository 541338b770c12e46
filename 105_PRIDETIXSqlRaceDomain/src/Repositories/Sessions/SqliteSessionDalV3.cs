namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Session data access for local files from schema 1.51. The session columns it reads and
    /// writes are those of the base class, which reads each row by column name.
    /// </summary>
    internal class SqliteSessionDalV3 : SqliteSessionDal
    {
        public SqliteSessionDalV3(ConnectionContextBase context)
            : base(context)
        {
        }
    }
}
