using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Query;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.SessionSummaries
{
    /// <summary>
    /// Finds the summaries of the sessions of a database through its session and session query
    /// data access.
    /// </summary>
    internal class SessionSummaryRepository : ISessionSummaryRepository
    {
        /// <summary>
        /// This is the only state held. Every query takes its data access from the factory for this
        /// context.
        /// </summary>
        private readonly ConnectionContextBase connectionContext;

        public SessionSummaryRepository(ConnectionContextBase connectionContext)
        {
            this.connectionContext = connectionContext;
        }

        public IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems)
        {
            return QueryDal().FindBy(sessionItems);
        }

        public IList<SessionSummary> Find(int? maxCount, IList<SessionState> sessionStates, bool? sessionsWithNoChannelData)
        {
            return QueryDal().Find(maxCount, sessionStates, sessionsWithNoChannelData);
        }

        public IList<SessionSummary> FindAll()
        {
            return QueryDal().FindAll();
        }

        public IList<SessionSummary> GetAssociatesForSession(Guid key)
        {
            // The Guid is turned into a SessionKey through SessionKey's explicit conversion.
            return DataAccessFactory.GetInstance<ISessionDal>(connectionContext).GetAssociatedSessions((SessionKey)key);
        }

        public IList<SessionSummary> FindByState(SessionState sessionState, bool includeChildItems)
        {
            return QueryDal().FindBy(sessionState);
        }

        public IList<SessionSummary> Find(CompositeFilter compositeFilter, List<SortCriterion> sortCriteria, SearchOptions searchOptions, int? pageNumber, int? pageSize)
        {
            // ToList materializes the results, so the query has finished before the list is
            // returned.
            return QueryDal().Find(compositeFilter, sortCriteria, pageNumber, pageSize).ToList();
        }

        public IList<SessionSummary> Find(CompositeFilter compositeFilter, List<SortCriterion> sortCriteria, SearchOptions searchOptions, int startIndex, int itemCount)
        {
            return QueryDal().Find(compositeFilter, sortCriteria, startIndex, itemCount).ToList();
        }

        /// <summary>
        /// The data access is taken from the factory on each call rather than kept in a field.
        /// </summary>
        private ISessionQueryDal QueryDal()
        {
            return DataAccessFactory.GetInstance<ISessionQueryDal>(connectionContext);
        }
    }
}
