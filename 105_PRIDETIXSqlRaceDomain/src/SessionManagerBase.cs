using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using SELNEVO.Core;

using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using System.Net;
using PRIDETIX.SqlRace.Domain.Query;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Most operations come in pairs: one overload takes a raw connection string, the other a
    /// ConnectionInformationBase. Find below is declared internal abstract, so only a type in this
    /// assembly can override it. As a result, no concrete subclass can exist outside this assembly.
    /// </summary>
    public abstract class SessionManagerBase
    {
        #region Events

        /// <summary>
        /// Async error occurred event handler
        /// </summary>
        public abstract event System.EventHandler<AsyncEventArgs> AsyncErrorOccurred;
        /// <summary>
        /// Session event occurred event handler
        /// </summary>
        public abstract event System.EventHandler<SessionEventArgs> SessionEventOccurred;
        /// <summary>
        /// Logger event occurred event handler
        /// </summary>
        public abstract event System.EventHandler<LoggerEventArgs> LoggerEventOccurred;
        /// <summary>
        /// Messaging error occurred event handler
        /// </summary>
        public abstract event System.EventHandler<Messaging.Interface.MessagingErrorEventArgs> MessagingErrorOccurred;
        #endregion

        #region CRUD

        /// <summary>
        /// These overloads take no team. The WithTeamId variants below take the same arguments plus
        /// a uint team id.
        /// </summary>
        public abstract IClientSession CreateSession(string connectionString, SessionKey key, string identifier, DateTime dateRecorded, string sessionType);
        public abstract IClientSession CreateSession(ConnectionInformationBase connectionInformation, SessionKey key, string identifier, DateTime dateRecorded, string sessionType);
        public abstract IClientSession CreateSessionWithTeamId(string connectionString, SessionKey key, string identifier, DateTime dateRecorded, uint teamId, string sessionType);
        public abstract IClientSession CreateSessionWithTeamId(ConnectionInformationBase connectionInformation, SessionKey key, string identifier, DateTime dateRecorded, uint teamId, string sessionType);
        /// <summary>
        /// The IClientSession returned here is the type Close(IClientSession) below accepts.
        /// </summary>
        public abstract IClientSession Load(SessionKey key, string connectionString);
        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, string, IEnumerable<string>, IEnumerable<SessionKey>) will method will be removed mid-2026 use the LoadCompositeSession(...) helper method instead.")]
        public abstract IClientSession Load(SessionKey key, string connectionString, IReadOnlyDictionary<SessionKey, string> associateSessions);
        public abstract IClientSession Load(SessionKey key, ConnectionInformationBase connectionInformation);
        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, string, IEnumerable<string>, IEnumerable<SessionKey>) will method will be removed mid-2026 use the LoadCompositeSession(...) helper method instead.")]
        public abstract IClientSession LoadLightweight(SessionKey key, string connectionString, IEnumerable<string> parameterIdentifiers, IEnumerable<SessionKey> additionalSessionKeys);
        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, string, IEnumerable<string>) will be removed in a future version")]
        public abstract IClientSession LoadLightweight(SessionKey key, string connectionString, IEnumerable<string> parameterIdentifiers);
        /// <summary>
        /// Of the LoadLightweight overloads, only the ones taking just a key and a connection are
        /// not obsolete. The others are marked for removal, and several of their messages point to
        /// LoadCompositeSession.
        /// </summary>
        public abstract IClientSession LoadLightweight(SessionKey key, string connectionString);
        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, string, IEnumerable<SessionKey>) will be removed mid-2026 use the LoadCompositeSession(...) helper method instead.")]
        public abstract IClientSession LoadLightweight(SessionKey key, string connectionString, IEnumerable<SessionKey> additionalSessionKeys);
        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, ConnectionInformationBase, IEnumerable<string>, IEnumerable<SessionKey>) will be removed mid-2026 use the LoadCompositeSession(...) helper method instead.")]
        public abstract IClientSession LoadLightweight(SessionKey key, ConnectionInformationBase connectionInformation, IEnumerable<string> parameterIdentifiers, IEnumerable<SessionKey> additionalSessionKeys);
        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, ConnectionInformationBase, IEnumerable<string>) will be removed in mid-2026 version")]
        public abstract IClientSession LoadLightweight(SessionKey key, ConnectionInformationBase connectionInformation, IEnumerable<string> parameterIdentifiers);
        public abstract IClientSession LoadLightweight(SessionKey key, ConnectionInformationBase connectionInformation);
        [Obsolete("SessionManagerBase.LoadLightweight(SessionKey, ConnectionInformationBase, IEnumerable<SessionKey>) will be removed mid-2026 use the LoadCompositeSession(...) helper method instead.")]
        public abstract IClientSession LoadLightweight(SessionKey key, ConnectionInformationBase connectionInformation, IEnumerable<SessionKey> additionalSessionKeys);
        [Obsolete("SessionManagerBase.Load(SessionKey, string, IEnumerable<string>) will be removed in a mid-2026 version")]
        public abstract IClientSession Load(SessionKey key, string connectionString, IEnumerable<string> parameterIdentifiers);
        [Obsolete("SessionManagerBase.Load(SessionKey, ConnectionInformationBase, IEnumerable<string>) will be removed in a mid-2026 version")]
        public abstract IClientSession Load(SessionKey key, ConnectionInformationBase connectionInformation, IEnumerable<string> parameterIdentifiers);
        [Obsolete("SessionManagerBase.Load(SessionKey, ConnectionInformationBase, IEnumerable<string>, SessionChildItemsToLoad) will be removed in a mid-2026 version")]
        public abstract IClientSession Load(SessionKey key, ConnectionInformationBase connectionInformation, IEnumerable<string> parameterIdentifiers, SessionChildItemsToLoad childItemsToLoad);
        [Obsolete("SessionManagerBase.Load(SessionKey, string, IEnumerable<string>) will be removed in a future version")]
        public abstract IClientSession Load(SessionKey key, string connectionString, IEnumerable<string> parameterIdentifiers, SessionChildItemsToLoad childItemsToLoad);
        /// <summary>
        /// Takes the IClientSession handed out by CreateSession, Load or LoadLightweight.
        /// </summary>
        public abstract void Close(IClientSession clientSession);
        public abstract IList<SessionSummary> LoadAssociatesForSession(SessionKey key, string connectionString);
        public abstract IList<SessionSummary> LoadAssociatesForSession(SessionKey key, ConnectionInformationBase connectionInformation);
        /// <summary>
        /// Delete pairs with Undelete below, and deleted sessions stay listable through
        /// FindDeletedSessions. Remove further down has no undo counterpart in this class.
        /// </summary>
        public abstract void Delete(SessionKey key, string connectionString);
        public abstract void Delete(SessionKey key, ConnectionInformationBase connectionInformation);
        public abstract void Undelete(SessionKey key, string connectionString);
        public abstract void Undelete(SessionKey key, ConnectionInformationBase connectionInformation);

        /// <summary>
        /// Only this internal overload accepts SearchOptions. The public overload has no such
        /// argument, so callers outside the assembly cannot pass options.
        /// </summary>
        internal abstract IList<SessionSummary> Find(string connectionString, int? maxCount, IList<SessionState> sessionStates, bool? sessionsWithNoChannelData, SearchOptions option);
        public abstract IList<SessionSummary> Find(string connectionString, int? maxCount, IList<SessionState> sessionStates, bool? sessionsWithNoChannelData);

        /// <summary>
        /// Unlike Find, this returns a sequence rather than a list and takes a CancellationToken.
        /// Callers should enumerate it and stop through the token, not expect a finished list.
        /// </summary>
        public abstract IEnumerable<SessionSummary> Poll(string connectionString, IList<SessionState> sessionStates, bool? sessionsWithNoChannelData, CancellationToken token);

        public abstract IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems, string connectionString);
        public abstract IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems, ConnectionInformationBase connectionInformation);

        public abstract IList<SessionSummary> FindBySessionState(SessionState sessionState, string connectionString);
        public abstract IList<SessionSummary> FindBySessionState(SessionState sessionState, ConnectionInformationBase connectionInformation);

        public abstract IList<SessionSummary> FindDeletedSessions(string connectionString);
        public abstract IList<SessionSummary> FindDeletedSessions(ConnectionInformationBase connectionInformation);
        /// <summary>
        /// Both Append overloads are obsolete. The messages direct callers to load a composite
        /// session and add to it instead.
        /// </summary>
        [Obsolete("SessionManager.Append(ConnectionInformationBase, SessionKey, string, DateTime, string, uint) will be removed mid-2026. Use LoadCompositeSession(...) & ICompositeSession.Add(...) instead.")]
        public abstract IClientSession Append(ConnectionInformationBase connectionInformation, SessionKey key, string identifier, DateTime dateRecorded, string sessionType, uint teamId);
        [Obsolete("SessionManager.Append(ConnectionInformationBase, SessionKey, string, DateTime, string) will be removed mid-2026. Use LoadCompositeSession(...) & ICompositeSession.Add(...) instead.")]
        public abstract IClientSession Append(ConnectionInformationBase connectionInformation, SessionKey key, string identifier, DateTime dateRecorded, string sessionType);
        public abstract IList<string> GetSessionDataItemNames(string connectionString);
        public abstract IList<string> GetSessionDataItemNames(ConnectionInformationBase connectionInformation);

        /// <summary>
        /// Reindex session constants for all sessions in the folder.
        /// </summary>
        /// <param name="path">local|remote folder path</param>
        /// <param name="connectionString">the connection string</param>
        /// <param name="token">CancellationToken</param>
        public abstract Task ReindexFolder(string path, string connectionString, CancellationToken token);

        public abstract void Remove(SessionKey key, string connectionString);
        public abstract void Remove(SessionKey key, ConnectionInformationBase connectionInformation);
        public abstract bool IsAvailable(ConnectionInformationBase connectionInformation);
        public abstract bool IsAvailable(string connectionString);
        /// <summary>
        /// The overload without a session key is not limited to one session. ClearAuditEntries
        /// takes no session key at all, so it cannot clear entries for a single session only.
        /// </summary>
        public abstract IList<AuditEntry> GetAuditEntries(string connectionString, SessionKey sessionKey);
        public abstract IList<AuditEntry> GetAuditEntries(string connectionString);
        public abstract void ClearAuditEntries(string connectionString);

        /// <summary>
        /// This overload writes to filePath and returns nothing. The longer overloads below also
        /// take filePath but return the export as a FragmentedMemoryStream.
        /// </summary>
        public abstract void ExportSession(string connectionString, SessionKey sessionKey, string filePath);

        /// <summary>
        /// This method contains version that return file stream
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="sessionKey">session key</param>
        /// <param name="filePath">export file path</param>
        /// <param name="parametersToExport">list of parameters to export</param>
        /// <param name="lapsToExport">list of laps to export</param>
        /// <param name="exportEvents">whether to export events</param>
        /// <param name="exportErrors">whether to export errors</param>
        /// <param name="exportMarkers">whether to export markers</param>
        /// <param name="exportSessionConstants">whether to export SAN</param>
        /// <param name="useActiveTeam">Export the active team or session owner team</param>
        /// <param name="sessionIdentifier">identifier of exported session</param>
        /// <returns>export memory stream</returns>
        public abstract FragmentedMemoryStream ExportSession(
            string connectionString,
            SessionKey sessionKey,
            string filePath,
            IReadOnlyList<string> parametersToExport,
            IReadOnlyList<int> lapsToExport,
            bool exportEvents,
            bool exportErrors,
            bool exportMarkers,
            bool exportSessionConstants,
            bool useActiveTeam,
            string sessionIdentifier);

        /// <summary>
        /// The two custom-time overloads differ in how the team is chosen. This one takes
        /// useActiveTeam; the next takes an explicit consortiumId and adds a progress callback.
        /// Start and end times are nullable in both.
        /// </summary>
        public abstract FragmentedMemoryStream ExportSessionWithCustomTime(
            string connectionString,
            SessionKey sessionKey,
            string filePath,
            IReadOnlyList<string> parametersToExport,
            IReadOnlyList<int> lapsToExport,
            long? customStartTime,
            long? customEndTime,
            bool exportEvents,
            bool exportErrors,
            bool exportMarkers,
            bool exportSessionConstants,
            bool useActiveTeam,
            string sessionIdentifier);
        /// <summary>
        /// This method contains version that return file stream
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="sessionKey">session key</param>
        /// <param name="filePath">export file path</param>
        /// <param name="parametersToExport">list of parameters to export</param>
        /// <param name="lapsToExport">list of laps to export</param>
        /// <param name="customStartTime">custom start time</param>
        /// <param name="customEndTime">custom end time</param>
        /// <param name="exportEvents">whether to export events</param>
        /// <param name="exportErrors">whether to export errors</param>
        /// <param name="exportMarkers">whether to export markers</param>
        /// <param name="exportSessionConstants">whether to export SAN</param>
        /// <param name="consortiumId">Consortium ID</param>
        /// <param name="sessionIdentifier">identifier of exported session</param>
        /// <param name="progress">progress callback</param>
        /// <returns>export memory stream</returns>
        public abstract FragmentedMemoryStream ExportSessionWithCustomTime(
            string connectionString,
            SessionKey sessionKey,
            string filePath,
            IReadOnlyList<string> parametersToExport,
            IReadOnlyList<int> lapsToExport,
            long? customStartTime,
            long? customEndTime,
            bool exportEvents,
            bool exportErrors,
            bool exportMarkers,
            bool exportSessionConstants,
            uint consortiumId,
            string sessionIdentifier,
            Action<int> progress);

        /// <summary>
        /// This method exports session with NULL team id for sync compatibility
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="sessionKey">session key</param>
        /// <param name="filePath">export file path</param>
        public abstract void ExportSessionWithNullTeamId(string connectionString, SessionKey sessionKey, string filePath);


        /// <summary>
        /// This overload returns the key the imported session ends up with. The overload below
        /// takes the key to use and returns nothing.
        /// </summary>
        public abstract SessionKey ImportSession(string connectionString, string filePath);

        public abstract void ImportSession(string connectionString, string filePath, SessionKey key);

        /// <summary>
        /// Takes only an identifier, unlike LoadCompositeSession, which also takes a primary key
        /// and the further keys to include.
        /// </summary>
        public abstract ICompositeSession CreateCompositeSession(string compositesessionidentifier);

        /// <summary>
        /// Obsolete. The predicate selects which active sessions go into the returned dictionary.
        /// </summary>
        [Obsolete("SessionManager.GetActiveSessions() is deprecated and will be removed in a future version")]
        public abstract IDictionary<SessionKey, Session> GetActiveSessions(Predicate<Session> matching);
        /// <summary>
        /// Takes a ConnectionContextBase, not the connection string or ConnectionInformationBase
        /// used by the rest of this class.
        /// </summary>
        public abstract IPEndPoint GetServerEndPoint(ConnectionContextBase connectionContext);

        /// <summary>
        /// Marks any live, still marked-recording sessions invalid.
        /// This method may be called during application shutdown to ensure that orphaned live sessions that were
        /// not properly closed (e.g. due to unexpected termination) are marked as invalid, preventing them from being loaded (zombie sessions) in future if sqlrace is reopened.
        /// </summary>
        /// <returns>number of sessions marked invalid</returns>
        public abstract int CleanupZombieLiveSessions();
        /// <summary>
        /// Loads a composite session from the specified connection context using the provided session key and additional session keys.
        /// </summary>
        /// <param name="key">The primary session key to load as the master child.</param>
        /// <param name="connectionString">The connection string that identifies the data source for the session.</param>
        /// <param name="additionalSessions">The additional session keys to include in the composite session.</param>
        /// <param name="compositesessionidentifier">An optional identifier to associate with the composite session.</param>
        /// <returns>An <see cref="ICompositeSession"/> instance representing the loaded composite session.</returns>
        public abstract ICompositeSession LoadCompositeSession(SessionKey key, string connectionString, IReadOnlyDictionary<SessionKey, string> additionalSessions, string compositesessionidentifier = "");
        /// <summary>
        /// Loads a composite session from the specified connection context using the provided session key and additional session keys.
        /// </summary>
        /// <param name="key">The primary session key to load as the master child.</param>
        /// <param name="connectionString">The connection string that identifies the data source for the session.</param>
        /// <param name="additionalSessionKeys">The collection of additional session keys to be included in the composite session.</param>
        /// <param name="compositesessionidentifier">An optional identifier to associate with the composite session.</param>
        /// <returns>An <see cref="ICompositeSession"/> instance representing the loaded composite session.</returns>
        public abstract ICompositeSession LoadCompositeSession(SessionKey key, string connectionString, IEnumerable<SessionKey> additionalSessionKeys, string compositesessionidentifier = "");
        /// <summary>
        /// Loads a composite session from the specified connection context using the provided session key and additional session keys.
        /// </summary>
        /// <param name="key">The primary session key to load as the master child.</param>
        /// <param name="connectionInformation">The connection information used to establish the session.</param>
        /// <param name="additionalSessionKeys">The collection of additional session keys to include in the composite session.</param>
        /// <param name="compositesessionidentifier">An optional identifier to associate with the composite session.</param>
        /// <returns>An <see cref="ICompositeSession"/> instance representing the loaded composite session.</returns>
        public abstract ICompositeSession LoadCompositeSession(SessionKey key, ConnectionInformationBase connectionInformation, IEnumerable<SessionKey> additionalSessionKeys, string compositesessionidentifier = "");

        #endregion
    }
}
