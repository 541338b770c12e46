// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions
{
    public interface IPacketReadingModuleApi
    {
        ApiResult<IPacketReaderService> CreateService(IPacketReadingConfiguration configuration);

        ApiResult<IPacketReaderService> CreateLiveService(string dataSource, string sessionKey, LiveReadingType liveReadingType,
            int retryInterval = 1000);
    }
}
