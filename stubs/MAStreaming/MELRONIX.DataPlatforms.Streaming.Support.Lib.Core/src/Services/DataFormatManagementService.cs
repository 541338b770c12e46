// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using MA.Streaming.Core.InProcess;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.DataFormatInfoModule;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Services
{
    /// <summary>
    /// Resolves data format ids registered on the in-process broker.
    /// </summary>
    internal sealed class DataFormatManagementService : IDataFormatManagementService
    {
        private readonly InProcessStreamBroker broker;
        private bool initialised;
        private bool started;

        public DataFormatManagementService(InProcessStreamBroker broker)
        {
            this.broker = broker;
        }

        public ApiResult<EventFormatInfo> GetEvent(string dataSource, ulong dataFormatId)
        {
            if (!started)
            {
                return ApiResult<EventFormatInfo>.Fail("Data format service is not started.");
            }

            // The in-process broker registers no event formats.
            return ApiResult<EventFormatInfo>.Fail($"Data format {dataFormatId} of {dataSource} is not known.");
        }

        public ApiResult<ParameterListFormatInfo> GetParametersList(string dataSource, ulong dataFormatId)
        {
            if (!started)
            {
                return ApiResult<ParameterListFormatInfo>.Fail("Data format service is not started.");
            }

            var list = broker.GetParameterFormat(dataSource, dataFormatId);
            return list is null
                ? ApiResult<ParameterListFormatInfo>.Fail($"Data format {dataFormatId} of {dataSource} is not known.")
                : ApiResult<ParameterListFormatInfo>.Ok(new ParameterListFormatInfo(dataFormatId, list));
        }

        public void Initialise()
        {
            initialised = true;
        }

        public void Start()
        {
            started = initialised;
        }

        public void Stop()
        {
            started = false;
        }

        public void Dispose()
        {
            Stop();
            initialised = false;
        }
    }
}
