/*
 * Holds the state for one connection: the socket wrapper, a message buffer of the given size, a
 * new Guid and the message version; ReceivedDataBuffer is left for callers to set.
 */
using System;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Messaging
{
    internal class TcpClient
    {
        public TcpClient(SocketWrapper socket, MessageVersion version, int messageBufferSize)
        {
            Socket = socket;
            MessageBuffer = new byte[messageBufferSize];
            Id = Guid.NewGuid();
            Version = version;
        }

        public Guid Id { get; private set; }

        public byte[] MessageBuffer { get; private set; }

        /// <summary>
        /// Starts null; only callers set it.
        /// </summary>
        public byte[] ReceivedDataBuffer { get; set; }

        public SocketWrapper Socket { get; private set; }

        public MessageVersion Version { get; private set; }

        public override string ToString()
        {
            return $"TcpClient: {Socket}, Id {Id}";
        }
    }
}
