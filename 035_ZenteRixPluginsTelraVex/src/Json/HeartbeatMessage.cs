namespace ZenteRix.Plugins.TelraVex.Json
{
    using Constants;
    using Newtonsoft.Json;

    /// <summary>
    /// The race state that the timing feed sends periodically.
    /// </summary>
    internal class HeartbeatMessage : MessageBase
    {
        [JsonProperty(ConstantValues.InfoProperty)]
        public new MessageSessionInfo SessionInfo { get; set; }

        [JsonProperty("value_t")]
        public HeartbeatValue Value { get; set; }
    }
}
