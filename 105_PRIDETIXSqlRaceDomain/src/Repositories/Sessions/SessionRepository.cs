using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Keeps a session's own record in its database: associations, identifier and state, through
    /// the session data access of the session's schema. A closed session, or one whose data has
    /// ended, is stored as historical. The transient mark is kept for as long as the repository
    /// lives; the database has no place for it.
    /// </summary>
    internal class SessionRepository : ISessionRepository
    {
        private readonly ISessionContext sessionContext;
        private readonly ConcurrentDictionary<SessionKey, bool> transientStates = new ConcurrentDictionary<SessionKey, bool>();

        public SessionRepository(ISessionContext sessionContext)
        {
            this.sessionContext = sessionContext;
        }

        public event EventHandler<SessionStatusChangedEventArgs> SessionStatusChangedEventOccurred;

        public event EventHandler<MessagingErrorEventArgs> MessagingErrorOccurred;

        public event EventHandler<SessionNotAvailableEventArgs> SessionNotAvailableEventOccurred;

        public void AddAssociation(SessionKey parentSessionKey, SessionKey childSessionKey, string associateName = "Unknown", string associateGroup = "Unknown", int versionNumber = 0)
        {
            Dal().AddAssociation(parentSessionKey, childSessionKey, associateName, associateGroup, versionNumber);
        }

        public void RemoveAssociation(SessionKey parentSessionKey, SessionKey childSessionKey)
        {
            Dal().RemoveAssociation(parentSessionKey, childSessionKey);
        }

        public void ClearAssociations(SessionKey parentSessionKey)
        {
            Dal().RemoveAllAssociations(parentSessionKey);
        }

        public void UpdateIdentifier(Session session, string identifier)
        {
            Dal().UpdateIdentifier(session.Id, identifier);
        }

        public void UpdateStatus(SessionKey sessionKey, SessionState status)
        {
            Dal().UpdateState(sessionKey, status);
        }

        public void UpdateStatus(SessionKey sessionKey, SessionState status, IPEndPoint ipEndPoint)
        {
            Dal().UpdateState(sessionKey, status, ipEndPoint);
        }

        public void Close(SessionKey sessionKey)
        {
            Dal().UpdateState(sessionKey, SessionState.Historical);
        }

        public void EndData(SessionKey sessionKey)
        {
            Dal().UpdateState(sessionKey, SessionState.Historical);
        }

        public void MarkAsTransient(SessionKey sessionKey, bool transient)
        {
            transientStates[sessionKey] = transient;
        }

        /// <summary>
        /// The mark last set for the session, or the given value when none was set.
        /// </summary>
        public bool GetTransientState(SessionKey sessionKey, bool transient)
        {
            return transientStates.TryGetValue(sessionKey, out var stored) ? stored : transient;
        }

        public IEnumerable<ExtendedAssociate> GetParentSessions(SessionKey childSessionKey)
        {
            return Dal().GetParentSessions(childSessionKey);
        }

        public void OnSessionNotAvailable(SessionKey sessionKey)
        {
            SessionNotAvailableEventOccurred?.Invoke(this, new SessionNotAvailableEventArgs(sessionKey));
        }

        private ISessionDal Dal()
        {
            return DataAccessFactory.GetInstance<ISessionDal>(sessionContext);
        }
    }
}
