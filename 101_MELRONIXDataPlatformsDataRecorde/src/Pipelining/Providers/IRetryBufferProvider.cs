/*
 * Generic contract that keeps a retry buffer for each session key and removes one buffer or all of
 * them.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions.Buffers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers
{
    internal interface IRetryBufferProvider<T>
    {
        IRetryBuffer<T> GetRetryBuffer(string sessionKey);
        void RemoveRetryBuffer(string sessionKey);
        void RemoveAll();
    }
}
