/*
 * Stores a new maximum update interval on the data-requests context and applies the same value to
 * the context's data-requests throttler.
 */
using System;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class DataRequestsMaxUpdateIntervalChanged : UpdateLoopSignalBase<DataRequestsMaxUpdateIntervalChanged, DataRequestsUpdateContext>
    {
        public DataRequestsMaxUpdateIntervalChanged(TimeSpan updateInterval)
        {
            this.UpdateInterval = updateInterval;
        }

        public TimeSpan UpdateInterval { get; }

        public override bool Execute(DataRequestsUpdateContext context)
        {
            context.DataRequestsMaxUpdateInterval = this.UpdateInterval;
            // The throttler takes the value from the context after it is stored, so the context
            // and the throttler hold the same TimeSpan.
            context.DataRequestsThrottler.MaximumUpdateInterval = context.DataRequestsMaxUpdateInterval;
            return true;
        }
    }
}
