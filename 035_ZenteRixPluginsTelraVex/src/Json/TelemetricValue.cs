namespace ZenteRix.Plugins.TelraVex.Json
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Types;

    /// <summary>
    /// The value of a telemetric message; its type says which of the value members is filled.
    /// </summary>
    internal class TelemetricValue
    {
        [JsonProperty("type_t")]
        public TelemetricType TelemetricType { get; set; }

        [JsonProperty("value")]
        public double Value { get; set; }

        [JsonProperty("array")]
        public List<double> ArrayValue { get; set; }

        [JsonProperty("meta")]
        public TelemetricInfoValue InfoValue { get; set; }

        [JsonProperty("vector")]
        public TelemetricVectorValue VectorValue { get; set; }
    }
}
