/*
 * Builds client and server channels from one shared configuration of port, serializer lookup and
 * maximum serializer version. Configure must run first, through the parameterized constructor or a
 * direct call, or starting a channel throws. Each StartClient call creates and connects a new
 * ClientChannel2. StartServer creates one ServerChannel2 on first use and returns that same
 * instance afterwards, and only that server is disposed with the controller.
 */
using System;
using System.Net;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Messaging
{
    internal class MessageChannelController : IMessageChannelController
    {
        // ReSharper disable once InconsistentNaming
        private const int ConnectionTimeout = 6000;

        private bool disposed;

        private Func<MessageEntityType, MessageVersion, IMessageSerializer> getSerializerfunc;

        private bool initialized;

        private int portNumber;

        /// <summary>
        /// Null until Configure runs; used as the starting version for both clients and the server.
        /// </summary>
        private MessageVersion? serializerVersion;

        private ServerChannel2 singletonServer;

        public MessageChannelController()
        {
        }

        public MessageChannelController(int portNumber, Func<MessageEntityType, MessageVersion, IMessageSerializer> getSerializerfunc, MessageVersion maxSerializerVersion)
        {
            Configure(portNumber, getSerializerfunc, maxSerializerVersion);
        }

        /// <summary>
        /// Return the server channel
        /// </summary>
        public IServerChannel ServerChannel => singletonServer;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Configure(int port, Func<MessageEntityType, MessageVersion, IMessageSerializer> getSerializer, MessageVersion maxSerializerVersion)
        {
            // Calling Configure again replaces the settings for clients started later; a server
            // already created keeps its own.
            portNumber = port;
            getSerializerfunc = getSerializer;
            serializerVersion = maxSerializerVersion;
            initialized = true;
        }

        /// <summary>
        /// Start a client listener
        /// </summary>
        /// <param name="remoteIpAddress">Ip address of the server to connect to</param>
#pragma warning disable 618
        public IClientControlChannel StartClient(string remoteIpAddress, Action<MessageBase> processOneWayMessage, int messageBufferSize, int socketBufferSize)
#pragma warning restore 618
        {
            CheckInitialized();
            // IPAddress.Parse throws FormatException for text that is not an IP address, so host
            // names are not accepted.
            var server = new IPEndPoint(IPAddress.Parse(remoteIpAddress), portNumber);
#pragma warning disable 618
            var client = new ClientChannel2(new ClientInformation(GetClientVersion(), server, processOneWayMessage), getSerializerfunc, ConnectionTimeout, messageBufferSize, socketBufferSize);
#pragma warning restore 618
            // Blocks for up to 6000 ms. A failed connect is logged inside the channel rather than
            // thrown, so the returned channel may be unconnected.
            client.ConnectToServer();
            return client;
        }

        /// <summary>
        /// Start the server (singleton within this class so calling this method more than once will return the first started server)
        /// </summary>
#pragma warning disable 618
        public IServerChannel StartServer(IMessageProcessor processor, int clientMessageBufferSize)
#pragma warning restore 618
        {
            // Later calls return the first server and ignore their processor and buffer-size
            // arguments; the configuration check runs only on the first call.
            if (singletonServer == null)
            {
                CheckInitialized();
                var serverInformation = new ServerInformation(GetServerVersion(), portNumber, processor);
#pragma warning disable 618
                singletonServer = new ServerChannel2(serverInformation, getSerializerfunc, clientMessageBufferSize);
#pragma warning restore 618
            }
            return singletonServer;
        }

        private void CheckInitialized()
        {
            if (!initialized)
            {
                throw new NotSupportedException("Controller can only be used after it has been configured. Please call Configure before starting client or server");
            }
        }

        private void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                // Client channels started by this controller are not kept, so they are not
                // disposed here.
                singletonServer.SafeDispose();
                getSerializerfunc = null;
            }
            disposed = true;
        }

        private MessageVersion GetClientVersion()
        {
            // The configured maximum serializer version is used directly as the version the client
            // announces.
            if (serializerVersion != null) return (MessageVersion) serializerVersion;
            throw new InvalidOperationException("Controller not configured");
        }

        private MessageVersion GetServerVersion()
        {
            if (serializerVersion != null) return (MessageVersion) serializerVersion;
            throw new InvalidOperationException("Controller not configured");
        }
    }
}
