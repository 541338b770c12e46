using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Names the session (key and connection string) that a published entity event belongs to,
    /// so the server can forward it to that session's subscribers.
    /// </summary>
    internal sealed class SessionIndexer : IEquatable<SessionIndexer>
    {
        public SessionIndexer(ISessionContext sessionContext)
            : this(sessionContext.SessionKey, sessionContext.ConnectionString)
        {
        }

        public SessionIndexer(SessionKey sessionKey, string connectionString)
        {
            SessionKey = sessionKey;
            ConnectionString = connectionString;
        }

        public SessionKey SessionKey { get; }

        public string ConnectionString { get; }

        public bool Equals(SessionIndexer other)
        {
            return other != null && SessionKey == other.SessionKey && string.Equals(ConnectionString, other.ConnectionString, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SessionIndexer);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(SessionKey, ConnectionString?.ToUpperInvariant());
        }

        public override string ToString()
        {
            return $"{SessionKey} {ConnectionString}";
        }
    }
}
