// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.Essentials
{
    public interface IEssentialsModuleApi
    {
        ApiResult<IEssentialsService> CreateService(string dataSource, string sessionKey);
    }
}
