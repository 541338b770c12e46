/*
 * Contract for a registry of client sessions keyed by session key. It also keeps records of
 * associate sessions, each linked to a main session key with a session type and version.
 */
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers
{
    internal interface IClientSessionWrapperProvider
    {
        bool TryGetClientSession(string sessionKey, out IClientSessionWrapper clientSessionWrapper);
        void SetClientSession(string sessionKey, IClientSessionWrapper clientSessionWrapper);
        IReadOnlyList<(string SessionKey, IClientSessionWrapper ClientSession)> GetAllClientSessions();
        void RemoveClientSession(string sessionKey);

        void SetAssociateSessionInfo(string associateSessionKey, string mainSessionKey, string sessionType, int version);
        /// <summary>
        /// The out value is a nullable tuple, so callers check the bool result before they read it.
        /// </summary>
        bool TryGetAssociateSessionInfo(string associateSessionKey,
            out (string MainSessionKey, string SessionType, int Version)? associateSessionInfo);
        bool TryRetainAssociateSession(string associateSessionKey);

        bool TryTakeRetainedAssociateSession(string sessionType, int version, out RetainedAssociateSession retainedAssociateSession);

        /// <summary>
        /// Returns, as a read-only list, the retained associate sessions linked to one main session
        /// key.
        /// </summary>
        IReadOnlyList<RetainedAssociateSession> TakeRetainedAssociateSessions(string mainSessionKey);
    }
}
