/*
 * Runs a prometheus-net MetricServer that exposes metrics over HTTP, on a port read from the
 * settings store at construction. It also subscribes to metrics settings change events. A changed
 * port stops and replaces the server, and the new enabled flag then decides whether it is started
 * or stopped. Start and Stop keep a Running flag so that Start does nothing while already running.
 * A failure during construction leaves the server disabled and is logged rather than thrown.
 */
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Common.Events;
using Prometheus;
using System;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance.PrometheusMetrics
{
    internal sealed class PrometheusMetricsServer: IPrometheusMetricsServer
    {
        private MetricServer prometheusMetricServer;

        public PrometheusMetricsServer(IEventAggregator eventAggregator, ISettingsStore settingsStore)
        {
            try
            {
                // Subscribing first means later settings changes still reach this instance even if
                // creating the server below throws.
                eventAggregator.GetEvent<MetricsSettingsChangedEvent>().Subscribe(MetricsSettingsChanged);
                Enabled = GetPrometheusMetricsEnabled(settingsStore);
                Port = GetPrometheusMetricsPort(settingsStore);

                prometheusMetricServer = new MetricServer(port: Port);
            }
            catch (Exception e)
            {
                Enabled = false;
                Log.Error(e, "Error Initialising Prometheus Metrics Server, {0}", e.Message);
            }
        }

        public bool Enabled { get; private set; }

        public int Port { get; private set; }
        public bool Running { get; private set; }

        public void Start()
        {
            // Acts only when enabled and not already running, so repeated Start calls don't start
            // the server twice.
            if (Enabled &&
                !Running)
            {
                Running = true;
                prometheusMetricServer.Start();

                Log.Info("Prometheus Metrics Server started on Port:{0}", Port);
            }
        }

        public void Stop()
        {
            // Stop has no condition: it clears Running and stops the server whether or not it was
            // started.
            Running = false;
            prometheusMetricServer.Stop();
            Log.Info("Prometheus Metrics Server Stopped", Port);
        }

        private static int GetPortFrom(string potentialPortValue)
        {
            // Null, empty and unparsable text all fall back to the default port. For example,
            // "9100" gives 9100 and "abc" gives the default.
            if (string.IsNullOrEmpty(potentialPortValue))
            {
                return MetricsSettings.DefaultPrometheusPort;
            }

            var isValidPort = int.TryParse(potentialPortValue, out var port);
            if (!isValidPort)
            {
                port = MetricsSettings.DefaultPrometheusPort;
            }

            return port;
        }

        private static bool GetPrometheusMetricsEnabled(ISettingsStore settingsStore)
        {
            try
            {
                if (settingsStore != null)
                {
                    // Settings are looked up under the MetricsOptions group and a fixed identifier
                    // string.
                    var metricSettings = settingsStore.GetSettings("MetricsOptions", "55955B08-13AE-4A75-B5F1-23012208ACE8");

                    if (metricSettings != null && metricSettings.Any())
                    {
                        // The loop returns on its first match, so only the first setting with this
                        // name is read. A value that can't be cast to bool throws, is caught and
                        // logged, and gives false.
                        foreach (var setting in metricSettings.Where(setting => setting.Name == nameof(MetricsSettings.PrometheusMetricsEnabled)))
                        {
                            return (bool)setting.Value;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }

            // No store, no settings or no matching entry all mean disabled.
            return false;
        }

        private static int GetPrometheusMetricsPort(ISettingsStore settingsStore)
        {
            try
            {
                if (settingsStore != null)
                {
                    var metricSettings = settingsStore.GetSettings("MetricsOptions", "55955B08-13AE-4A75-B5F1-23012208ACE8");

                    if (metricSettings != null && metricSettings.Any())
                    {
                        foreach (var setting in metricSettings.Where(setting => setting.Name == nameof(MetricsSettings.PrometheusMetricsPort)))
                        {
                            // The value is cast to string and parsed, so an empty or unparsable
                            // entry yields the default port.
                            return GetPortFrom((string)setting.Value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }

            return MetricsSettings.DefaultPrometheusPort;
        }

        private void MetricsSettingsChanged(MetricsSettings metricsSettings)
        {
            // The old port is kept so the server is rebuilt only when the port actually changes.
            var oldPort = Port;
            Enabled = metricsSettings.PrometheusMetricsEnabled;
            Port = GetPortFrom(metricsSettings.PrometheusMetricsPort);

            if (Port != oldPort)
            {
                // The current server is stopped before being replaced by one on the new port; the
                // enabled check below then decides whether the new one starts.
                Stop();
                prometheusMetricServer = new MetricServer(port: Port);
            }

            Log.Debug("MetricsSettings Changed: {0}", metricsSettings.ToString());

            if (Enabled)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }
    }
}
