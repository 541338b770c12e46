/*
 * Serves as the base for repositories that talk to a remote session over one lazily opened client
 * channel, guarded by ClientChannelLock. Each send first calls SetupClientChannel, which opens the
 * channel if none is held and subscribes the error handler. A client socket error closes and
 * clears the channel, so the next send opens a new one. SendMessage does not wait for a reply and
 * logs and drops the message when no channel exists, while SendAndReceiveMessage turns listed
 * error replies into exceptions and logs and rethrows every failure.
 */
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Exceptions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    internal class RemoteRepositoryBase
    {
        /// <summary>
        /// 512 * 1024 = 524288 bytes, used for both the message and socket buffers.
        /// </summary>
        private const int DefaultMessageBufferSize = 512 * 1024;
        private const int DefaultSocketBufferSize = 512 * 1024;
        /// <summary>
        /// Guards ClientChannel across setup, send, close and error handling. A send holds it for
        /// the whole request and reply, so requests on one repository run one at a time.
        /// </summary>
        protected readonly object ClientChannelLock = new object();

        private readonly IClientMessagingCounters clientMessagingCounters;

        protected RemoteRepositoryBase(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
        {
            SessionContext = sessionContext;
            RemoteConnectionManager = remoteConnectionManager;
            this.clientMessagingCounters = clientMessagingCounters;
        }

        protected ISessionContext SessionContext { get; private set; }
        protected IRemoteConnectionManager RemoteConnectionManager { get; private set; }
        protected IClientChannel ClientChannel { get; set; }

        /// <summary>
        /// Counts every error event of any type, but only a client socket exception drops the
        /// channel. Subscribe and unsubscribe both use this virtual method, so an override takes
        /// its place in both.
        /// </summary>
        protected virtual void OnClientChannelErrorOccurred(object sender, MessagingErrorEventArgs e)
        {
            clientMessagingCounters.ClientMessageExceptions.Increment();
            if (e.MessagingErrorEventType == MessagingErrorEventType.ClientSocketException)
            {
                CloseChannelOnSocketError();
            }
        }

        /// <summary>
        /// Differs from CloseChannel only in which manager call closes the channel. Both
        /// unsubscribe, clear the field, and do nothing when no channel is held.
        /// </summary>
        protected void CloseChannelOnSocketError()
        {
            lock (ClientChannelLock)
            {
                if (ClientChannel != null)
                {
                    RemoteConnectionManager.CloseClientChannelOnSocketError(ClientChannel);
                    ClientChannel.ErrorOccurred -= OnClientChannelErrorOccurred;
                    ClientChannel = null;
                }
            }
        }
        
        protected void CloseChannel()
        {
            lock (ClientChannelLock)
            {
                if (ClientChannel != null)
                {
                    RemoteConnectionManager.CloseClientChannel(ClientChannel);
                    ClientChannel.ErrorOccurred -= OnClientChannelErrorOccurred;
                    ClientChannel = null;
                }
            }
        }

        protected virtual void SetupClientChannel()
        {
            lock (ClientChannelLock)
            {
                if (ClientChannel == null)
                {
                    ClientChannel = RemoteConnectionManager.GetClientChannel(SessionContext, DefaultMessageBufferSize, DefaultSocketBufferSize);
                    ClientChannel.ErrorOccurred += OnClientChannelErrorOccurred;
                }
            }
        }

        /// <summary>
        /// The channel is checked again under the lock because a socket error can clear it between
        /// setup and send.
        /// </summary>
        protected void SendMessage(MessageBase message)
        {
            SetupClientChannel();

            lock (ClientChannelLock)
            {
                if (ClientChannel == null)
                {
                    Log.Error("RemoteSessionManagerRepository:SendMessage ClientChannel is null");
                    return;
                }
                ClientChannel.SendMessage(message);
            }
        }

        protected MessageBase SendAndReceiveMessage(MessageBase message)
        {
            try
            {
                SetupClientChannel();

                lock (ClientChannelLock)
                {
                    // This is the same gap as in SendMessage, but a caller here expects a reply,
                    // so the method throws instead of returning.
                    if (ClientChannel == null)
                        throw new InvalidOperationException("ClientChannel is null");

                    // Send message and get response
                    var response = ClientChannel.SendAndReceiveMessage(message);

                    // Log error or raise exception if error

                    if (response is ErrorMessage)
                    {
                        Log.Error(response.ToString());
                        // Error replies of types that HandleError does not list are logged and
                        // returned as the response. The listed types throw, and the catch below
                        // logs that exception a second time before rethrowing.
                        HandleError((ErrorMessage)response);
                    }

                    return response;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "RemoteSessionManagerRepository:SendAndReceiveMessage exception:");
                throw;
            }
        }

        /// <summary>
        /// A processing error that marks an unavailable session becomes
        /// SessionNotAvailableException, and other processing errors become
        /// InvalidOperationException. Unsupported message, PDA request or action types become
        /// NotSupportedException.
        /// </summary>
        private void HandleError(ErrorMessage response)
        {
            switch (response.MessagingErrorType)
            {
                case MessagingErrorType.MessageProcessingException:
                    if (SessionNotAvailableException.IsErrorMessage(response))
                    {
                        throw new SessionNotAvailableException(response);
                    }
                    throw new InvalidOperationException($"Remote repository: Failed to process message: {response}");
                case MessagingErrorType.MessageTypeNotSupported:
                    throw new NotSupportedException($"Remote repository: Exception while processing message: {response}");
                case MessagingErrorType.InvalidPdaRequestType:
                case MessagingErrorType.InvalidMessageActionType:
                    throw new NotSupportedException($"RemoteSessionManagerRepository: Processing of message type not supported: {response}");
            }
        }
    }
}
