using System;

namespace ZenteRix.Api.Data
{
    /// <summary>
    /// Each call builds a new, independent throttle; nothing is cached or shared between calls.
    /// </summary>
    public sealed class InvalidateThrottleFactory : IInvalidateThrottleFactory
    {
        public IInvalidateThrottle<T> Create<T>(Action<T> action, TimeSpan interval)
        {
            return new InvalidateThrottle<T>(action, interval);
        }
    }
}
