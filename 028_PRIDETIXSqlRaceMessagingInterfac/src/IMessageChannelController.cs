/*
 * Owns the messaging setup: it is configured with a port, a serializer lookup keyed by message
 * type and version, and a maximum version, and it starts a client or a server channel.
 */
using System;

namespace PRIDETIX.SqlRace.Messaging.Interface
{
    internal interface IMessageChannelController : IDisposable
    {
        IServerChannel ServerChannel { get; }

        void Configure(int port, Func<MessageEntityType, MessageVersion, IMessageSerializer> getSerializer, MessageVersion maxSerializerVersion);

        IClientControlChannel StartClient(string remoteIpAddress, Action<MessageBase> processOneWayMessage,
                                          int messageBufferSize, int socketBufferSize);

        IServerChannel StartServer(IMessageProcessor processor, int clientMessageBufferSize);
    }
}
