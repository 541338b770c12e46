/*
 * Metrics settings that add an address and a port to the inherited Enabled flag; the port is held
 * as a string.
 */
namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    internal interface IExternalMetricsSettings : IMetricsSettings
    {
        string IpAddress { get; set; }
        string Port      { get; set; }
    }
}
