using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// The session record of a session kept only in memory (a transient store, such as a mounted
    /// session): associations and the transient mark live in this repository, as long as the
    /// session does; state changes are told to the session.
    /// </summary>
    internal class TransientSessionRepository : ISessionRepository
    {
        private readonly object sync = new object();
        private readonly List<(SessionKey Parent, ExtendedAssociate Child)> associations = new List<(SessionKey, ExtendedAssociate)>();
        private readonly ConcurrentDictionary<SessionKey, bool> transientStates = new ConcurrentDictionary<SessionKey, bool>();

        public event EventHandler<SessionStatusChangedEventArgs> SessionStatusChangedEventOccurred;

        public event EventHandler<MessagingErrorEventArgs> MessagingErrorOccurred;

        public event EventHandler<SessionNotAvailableEventArgs> SessionNotAvailableEventOccurred;

        public void AddAssociation(SessionKey parentSessionKey, SessionKey childSessionKey, string associateName = "Unknown", string associateGroup = "Unknown", int versionNumber = 0)
        {
            lock (sync)
            {
                associations.RemoveAll(x => x.Parent == parentSessionKey && x.Child.SessionKey == childSessionKey);
                associations.Add((parentSessionKey, new ExtendedAssociate(childSessionKey, associateName, associateGroup, versionNumber)));
            }
        }

        public void RemoveAssociation(SessionKey parentSessionKey, SessionKey childSessionKey)
        {
            lock (sync)
            {
                associations.RemoveAll(x => x.Parent == parentSessionKey && x.Child.SessionKey == childSessionKey);
            }
        }

        public void ClearAssociations(SessionKey parentSessionKey)
        {
            lock (sync)
            {
                associations.RemoveAll(x => x.Parent == parentSessionKey);
            }
        }

        public void UpdateIdentifier(Session session, string identifier)
        {
            // The session itself holds its identifier; nothing else keeps it.
        }

        public void UpdateStatus(SessionKey sessionKey, SessionState status)
        {
            ChangeState(sessionKey, status);
        }

        public void UpdateStatus(SessionKey sessionKey, SessionState status, IPEndPoint ipEndPoint)
        {
            ChangeState(sessionKey, status);
        }

        public void Close(SessionKey sessionKey)
        {
            ChangeState(sessionKey, SessionState.Historical);
        }

        public void EndData(SessionKey sessionKey)
        {
            ChangeState(sessionKey, SessionState.Historical);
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

        /// <summary>
        /// The sessions this session is associated to as a child.
        /// </summary>
        public IEnumerable<ExtendedAssociate> GetParentSessions(SessionKey childSessionKey)
        {
            lock (sync)
            {
                return associations.Where(x => x.Child.SessionKey == childSessionKey)
                    .Select(x => new ExtendedAssociate(x.Parent, x.Child.AssociatedName, x.Child.AssociateGroup, x.Child.Version))
                    .ToList();
            }
        }

        /// <summary>
        /// The state is kept by the session: the change is told to it, as a store does.
        /// </summary>
        private void ChangeState(SessionKey sessionKey, SessionState state)
        {
            SessionStatusChangedEventOccurred?.Invoke(this, new SessionStatusChangedEventArgs(state, sessionKey));
        }

        public void OnSessionNotAvailable(SessionKey sessionKey)
        {
            SessionNotAvailableEventOccurred?.Invoke(this, new SessionNotAvailableEventArgs(sessionKey));
        }
    }
}
