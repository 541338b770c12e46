// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using MA.Streaming.Abstraction;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Services;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Factories
{
    public class SupportLibApiFactory
    {
        public ISupportLibApi Create(ILogger logger, IStreamingApiConfiguration streamingApiConfiguration, RetryPolicy retryPolicy)
        {
            return new SupportLibApi(logger, streamingApiConfiguration, retryPolicy);
        }
    }
}
