/*
 * Event data for a closed session. It keeps the session key and, internally, the connection
 * context, and copies the context's key string in the constructor so external subscribers can read
 * it; a null context throws there.
 */
using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    public class SessionClosedArgs : EventArgs
    {
        internal SessionClosedArgs(SessionKey sessionKey, ConnectionContextBase connectionContext)
        {
            SessionKey = sessionKey;
            ConnectionContext = connectionContext;
            ConnectionContextKey = connectionContext.GetContextKey();
        }

        public SessionKey SessionKey { get; private set; }

        internal ConnectionContextBase ConnectionContext { get; private set; }

        public string ConnectionContextKey { get; private set; }
    }
}
