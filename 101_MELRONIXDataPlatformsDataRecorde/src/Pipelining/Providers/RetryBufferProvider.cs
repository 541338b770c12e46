/*
 * Creates one retry buffer per session key on demand and disposes buffers when they are removed,
 * either singly or all together.
 */
using System.Collections.Concurrent;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions.Buffers;
using MELRONIX.DataPlatforms.DataRecorder.Core.Buffers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

internal class RetryBufferProvider<T> : IRetryBufferProvider<T>
{
    private readonly ConcurrentDictionary<string,IRetryBuffer<T>> buffers = new();
    
    public IRetryBuffer<T> GetRetryBuffer(string sessionKey)
    {
        return buffers.GetOrAdd(sessionKey, sessionKey => new RetryBuffer<T>());
    }
    
    public void RemoveRetryBuffer(string sessionKey)
    {
        // Only the caller whose TryRemove succeeds disposes the buffer, so this method disposes a
        // given buffer at most once.
        if (buffers.TryRemove(sessionKey, out var buffer))
        {
            buffer.Dispose();
        }
    }

    public void RemoveAll()
    {
        foreach (var buffer in buffers.Values)
        {
            buffer.Dispose();
        }
        buffers.Clear();
    }
}
