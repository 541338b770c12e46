// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using MA.Streaming.Core.InProcess;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Services
{
    internal sealed class SessionManagementModuleApi : ISessionManagementModuleApi
    {
        private readonly InProcessStreamBroker broker;

        public SessionManagementModuleApi(InProcessStreamBroker broker)
        {
            this.broker = broker;
        }

        public ApiResult<ISessionManagementService> CreateService()
        {
            return ApiResult<ISessionManagementService>.Ok(new SessionManagementService(broker));
        }
    }
}
