/*
 * Server end of a channel: lists connected clients by id with their addresses, sends to one or
 * several clients by id, and raises an event when a connection closes.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace PRIDETIX.SqlRace.Messaging.Interface
{
    public interface IServerChannel : IMessageChannel, IDisposable
    {
        event EventHandler<MessagingClientEventArgs> ConnectionClosed;

        Dictionary<Guid, IPAddress> GetConnectedClients();

        void SendMessage(IEnumerable<Guid> clientIds, MessageBase message);

        void SendMessage(Guid clientId, MessageBase message);
    }
}
