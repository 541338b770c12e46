/*
 * Declares a filter that matches an ISessionSummary, and a controller that queries SessionSummary
 * items from a connection string using a CompositeFilter.
 */
using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Query
{
    public interface IFilter
    {
        bool IsMatch(ISessionSummary sessionSummary);
    }

    public interface IQueryManagerController
    {
        IEnumerable<SessionSummary> Query(string connectionString, CompositeFilter filter);
    }
}
