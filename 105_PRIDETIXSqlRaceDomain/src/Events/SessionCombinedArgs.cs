/*
 * Carries a parent session key, a child session key and a connection string as the payload of
 * SessionCombinedEvent. The values are set only in the constructor and can only be read
 * afterwards.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class SessionCombinedArgs
    {
        public SessionCombinedArgs(SessionKey parentSessionKey, SessionKey childSessionKey, string connectionString)
        {
            ParentSessionKey = parentSessionKey;
            ChildSessionKey = childSessionKey;
            ConnectionString = connectionString;
        }

        public SessionKey ParentSessionKey { get; private set; }
        public SessionKey ChildSessionKey { get; private set; }
        public string ConnectionString { get; private set; }
    }
}
