using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The sessions open in this process, by session key and connection.
    /// </summary>
    internal interface IActiveSessionManager
    {
        int Count { get; }

        IDictionary<SessionKeyContext, SessionBase> Sessions { get; }

        void Add(SessionKeyContext context, SessionBase session);

        ICollection<SessionKeyContext> GetAllSessionContexts();

        ICollection<SessionBase> GetAllSessions();

        /// <summary>
        /// These are lookups of the same sessions by key context, by numeric session id and by
        /// session key.
        /// </summary>
        SessionBase GetSession(SessionKeyContext context);

        SessionBase GetSession(int sessionId);

        SessionBase GetSession(SessionKey sessionKey);

        void Remove(SessionKeyContext context);
    }
}
