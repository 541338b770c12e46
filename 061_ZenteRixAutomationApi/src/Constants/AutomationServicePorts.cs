/*
 * Default port constants, one named for net.tcp and one for HTTP.
 */
namespace ZenteRix.Automation.Api.Constants
{
    public static class AutomationServicePorts
    {
        public const int DefaultNetTcpPort = 9089;
        public const int DefaultHttpPort  = 9090;
    }
}
