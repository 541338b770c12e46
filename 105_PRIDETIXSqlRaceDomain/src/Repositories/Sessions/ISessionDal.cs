/*
 * Database access for sessions. It adds sessions and file sessions, looks sessions up by integer
 * id or by SessionKey, and updates their state, identifier and file session details. It also
 * manages parent-child associations between sessions. Delete, Remove and Undelete are separate
 * calls.
 */
using System.Net;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Repositories.FileSessions;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    internal interface ISessionDal
    {
        int Add(Session session);

        /// <summary>
        /// Bulk overload in which every summary is added under the same licence owner id.
        /// </summary>
        void Add(IEnumerable<ISessionSummary> fileSessions, uint licenceOwnerId);

        void Add(ISessionSummary fileSession, uint licenceOwnerId);

        /// <summary>
        /// Returns an int for the added file session. epochDate is optional and defaults to null.
        /// </summary>
        int AddFileSession(SessionKey sessionKey, string fileSessionPath, DateTime? epochDate = null);

        /// <summary>
        /// When left out, the associate name defaults to "Unknown", the group to "Unkown" and the
        /// version number to 0. The result is a bool.
        /// </summary>
        bool AddAssociation(SessionKey parentSessionKey, SessionKey childSessionKey, string associateName = "Unknown", string associateGroup = "Unkown", int versionNumber = 0);

        void Delete(SessionKey key);

        IList<SessionSummary> GetAssociatedSessions(SessionKey parentSessionKey);

        string GetDatabaseMachineName();

        IEnumerable<ExtendedAssociate> GetParentSessions(SessionKey childSessionKey);

        IEnumerable<string> GetSatelliteFiles();

        IList<ExtendedAssociate> GetSessionAssociates(SessionKey parentSessionKey);

        Session GetSessionById(int sessionId);

        Session GetSessionByKey(SessionKey key);

        SessionKey GetSessionKey(int sessionId);

        IList<ParentChildAssociate> GetSessionParentChildAssociates(IList<SessionKey> sessionKeys);

        SessionSummary GetSessionSummary(SessionKey sessionKey);

        void MarkForReplication(SessionKey sessionKey);

        void Remove(SessionKey sessionKey);

        bool RemoveAllAssociations(SessionKey parentSessionKey);

        void RemoveAllFileSessions(string folderPath);

        bool RemoveAssociation(SessionKey parentSessionKey, SessionKey childSessionKey);

        /// <summary>
        /// Remove a file session from the index.
        /// </summary>
        /// <param name="filePath">The file on disk, its full path relative to the monitored directory</param>
        void RemoveFileSession(string filePath);

        bool SessionExists(SessionKey key);

        void Undelete(SessionKey sessionKey);

        void UpdateFileSession(FileSessionSummary sessionSummary, uint licenceOwnerId);

        void UpdateIdentifier(int sessionId, string identifier);

        void UpdateState(SessionKey sessionKey, SessionState sessionState);

        /// <summary>
        /// This overload also passes an IPEndPoint along with the new state.
        /// </summary>
        void UpdateState(SessionKey sessionKey, SessionState sessionState, IPEndPoint ipEndPoint);


    }
}
