using System;

namespace ZenteRix.Api.Work
{
    /// <summary>
    /// Lets work proceed at most once per update interval.
    /// </summary>
    public interface IWorkThrottler
    {
        /// <summary>
        /// True when the update interval has passed since it last answered true; answering true starts
        /// the next interval.
        /// </summary>
        bool CanWorkProceed { get; }

        TimeSpan UpdateInterval { get; set; }

        /// <summary>
        /// The longest interval the throttler keeps work waiting: a longer update interval is cut to it.
        /// </summary>
        TimeSpan MaximumUpdateInterval { get; set; }
    }
}
