/*
 * Base metrics settings holding only an on/off flag, which the external and Prometheus settings
 * interfaces both extend.
 */
namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    internal interface IMetricsSettings
    {
        bool Enabled { get; set; }
    }
}
