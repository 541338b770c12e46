/*
 * Identifies a session together with the connection context it was opened on, so the same session
 * key on two different contexts stays distinct, for example as a dictionary key. Equality and
 * hashing use only the session key and the context key string. The connection string is kept for
 * callers but plays no part in equality.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    internal struct SessionKeyContext
    {
        private readonly SessionKey sessionKey;
        private readonly string connectionContextString;
        private readonly string connectionString;

        public SessionKeyContext(SessionKey sessionKey, ConnectionContextBase connectionContext)
        {
            this.sessionKey = sessionKey;

            // GetContextKey is evaluated once, here, and its value is stored; a null
            // connectionContext throws at this point.
            connectionContextString = connectionContext.GetContextKey();
            connectionString = connectionContext.ConnectionString;        
        }

        public SessionKey SessionKey
        {
            get { return sessionKey; }
        }

        public string ConnectionString
        {
            get { return connectionString; }
        }

        public override string ToString()
        {
            return string.Format("SessionKey {0}, connectionContextString {1}", sessionKey, connectionContextString);
        }

        public override int GetHashCode()
        {
            // Built from the same two fields that Equals compares, so values that are equal always
            // produce equal hash codes.
            return sessionKey.GetHashCode() ^ connectionContextString.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is SessionKeyContext)
            {
                var other = (SessionKeyContext)obj;
                // Compares session keys with the SessionKey == operator and context keys as
                // strings, with case-sensitive ordinal matching.
                return other.sessionKey == sessionKey && other.connectionContextString == connectionContextString;
            }

            return false;
        }
    }
}
