/*
 * Holds what one client channel needs: the version it announces in the handshake, the server
 * endpoint it connects to, and the callback for incoming one-way messages.
 */
using System;
using System.Net;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Messaging
{
    internal class ClientInformation
    {
        public ClientInformation(MessageVersion clientVersion, IPEndPoint connectionInformation, Action<MessageBase> processOneWayMessage)
        {
            // May be null; the channel invokes it with a null-conditional call.
            ProcessOneWayMessage = processOneWayMessage;
            RemoteEndPoint = connectionInformation;
            Version = clientVersion;
        }

        /// <summary>
        /// Process OneWay message received via asynchronous TCP channel
        /// </summary>
        public Action<MessageBase> ProcessOneWayMessage { get; private set; }

        public IPEndPoint RemoteEndPoint { get; private set; }

        public MessageVersion Version { get; private set; }
    }
}
