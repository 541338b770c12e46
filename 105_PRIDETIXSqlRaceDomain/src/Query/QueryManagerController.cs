/*
 * Runs one unpaged session search: a query manager is created for the connection string, given the
 * filter and queried, and it is disposed when the method returns.
 */
namespace PRIDETIX.SqlRace.Domain.Query
{
    using System.Collections.Generic;

    public class QueryManagerController
        : IQueryManagerController
    {
        public IEnumerable<SessionSummary> Query(string connectionString, CompositeFilter filter)
        {
            using var queryMgr = QueryManager.CreateQueryManager(connectionString);
            queryMgr.Filter = filter;
            return queryMgr.ExecuteQuery();
        }
    }
}
