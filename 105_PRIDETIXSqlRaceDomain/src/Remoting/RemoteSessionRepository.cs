using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Query;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// Handles all the communication between the console and the server.
    /// </summary>
    /// <remarks>In order to use this in the client <c>ConnectionContext</c> needs to be set on instances of this class. 
    /// That can be done through the cache. This (<c>RemoteSessionRepository</c> and <c>RemoteSessionContext</c>) is the
    /// only repository/context couple where the <c>ConnectionContext</c> set the other way round (context on the repository
    /// instead of repository on the context)</remarks>
    internal class RemoteSessionRepository : RemoteRepositoryBase, ISessionRepository
    {
        /// <summary>
        /// GUID identifying the sender of any message sent by this client, so that data can be filtered
        /// as every piece of data will pass through here.
        /// </summary>
        public static Guid SenderId = Guid.NewGuid();

        /// <summary>
        /// 0x14000 = 81920 bytes, smaller than the half-megabyte buffers used for manager requests.
        /// </summary>
        private const Int32 MessageBufferSize = 0x14000; // bytes
        // This is the size of the buffer used by AdaptableSocket to receive network data.
        private const Int32 SocketBufferSize = 0x14000; // bytes

        private ClientMessageProcessor messageProcessor;

        public RemoteSessionRepository(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
            : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
        {
        }

        public event EventHandler<MessagingErrorEventArgs> MessagingErrorOccurred;

        /// <summary>
        /// Occurs when the sessionstate changes.
        /// </summary>
        public event EventHandler<SessionStatusChangedEventArgs> SessionStatusChangedEventOccurred;

        public event EventHandler<SessionNotAvailableEventArgs> SessionNotAvailableEventOccurred;

        public ClientMessageProcessor ClientMessageProcessor
        {
            set
            {
                // The old channel and status handler must be released first, otherwise the new
                // processor would get a second subscription and the old channel would stay open.
                Close();

                messageProcessor = value;

                // Requires a non-null processor, since SetupClientChannel dereferences it.
                SetupClientChannel();
            }
        }

        protected override void SetupClientChannel()
        {
            // The lock keeps concurrent callers from creating two channels and sending two
            // subscriptions.
            lock (ClientChannelLock)
            {
                if (ClientChannel == null)
                {
                    ClientChannel = RemoteConnectionManager.GetClientChannel(SessionContext.ConnectionContext, messageProcessor.ProcessOneWayMessage, MessageBufferSize,
                                             SocketBufferSize);

                    ClientChannel.ErrorOccurred += OnClientChannelErrorOccurred;

                    messageProcessor.SessionStatusChangedEventOccurred += OnSessionStatusChanged;

                    // Subscribes this client to the session on the server; the response is only
                    // logged and a null reply is not treated as failure.
                    MessageBase response = ClientChannel.SendAndReceiveMessage(new ClientSubscriptionMessage(SessionContext.SessionKey, SessionContext.ConnectionString, Environment.UserName, SenderId));

                    Log.Debug(SessionContext.SessionKey, "ClientSubscriptionMessage response: {0}", response == null ? "Response is null" : response.ToString());
                }
            }
        }

        protected override void OnClientChannelErrorOccurred(Object sender, MessagingErrorEventArgs e)
        {
            // Note: in order to protect session repository from socket errors or invalid sessions client channel has to be told to 
            // relay the send and receive actions. Errors must get propagated to the session repository though to deal with them.
            EventHandler<MessagingErrorEventArgs> handler = MessagingErrorOccurred;

            if (handler != null)
            {
                handler(sender, new MessagingErrorEventArgs(SessionContext.SessionKey, e.Message, e.MessagingErrorEventType, e.Exception));
            }

            // The error is relayed to listeners before the channel is closed, so they see it even
            // on socket failures.
            if (e.MessagingErrorEventType == MessagingErrorEventType.ClientSocketException)
            {
                CloseChannelOnSocketError();

                Log.Error(SessionContext.SessionKey, e.Exception, "RemoteSessionRepository: subscription socket exception");
            }
        }

        /// <summary>
        /// Adds an association to a session.
        /// </summary>
        /// <param name="parentSessionKey">SessionKey to which the child is to be associated.</param>
        /// <param name="childSessionKey">Key of child session.</param>
        /// <param name="associateName">Name of association </param>
        /// <param name="associateGroup">Association group</param>
        /// <param name="versionNumber">Version number of the association</param>
        public void AddAssociation(SessionKey parentSessionKey, SessionKey childSessionKey, String associateName = "Unknown", String associateGroup = "Unknown", int versionNumber = 0)
        {
            SessionAssociationMessage message = new SessionAssociationMessage(parentSessionKey, childSessionKey, SessionContext.ConnectionString, ItemActionType.Add, associateName, versionNumber, associateGroup);

            SendMessage(message);
        }

        public void RemoveAssociation(SessionKey parentSessionKey, SessionKey childSessionKey)
        {
            SessionAssociationMessage message = new SessionAssociationMessage(parentSessionKey, childSessionKey, SessionContext.ConnectionString, 
                                                                              ItemActionType.Remove, "Unknown", 0, "Unknown");

            SendMessage(message);
        }

        public void ClearAssociations(SessionKey parentSessionKey)
        {
            SessionAssociationMessage message = new SessionAssociationMessage(parentSessionKey, SessionContext.ConnectionString, ItemActionType.RemoveAll);

            SendMessage(message);
        }

        public void UpdateIdentifier(Session session, String identifier)
        {
            var message = new UpdateSessionIdentifierMessage(session.Key, identifier);

            SendMessage(message);
        }

        #region ISessionRepository Members

        /// <summary>
        /// Status is not pushed to the server from here; both overloads do nothing.
        /// </summary>
        public void UpdateStatus(SessionKey sessionKey, SessionState status)
        {
        }


        public void UpdateStatus(SessionKey sessionKey, SessionState status, System.Net.IPEndPoint ipEndPoint)
        {
        }

        /// <summary>
        /// Won't call base.Close() since the repository need to unsubscribe from recieving session messages first.
        /// </summary>
        public void Close(SessionKey sessionKey)
        {
            var message = new CloseSessionMessage(sessionKey, SessionContext.ConnectionString, SenderId);

            // The server is told to close the session while the channel is still open; local
            // teardown follows.
            SendAndReceiveMessage(message);

            Log.Debug(sessionKey, "RemoteSessionRepository:Closed session {0}", sessionKey);
            Close();
        }

        private void Close()
        {
            UnhookEvents();
            CloseChannel();
        }

        private void UnhookEvents()
        {
            if (messageProcessor != null)
            {
                messageProcessor.SessionStatusChangedEventOccurred -= OnSessionStatusChanged;
            }
        }

        public void EndData(SessionKey sessionKey)
        {
            var message = new EndDataMessage(sessionKey);
            
            SendMessage(message);
        }

        private void OnSessionStatusChanged(Object sender, SessionStatusChangedEventArgs e)
        {
            EventHandler<SessionStatusChangedEventArgs> handler = SessionStatusChangedEventOccurred;
            if (handler != null)
            {
                handler(sender, new SessionStatusChangedEventArgs(e.SessionState, e.SessionKey));
            }
        }

        public void MarkAsTransient(SessionKey sessionKey, Boolean keepUntilFree)
        {
            MarkSessionAsTransientMessage message = new MarkSessionAsTransientMessage(sessionKey, SessionContext.ConnectionString, keepUntilFree);

            SendAndReceiveMessage(message);
        }

        public Boolean GetTransientState(SessionKey sessionKey, Boolean transient)
        {
            GetSessionTransientValueMessage message = new GetSessionTransientValueMessage(sessionKey, SessionContext.ConnectionString, transient);
            GetSessionTransientValueMessage response = SendAndReceiveMessage(message) as GetSessionTransientValueMessage;

            // Throws NullReferenceException if no reply of this type arrives, for example when the
            // channel is unavailable.
            return response.KeepTillFree;
        }

        public IEnumerable<ExtendedAssociate> GetParentSessions(SessionKey childSessionKey)
        {
            // Parent sessions are not queried remotely; the result is always empty.
            return Enumerable.Empty<ExtendedAssociate>();
        }

        public void OnSessionNotAvailable(SessionKey sessionKey)
        {
            SessionNotAvailableEventOccurred?.Invoke(this, new SessionNotAvailableEventArgs(sessionKey));
        }

        #endregion
    }
}
