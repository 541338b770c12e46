using System;

namespace ZenteRix.Api.Work
{
    public sealed class WorkThrottlerFactory : IWorkThrottlerFactory
    {
        public IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval, TimeSpan maximumUpdateInterval, bool proceedImmediately)
        {
            return new WorkThrottler(updateInterval, maximumUpdateInterval, proceedImmediately);
        }

        public IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval)
        {
            // TimeSpan.MaxValue never wins the comparison, so updateInterval alone sets the wait
            // and the first call is refused until it elapses.
            return new WorkThrottler(updateInterval, TimeSpan.MaxValue, false);
        }
    }
}
