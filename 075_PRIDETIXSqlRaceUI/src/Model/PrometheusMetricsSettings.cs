using PRIDETIX.SqlRace.Common.ConfigurationStore;

namespace PRIDETIX.SqlRace.UI.Model
{
    /// <summary>
    /// Editable switch and port of the Prometheus metrics endpoint, bound by the metrics view.
    /// </summary>
    internal class PrometheusMetricsSettings : IPrometheusMetricsSettings
    {
        public bool Enabled { get; set; }

        public string Port { get; set; }
    }
}
