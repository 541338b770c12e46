using System;

namespace ZenteRix.Api.Presentation.Configuration
{
    /// <summary>
    /// The maximum update intervals after a change of the performance settings.
    /// </summary>
    public sealed class MaximumUpdateIntervalsChangedEventArgs : EventArgs
    {
        public MaximumUpdateIntervalsChangedEventArgs(MaximumUpdateIntervals maximumUpdateIntervals)
        {
            MaximumUpdateIntervals = maximumUpdateIntervals;
        }

        public MaximumUpdateIntervals MaximumUpdateIntervals { get; }
    }
}
