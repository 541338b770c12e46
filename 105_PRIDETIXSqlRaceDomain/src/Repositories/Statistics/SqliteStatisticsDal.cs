/*
 * Statistics access for SQLite. The constructor only passes the connection string from the
 * connection context on to DataAccessBase.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Statistics
{
    /// <summary>
    /// SQLite Statistics provider
    /// </summary>
    internal partial class SqliteStatisticsDal : DataAccessBase, IStatisticsDal
    {
        public SqliteStatisticsDal(ConnectionContextBase connectionContext) : base(connectionContext.ConnectionString)
        {
        }
    }
}
