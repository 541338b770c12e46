/*
 * Identifier and version read from the configuration file's Configuration object.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.File
{
    public sealed class Configuration
    {
        public string Identifier { get; set; }
        public string Version { get; set; }
    }
}
