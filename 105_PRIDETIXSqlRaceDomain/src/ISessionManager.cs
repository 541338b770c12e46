/*
 * Internal session manager contract for the session lifecycle against a database. It creates a
 * client session for a team, finds and loads active sessions, and searches summaries by data
 * items, state or deletion. It removes, deletes and undeletes by key and loads composite sessions
 * that join a main session with additional ones. SessionEventOccurred reports session events. Many
 * operations take a ConnectionInformationBase; others take a connection string or a connection
 * context.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Repositories;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Domain.Exceptions;
using System.Net.Sockets;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace PRIDETIX.SqlRace.Domain
{
    #region SqlRaceSessionManager
    internal interface ISessionManager
    {
        event EventHandler<SessionEventArgs> SessionEventOccurred;

        /// <summary>
        /// Takes a uint team id and a session type string alongside the key, identifier and
        /// recording date, and returns an IClientSession.
        /// </summary>
        IClientSession CreateSessionWithTeamId(ConnectionInformationBase connectionInformation,
                                               SessionKey key,
                                               string identifier,
                                               DateTime dateRecorded,
                                               uint teamId,
                                               string sessionType);

        Session FindActiveSession(SessionKeyContext context);

        IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> sessionDataItems,
                                                 ConnectionInformationBase connectionInformation);

        IList<SessionSummary> FindBySessionState(SessionState state,
                                                 ConnectionInformationBase databaseConnectionInformation,
                                                 bool loadChildItems);

        IList<SessionSummary> FindDeletedSessions(ConnectionInformationBase connectionInformation);

        /// <summary>
        /// Marked Obsolete, so callers get a compiler warning; it returns active sessions accepted
        /// by the predicate, keyed by SessionKey.
        /// </summary>
        [Obsolete("SessionManager.GetActiveSessions() is deprecated and will be removed in a future version")]
        IDictionary<SessionKey, Session> GetActiveSessions(Predicate<Session> matching);
        /// <summary>
        /// Returns an IPEndPoint for the server behind the given connection context.
        /// </summary>
        IPEndPoint GetServerEndPoint(ConnectionContextBase connectionContext);
        bool IsAvailable(ConnectionInformationBase connectionInformation);
        bool IsDatabaseLocal(string connectionString);

        /// <summary>
        /// Takes a key and a connection context, whereas FindActiveSession takes a
        /// SessionKeyContext.
        /// </summary>
        Session LoadActiveSession(SessionKey sessionKey, ConnectionContextBase connectionContext);
        IList<SessionSummary> LoadAssociatesForSession(SessionKey sessionKey,
                                                       ConnectionInformationBase connectionInformation);
        /// <summary>
        /// A second Remove overload below takes a connection string instead.
        /// </summary>
        void Remove(SessionKey sessionKey, ConnectionInformationBase connectionInformation);
        void Delete(SessionKey sessionKey, ConnectionInformationBase connectionInformation);
        void Undelete(SessionKey sessionKey, ConnectionInformationBase connectionInformation);
        /// <summary>
        /// Takes no connection argument, unlike the other removal members, and returns an int.
        /// </summary>
        int CleanupZombieLiveSessions();
        SessionSummary FindSummaryBy(SessionKey key, string connectionString);
        void Remove(SessionKey sessionKey, string connectionString);
        /// <summary>
        /// The three overloads differ in how the extra sessions are given: a dictionary from
        /// SessionKey to string, or a key sequence with either a connection string or a
        /// ConnectionInformationBase. The composite identifier defaults to an empty string.
        /// </summary>
        ICompositeSession LoadCompositeSession(SessionKey key,
                                               string connectionString,
                                               IReadOnlyDictionary<SessionKey, string> additionalSessions, string compositesessionidentifier = "");
        ICompositeSession LoadCompositeSession(SessionKey key,
                                               string connectionString,
                                               IEnumerable<SessionKey> additionalSessionKeys, string compositesessionidentifier = "");
        ICompositeSession LoadCompositeSession(SessionKey key,
                                               ConnectionInformationBase connectionInformation,
                                               IEnumerable<SessionKey> additionalSessionKeys, string compositesessionidentifier = "");

    }
    #endregion SqlRaceSessionManager
}
