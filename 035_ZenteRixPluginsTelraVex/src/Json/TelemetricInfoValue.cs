namespace ZenteRix.Plugins.TelraVex.Json
{
    using Newtonsoft.Json;

    /// <summary>
    /// The GPS receiver state of a meta telemetric message.
    /// </summary>
    internal class TelemetricInfoValue
    {
        [JsonProperty("availSat")]
        public double AvailSat { get; set; }

        [JsonProperty("fixType")]
        public double FixType { get; set; }

        [JsonProperty("noise")]
        public double Noise { get; set; }

        [JsonProperty("seeingSat")]
        public double SeeingSat { get; set; }

        [JsonProperty("status")]
        public double Status { get; set; }

        [JsonProperty("trackingSat")]
        public double TrackingSat { get; set; }
    }
}
