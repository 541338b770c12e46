/*
 * Pairs a socket with a byte buffer of the size given, allocated once by the constructor.
 */
using System;
using System.Net.Sockets;

namespace PRIDETIX.OCS.Metrics
{
    internal class SocketStateObject
    {
        public SocketStateObject(Socket socket, int bufferSize)
        {
            Socket = socket;
            Buffer = new byte[bufferSize];
        }

        public byte[] Buffer
        {
            get;
            private set;
        }

        public Socket Socket
        {
            get;
            private set;
        }
    }
}
