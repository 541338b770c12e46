// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using MA.Streaming.Core.InProcess;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.DataFormatInfoModule;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Services
{
    internal sealed class DataFormatManagerModuleApi : IDataFormatManagerModuleApi
    {
        private readonly InProcessStreamBroker broker;

        public DataFormatManagerModuleApi(InProcessStreamBroker broker)
        {
            this.broker = broker;
        }

        public ApiResult<IDataFormatManagementService> CreateService()
        {
            return ApiResult<IDataFormatManagementService>.Ok(new DataFormatManagementService(broker));
        }
    }
}
