using System;

namespace ZenteRix.Api.Work
{
    public interface IWorkThrottlerFactory
    {
        /// <param name="proceedImmediately">Whether the first CanWorkProceed answers true at once, rather than
        /// after the first interval.</param>
        IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval, TimeSpan maximumUpdateInterval, bool proceedImmediately);
    }
}
