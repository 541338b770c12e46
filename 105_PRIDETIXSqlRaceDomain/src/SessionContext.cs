using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Which session (database id and key) on which connection a repository or provider works on.
    /// </summary>
    internal sealed class SessionContext : ISessionContext
    {
        /// <summary>
        /// A context with no connection, for summaries built before they are bound to one.
        /// </summary>
        public SessionContext()
        {
        }

        public SessionContext(int sessionId, SessionKey sessionKey, ConnectionContextBase connectionContext)
            : this(sessionId, sessionKey, null, connectionContext)
        {
        }

        public SessionContext(int sessionId, SessionKey sessionKey, string minimumVersionToRead, ConnectionContextBase connectionContext)
        {
            SessionId = sessionId;
            SessionKey = sessionKey;
            MinimumVersionToRead = minimumVersionToRead;
            ConnectionContext = connectionContext;
        }

        public SessionContext(SessionBase session, ConnectionContextBase connectionContext)
            : this(session.Id, session.Key, session.MinimumVersionToRead, connectionContext)
        {
        }

        public ConnectionContextBase ConnectionContext { get; }

        public string ConnectionString => ConnectionContext?.ConnectionString;

        public bool IsReadonly => ConnectionContext != null && ConnectionContext.IsReadonly;

        public string MinimumVersionToRead { get; }

        public int SessionId { get; }

        public SessionKey SessionKey { get; }

        /// <summary>
        /// The connection's key followed by the session key, so each session on each connection
        /// has its own key.
        /// </summary>
        public string GetContextKey()
        {
            return (ConnectionContext?.GetContextKey() ?? string.Empty) + SessionKey;
        }

        public override string ToString()
        {
            return $"SessionId: {SessionId}, SessionKey: {SessionKey}, ConnectionString: {ConnectionString}";
        }
    }
}
