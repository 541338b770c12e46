/*
 * Metrics settings that add a port, held as a string, to the inherited Enabled flag.
 */
namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{ 
    internal interface IPrometheusMetricsSettings : IMetricsSettings
    {
        string Port { get; set; }
    }
}
