using System;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation.Configuration;

namespace ZenteRix.Client.Presentation.Configuration
{
    /// <summary>
    /// <see cref="IPerformanceSettingsProvider"/> over the user's configuration (category Performance): the renderer the
    /// displays draw with, by name, the displays' update intervals in milliseconds and the most sessions a session query
    /// loads. When saved settings change an
    /// interval, <see cref="MaximumUpdateIntervalsChanged"/> is raised.
    /// </summary>
    public sealed class PerformanceSettingsProvider : IPerformanceSettingsProvider
    {
        private const string Category = "Performance";
        private const string GraphicsSubCategory = "Graphics";
        private const string UpdatesSubCategory = "Updates";
        private const string RendererTypeName = "RendererType";
        private const string ScatterplotDataRequestsName = "ScatterplotDataRequestsMaximumUpdateInterval";
        private const string ScatterplotDisplayRefreshName = "ScatterplotDisplayRefreshMaximumUpdateInterval";
        private const string WaveformDataRequestsName = "WaveformDataRequestsMaximumUpdateInterval";
        private const string WaveformDisplayRefreshName = "WaveformDisplayRefreshMaximumUpdateInterval";
        private const string BackfillDataRequestsName = "BackfillDataRequestsUpdateInterval";
        private const string SessionsSubCategory = "Sessions";
        private const string SessionQueryLimitName = "SessionQueryLimit";

        private readonly IConfigurationService configurationService;
        private readonly object sync = new object();
        private MaximumUpdateIntervals current;

        public PerformanceSettingsProvider(IConfigurationService configurationService)
        {
            this.configurationService = configurationService;

            // The bitmap renderer draws every symbol; data at 16 Hz and redraws at 10 Hz; backfill once a second.
            configurationService.RegisterDefaultValue(Category, GraphicsSubCategory, RendererTypeName, RendererType.Bitmap.ToString());
            // The intervals are registered and read as doubles, in milliseconds.
            configurationService.RegisterDefaultValue(Category, UpdatesSubCategory, ScatterplotDataRequestsName, 62.5);
            configurationService.RegisterDefaultValue(Category, UpdatesSubCategory, ScatterplotDisplayRefreshName, 100.0);
            configurationService.RegisterDefaultValue(Category, UpdatesSubCategory, WaveformDataRequestsName, 62.5);
            configurationService.RegisterDefaultValue(Category, UpdatesSubCategory, WaveformDisplayRefreshName, 100.0);
            // Registered as an int, because ReadIntervals reads the backfill setting through
            // TryGetInt32Value.
            configurationService.RegisterDefaultValue(Category, UpdatesSubCategory, BackfillDataRequestsName, 1000);
            configurationService.RegisterDefaultValue(Category, SessionsSubCategory, SessionQueryLimitName, 1000);

            // A snapshot taken now, so the first save is compared with the values at startup.
            current = ReadIntervals();
            configurationService.ConfigurationSaved += OnConfigurationSaved;
        }

        public event EventHandler<MaximumUpdateIntervalsChangedEventArgs> MaximumUpdateIntervalsChanged;

        public RendererType GetRendererType()
        {
            // A missing or unknown name gives Bitmap, the same as the registered default.
            return configurationService.TryGetStringValue(Category, GraphicsSubCategory, RendererTypeName, out var name)
                   && Enum.TryParse(name, out RendererType rendererType)
                ? rendererType
                : RendererType.Bitmap;
        }

        public int GetSessionQueryLimit()
        {
            // The out value is returned whether the read succeeds or not.
            configurationService.TryGetInt32Value(Category, SessionsSubCategory, SessionQueryLimitName, out var limit);
            return limit;
        }

        public void SetSessionQueryLimit(int limit)
        {
            // Raises no MaximumUpdateIntervalsChanged, since saves compare only the intervals.
            configurationService.WriteValue(Category, SessionsSubCategory, SessionQueryLimitName, limit);
        }

        /// <summary>
        /// Each getter reads the configuration again rather than the snapshot, so it reflects the
        /// settings even between saves.
        /// </summary>
        public TimeSpan GetScatterplotDataRequestsMaximumUpdateInterval() => ReadIntervals().ScatterplotDataRequestsMaximumUpdateInterval;

        public TimeSpan GetScatterplotDisplayRefreshMaximumUpdateInterval() => ReadIntervals().ScatterplotDisplayRefreshMaximumUpdateInterval;

        public TimeSpan GetWaveformDataRequestsMaximumUpdateInterval() => ReadIntervals().WaveformDataRequestsMaximumUpdateInterval;

        public TimeSpan GetWaveformDisplayRefreshMaximumUpdateInterval() => ReadIntervals().WaveformDisplayRefreshMaximumUpdateInterval;

        public int GetBackfillDataRequestsUpdateInterval() => ReadIntervals().BackfillDataRequestsUpdateInterval;

        private MaximumUpdateIntervals ReadIntervals()
        {
            // Whether the read succeeds is not checked; the out value is used as it is.
            configurationService.TryGetInt32Value(Category, UpdatesSubCategory, BackfillDataRequestsName, out var backfill);
            return new MaximumUpdateIntervals(Milliseconds(ScatterplotDataRequestsName), Milliseconds(ScatterplotDisplayRefreshName),
                Milliseconds(WaveformDataRequestsName), Milliseconds(WaveformDisplayRefreshName), backfill);
        }

        private TimeSpan Milliseconds(string name)
        {
            configurationService.TryGetDoubleValue(Category, UpdatesSubCategory, name, out var milliseconds);
            // A stored 100 gives a TimeSpan of 100 ms.
            return TimeSpan.FromMilliseconds(milliseconds);
        }

        private void OnConfigurationSaved(object sender, EventArgs e)
        {
            // The read happens outside the lock; only the comparison and the replacement of the
            // snapshot happen under it.
            var saved = ReadIntervals();
            lock (sync)
            {
                // All five values are compared; when any one differs, the event carries the whole
                // new set.
                if (saved.ScatterplotDataRequestsMaximumUpdateInterval == current.ScatterplotDataRequestsMaximumUpdateInterval
                    && saved.ScatterplotDisplayRefreshMaximumUpdateInterval == current.ScatterplotDisplayRefreshMaximumUpdateInterval
                    && saved.WaveformDataRequestsMaximumUpdateInterval == current.WaveformDataRequestsMaximumUpdateInterval
                    && saved.WaveformDisplayRefreshMaximumUpdateInterval == current.WaveformDisplayRefreshMaximumUpdateInterval
                    && saved.BackfillDataRequestsUpdateInterval == current.BackfillDataRequestsUpdateInterval)
                {
                    return;
                }

                current = saved;
            }

            // Raised outside the lock, so handlers that call back into this provider do not hold
            // it.
            MaximumUpdateIntervalsChanged?.Invoke(this, new MaximumUpdateIntervalsChangedEventArgs(saved));
        }
    }
}
