using PRIDETIX.SqlRace.Common.ConfigurationStore;

namespace PRIDETIX.SqlRace.UI.Model
{
    /// <summary>
    /// Editable switch, address and port of the external metrics endpoint, bound by the metrics view.
    /// </summary>
    internal class ExternalMetricsSettings : IExternalMetricsSettings
    {
        public bool Enabled { get; set; }

        public string IpAddress { get; set; }

        public string Port { get; set; }
    }
}
