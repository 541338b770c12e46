using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Query;
using PRIDETIX.SqlRace.Domain.Repositories.FileSessions;
using PRIDETIX.SqlRace.Domain.SessionProcessing;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Entry point for finding, indexing and removing sessions, both in the database and in indexed
    /// session files. Its events forward the progress of file indexing and configuration
    /// processing.
    /// </summary>
    internal interface ISessionManagerRepository : IDisposable, IConnectionSpecific
    {
        event EventHandler<FileSessionIndexedEventArgs> OnNewFileSessionIndexed;
        event EventHandler<FileSessionIndexedEventArgs> OnFileSessionDeleted;
        event EventHandler<FileSessionConfigurationCreatedEventArgs> OnFileSessionConfigurationCreatedEvent;
        event EventHandler<FileSessionConfigurationProcessingStepEventArgs> OnFileSessionConfigurationProcessingStepEvent;
        event EventHandler<FileSessionConfigurationProcessingErrorEventArgs> OnFileSessionConfigurationProcessingErrorEvent;
        event EventHandler<FileSessionFileLoadedEventArgs> OnFileSessionFileLoadedEvent;
        event EventHandler<FileSessionConfigurationAvailableEventArgs> OnFileSessionConfigurationAvailableEvent;
        event EventHandler<FileSessionConfigurationLoadedEventArgs> OnFileSessionConfigurationLoadedEvent;

        /// <summary>
        /// Stores a new session.
        /// </summary>
        void Add(Session item);

        /// <summary>
        /// Find on the filesessions
        /// </summary>
        IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems, SearchOptions searchOptions);

        /// <summary>
        /// The nullable arguments allow the count limit or the channel-data filter to be omitted,
        /// and searchOptions widens or narrows the sources searched.
        /// </summary>
        IList<SessionSummary> Find(int? maxCount, IList<SessionState> sessionStates, bool? sessionsWithNoChannelData, SearchOptions searchOptions);

        /// <summary>
        /// Returns a lazy sequence, unlike the index-based overload, which returns a list.
        /// </summary>
        IEnumerable<SessionSummary> Find(CompositeFilter compositeFilter, List<SortCriterion> sortCriteria, SearchOptions searchOptions, int? pageNumber, int? pageSize);

        /// <summary>
        /// Defaults to no search options.
        /// </summary>
        IList<SessionSummary> FindAll(SearchOptions searchOptions = SearchOptions.None);


        IList<SessionSummary> FindAllSessionsInDirectory(string directoryPath, SearchOptions searchOptions);

        IList<SessionSummary> FindDeleted(SearchOptions searchOptions);

        /// <summary>
        /// Reversible with Undelete. Remove tries to drop all of the session's data instead.
        /// </summary>
        void Delete(SessionKey sessionKey);

        void Undelete(SessionKey sessionKey);

        void RemoveAllFileSessions(string folderPath);

        /// <summary>
        /// Try to remove all data associated with a session
        /// </summary>
        void Remove(SessionKey sessionKey);

        /// <summary>
        /// Find by key on filessession info
        /// </summary>
        Session FindBy(SessionKey key);

        IList<SessionSummary> GetAssociatesForSession(SessionKey key);

        IList<SessionSummary> FindByState(SessionState sessionState, bool includeChildItems, SearchOptions searchOptions);

        IList<string> GetSessionDataItemNames();

        IEnumerable<SessionDataItemDefinition> GetSessionDataItemDefinitions();

        Dictionary<string, List<string>> GetItemNamesAndValues();

        /// <summary>
        /// The childItemsToLoad argument limits which child items are loaded with the session.
        /// </summary>
        Session FindBy(SessionKey key, SessionChildItemsToLoad childItemsToLoad);

        IList<SessionSummary> Find(CompositeFilter compositeFilter, List<SortCriterion> sortCriteria, SearchOptions searchOptions, int startIndex, int itemCount);

        /// <summary>
        /// Count of sessions matching the filter, for paging with the index-based Find.
        /// </summary>
        int GetQueryResultsCount(CompositeFilter compositeFilter);

        /// <summary>
        /// Determines if the Database is a Local Database.
        /// </summary>
        /// <returns>
        /// True if the connection string points to a local Database.<br />
        /// False if the connection string points to a remote Database or if the connection string could not be parsed.
        /// </returns>
        bool IsDatabaseLocal();

        /// <summary>
        /// The processConfiguration flag starts configuration processing, and
        /// processConfigurationAsync chooses whether it runs in the background.
        /// </summary>
        bool ProcessNewFileSession(FileSessionSummary fileSessionSummary, bool processConfiguration, bool processConfigurationAsync);

        bool SessionExists(SessionKey sessionKey);

        /// <summary>
        /// Add a session from the filesession collection to the search repository 
        /// </summary>
        /// <param name="filesfullPath">full paths of the filesessions to process</param>
        /// <param name="processAssociated">whether the associated sessions should also be processed</param>
        /// <param name="compositeFilter">filter that has to be applied to all sessions</param>
        IEnumerable<SessionSummary> IndexFileSessions(IList<string> filesfullPath, bool processAssociated, CompositeFilter compositeFilter = null);

        /// <summary>
        /// Add a session from the filesession collection to the search repository 
        /// Differences to <see cref="IndexFileSessions"/> is that this returns after the indexing such that
        /// the configuration processing is done externally and async. The given cancellation token can be used
        /// to halt the process.
        /// </summary>
        /// <param name="newFilePaths">Paths of new files to process</param>
        /// <param name="processAssociated">whether the associated sessions should also be processed</param>
        IEnumerable<SessionSummary> IndexNewFileSessions(IEnumerable<string> newFilePaths, bool processAssociated, CancellationToken cancellationToken);

        /// <summary>
        /// Runs the configuration step for new files. The token halts the work part-way.
        /// </summary>
        IEnumerable<SessionSummary> ProcessNewFileSessionsConfiguration(IEnumerable<string> newFilePaths, bool processAssociated, CancellationToken cancellationToken);

        SessionSummary FindSummaryBy(SessionKey key);

        /// <summary>
        /// Searches the satellite files for the key.
        /// </summary>
        Session FindSessionInSatelliteFiles(SessionKey key);

        /// <summary>
        /// Called when the file behind a session has been deleted.
        /// </summary>
        void OnSessionFileDeleted(FileSessionSummary fileSessionSummary);

        void AddSessionConstants(Session session);

        void AddToCache(FileSessionSummary fileSessionSummary);

    }
}
