/*
 * Carries a new maximum update interval as an immutable ISignal identified by
 * MaximumUpdateIntervalChangedId.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    public sealed class MaximumUpdateIntervalChanged : ISignal
    {
        public MaximumUpdateIntervalChanged(TimeSpan maximumUpdateInterval)
        {
            // Stored unchecked, so TimeSpan.Zero or a negative span passes through as given.
            MaximumUpdateInterval = maximumUpdateInterval;
        }

        public Guid SignalId
        {
            get { return SignalIds.MaximumUpdateIntervalChangedId; }
        }

        public TimeSpan MaximumUpdateInterval { get; }
    }
}
