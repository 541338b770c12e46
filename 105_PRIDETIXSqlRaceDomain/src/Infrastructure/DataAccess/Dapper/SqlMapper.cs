using System.Collections.Generic;
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess.Dapper
{
    /// <summary>
    /// Maps query rows onto objects. The mapping itself is the Dapper package's.
    /// </summary>
    internal static class SqlMapper
    {
        public static IEnumerable<T> Query<T>(this IDbConnection connection, string sql, object param = null, IDbTransaction transaction = null, bool buffered = true)
        {
            return global::Dapper.SqlMapper.Query<T>(connection, sql, param, transaction, buffered);
        }
    }
}
