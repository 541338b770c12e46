/*
 * Sends session-management requests for a remote connection as messages over a client channel and
 * turns the replies into SessionSummary and Session objects. The channel is held in one field that
 * SetupClientChannel creates when it is null, and that is dropped and rebuilt when it reports
 * itself unavailable or raises a socket error. Request/response calls go through
 * SendAndReceiveMessage, which runs the exchange under a lock and passes ErrorMessage replies to
 * HandleError. One-way calls go through SendMessage. When no channel can be used, both return
 * without sending, so callers get null, an empty list or nothing. FindBy rebuilds a full Session
 * from the load response and gives that session's RemoteSessionRepository a new
 * ClientMessageProcessor. Many of the file-session members throw NotSupportedException.
 */
using SELNEVO.Core;
using RENVINIX.SqlRace.Profiler;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Domain.Functions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Query;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Remoting.Serialization;
using PRIDETIX.SqlRace.Domain.Repositories.FileSessions;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// Client side of ISessionManagerRepository for one remote connection context. Sessions are
    /// created, found, loaded and deleted by messages to the remote service instead of by local
    /// storage.
    /// </summary>
    internal class RemoteSessionManagerRepository : ISessionManagerRepository
    {
        /// <summary>
        /// Both sizes are 1*1024*1024/2 = 1048576/2 = 524288 bytes. They are passed together to
        /// GetClientChannel each time a channel is created.
        /// </summary>
        private const Int32 MessageBufferSize = 1*1024*1024/2; // bytes
        private const Int32 SocketBufferSize = 1*1024*1024/2; // bytes

        private readonly ConnectionContextBase remoteConnectionContext;
        private readonly IRemoteConnectionManager remoteConnectionManager;
        private readonly IMetricsTimerProvider timerProvider;
        private readonly IConstantsRepository constantsRepository;

        /// <summary>
        /// Null until the first call that needs it. DiscardClientChannel and Dispose set it back to
        /// null, and the next call then creates a new channel. Only the send-and-receive exchange
        /// runs under locker; creating and discarding the channel happen outside it.
        /// </summary>
        private IClientChannel clientChannel;

        /// <summary>
        /// Makes the body of Dispose(bool) run only once, however often Dispose is called.
        /// </summary>
        private Boolean disposed;
        /// <summary>
        /// Serializes SendAndReceiveMessage so that only one request/response exchange is in
        /// progress on the channel at a time.
        /// </summary>
        private readonly object locker = new object();

        public RemoteSessionManagerRepository(ConnectionContextBase remoteConnectionContext, IRemoteConnectionManager remoteConnectionManager, IMetricsTimerProvider timerProvider, IConstantsRepository constantsRepository)
        {
            this.remoteConnectionContext = remoteConnectionContext;
            this.remoteConnectionManager = remoteConnectionManager;
            this.timerProvider = timerProvider;
            this.constantsRepository = constantsRepository;
        }

        #region ISessionManagerRepository Members

        public void Dispose()
        {
            // Clears the channel reference through Dispose(true).
            Dispose(true);
        }

        public void Add(Session session)
        {
            // Carries the session's key, connection string, identifier, recording time, team, type
            // and this process's SenderId. It is sent as a request so that HandleError can throw
            // on a server processing failure. The reply is otherwise ignored. If no channel is
            // available, nothing is sent and no error is raised.
            var message = new CreateSessionMessage(session.Key, session.ConnectionString, session.Identifier, session.TimeOfRecording, session.TeamId, session.SessionType,
                                                   RemoteSessionRepository.SenderId);

            SendAndReceiveMessage(message);
        }

        public void AddSessionConstants(Session session)
        {
            // Works locally and sends no message. It copies the definitions held by
            // constantsRepository into session.Constants and returns early when there are none.
            var constantDefinitions = constantsRepository.ConstantDefinitions.Values;

            if (!constantDefinitions.Any()) return;

            foreach (var constant in constantDefinitions.ConvertToConstant())
            {
                session.Constants.Add(constant);
            }
        }

        public void AddToCache(FileSessionSummary fileSessionSummary)
        {
            throw new NotSupportedException();
        }

        public void Delete(SessionKey sessionKey)
        {
            // One-way: no reply is awaited and errors are not checked here. If the channel is
            // unavailable, SendMessage drops the message without raising an error.
            var message = new DeleteSessionMessage(sessionKey, RemoteSessionRepository.SenderId);

            SendMessage(message);
        }

        public IList<SessionSummary> Find(Int32? maxCount, IList<SessionState> sessionStates, Boolean? sessionsWithNoChannelData, SearchOptions searchOptions)
        {
            // Sends the same empty-item request as FindAll. sessionStates,
            // sessionsWithNoChannelData and searchOptions are not used. The limit is applied on
            // the client: with maxCount 5 and 12 summaries returned, the first 5 in reply order
            // are kept, and maxCount 0 gives an empty list.
            var message = new FindSessionsMessage(new List<SessionDataItem>(), RemoteSessionRepository.SenderId);
            var response = SendAndReceiveMessage(message) as FindSessionsMessageResponse;
            var result = ConfigureSessionSummaries(response);

            if (!maxCount.HasValue)
            {
                return result;
            }
            return result.Take(maxCount.Value).ToList();
        }

        /// <summary>
        /// Searches remote sqlrace service and returns a list of all matching <see cref="SessionSummary"/>.
        /// </summary>
        /// <param name="compositeFilter">Filter for the SessionSummary.</param>
        /// <param name="sortCriteria">Sorting order for the returned summaries.</param>
        /// <param name="pageNumber">The current page number for paging.</param>
        /// <param name="pageSize">The current page size for paging.</param>
        /// <returns>A collection of SessionSummaries matching the searchCriteria.</returns>
        public IEnumerable<SessionSummary> Find(CompositeFilter compositeFilter, List<SortCriterion> sortCriteria, SearchOptions searchOptions, int? pageNumber,
                                                       int? pageSize)
        {
            // FindAll runs at once and fetches every summary. Filtering by compositeFilter.IsMatch
            // is then deferred until the caller enumerates. sortCriteria, pageNumber and pageSize
            // are ignored.
            return FindAll(searchOptions).Where(compositeFilter.IsMatch);
        }

        public IList<SessionSummary> Find(CompositeFilter compositeFilter, List<SortCriterion> sortCriteria, SearchOptions searchOptions, Int32 startIndex,
                                          Int32 itemCount)
        {
            throw new NotSupportedException();
        }

        public IList<SessionSummary> FindAll(SearchOptions searchOptions)
        {
            // A null reply becomes an empty list in ConfigureSessionSummaries. That covers an
            // unavailable channel and also an ErrorMessage tolerated by HandleError, because the
            // `as` cast turns it into null.
            var message = new FindSessionsMessage(new List<SessionDataItem>(), RemoteSessionRepository.SenderId);
            var response = SendAndReceiveMessage(message) as FindSessionsMessageResponse;
            return ConfigureSessionSummaries(response);
        }

        public IList<SessionSummary> FindAllSessionsInDirectory(string directoryPath, SearchOptions searchOptions)
        {
            throw new NotSupportedException();
        }

        public Session FindBy(SessionKey sessionKey)
        {
            Session result = null;

            // The timer covers the whole load, including rebuilding the session from the reply.
            using (timerProvider.Time(String.Empty, "RemoteSessionManagerRepositoryTimers", "%RSMRLS%"))
            {
                // The cast requires the context to be a RemoteConnectionContext and throws
                // InvalidCastException otherwise. The local connection string is sent, not the
                // context's ConnectionString.
                var message = new LoadSessionMessage(sessionKey, ((RemoteConnectionContext)remoteConnectionContext).LocalConnectionString, true,
                                                     Environment.UserName, RemoteSessionRepository.SenderId);
                var response = SendAndReceiveMessage(message) as LoadSessionMessageResponse;

                // With no reply or no session in it, FindBy returns null. SessionExists relies on
                // that null.
                if (response != null && response.Session != null)
                {
                    // Lap ids and the last lap's end time are corrected on the reply before the
                    // laps are applied to the session.
                    ProcessLoadSessionResponseMessage(response);

                    result = response.Session;
                    // The context is built first because ResolveDependencies receives it. The
                    // child collections are then applied before the configuration set is merged
                    // and the Initialise calls run.
                    result.SessionContext = new SessionContext(result, remoteConnectionContext);

                    result.ResolveDependencies(result.SessionContext);
                    result.SetAssociates(response.Associates);
                    result.SetExtendedAssociates(response.ExtendedAssociates);
                    result.SetSessionItems(response.SessionItems);
                    result.SetMarkers(response.Markers);
                    result.SetConstants(response.Constants);
                    result.SetLaps(response.Laps);
                    result.LapCollectionInternal.SetItems(response.LapItems);
                    result.LapCollectionInternal.SetConstants(response.LapConstants);
                    result.SetMaps(response.Maps);
                    result.LapCollectionInternal.SetMaps(response.LapMaps);

                    // The session key string is used for both naming arguments. The set carries
                    // only the error definitions from the reply and is merged with 0.
                    var configurationSet = new ConfigurationSet(result.Key, result.Key.ToString(), result.Key.ToString(), true, result.MinimumVersionToRead);
                    configurationSet.SetErrorDefinitions(response.ErrorDefinitions);

                    result.MergeConfigurationSet(configurationSet, 0);
                    result.InitialiseEvents();
                    result.InitialiseErrors();
                    result.InitialiseCanData();

                    IClientMessagingCounters clientMessagingCounters = ServiceLocator.GetInstance<IClientMessagingCounters>();

                    // The cast requires the loaded session's repository to be a
                    // RemoteSessionRepository. Its ClientMessageProcessor setter closes that
                    // repository's channel and opens a new one that subscribes to the session.
                    var sessionRepository = (RemoteSessionRepository) result.SessionRepository;
                    var messageProcessor = new ClientMessageProcessor(result, clientMessagingCounters);

                    sessionRepository.ClientMessageProcessor = messageProcessor;
                    // SenderId is a static Guid created once per process, so every session loaded
                    // here carries the same value as the messages this class sends.
                    result.SenderId = RemoteSessionRepository.SenderId;
                }
            }

            return result;
        }

        private static void ProcessLoadSessionResponseMessage(LoadSessionMessageResponse message)
        {
            // This works round an old version where multiple Invalid Laps could be saved in the rdb with each lap having the same ID 
            // To avoid primary key clashes in the database these Laps are always assigned the next Laps number as the id.
            // This Id is never stored in such an rdb so if a rdb is reopened where the last lap is invalid generate a new LapId, 
            // this ensure that the next valid new lap can be saved.  
            foreach (var lap in message.Laps.Where(s => s.LapId == 0))
            {
                // Applies only to laps whose LapId is 0. Their Id is replaced with Lap.GenerateId,
                // and the reply's lap objects are changed in place.
                lap.Id = Lap.GenerateId(lap);
            }

            // With no laps, lastLap is null and nothing changes. While the session state is
            // Created, the last lap's EndTime is cleared so the lap has no end.
            var lastLap = message.Laps.LastOrDefault();

            if (message.Session.State == SessionState.Created && lastLap != null)
            {
                lastLap.EndTime = null;
            }
        }

        public Session FindBy(SessionKey key, SessionChildItemsToLoad childItemsToLoad)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Searches remote sqlrace service and returns a list of all matching <see cref="SessionSummary"/>
        /// for the specified collection of <see cref="SessionDataItem"/>s.
        /// </summary>
        /// <param name="sessionItems">Collection of <see cref="SessionDataItem"/>s containing only the <see cref="SessionDataItem.ItemId"/>
        /// to search for.</param>
        /// <returns>A collection of SessionSummaries matching the searchCriteria.</returns>
        public IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems, SearchOptions searchOptions)
        {
            var message = new FindSessionsMessage(sessionItems, RemoteSessionRepository.SenderId);
            var response = SendAndReceiveMessage(message) as FindSessionsMessageResponse;
            return ConfigureSessionSummaries(response);
        }

        public IList<SessionSummary> FindByState(SessionState sessionState, bool includeChildItems, SearchOptions searchOptions)
        {
            throw new NotSupportedException();
        }

        // ReSharper disable once InconsistentNaming
        public IList<SessionSummary> FindDeleted(SearchOptions searchOptions)
        {
            var message = new FindDeletedSessionsMessage(RemoteSessionRepository.SenderId);
            var response = SendAndReceiveMessage(message) as FindSessionsMessageResponse;
            return ConfigureSessionSummaries(response);
        }

        public Session FindSessionInSatelliteFiles(SessionKey key)
        {
            // Sends no message and always reports that nothing was found.
            return null;
        }

        public SessionSummary FindSummaryBy(SessionKey key)
        {
            // avoid possible communications error/warning -- just return the summary object

            var findSessionMessage = new FindSessionMessage(key, remoteConnectionContext.ConnectionString);
            FindSessionMessageResponse response = null;

            // IsMessageSupported creates the channel if needed. When the channel is null or does
            // not support the message, response stays null and a summary built from the key alone
            // is returned. This request uses the context's ConnectionString and carries no
            // SenderId.
            if (IsMessageSupported(findSessionMessage))
            {
                // only if the message type is supported send the message
                // if remote is not using :memory: database then this might not be supported

                response = SendAndReceiveMessage(findSessionMessage) as FindSessionMessageResponse;
            }

            if (response == null)
            {
                return new SessionSummary(key);
            }
            return response.Session.SessionSummary;
        }

        public IList<SessionSummary> GetAssociatesForSession(SessionKey sessionKey)
        {
            // Uses the same cast and local connection string as FindBy, and its reply is converted
            // like a find result.
            var message = new GetSessionAssociatesMessage(sessionKey, ((RemoteConnectionContext) remoteConnectionContext).LocalConnectionString, RemoteSessionRepository.SenderId);
            var response = SendAndReceiveMessage(message) as FindSessionsMessageResponse;
            return ConfigureSessionSummaries(response);
        }

        public Dictionary<String, List<String>> GetItemNamesAndValues()
        {
            throw new NotSupportedException();
        }

        public int GetQueryResultsCount(CompositeFilter compositeFilter)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<SessionDataItemDefinition> GetSessionDataItemDefinitions()
        {
            throw new NotSupportedException();
        }

        public IList<string> GetSessionDataItemNames()
        {
            throw new NotSupportedException();
        }

        public IEnumerable<SessionSummary> IndexFileSessions(IList<string> filesfullPath, bool processAssociated, CompositeFilter compositeFilter = null)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<SessionSummary> IndexNewFileSessions(IEnumerable<string> newFilePaths, bool processAssociated, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public bool IsDatabaseLocal()
        {
            // Always false for this repository, whatever the context.
            return false;
        }

        public void OnSessionFileDeleted(FileSessionSummary fileSessionSummary)
        {
            throw new NotSupportedException();
        }

        public bool ProcessNewFileSession(FileSessionSummary fileSessionSummary, bool processConfiguration, bool processConfigurationAsync)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<SessionSummary> ProcessNewFileSessionsConfiguration(IEnumerable<string> newFilePaths, bool processAssociated,
                                                                               CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public void Remove(SessionKey sessionKey)
        {
            // One-way, like Delete. It is dropped without an error when the channel is
            // unavailable.
            var message = new RemoveSessionMessage(sessionKey, RemoteSessionRepository.SenderId);

            SendMessage(message);
        }

        public void RemoveAllFileSessions(string folderPath)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Indicates whether any session associated with a given key exists.
        /// </summary>
        public bool SessionExists(SessionKey sessionKey)
        {
            // Performs a full FindBy: the session is loaded and rebuilt, and its repository is
            // resubscribed. It also returns false when the channel is unavailable.
            return FindBy(sessionKey) != null;
        }

        /// <summary>
        /// Nothing in this class raises these file-session events; they exist to satisfy the
        /// interface.
        /// </summary>
        public event EventHandler<FileSessionConfigurationAvailableEventArgs> OnFileSessionConfigurationAvailableEvent;

        public event EventHandler<FileSessionConfigurationCreatedEventArgs> OnFileSessionConfigurationCreatedEvent;

        public event EventHandler<FileSessionConfigurationLoadedEventArgs> OnFileSessionConfigurationLoadedEvent;

        public event EventHandler<FileSessionConfigurationProcessingErrorEventArgs> OnFileSessionConfigurationProcessingErrorEvent;

        public event EventHandler<FileSessionConfigurationProcessingStepEventArgs> OnFileSessionConfigurationProcessingStepEvent;

        public event EventHandler<FileSessionFileLoadedEventArgs> OnFileSessionFileLoadedEvent;

        public event EventHandler<FileSessionIndexedEventArgs> OnFileSessionDeleted;
        public event EventHandler<FileSessionIndexedEventArgs> OnNewFileSessionIndexed;

        public void Undelete(SessionKey sessionKey)
        {
            // One-way, like Delete and Remove.
            var message = new UndeleteSessionMessage(sessionKey, RemoteSessionRepository.SenderId);

            SendMessage(message);
        }

        public IEnumerable<ISessionSummary> LoadSessionSummariesForPath(string path, bool processSubFolders = false)
        {
            throw new NotSupportedException();
        }

        public bool ProcessNewFileSession(FileSessionSummary fileSessionSummary, bool processConfiguration)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Retrieves or creates a ClientChannel and sends a oneway message over it.
        /// </summary>
        /// <param name="message">Message to send.</param>
        protected void SendMessage(MessageBase message)
        {
            // Unlike SendAndReceiveMessage, this does not first drop an existing unavailable
            // channel before setup. The availability check afterwards discards it, and that
            // message is lost. This path does not take locker.
            SetupClientChannel();

            if (clientChannel?.Available != true)
            {
                DiscardClientChannel();
                return;
            }

            clientChannel.SendMessage(message);
        }

        private IList<SessionSummary> ConfigureSessionSummaries(FindSessionsMessageResponse response)
        {
            // A null reply gives an empty list with capacity 0, so callers never receive null from
            // here.
            if (response == null)
            {
                return new List<SessionSummary>(0);
            }

            var result = new List<SessionSummary>();

            foreach (SessionSummaryData summaryData in response.MatchingSessionSummaryContainers)
            {
                SessionSummary sessionSummary = summaryData.SessionSummary;
                // The connection context is set before SessionContext is read for the repository
                // lookups below.
                sessionSummary.SetConnectionContext(remoteConnectionContext);

                ISessionRepository sessionRepository = ServiceLocator.GetInstance<ISessionRepository>(sessionSummary.SessionContext);
                sessionSummary.SetAssociates(sessionRepository, summaryData.Associates);

                // The laps are copied into a new list before being handed to the summary.
                sessionSummary.SetLaps(summaryData.Laps.ToList());

                // The item repository is looked up for each summary's own SessionContext, while
                // the event aggregator is looked up without a context.
                var binaryItemRepository = ServiceLocator.GetInstance<IBinaryItemRepository<SessionDataItem>>(sessionSummary.SessionContext);
                var eventAggregator = ServiceLocator.GetInstance<IEventAggregator>();
                sessionSummary.SetSessionItems(binaryItemRepository, summaryData.SessionItems, eventAggregator);

                result.Add(sessionSummary);
            }

            return result;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="PRIDETIX.SqlRace.Domain.Remoting.RemoteSessionManagerRepository"/> and 
        /// optionally releases the managed resources.
        /// </summary>
        /// <param name="disposeManaged">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        private void Dispose(Boolean disposeManaged)
        {
            // disposeManaged is always true here, because the public Dispose is the only caller.
            if (!disposed)
            {
                if (disposeManaged)
                {
                    // Clears the reference without calling the connection manager or removing the
                    // ErrorOccurred handler, unlike DiscardClientChannel.
                    clientChannel = null;
                }

                disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// The four error types listed are tolerated: the caller has already logged them, and the
        /// ErrorMessage goes back to the caller, whose `as` cast yields null. A NotFound reply to
        /// FindBy therefore gives a null session. MessageProcessingException throws
        /// InvalidOperationException, and every other type throws NotSupportedException. Both
        /// exceptions pass through the catch in SendAndReceiveMessage.
        /// </summary>
        private static void HandleError(ErrorMessage response)
        {
            var messagingErrorType = response.MessagingErrorType;
            if ((messagingErrorType == MessagingErrorType.Defect) ||
                (messagingErrorType == MessagingErrorType.NotFound) ||
                (messagingErrorType == MessagingErrorType.Authorization) ||
                (messagingErrorType == MessagingErrorType.AccessControlNotAuthorized))
            {
                return;
            }

            // Any other error types must not have been processed; throw an exception to alert the client that something is wrong
            if (messagingErrorType == MessagingErrorType.MessageProcessingException)
            {
                throw new InvalidOperationException(string.Format("RemoteSessionManagerRepository: Failed to process message: {0}", response));
            }

            throw new NotSupportedException(string.Format("RemoteSessionManagerRepository: Processing of message type not supported: {0}", response));
        }

        private Boolean IsMessageSupported(MessageBase message)
        {
            SetupClientChannel();
            // A null message or a channel that could not be set up counts as not supported, so
            // FindSummaryBy falls back to a key-only summary.
            if (clientChannel == null || message == null) return false;

            return clientChannel.IsMessageSupported(message.MessageType);
        }

        private void OnClientChannelErrorOccurred(object sender, MessagingErrorEventArgs e)
        {
            // Only client socket errors drop the channel. Other error types leave it in place for
            // the next call.
            if (e.MessagingErrorEventType == MessagingErrorEventType.ClientSocketException)
            {
                DiscardClientChannel();
            }
        }

        private void DiscardClientChannel()
        {
            // Does nothing when there is no channel, so the repeated discard calls in the send
            // paths have no effect.
            if (clientChannel == null) return;

            // The connection manager closes the channel, and the handler is removed so that later
            // errors from the dropped channel no longer reach this instance. Nulling the field
            // makes SetupClientChannel build a new channel on the next call.
            remoteConnectionManager.CloseClientChannelOnSocketError(clientChannel);
            clientChannel.ErrorOccurred -= OnClientChannelErrorOccurred;
            clientChannel = null;
        }

        /// <summary>
        /// Retrieves or creates a ClientChannel and sends and waits for a response to a request.
        /// </summary>
        /// <param name="message">Request message.</param>
        /// <returns>The response to the request.</returns>
        private MessageBase SendAndReceiveMessage(MessageBase message)
        {
            try
            {
                // A stale, unavailable channel is dropped first so that SetupClientChannel builds
                // a fresh one instead of keeping it.
                if (clientChannel?.Available != true)
                {
                    DiscardClientChannel();
                }

                SetupClientChannel();

                // If even the fresh channel is unavailable, null is returned. Callers turn that
                // into an empty list, a null session or a key-only summary.
                if (clientChannel?.Available != true)
                {
                    DiscardClientChannel();
                    return null;
                }

                // The lock covers the send, the wait for the reply and the error check, so replies
                // are paired with the request that produced them.
                lock (locker)
                {
                    MessageBase result = clientChannel.SendAndReceiveMessage(message);

                    if (result is ErrorMessage)
                    {
                        // The error is logged before HandleError, which may throw.
                        Log.Error(result.ToString());
                        HandleError((ErrorMessage) result);
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged here. `throw;` rethrows it with its original stack
                // trace, including the exceptions from HandleError.
                Log.Error(ex, "RemoteSessionManagerRepository:SendAndReceiveMessage exception:");
                throw;
            }
        }

        private void SetupClientChannel()
        {
            if (clientChannel == null)
            {
                // The handler is attached once for each channel created. DiscardClientChannel
                // removes it when the channel is dropped.
                clientChannel = remoteConnectionManager.GetClientChannel(remoteConnectionContext, MessageBufferSize, SocketBufferSize);
                clientChannel.ErrorOccurred += OnClientChannelErrorOccurred;
            }
        }
    }
}
