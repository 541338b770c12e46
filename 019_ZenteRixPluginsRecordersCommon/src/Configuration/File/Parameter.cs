/*
 * One parameter from the configuration file; its "Conversion" JSON key names an entry in the
 * file's conversions, ByteOrder holds "MsbFirst" or "MsbLast", and each signal becomes one
 * channel.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.File
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public sealed class Parameter
    {
        public string ByteOrder { get; set; }

        [JsonProperty("Conversion")]
        public string ConversionName { get; set; }
        public string Description { get; set; }
        public string Format { get; set; }
        public string Name { get; set; }
        public Range PhysicalRange { get; set; }
        public List<Signal> Signals { get; set; }
        public string Units { get; set; }
        public Range WarningRange { get; set; }
    }
}
