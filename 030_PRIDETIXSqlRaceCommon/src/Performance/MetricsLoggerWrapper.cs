/*
 * Forwards metric data to the static MetricsLogger while external logging is on, and announces
 * state changes through the event aggregator. ConfigureMetrics always stops logging and publishes
 * false first. It restarts logging and publishes true only when the settings enable external
 * metrics.
 */
using PRIDETIX.OCS.Metrics;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Common.Events;
using System.Collections.Generic;
using System.Net;

namespace PRIDETIX.SqlRace.Common.Performance
{
    internal class MetricsLoggerWrapper : IMetricsLogger
    {
        private readonly IEventAggregator eventAggregator;
        private bool logging;
        private readonly object locker = new object();

        public MetricsLoggerWrapper(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public void LogData(string name, string description, List<string> groups, string units, double value)
        {
            // Data passed while logging is off is dropped without error.
            if (logging)
            {
                MetricsLogger.LogData(name, description, groups, units, value);
            }
        }

        public void ConfigureMetrics(MetricsSettings metricsSettings)
        {
            lock (locker)
            {
                logging = false;
                StopLogging();

                if (metricsSettings.Enabled && metricsSettings.UseExternalMetrics)
                {
                    // IPAddress.Parse and int.Parse throw on malformed settings; the exception
                    // leaves logging false, after the false notification has already gone out.
                    MetricsLogger.Initialize(new IPEndPoint(IPAddress.Parse(metricsSettings.IpAddress), int.Parse(metricsSettings.PortNumber)));
                    logging = true;
                    NotifyMetricsState(true);
                }
            }
        }

        private void NotifyMetricsState(bool state)
        {
            // With no aggregator the state change is simply not announced.
            if (eventAggregator != null)
            {
                eventAggregator.GetEvent<MetricsEvent<MetricsEventArgs>>().Publish(new MetricsEventArgs(state));
            }
        }

        private void StopLogging()
        {
            MetricsLogger.StopLogging();
            NotifyMetricsState(false);
        }
    }
}
