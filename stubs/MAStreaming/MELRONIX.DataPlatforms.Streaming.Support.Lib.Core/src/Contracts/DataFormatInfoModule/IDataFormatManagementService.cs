// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.DataFormatInfoModule
{
    public interface IDataFormatManagementService : IDisposable
    {
        ApiResult<EventFormatInfo> GetEvent(string dataSource, ulong dataFormatId);
        ApiResult<ParameterListFormatInfo> GetParametersList(string dataSource, ulong dataFormatId);
        void Initialise();
        void Start();
        void Stop();
    }
}
