using System;
using System.Collections.Generic;
using System.Threading;
using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Domain.Query;
using PRIDETIX.SqlRace.Domain.Repositories.FileSessions;

using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// The sessions of a database: stored, found, deleted and removed through the session and
    /// session query data access of the database's schema. Indexing session files into the
    /// database is left to the file session services; this repository does not index files.
    /// </summary>
    internal class SessionManagerRepository : ISessionManagerRepository
    {
        /// <summary>
        /// The same message is shared by every file-indexing member, each of which throws
        /// NotSupportedException.
        /// </summary>
        private const string NoFileIndexing = "This session manager repository does not index session files.";

        private readonly ConnectionContextBase connectionContext;

        public SessionManagerRepository(ConnectionContextBase connectionContext)
        {
            this.connectionContext = connectionContext;
        }

        /// <summary>
        /// Only OnFileSessionDeleted is raised by this class. The other events exist only to
        /// satisfy the interface.
        /// </summary>
        public event EventHandler<FileSessionIndexedEventArgs> OnNewFileSessionIndexed;
        public event EventHandler<FileSessionIndexedEventArgs> OnFileSessionDeleted;
        public event EventHandler<FileSessionConfigurationCreatedEventArgs> OnFileSessionConfigurationCreatedEvent;
        public event EventHandler<FileSessionConfigurationProcessingStepEventArgs> OnFileSessionConfigurationProcessingStepEvent;
        public event EventHandler<FileSessionConfigurationProcessingErrorEventArgs> OnFileSessionConfigurationProcessingErrorEvent;
        public event EventHandler<FileSessionFileLoadedEventArgs> OnFileSessionFileLoadedEvent;
        public event EventHandler<FileSessionConfigurationAvailableEventArgs> OnFileSessionConfigurationAvailableEvent;
        public event EventHandler<FileSessionConfigurationLoadedEventArgs> OnFileSessionConfigurationLoadedEvent;

        /// <summary>
        /// Stores the session and gives it the id it is stored under; a session with the same key
        /// already stored is refused.
        /// </summary>
        public void Add(Session item)
        {
            var id = SessionDal().Add(item);
            // The data access reports an existing session with the same key by returning a
            // negative id.
            if (id < 0)
            {
                throw new SessionException(item.Key, $"Session {item.Key} already exists in {connectionContext.DataSource}");
            }

            // The id is set only after the store succeeds. A refused session keeps its previous
            // id.
            item.Id = id;
        }

        public IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems, SearchOptions searchOptions)
        {
            return QueryDal().FindBy(sessionItems);
        }

        public IList<SessionSummary> Find(int? maxCount, IList<SessionState> sessionStates, bool? sessionsWithNoChannelData, SearchOptions searchOptions)
        {
            return QueryDal().Find(maxCount, sessionStates, sessionsWithNoChannelData);
        }

        public IEnumerable<SessionSummary> Find(CompositeFilter compositeFilter, List<SortCriterion> sortCriteria, SearchOptions searchOptions, int? pageNumber, int? pageSize)
        {
            return QueryDal().Find(compositeFilter, sortCriteria, pageNumber, pageSize);
        }

        public IList<SessionSummary> FindAll(SearchOptions searchOptions = SearchOptions.None)
        {
            return QueryDal().FindAll();
        }

        public IList<SessionSummary> FindAllSessionsInDirectory(string directoryPath, SearchOptions searchOptions)
        {
            return QueryDal().FindAllSessionsInDirectory(directoryPath);
        }

        public IList<SessionSummary> FindDeleted(SearchOptions searchOptions)
        {
            return QueryDal().FindDeleted();
        }

        public void Delete(SessionKey sessionKey)
        {
            SessionDal().Delete(sessionKey);
        }

        public void Undelete(SessionKey sessionKey)
        {
            SessionDal().Undelete(sessionKey);
        }

        public void RemoveAllFileSessions(string folderPath)
        {
            SessionDal().RemoveAllFileSessions(folderPath);
        }

        public void Remove(SessionKey sessionKey)
        {
            SessionDal().Remove(sessionKey);
        }

        public Session FindBy(SessionKey key)
        {
            return SessionDal().GetSessionByKey(key);
        }

        public IList<SessionSummary> GetAssociatesForSession(SessionKey key)
        {
            return SessionDal().GetAssociatedSessions(key);
        }

        public IList<SessionSummary> FindByState(SessionState sessionState, bool includeChildItems, SearchOptions searchOptions)
        {
            return QueryDal().FindBy(sessionState);
        }

        public IList<string> GetSessionDataItemNames()
        {
            return QueryDal().GetSessionDataItemNames();
        }

        public IEnumerable<SessionDataItemDefinition> GetSessionDataItemDefinitions()
        {
            return QueryDal().GetSessionDataItemDefinitions();
        }

        public Dictionary<string, List<string>> GetItemNamesAndValues()
        {
            return QueryDal().GetItemNamesAndValues();
        }

        /// <summary>
        /// The session's entities are read from the database when first used, so every child item
        /// is available whatever is asked for.
        /// </summary>
        public Session FindBy(SessionKey key, SessionChildItemsToLoad childItemsToLoad)
        {
            return SessionDal().GetSessionByKey(key);
        }

        public IList<SessionSummary> Find(CompositeFilter compositeFilter, List<SortCriterion> sortCriteria, SearchOptions searchOptions, int startIndex, int itemCount)
        {
            // The results are copied into a new list because the data access yields a sequence,
            // not an IList.
            return new List<SessionSummary>(QueryDal().Find(compositeFilter, sortCriteria, startIndex, itemCount));
        }

        public int GetQueryResultsCount(CompositeFilter compositeFilter)
        {
            return QueryDal().GetQueryResultsCount(compositeFilter);
        }

        /// <summary>
        /// A local file is local; a server database is local when it runs on this machine.
        /// </summary>
        public bool IsDatabaseLocal()
        {
            // For SQLite the check stops at the first condition and no query is sent. Machine
            // names are compared without regard to case.
            return connectionContext.DbEngine == DbEngine.SqLite
                   || string.Equals(SessionDal().GetDatabaseMachineName(), Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        public bool ProcessNewFileSession(FileSessionSummary fileSessionSummary, bool processConfiguration, bool processConfigurationAsync)
        {
            throw new NotSupportedException(NoFileIndexing);
        }

        public bool SessionExists(SessionKey sessionKey)
        {
            return SessionDal().SessionExists(sessionKey);
        }

        public IEnumerable<SessionSummary> IndexFileSessions(IList<string> filesfullPath, bool processAssociated, CompositeFilter compositeFilter = null)
        {
            throw new NotSupportedException(NoFileIndexing);
        }

        public IEnumerable<SessionSummary> IndexNewFileSessions(IEnumerable<string> newFilePaths, bool processAssociated, CancellationToken cancellationToken)
        {
            throw new NotSupportedException(NoFileIndexing);
        }

        public IEnumerable<SessionSummary> ProcessNewFileSessionsConfiguration(IEnumerable<string> newFilePaths, bool processAssociated, CancellationToken cancellationToken)
        {
            throw new NotSupportedException(NoFileIndexing);
        }

        public SessionSummary FindSummaryBy(SessionKey key)
        {
            return SessionDal().GetSessionSummary(key);
        }

        public Session FindSessionInSatelliteFiles(SessionKey key)
        {
            throw new NotSupportedException(NoFileIndexing);
        }

        /// <summary>
        /// Removes the sessions indexed from the deleted file and reports it.
        /// </summary>
        public void OnSessionFileDeleted(FileSessionSummary fileSessionSummary)
        {
            // The rows are removed before the event is raised, so handlers already find the
            // sessions gone.
            SessionDal().RemoveFileSession(fileSessionSummary.FileSessionPath);
            // Without subscribers nothing is invoked.
            OnFileSessionDeleted?.Invoke(this, new FileSessionIndexedEventArgs { FileSession = fileSessionSummary });
        }

        public void AddSessionConstants(Session session)
        {
            throw new NotSupportedException(NoFileIndexing);
        }

        public void AddToCache(FileSessionSummary fileSessionSummary)
        {
            throw new NotSupportedException(NoFileIndexing);
        }

        /// <summary>
        /// Every call opens and closes its own connection, so no connection is held to release.
        /// </summary>
        public void Dispose()
        {
            // There is nothing to release, and finalization is suppressed all the same.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The data access is taken from the factory for this context on each call.
        /// </summary>
        private ISessionDal SessionDal()
        {
            return DataAccessFactory.GetInstance<ISessionDal>(connectionContext);
        }

        private ISessionQueryDal QueryDal()
        {
            return DataAccessFactory.GetInstance<ISessionQueryDal>(connectionContext);
        }
    }
}
