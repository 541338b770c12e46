using System;

namespace ZenteRix.Api.Data
{
    /// <summary>
    /// Coalesces posts: the action runs at most once an interval, with the latest value posted.
    /// </summary>
    public interface IInvalidateThrottle<in T> : IDisposable
    {
        void Post(T value);

        void UpdateInterval(TimeSpan interval);
    }
}
