using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;
using System.Net.NetworkInformation;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Session lifecycle, association and status contract, scoped to one session through
    /// ISessionSpecific.
    /// </summary>
    internal interface ISessionRepository : ISessionSpecific
    {
        event EventHandler<SessionStatusChangedEventArgs> SessionStatusChangedEventOccurred;
        event EventHandler<MessagingErrorEventArgs> MessagingErrorOccurred;
        event EventHandler<SessionNotAvailableEventArgs> SessionNotAvailableEventOccurred;
        /// <summary>
        /// Association name and group default to "Unknown" and version to zero, so callers that
        /// omit them all store the same labels.
        /// </summary>
        void AddAssociation(SessionKey parentSessionKey, SessionKey childSessionKey, string associateName = "Unknown", string associateGroup = "Unknown", int versionNumber = 0);
        void RemoveAssociation(SessionKey parentSessionKey, SessionKey childSessionKey);
        void ClearAssociations(SessionKey parentSessionKey);

        void UpdateIdentifier(Session session, string identifier);
        void UpdateStatus(SessionKey sessionKey, SessionState status);
        /// <summary>
        /// Overload that also records the network endpoint reported with the status change.
        /// </summary>
        void UpdateStatus(SessionKey sessionKey, SessionState status, IPEndPoint ipEndPoint);
        void Close(SessionKey sessionKey);
        void EndData(SessionKey sessionKey);
        void MarkAsTransient(SessionKey sessionKey, bool transient);
        /// <summary>
        /// The transient argument is part of the lookup contract and must be supplied even though
        /// the method reads the state.
        /// </summary>
        bool GetTransientState(SessionKey sessionKey, bool transient);
        IEnumerable<ExtendedAssociate> GetParentSessions(SessionKey childSessionKey);

        /// <summary>
        /// Raises the SessionNotAvailable event for the specified session (to be used when the server knows the session isn't available, but the Client still claims to be connected).
        /// </summary>
        /// <param name="sessionKey">Session key for the session that's not available</param>
        void OnSessionNotAvailable(SessionKey sessionKey);
    }
}
