/*
 * Declares the manager of messaging channels. It checks availability for a connection context and
 * opens client channels through several overloads. It also opens server channels on a port with a
 * message processor. Channels are closed by channel, by port or by context key, and socket errors
 * have a separate close path.
 */
using System;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    internal interface IRemoteConnectionManager
    {
        bool IsAvailable(ConnectionContextBase connectionContext);

        /// <summary>
        /// Most overloads take message and socket buffer sizes for each call. They differ in how
        /// the context is given: a connection context, a session context, a Guid, a one-way message
        /// callback, or a parameter id.
        /// </summary>
        PRIDETIX.SqlRace.Messaging.Interface.IClientChannel GetClientChannel(ConnectionContextBase connectionContext, int messageBufferSize, int socketBufferSize);
        PRIDETIX.SqlRace.Messaging.Interface.IClientChannel GetClientChannel(ISessionContext connectionContext, int messageBufferSize, int socketBufferSize);
        PRIDETIX.SqlRace.Messaging.Interface.IClientChannel GetClientChannel(ConnectionContextBase connectionContext, Guid clientContext);
        PRIDETIX.SqlRace.Messaging.Interface.IClientChannel GetClientChannel(ConnectionContextBase connectionContext, Action<MessageBase> processOneWayMessage, int messageBufferSize, int socketBufferSize);
        PRIDETIX.SqlRace.Messaging.Interface.IClientChannel GetClientChannel(ConnectionContextBase connectionContext, string parameterId, int messageBufferSize, int socketBufferSize);
        IServerChannel GetServerChannel(int portNumber, IMessageProcessor processor, int clientMessageBufferSize);

        bool CloseClientChannel(PRIDETIX.SqlRace.Messaging.Interface.IClientChannel clientChannel);
        void CloseServerChannel(int portNumber);

        /// <summary>
        /// This will close a client channel associated with this context key
        /// </summary>
        bool CloseClientChannel(string contextKey, bool normalClose);

        void CloseClientChannelOnSocketError(PRIDETIX.SqlRace.Messaging.Interface.IClientChannel clientChannel);
    }
}
