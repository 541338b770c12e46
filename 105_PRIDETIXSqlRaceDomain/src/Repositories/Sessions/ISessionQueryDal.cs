/*
 * Query contract for session summaries: filtered, sorted and paged searches with a matching count,
 * lookups by state, data items, directory or deletion, and lists of session data item names,
 * definitions and values.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    internal interface ISessionQueryDal
    {
        IEnumerable<SessionSummary> Find(Query.CompositeFilter compositeFilter, List<Query.SortCriterion> sortCriteria, int? pageNumber, int? pageSize);
        /// <summary>
        /// With plain int arguments, C# picks this overload over the nullable paging one, so
        /// Find(f, s, 0, 50) binds here as start index 0 and item count 50.
        /// </summary>
        IEnumerable<SessionSummary> Find(Query.CompositeFilter compositeFilter, List<Query.SortCriterion> sortCriteria, int startIndex, int itemCount);
        IEnumerable<SessionDataItemDefinition> GetSessionDataItemDefinitions();
        IList<string> GetSessionDataItemNames();
        int GetQueryResultsCount(Query.CompositeFilter compositeFilter);
        IList<SessionSummary> Find(int? maxCount, IList<SessionState> sessionStates, bool? sessionsWithNoChannelData);
        IList<SessionSummary> FindBy(IList<SessionDataItem> sessionItems);
        IList<SessionSummary> FindBy(SessionState sessionState);
        IList<SessionSummary> FindAll();
        IList<SessionSummary> FindAllSessionsInDirectory(string directoryPath);
        IList<SessionSummary> FindDeleted();
        Dictionary<string,List<string>> GetItemNamesAndValues();
        bool IncludesSessionSummaryChildItems { get; }
    }
}
