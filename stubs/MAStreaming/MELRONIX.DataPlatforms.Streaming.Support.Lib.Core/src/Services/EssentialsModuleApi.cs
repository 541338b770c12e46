// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using MA.Streaming.Core.InProcess;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.Essentials;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Services
{
    internal sealed class EssentialsModuleApi : IEssentialsModuleApi
    {
        private readonly InProcessStreamBroker broker;
        private readonly ILogger logger;

        public EssentialsModuleApi(InProcessStreamBroker broker, ILogger logger)
        {
            this.broker = broker;
            this.logger = logger;
        }

        public ApiResult<IEssentialsService> CreateService(string dataSource, string sessionKey)
        {
            return ApiResult<IEssentialsService>.Ok(new PacketReaderService(broker, dataSource, sessionKey, null, true, logger));
        }
    }
}
