// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts
{
    public class RetryPolicy
    {
        public RetryPolicy(int maxRetries, TimeSpan retryDelay, RetryMode retryMode)
        {
            RetryMode = retryMode;
        }

        public RetryMode RetryMode { get; }
    }
}
