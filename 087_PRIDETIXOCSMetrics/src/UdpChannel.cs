/*
 * Wraps one IPv4 UDP socket that sends datagrams to a fixed endpoint and can also listen on that
 * same endpoint. StartListening binds the socket and starts an asynchronous receive loop. Each
 * ReceiveCallback copies the datagram into a new array, passes it to the handler stored at start,
 * and then queues the next receive on the same buffer. SendData does not wait for the send to
 * finish, and SendCallback swallows send errors. StopListening closes the shared socket, which
 * ends receiving and sending alike.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace PRIDETIX.OCS.Metrics
{
    internal class UdpChannel : IUdpChannel
    {
        /// <summary>
        /// Sets both kernel buffer sizes and the receive buffer length, which is far above the
        /// largest IPv4 UDP payload.
        /// </summary>
        private const int BufferSize = 512000;
        private readonly IPEndPoint endpoint;
        /// <summary>
        /// InterNetwork limits the socket to IPv4, so an IPv6 endpoint fails at bind or send.
        /// </summary>
        private readonly Socket udpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { SendBufferSize = BufferSize, ReceiveBufferSize = BufferSize };
        /// <summary>
        /// Stays null until StartListening runs, and receives never start before that.
        /// </summary>
        private Action<byte[]> processMessage;

        public UdpChannel(IPEndPoint endPoint)
        {
            if (endPoint == null)
            {
                throw new ArgumentException("The MetricsLoggerIPEndPoint is required to configure the metrics logging.");
            }

            this.endpoint = endPoint;
        }

        /// <summary>
        /// Returns false when the bind fails, and the handler is still stored in that case; returns
        /// true once the first receive is posted.
        /// </summary>
        public bool StartListening(Action<byte[]> processMessageFunc)
        {
            this.processMessage = processMessageFunc;
            try
            {
                //bind to local IP & Port and start listening
                this.udpSocket.Bind(this.endpoint);
            }
            catch (Exception)
            {
                //Assume other process is already binded to this port
                return false;
            }

            //Start async receive
            SocketStateObject socketState = new(this.udpSocket, BufferSize);
            // BeginReceiveFrom fills this with the sender's address, and the value is never read
            // afterwards.
            EndPoint tempRemoteEP = new IPEndPoint(IPAddress.Any, this.endpoint.Port);
            this.udpSocket.BeginReceiveFrom(socketState.Buffer,
                0,
                socketState.Buffer.Length,
                SocketFlags.None,
                ref tempRemoteEP,
                this.ReceiveCallback,
                socketState);

            return true;
        }

        public void StopListening()
        {
            try
            {
                this.udpSocket.Close();
            }
            catch (SocketException)
            {
                //Do nothing, close receive socket only if its open
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            EndPoint tempRemoteEP = new IPEndPoint(IPAddress.Any, this.endpoint.Port);
            try
            {
                var socketState = (SocketStateObject)ar.AsyncState;
                Socket s = socketState.Socket;
                // Read data from the client socket. 
                int bytesRead = s.EndReceiveFrom(ar, ref tempRemoteEP);

                // The copy is exactly bytesRead long, so a 120-byte datagram yields a 120-element
                // array that the next receive cannot overwrite.
                var tempData = new byte[bytesRead];
                Buffer.BlockCopy(socketState.Buffer, 0, tempData, 0, bytesRead);

                // Zero-length datagrams are skipped, but the loop still re-arms.
                if (bytesRead > 0)
                {
                    try
                    {
                        // Runs on the completion thread, and the next receive is only posted after
                        // it returns.
                        this.processMessage(tempData);
                    }
                    catch (Exception)
                    {
                        // A failure in handling one datagram does not stop receiving the next.
                    }
                }

                //continue receiving
                s.BeginReceiveFrom(socketState.Buffer,
                    0,
                    socketState.Buffer.Length,
                    SocketFlags.None,
                    ref tempRemoteEP,
                    this.ReceiveCallback,
                    socketState);
            }
            catch (Exception)
            {
                // Any socket failure, including the ObjectDisposedException raised after StopListening
                // closes the socket, ends the receive loop for good.
                this.StopListening();
            }
        }

        /// <summary>
        /// Returns before the send completes; a null array throws here.
        /// </summary>
        public void SendData(byte[] dataToSend)
        {
            this.udpSocket.BeginSendTo(dataToSend, 0, dataToSend.Length, SocketFlags.None, this.endpoint, this.SendCallback, null);
        }

        /// <summary>
        /// Send failures end here, so the caller never learns of them.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                this.udpSocket.EndSendTo(ar);
            }
            catch (Exception)
            {
            }
        }
    }
}
