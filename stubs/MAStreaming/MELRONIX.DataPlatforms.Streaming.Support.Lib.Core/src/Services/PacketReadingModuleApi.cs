// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using MA.Streaming.Core.InProcess;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Services
{
    internal sealed class PacketReadingModuleApi : IPacketReadingModuleApi
    {
        private readonly InProcessStreamBroker broker;
        private readonly ILogger logger;

        public PacketReadingModuleApi(InProcessStreamBroker broker, ILogger logger)
        {
            this.broker = broker;
            this.logger = logger;
        }

        public ApiResult<IPacketReaderService> CreateService(IPacketReadingConfiguration configuration)
        {
            if (configuration?.SessionKey is null)
            {
                return ApiResult<IPacketReaderService>.Fail("A session key is needed to read packets.");
            }

            return ApiResult<IPacketReaderService>.Ok(new PacketReaderService(broker, configuration.DataSource,
                configuration.SessionKey, configuration.Streams, false, logger));
        }

        public ApiResult<IPacketReaderService> CreateLiveService(string dataSource, string sessionKey,
            LiveReadingType liveReadingType, int retryInterval = 1000)
        {
            return ApiResult<IPacketReaderService>.Ok(new PacketReaderService(broker, dataSource, sessionKey, null, false, logger));
        }
    }
}
