// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System;
using System.Threading;
using System.Threading.Tasks;
using MA.Streaming.Abstraction;
using MA.Streaming.Core.InProcess;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.DataFormatInfoModule;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.Essentials;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Services
{
    /// <summary>
    /// Connects to the broker named by the configuration's broker address (here the in-process
    /// broker of that address) and serves the module APIs while started.
    /// </summary>
    internal sealed class SupportLibApi : ISupportLibApi
    {
        private readonly ILogger logger;
        private readonly IStreamingApiConfiguration configuration;
        private readonly RetryPolicy retryPolicy;
        private InProcessStreamBroker broker;
        private IPacketReadingModuleApi packetReadingModuleApi;
        private IEssentialsModuleApi essentialsModuleApi;
        private ISessionManagementModuleApi sessionManagementModuleApi;
        private IDataFormatManagerModuleApi dataFormatManagerModuleApi;

        public SupportLibApi(ILogger logger, IStreamingApiConfiguration configuration, RetryPolicy retryPolicy)
        {
            this.logger = logger;
            this.configuration = configuration;
            this.retryPolicy = retryPolicy;
        }

        public void Initialise()
        {
            if (configuration is null)
            {
                throw new InvalidOperationException("No streaming API configuration is given.");
            }

            broker = InProcessStreamBroker.For(configuration.BrokerUrl);
            logger?.Info($"Support library connected to {configuration.BrokerUrl}.");
        }

        public Task InitialiseAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Initialise();
            return Task.CompletedTask;
        }

        public void Start()
        {
            if (broker is null)
            {
                throw new InvalidOperationException("Support library is not initialised.");
            }

            packetReadingModuleApi = new PacketReadingModuleApi(broker, logger);
            essentialsModuleApi = new EssentialsModuleApi(broker, logger);
            sessionManagementModuleApi = new SessionManagementModuleApi(broker);
            dataFormatManagerModuleApi = new DataFormatManagerModuleApi(broker);
        }

        public void Stop()
        {
            packetReadingModuleApi = null;
            essentialsModuleApi = null;
            sessionManagementModuleApi = null;
            dataFormatManagerModuleApi = null;
        }

        public IPacketReadingModuleApi GetReadingPacketApi() => packetReadingModuleApi;

        public IEssentialsModuleApi GetEssentialsApi() => essentialsModuleApi;

        public ISessionManagementModuleApi GetSessionManagerApi() => sessionManagementModuleApi;

        public IDataFormatManagerModuleApi GetDataFormatManagerApi() => dataFormatManagerModuleApi;
    }
}
