using System;

namespace ZenteRix.Api
{
    public interface IInvalidateThrottleFactory
    {
        IInvalidateThrottle<T> Create<T>(Action<T> action, TimeSpan interval);
    }
}
