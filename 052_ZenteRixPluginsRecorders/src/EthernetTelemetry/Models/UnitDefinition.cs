/*
 * A plain pair of IP address and system type for one unit.
 */
namespace ZenteRix.Plugins.Recorders.EthernetTelemetry.Models
{
    internal class UnitDefinition
    {
        public string IpAddress { get; set; }
        public string SystemType { get; set; }
    }
}
