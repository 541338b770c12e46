using System;

namespace ZenteRix.Api.Data
{
    public interface IInvalidateThrottleFactory
    {
        /// <summary>
        /// Each call makes a new throttle that runs action at most once per interval.
        /// </summary>
        IInvalidateThrottle<T> Create<T>(Action<T> action, TimeSpan interval);
    }
}
