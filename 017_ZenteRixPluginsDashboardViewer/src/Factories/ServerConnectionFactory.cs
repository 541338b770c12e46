using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.Dashboard.Viewer.Communication;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Factories
{
    /// <summary>
    /// Creates the connection to one configured dashboard server.
    /// </summary>
    internal sealed class ServerConnectionFactory : IServerConnectionFactory
    {
        private readonly ILogger logger;
        private readonly IClientProtocol clientProtocol;
        private readonly IMessageHandler messageHandler;
        private readonly ITimeProvider timeProvider;
        private readonly IAssemblyInfoProvider assemblyInfoProvider;

        /// <summary>
        /// These instances are shared. Every connection created uses the same protocol, message
        /// handler, time provider and assembly information.
        /// </summary>
        public ServerConnectionFactory(
            ILogger logger,
            IClientProtocol clientProtocol,
            IMessageHandler messageHandler,
            ITimeProvider timeProvider,
            IAssemblyInfoProvider assemblyInfoProvider)
        {
            this.logger = logger;
            this.clientProtocol = clientProtocol;
            this.messageHandler = messageHandler;
            this.timeProvider = timeProvider;
            this.assemblyInfoProvider = assemblyInfoProvider;
        }

        /// <summary>
        /// Each call makes a new connection for the server. The server goes fourth, matching the
        /// ServerConnection constructor order.
        /// </summary>
        public IServerConnection Create(IDashboardServer server)
        {
            return new ServerConnection(logger, clientProtocol, messageHandler, server, timeProvider, assemblyInfoProvider);
        }
    }
}
