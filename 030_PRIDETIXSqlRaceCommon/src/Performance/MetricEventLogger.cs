/*
 * Gate for metric events: each LogMetricEvent call builds a MetricsEventAction and hands it to the
 * MetricsEventAction delegate. This happens only when a service is set, that service reports
 * metrics enabled, logging is enabled and a delegate is attached. Logging starts disabled until
 * GetConfig reads a true MetricsEventLoggingEnabled app setting. Disable and Enable suspend and
 * restore that state.
 */
using System;
using System.Configuration;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Common.Performance
{
    public static class MetricEventLogger
    {
        private static readonly object Locker = new object();

        private static bool isEnabled;
        private static bool saveConfigEnabled;
        private static bool configProcessed;

        private static IMetricsService2 metricsService;
        internal static Action<MetricsEventAction> MetricsEventAction;

        internal static IMetricsService2 MetricsService
        {
            get { return metricsService; }
            set { metricsService = value; }
        }

        internal static void Disable()
        {
            // Disable remembers the current state and Enable restores it, so enabled, then
            // Disable, then Enable gives enabled again; Enable without an earlier Disable sets
            // false, the field's default.
            saveConfigEnabled = isEnabled;
            isEnabled = false;
        }

        internal static void Enable()
        {
            isEnabled = saveConfigEnabled;
        }

        public static void LogMetricEvent(string group, string eventName, EventPriorityType priority)
        {
            if (metricsService == null || !metricsService.MetricsEnabled || !isEnabled || MetricsEventAction == null) return;
            MetricsEventAction.Invoke(new MetricsEventAction(group, eventName, priority));
        }

        public static void LogMetricEvent(string group, string eventName, EventPriorityType priority, string description, params object[] args)
        {
            // The description is formatted before the gate is checked, so a format string that
            // does not match args throws even while logging is off.
            LogMetricEvent(group, eventName, priority, string.Format(description, args));
        }

        public static void LogMetricEvent(string group, string eventName, EventPriorityType priority, string description)
        {
            if (metricsService == null || !metricsService.MetricsEnabled || !isEnabled || MetricsEventAction == null) return;
            MetricsEventAction.Invoke(new MetricsEventAction(group, eventName, priority, description));
        }

        internal static void GetConfig()
        {
            // After the first call the setting is never read again; a missing or non-boolean value
            // leaves isEnabled unchanged.
            if (configProcessed) return;

            lock (Locker)
            {
                var enable = ConfigurationManager.AppSettings["MetricsEventLoggingEnabled"];
                bool isEnabledConfig;
                if (enable != null && bool.TryParse(enable, out isEnabledConfig))
                {
                    isEnabled = isEnabledConfig;
                }
                configProcessed = true;
            }
        }
    }
}
