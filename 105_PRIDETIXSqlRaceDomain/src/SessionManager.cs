using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.Licensing;
using PRIDETIX.SqlRace.Domain.Query;
using PRIDETIX.SqlRace.Domain.Remoting.Server;
using PRIDETIX.SqlRace.Domain.Repositories.Audit;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Creates, loads, finds, closes and removes sessions on connections. Open sessions are kept
    /// once per session key and connection; each Create or Load hands out a client session, and
    /// the session closes when its last client session is closed.
    /// </summary>
    public partial class SessionManager : SessionManagerBase, ISessionManager, IAuditManager, IApplicationInformationService
    {
        private static readonly object InstanceLock = new object();
        private static SessionManager instance;
        /// <summary>
        /// Counts the client sessions handed out per session key and connection. A session closes
        /// when its count falls to zero.
        /// </summary>
        private readonly ConcurrentDictionary<SessionKeyContext, int> clientCounts = new ConcurrentDictionary<SessionKeyContext, int>();

        private SessionManager()
        {
        }

        /// <summary>
        /// The process's session manager.
        /// </summary>
        public static SessionManager CreateSessionManager()
        {
            // Checked on every call, even once the instance exists.
            Core.CheckInitialized();
            lock (InstanceLock)
            {
                // Made under the lock so that concurrent first calls get the same instance.
                return instance ??= new SessionManager();
            }
        }

        #region Events

        public override event EventHandler<AsyncEventArgs> AsyncErrorOccurred;
        public override event EventHandler<SessionEventArgs> SessionEventOccurred;
        public override event EventHandler<LoggerEventArgs> LoggerEventOccurred;
        public override event EventHandler<MessagingErrorEventArgs> MessagingErrorOccurred;

        #endregion

        /// <summary>
        /// Resolved from the service locator on every use, never cached.
        /// </summary>
        private static IActiveSessionManager ActiveSessions => ServiceLocator.GetInstance<IActiveSessionManager>();

        /// <summary>
        /// The listener that serves this process's sessions to remote clients.
        /// </summary>
        public IServerListener ServerListener => ServiceLocator.GetInstance<IServerListener>();

        private static ConnectionContextBase GetConnectionContext(ConnectionInformationBase connectionInformation)
        {
            if (connectionInformation == null)
            {
                throw new ArgumentNullException(nameof(connectionInformation));
            }

            return ServiceLocator.GetConnectionManager(connectionInformation).GetConnectionContext(connectionInformation);
        }

        private static ConnectionInformationBase Information(string connectionString)
        {
            return ConnectionStringParser.GetConnectionInformation(connectionString);
        }

        private static ISessionManagerRepository Repository(ConnectionInformationBase connectionInformation)
        {
            // One repository per connection context, resolved again on every call.
            return ServiceLocator.GetInstance<ISessionManagerRepository>(GetConnectionContext(connectionInformation));
        }

        #region Create

        public override IClientSession CreateSession(string connectionString, SessionKey key, string identifier, DateTime dateRecorded, string sessionType)
        {
            return CreateSession(Information(connectionString), key, identifier, dateRecorded, sessionType);
        }

        public override IClientSession CreateSession(ConnectionInformationBase connectionInformation, SessionKey key, string identifier, DateTime dateRecorded, string sessionType)
        {
            return CreateSessionWithTeamId(connectionInformation, key, identifier, dateRecorded, GenerateTeamId(), sessionType);
        }

        public override IClientSession CreateSessionWithTeamId(string connectionString, SessionKey key, string identifier, DateTime dateRecorded, uint teamId, string sessionType)
        {
            return CreateSessionWithTeamId(Information(connectionString), key, identifier, dateRecorded, teamId, sessionType);
        }

        /// <summary>
        /// A session with the team id of the installed licence (0 when there is none).
        /// </summary>
        public IClientSession CreateSessionWithGeneratedTeamId(string connectionString, SessionKey key, string identifier, DateTime dateRecorded, string sessionType, string userName, string applicationName)
        {
            var clientSession = CreateSessionWithTeamId(Information(connectionString), key, identifier, dateRecorded, GenerateTeamId(), sessionType);
            Log.Info((Guid)key, "Session {0} created for user [{1}] by [{2}]", identifier, userName, applicationName);
            return clientSession;
        }

        /// <summary>
        /// Stores a new session, opens its data store and entity collections and keeps it open
        /// for the returned client session.
        /// </summary>
        public override IClientSession CreateSessionWithTeamId(ConnectionInformationBase connectionInformation, SessionKey key, string identifier, DateTime dateRecorded, uint teamId, string sessionType)
        {
            // An empty identifier throws ArgumentNullException, the same as a null one.
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            var connectionContext = GetConnectionContext(connectionInformation);
            // A new session is live and records this assembly's version. The lowest version able
            // to read it is the database's.
            var session = new Session((Guid)key, identifier, dateRecorded, teamId, connectionContext, sessionType)
            {
                State = SessionState.Live,
                VersionUsedToRecord = typeof(SessionManager).Assembly.GetName().Version?.ToString(),
                MinimumVersionToRead = connectionContext.DatabaseVersion
            };

            var repository = ServiceLocator.GetInstance<ISessionManagerRepository>(connectionContext);
            // Stored before its context is set and its collections are made.
            repository.Add(session);

            session.SessionContext = new SessionContext(session, connectionContext);
            // Resolved here so that CreateEntityCollections finds the entity counters set and does
            // not resolve them again.
            session.ResolveDependencies(session.SessionContext);
            session.CreateEntityCollections();
            // Events, errors and CAN data come after the entity collections, and the channel data
            // store comes last.
            session.InitialiseEvents();
            session.InitialiseErrors();
            session.InitialiseCanData();
            session.BuildChannelDataStore(connectionContext);

            // Open raises Added when this is the first hold; SessionCreated follows it.
            var clientSession = Open(session, connectionContext);
            SessionEventOccurred?.Invoke(this, new SessionEventArgs(SessionEventType.SessionCreated, key));
            return clientSession;
        }

        /// <summary>
        /// The team of the installed licence when it names a team number.
        /// </summary>
        private static uint GenerateTeamId()
        {
            LicenceInformation licence;
            // Only PlatformNotSupportedException is caught; any other failure to read the licence
            // propagates.
            try
            {
                licence = new FileLicenceReader().GetLicence();
            }
            catch (PlatformNotSupportedException)
            {
                return 0;
            }

            // No licence, or an active team that is not a whole number in uint range, gives 0. For
            // example, "42" gives 42, while "-1" or "A" gives 0.
            return licence != null && uint.TryParse(licence.ActiveTeam, out var teamId) ? teamId : 0;
        }

        /// <summary>
        /// Opens a session over a mounted session: it lives in a transient store of its own, its
        /// channel data is read from the mount, its laps are the mount's laps and its configuration
        /// is the mount's bound configurations.
        /// </summary>
        public IClientSession MountSession(MountedSessions.MountedSession mountedSession, SessionKey key)
        {
            // This is a transient context, so CreateEntityCollections loads nothing stored and
            // every collection starts empty.
            var connectionContext = GetConnectionContext(TransientConnectionInformation.Create());
            // The team is the mount's owner when it has one, otherwise the licence's team.
            var session = new Session((Guid)key, mountedSession.Identifier, mountedSession.Timestamp.UtcDateTime, mountedSession.OwnerId ?? GenerateTeamId(), connectionContext, mountedSession.Provider)
            {
                State = MountedState(mountedSession),
                MinimumVersionToRead = connectionContext.DatabaseVersion
            };

            session.SessionContext = new SessionContext(session, connectionContext);
            session.ResolveDependencies(session.SessionContext);
            session.CreateEntityCollections();
            session.InitialiseEvents();
            session.InitialiseErrors();
            session.InitialiseCanData();
            // Unlike a created session, it is not added to a repository, and its channel data
            // comes from the mount.
            session.BuildMountedChannelDataStore(mountedSession);

            // The session is live while its provider holds it open, and historical once closed.
            EventHandler stateChanged = (_, _) => session.State = MountedState(mountedSession);
            mountedSession.StateChanged += stateChanged;
            // Unhooked on disposal so the mounted session stops updating a disposed session.
            session.OnDisposed += (_, _) => mountedSession.StateChanged -= stateChanged;

            // Configurations bound later (the provider fetches them) are merged as they are bound.
            EventHandler<MountedSessions.MountedSessionEvents.ConfigurationBound> configurationBound = (_, e) => session.UseMountedConfiguration(e.Configuration);
            mountedSession.ConfigurationBound += configurationBound;
            session.OnDisposed += (_, _) => mountedSession.ConfigurationBound -= configurationBound;
            // The handler is attached before this check, so a configuration bound in between is
            // still merged.
            if (mountedSession.ConfigurationBindings.Count > 0)
            {
                session.UseMountedConfiguration(mountedSession.Configuration);
            }

            // Named as laps set from a time alone are (SetLapProcessor).
            session.LapCollection.Add(mountedSession.Laps.Select(lap => new Lap(lap.StartTime, lap.Number, lap.TriggerSource, "Lap", true)).ToList());

            // Open raises Added for a first hold, and SessionLoaded follows.
            var clientSession = Open(session, connectionContext);
            SessionEventOccurred?.Invoke(this, new SessionEventArgs(SessionEventType.SessionLoaded, key));
            return clientSession;
        }

        private static SessionState MountedState(MountedSessions.MountedSession mountedSession)
        {
            return mountedSession.State == MountedSessions.MountedSessionState.Open ? SessionState.Live : SessionState.Historical;
        }

        private IClientSession Open(Session session, ConnectionContextBase connectionContext)
        {
            // One entry per session key and connection, so the same key on two connections is two
            // sessions.
            var context = new SessionKeyContext(session.Key, connectionContext);
            ActiveSessions.Add(context, session);
            // AddOrUpdate returns the new count. Two loads of one session give 1 then 2, and Added
            // is raised only on the 1.
            if (clientCounts.AddOrUpdate(context, 1, (_, count) => count + 1) == 1)
            {
                SessionEventOccurred?.Invoke(this, new SessionEventArgs(SessionEventType.Added, session.Key, new Dictionary<string, object> { { "Session", session } }));
            }

            // Every call hands out a new client session over the same Session instance.
            return new ClientSession(session, this);
        }

        #endregion

        #region Load

        public override IClientSession Load(SessionKey key, string connectionString)
        {
            return Load(key, Information(connectionString));
        }

        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, string, IEnumerable<string>, IEnumerable<SessionKey>) will method will be removed mid-2026 use the LoadCompositeSession(...) helper method instead.")]
        public override IClientSession Load(SessionKey key, string connectionString, IReadOnlyDictionary<SessionKey, string> associateSessions)
        {
            return Load(key, Information(connectionString));
        }

        public override IClientSession Load(SessionKey key, ConnectionInformationBase connectionInformation)
        {
            // No parameter filter, and all child items.
            return Load(key, connectionInformation, null, SessionChildItemsToLoad.All);
        }

        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, string, IEnumerable<string>, IEnumerable<SessionKey>) will method will be removed mid-2026 use the LoadCompositeSession(...) helper method instead.")]
        public override IClientSession LoadLightweight(SessionKey key, string connectionString, IEnumerable<string> parameterIdentifiers, IEnumerable<SessionKey> additionalSessionKeys)
        {
            return Load(key, Information(connectionString));
        }

        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, string, IEnumerable<string>) will be removed in a future version")]
        public override IClientSession LoadLightweight(SessionKey key, string connectionString, IEnumerable<string> parameterIdentifiers)
        {
            return Load(key, Information(connectionString));
        }

        public override IClientSession LoadLightweight(SessionKey key, string connectionString)
        {
            return Load(key, Information(connectionString));
        }

        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, string, IEnumerable<SessionKey>) will be removed mid-2026 use the LoadCompositeSession(...) helper method instead.")]
        public override IClientSession LoadLightweight(SessionKey key, string connectionString, IEnumerable<SessionKey> additionalSessionKeys)
        {
            return Load(key, Information(connectionString));
        }

        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, ConnectionInformationBase, IEnumerable<string>, IEnumerable<SessionKey>) will be removed mid-2026 use the LoadCompositeSession(...) helper method instead.")]
        public override IClientSession LoadLightweight(SessionKey key, ConnectionInformationBase connectionInformation, IEnumerable<string> parameterIdentifiers, IEnumerable<SessionKey> additionalSessionKeys)
        {
            return Load(key, connectionInformation);
        }

        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, ConnectionInformationBase, IEnumerable<string>) will be removed in mid-2026 version")]
        public override IClientSession LoadLightweight(SessionKey key, ConnectionInformationBase connectionInformation, IEnumerable<string> parameterIdentifiers)
        {
            return Load(key, connectionInformation);
        }

        public override IClientSession LoadLightweight(SessionKey key, ConnectionInformationBase connectionInformation)
        {
            return Load(key, connectionInformation);
        }

        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, ConnectionInformationBase, IEnumerable<SessionKey>) will be removed mid-2026 use the LoadCompositeSession(...) helper method instead.")]
        public override IClientSession LoadLightweight(SessionKey key, ConnectionInformationBase connectionInformation, IEnumerable<SessionKey> additionalSessionKeys)
        {
            return Load(key, connectionInformation);
        }

        [Obsolete("SessionManagerBase.Load(SessionKey, string, IEnumerable<string>) will be removed in a mid-2026 version")]
        public override IClientSession Load(SessionKey key, string connectionString, IEnumerable<string> parameterIdentifiers)
        {
            return Load(key, Information(connectionString), parameterIdentifiers, SessionChildItemsToLoad.All);
        }

        [Obsolete("SessionManagerBase.Load(SessionKey, ConnectionInformationBase, IEnumerable<string>) will be removed in a mid-2026 version")]
        public override IClientSession Load(SessionKey key, ConnectionInformationBase connectionInformation, IEnumerable<string> parameterIdentifiers)
        {
            return Load(key, connectionInformation, parameterIdentifiers, SessionChildItemsToLoad.All);
        }

        [Obsolete("SessionManagerBase.Load(SessionKey, string, IEnumerable<string>) will be removed in a future version")]
        public override IClientSession Load(SessionKey key, string connectionString, IEnumerable<string> parameterIdentifiers, SessionChildItemsToLoad childItemsToLoad)
        {
            return Load(key, Information(connectionString), parameterIdentifiers, childItemsToLoad);
        }

        /// <summary>
        /// Hands out a client session on the open session of that key and connection, or loads the
        /// stored session: its entities, configuration and data store. The whole configuration is
        /// always loaded, whatever parameter identifiers are given.
        /// </summary>
        [Obsolete("SessionManagerBase.Load(SessionKey, ConnectionInformationBase, IEnumerable<string>, SessionChildItemsToLoad) will be removed in a mid-2026 version")]
        public override IClientSession Load(SessionKey key, ConnectionInformationBase connectionInformation, IEnumerable<string> parameterIdentifiers, SessionChildItemsToLoad childItemsToLoad)
        {
            var connectionContext = GetConnectionContext(connectionInformation);
            // An open session is shared. Another hold is taken and nothing is read again, whatever
            // child items are asked for.
            var session = LoadActiveSession(key, connectionContext);
            if (session != null)
            {
                return Open(session, connectionContext);
            }

            var repository = ServiceLocator.GetInstance<ISessionManagerRepository>(connectionContext);
            // A remote repository loads the session with its child items in one request.
            session = connectionContext.IsRemote ? repository.FindBy(key) : repository.FindBy(key, childItemsToLoad);
            // A missing session throws SessionException naming the key and the connection.
            if (session == null)
            {
                throw new SessionException(key, $"Session {key} was not found on {connectionInformation}");
            }

            // Collections are made only for a session that comes without a context. No
            // ResolveDependencies call precedes this, so CreateEntityCollections resolves them
            // itself.
            if (session.SessionContext == null)
            {
                session.SessionContext = new SessionContext(session, connectionContext);
                session.CreateEntityCollections();
            }

            // Events, errors and CAN data are made afresh on every load, after the entity
            // collections and before the configuration.
            session.InitialiseEvents();
            session.InitialiseErrors();
            session.InitialiseCanData();
            session.LoadConfiguration();
            // A remote session's data is read from its server, which keeps the store.
            if (connectionContext.IsRemote)
            {
                session.BuildChannelDataStore(connectionContext);
            }
            else
            {
                session.RebuildChannelDataStore();
            }

            var clientSession = Open(session, connectionContext);
            SessionEventOccurred?.Invoke(this, new SessionEventArgs(SessionEventType.SessionLoaded, key));
            return clientSession;
        }

        [Obsolete("SessionManager.Append(ConnectionInformationBase, SessionKey, string, DateTime, string, uint) will be removed mid-2026. Use LoadCompositeSession(...) & ICompositeSession.Add(...) instead.")]
        public override IClientSession Append(ConnectionInformationBase connectionInformation, SessionKey key, string identifier, DateTime dateRecorded, string sessionType, uint teamId)
        {
            // An existing session is loaded, and the identifier, date, type and team given go
            // unused. Otherwise a new session is created.
            return Repository(connectionInformation).SessionExists(key)
                ? Load(key, connectionInformation)
                : CreateSessionWithTeamId(connectionInformation, key, identifier, dateRecorded, teamId, sessionType);
        }

        [Obsolete("SessionManager.Append(ConnectionInformationBase, SessionKey, string, DateTime, string) will be removed mid-2026. Use LoadCompositeSession(...) & ICompositeSession.Add(...) instead.")]
        public override IClientSession Append(ConnectionInformationBase connectionInformation, SessionKey key, string identifier, DateTime dateRecorded, string sessionType)
        {
            return Append(connectionInformation, key, identifier, dateRecorded, sessionType, GenerateTeamId());
        }

        /// <summary>
        /// Drops one client's hold; the last one closes the session (data written, closed in its
        /// store) and releases it.
        /// </summary>
        public override void Close(IClientSession clientSession)
        {
            var session = clientSession.Session;
            var connectionContext = session.SessionContext.ConnectionContext;
            var context = new SessionKeyContext(session.Key, connectionContext);

            // Decrements the count; a context with no count is added at 0 and so closes at once.
            // With a count of 2, the first Close leaves 1 and returns, and the second reaches 0
            // and closes.
            var remaining = clientCounts.AddOrUpdate(context, 0, (_, count) => count - 1);
            if (remaining > 0)
            {
                return;
            }

            // The entry is removed before closing, so a later Open of this key starts at 1 again
            // and raises Added.
            clientCounts.TryRemove(context, out _);
            try
            {
                session.Close();
            }
            finally
            {
                // Runs even when Close throws, so the session leaves the active set and is
                // disposed either way. SessionClosed is then not raised.
                ActiveSessions.Remove(context);
                session.Dispose();
            }

            SessionEventOccurred?.Invoke(this, new SessionEventArgs(SessionEventType.SessionClosed, session.Key));
        }

        #endregion

        #region Active sessions

        /// <summary>
        /// The connection string of the open session with that key, or null when none is open.
        /// </summary>
        public string GetActiveSessionConnectionString(SessionKey key)
        {
            // Looked up by key alone, whatever connection the session is open on.
            return ActiveSessions.GetSession(key)?.ConnectionString;
        }

        Session ISessionManager.FindActiveSession(SessionKeyContext context)
        {
            return FindActiveSession(context);
        }

        internal Session FindActiveSession(SessionKeyContext context)
        {
            // Null when nothing is open for the context, or when what is open is not a Session.
            return ActiveSessions.GetSession(context) as Session;
        }

        public Session LoadActiveSession(SessionKey sessionKey, ConnectionContextBase connectionContext)
        {
            return FindActiveSession(new SessionKeyContext(sessionKey, connectionContext));
        }

        [Obsolete("SessionManager.GetActiveSessions() is deprecated and will be removed in a future version")]
        public override IDictionary<SessionKey, Session> GetActiveSessions(Predicate<Session> matching)
        {
            // A null predicate matches every session. A key open on several connections appears
            // once, with the first session found.
            return ActiveSessions.GetAllSessions()
                .OfType<Session>()
                .Where(x => matching == null || matching(x))
                .GroupBy(x => x.Key)
                .ToDictionary(x => x.Key, x => x.First());
        }

        public override IPEndPoint GetServerEndPoint(ConnectionContextBase connectionContext)
        {
            // A remote address must be an IP literal, since IPAddress.Parse throws FormatException
            // on a host name. Local connections get the endpoint of this process's server.
            return connectionContext.IsRemote
                ? new IPEndPoint(IPAddress.Parse(connectionContext.RemoteIpAddress), connectionContext.PortNumber)
                : Core.ServerEndPoint;
        }

        #endregion

        #region Find

        internal override IList<SessionSummary> Find(string connectionString, int? maxCount, IList<SessionState> sessionStates, bool? sessionsWithNoChannelData, SearchOptions option)
        {
            return Repository(Information(connectionString)).Find(maxCount, sessionStates, sessionsWithNoChannelData, option);
        }

        public override IList<SessionSummary> Find(string connectionString, int? maxCount, IList<SessionState> sessionStates, bool? sessionsWithNoChannelData)
        {
            return Find(connectionString, maxCount, sessionStates, sessionsWithNoChannelData, SearchOptions.None);
        }

        /// <summary>
        /// Yields each matching session once, as it appears, until cancelled.
        /// </summary>
        public override IEnumerable<SessionSummary> Poll(string connectionString, IList<SessionState> sessionStates, bool? sessionsWithNoChannelData, CancellationToken token)
        {
            // Seen keys last for one enumeration only. A session is yielded once even if its state
            // later changes, and a new enumeration starts afresh.
            var seen = new HashSet<SessionKey>();
            while (!token.IsCancellationRequested)
            {
                // No maximum count, so every matching session is read on each round.
                foreach (var summary in Find(connectionString, null, sessionStates, sessionsWithNoChannelData))
                {
                    if (seen.Add(summary.Key))
                    {
                        yield return summary;
                    }
                }

                // Waits a second between rounds and wakes early on cancellation. Cancellation is
                // checked only between rounds, so a round in progress finishes.
                token.WaitHandle.WaitOne(TimeSpan.FromSeconds(1));
            }
        }

        public override IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems, string connectionString)
        {
            return FindBySessionItems(sessionItems, Information(connectionString));
        }

        public override IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems, ConnectionInformationBase connectionInformation)
        {
            return Repository(connectionInformation).FindBySessionItems(sessionItems, SearchOptions.None);
        }

        public override IList<SessionSummary> FindBySessionState(SessionState sessionState, string connectionString)
        {
            return FindBySessionState(sessionState, Information(connectionString));
        }

        public override IList<SessionSummary> FindBySessionState(SessionState sessionState, ConnectionInformationBase connectionInformation)
        {
            // Child items are not loaded.
            return FindBySessionState(sessionState, connectionInformation, false);
        }

        public IList<SessionSummary> FindBySessionState(SessionState state, ConnectionInformationBase databaseConnectionInformation, bool loadChildItems)
        {
            return Repository(databaseConnectionInformation).FindByState(state, loadChildItems, SearchOptions.None);
        }

        public override IList<SessionSummary> FindDeletedSessions(string connectionString)
        {
            return FindDeletedSessions(Information(connectionString));
        }

        public override IList<SessionSummary> FindDeletedSessions(ConnectionInformationBase connectionInformation)
        {
            return Repository(connectionInformation).FindDeleted(SearchOptions.None);
        }

        public SessionSummary FindSummaryBy(SessionKey key, string connectionString)
        {
            return Repository(Information(connectionString)).FindSummaryBy(key);
        }

        public override IList<SessionSummary> LoadAssociatesForSession(SessionKey key, string connectionString)
        {
            return LoadAssociatesForSession(key, Information(connectionString));
        }

        public override IList<SessionSummary> LoadAssociatesForSession(SessionKey key, ConnectionInformationBase connectionInformation)
        {
            return Repository(connectionInformation).GetAssociatesForSession(key);
        }

        public override IList<string> GetSessionDataItemNames(string connectionString)
        {
            return GetSessionDataItemNames(Information(connectionString));
        }

        public override IList<string> GetSessionDataItemNames(ConnectionInformationBase connectionInformation)
        {
            return Repository(connectionInformation).GetSessionDataItemNames();
        }

        /// <summary>
        /// Indexes the session files of a folder again, after dropping what was indexed for it.
        /// </summary>
        public override Task ReindexFolder(string path, string connectionString, CancellationToken token)
        {
            // A token already cancelled before the task starts keeps it from running at all.
            return Task.Run(() =>
            {
                var repository = Repository(Information(connectionString));
                // Dropped first so that files no longer in the folder leave no index entries
                // behind.
                repository.RemoveAllFileSessions(path);
                // Only files directly in the folder are enumerated. ToList runs the returned
                // sequence to its end so every file is indexed before the task completes.
                repository.IndexNewFileSessions(Directory.EnumerateFiles(path).ToList(), true, token).ToList();
            }, token);
        }

        #endregion

        #region Delete, remove, availability

        public override void Delete(SessionKey key, string connectionString)
        {
            Delete(key, Information(connectionString));
        }

        public override void Delete(SessionKey key, ConnectionInformationBase connectionInformation)
        {
            Repository(connectionInformation).Delete(key);
        }

        public override void Undelete(SessionKey key, string connectionString)
        {
            Undelete(key, Information(connectionString));
        }

        public override void Undelete(SessionKey key, ConnectionInformationBase connectionInformation)
        {
            Repository(connectionInformation).Undelete(key);
        }

        public override void Remove(SessionKey key, string connectionString)
        {
            Remove(key, Information(connectionString));
        }

        public override void Remove(SessionKey key, ConnectionInformationBase connectionInformation)
        {
            Repository(connectionInformation).Remove(key);
        }

        public override bool IsAvailable(string connectionString)
        {
            return IsAvailable(Information(connectionString));
        }

        /// <summary>
        /// True when a context for the connection can be opened and, for a remote connection, its
        /// server listener answers.
        /// </summary>
        public override bool IsAvailable(ConnectionInformationBase connectionInformation)
        {
            try
            {
                var context = GetConnectionContext(connectionInformation);
                // A remote connection also needs the remote connection manager to report it
                // available.
                return context != null && (!context.IsRemote || ServiceLocator.GetInstance<Remoting.IRemoteConnectionManager>().IsAvailable(context));
            }
            catch (Exception ex)
            {
                // Any failure, including a null connectionInformation, is logged as a warning and
                // reported as unavailable.
                Log.Warn("Connection {0} is not available: {1}", connectionInformation, ex.Message);
                return false;
            }
        }

        public bool IsDatabaseLocal(string connectionString)
        {
            return Repository(Information(connectionString)).IsDatabaseLocal();
        }

        /// <summary>
        /// Sessions still marked live that no one in this process has open, in every database
        /// connection, are deleted by the live session cleanup.
        /// </summary>
        public override int CleanupZombieLiveSessions()
        {
            // Every database connection known to the connection manager is searched.
            var connections = ServiceLocator.GetInstance<IConnectionManager>().GetDatabaseConnections().Select(x => x.GetConnectionInformation());
            return ServiceLocator.GetInstance<ILiveSessionCleanupService>().CleanupZombieLiveSessions(this, connections);
        }

        #endregion

        #region Audit

        public override IList<AuditEntry> GetAuditEntries(string connectionString, SessionKey sessionKey)
        {
            return ServiceLocator.GetInstance<IAuditRepository>(Information(connectionString)).GetEntries(sessionKey);
        }

        public override IList<AuditEntry> GetAuditEntries(string connectionString)
        {
            return ServiceLocator.GetInstance<IAuditRepository>(Information(connectionString)).GetEntries();
        }

        public override void ClearAuditEntries(string connectionString)
        {
            ServiceLocator.GetInstance<IAuditRepository>(Information(connectionString)).ClearEntries();
        }

        #endregion
    }
}
