/*
 * Carries a throttler update interval given in milliseconds and applies it directly to the
 * data-requests throttler; no copy of the value is kept on the context.
 */
using System;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class DataRequestsUpdateInterval : UpdateLoopSignalBase<DataRequestsUpdateInterval, DataRequestsUpdateContext>
    {
        public DataRequestsUpdateInterval(int updateIntervalMs)
        {
            // Example: 250 becomes a TimeSpan of 0.25 seconds.
            this.UpdateInterval = TimeSpan.FromMilliseconds(updateIntervalMs);
        }

        public TimeSpan UpdateInterval { get; }

        public override bool Execute(DataRequestsUpdateContext context)
        {
            context.DataRequestsThrottler.UpdateInterval = this.UpdateInterval;
            return true;
        }
    }
}
