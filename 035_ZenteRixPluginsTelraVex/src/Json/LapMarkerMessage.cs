namespace ZenteRix.Plugins.TelraVex.Json
{
    using Constants;
    using Newtonsoft.Json;

    /// <summary>
    /// A vehicle crossing a timing loop (start/finish, pit entry or pit exit).
    /// </summary>
    internal class LapMarkerMessage : MessageBase
    {
        [JsonProperty(ConstantValues.InfoProperty)]
        public new MessageSessionInfo SessionInfo { get; set; }

        [JsonProperty("value_t")]
        public LapMarkerValue Value { get; set; }
    }
}
