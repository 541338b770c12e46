using System;

namespace ZenteRix.Api.Work
{
    public interface IWorkThrottlerFactory
    {
        /// <param name="proceedImmediately">Whether the first CanWorkProceed answers true at once, rather than
        /// after the first interval.</param>
        IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval, TimeSpan maximumUpdateInterval, bool proceedImmediately);

        /// <summary>
        /// A throttler with no maximum, whose first answer waits for the interval.
        /// </summary>
        IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval);
    }
}
