namespace ZenteRix.Plugins.TelraVex.Json
{
    using Constants;
    using Newtonsoft.Json;

    /// <summary>
    /// One telemetric value of a vehicle: a named value, array, GPS meta block or position vector.
    /// </summary>
    internal class TelemetricMessage : MessageBase
    {
        [JsonProperty(ConstantValues.InfoProperty)]
        public new MessageSessionInfo SessionInfo { get; set; }

        [JsonProperty("carId_t")]
        public int VehicleId { get; set; }

        [JsonProperty("name_t")]
        public string Name { get; set; }

        [JsonProperty("value_t")]
        public TelemetricValue Value { get; set; }
    }
}
