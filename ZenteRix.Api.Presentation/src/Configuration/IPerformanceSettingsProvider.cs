using System;
using ZenteRix.Api.Core;

namespace ZenteRix.Api.Presentation.Configuration
{
    /// <summary>
    /// The user's performance settings, among them how the displays' graphics are drawn.
    /// </summary>
    public interface IPerformanceSettingsProvider
    {
        RendererType GetRendererType();

        /// <summary>
        /// The most sessions one session query loads.
        /// </summary>
        int GetSessionQueryLimit();

        void SetSessionQueryLimit(int limit);

        /// <summary>
        /// Raised when the performance settings' maximum update intervals change.
        /// </summary>
        event EventHandler<MaximumUpdateIntervalsChangedEventArgs> MaximumUpdateIntervalsChanged;

        /// <summary>
        /// The longest time a scatterplot waits between data requests.
        /// </summary>
        TimeSpan GetScatterplotDataRequestsMaximumUpdateInterval();

        /// <summary>
        /// The longest time a scatterplot waits between redraws.
        /// </summary>
        TimeSpan GetScatterplotDisplayRefreshMaximumUpdateInterval();

        /// <summary>
        /// The longest time a waveform waits between data requests.
        /// </summary>
        TimeSpan GetWaveformDataRequestsMaximumUpdateInterval();

        /// <summary>
        /// The longest time a waveform waits between redraws.
        /// </summary>
        TimeSpan GetWaveformDisplayRefreshMaximumUpdateInterval();

        /// <summary>
        /// The time between backfill data requests, in milliseconds.
        /// </summary>
        int GetBackfillDataRequestsUpdateInterval();
    }
}
