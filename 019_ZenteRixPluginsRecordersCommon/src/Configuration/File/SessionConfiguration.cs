/*
 * Root of the JSON configuration file: application groups under "ATLASParameters", identifier and
 * version, and named conversions deserialised through ConversionConverter.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.File
{
    using ZenteRix.Plugins.Recorders.Common.Interface;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public sealed class SessionConfiguration
    {
        [JsonProperty("ATLASParameters")]
        public Dictionary<string, Group> ApplicationGroups { get; set; }
        public Configuration Configuration { get; set; }
        public Dictionary<string, IConversion> Conversions { get; set; }
    }
}
