using System;

namespace ZenteRix.Api.Presentation.Configuration
{
    /// <summary>
    /// The longest times the displays wait between updates, as the performance settings give them.
    /// </summary>
    public sealed class MaximumUpdateIntervals
    {
        public MaximumUpdateIntervals(TimeSpan scatterplotDataRequestsMaximumUpdateInterval, TimeSpan scatterplotDisplayRefreshMaximumUpdateInterval,
            TimeSpan waveformDataRequestsMaximumUpdateInterval, TimeSpan waveformDisplayRefreshMaximumUpdateInterval,
            int backfillDataRequestsUpdateInterval)
        {
            ScatterplotDataRequestsMaximumUpdateInterval = scatterplotDataRequestsMaximumUpdateInterval;
            ScatterplotDisplayRefreshMaximumUpdateInterval = scatterplotDisplayRefreshMaximumUpdateInterval;
            WaveformDataRequestsMaximumUpdateInterval = waveformDataRequestsMaximumUpdateInterval;
            WaveformDisplayRefreshMaximumUpdateInterval = waveformDisplayRefreshMaximumUpdateInterval;
            BackfillDataRequestsUpdateInterval = backfillDataRequestsUpdateInterval;
        }

        public TimeSpan ScatterplotDataRequestsMaximumUpdateInterval { get; }

        public TimeSpan ScatterplotDisplayRefreshMaximumUpdateInterval { get; }

        public TimeSpan WaveformDataRequestsMaximumUpdateInterval { get; }

        public TimeSpan WaveformDisplayRefreshMaximumUpdateInterval { get; }

        /// <summary>
        /// The time between backfill data requests, in milliseconds.
        /// </summary>
        public int BackfillDataRequestsUpdateInterval { get; }
    }
}
