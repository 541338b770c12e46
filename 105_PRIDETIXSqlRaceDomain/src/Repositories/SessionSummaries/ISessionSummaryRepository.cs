/*
 * Connection-level search over session summaries. Summaries are found by session data items, by
 * state, by a maximum count with state and channel-data filters, as the associates of a session
 * key, or by a composite filter with sort criteria.
 */
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Query;

#pragma warning disable CS1591

namespace PRIDETIX.SqlRace.Domain.Repositories.SessionSummaries
{
    internal interface ISessionSummaryRepository : IConnectionSpecific
    {
        IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems);
        IList<SessionSummary> Find(int? maxCount, IList<SessionState> sessionStates, bool? sessionsWithNoChannelData);
        IList<SessionSummary> FindAll();
        IList<SessionSummary> GetAssociatesForSession(Guid key);
        IList<SessionSummary> FindByState(SessionState sessionState, bool includeChildItems);
        /// <summary>
        /// The two composite-filter overloads differ only in paging: this one takes a nullable page
        /// number and page size, the next one a start index and an item count.
        /// </summary>
        IList<SessionSummary> Find(CompositeFilter compositeFilter, List<SortCriterion> sortCriteria, SearchOptions searchOptions, int? pageNumber, int? pageSize);
        IList<SessionSummary> Find(CompositeFilter compositeFilter, List<SortCriterion> sortCriteria, SearchOptions searchOptions, int startIndex, int itemCount);

    }
}
