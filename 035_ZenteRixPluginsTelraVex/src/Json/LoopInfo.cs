namespace ZenteRix.Plugins.TelraVex.Json
{
    using Newtonsoft.Json;

    /// <summary>
    /// Which timing loop a line crossing was seen at, and whether the vehicle is inside the pits.
    /// </summary>
    internal class LoopInfo
    {
        [JsonProperty("startFinish")]
        public bool StartFinish { get; set; }

        [JsonProperty("pitFirst")]
        public bool PitFirst { get; set; }

        [JsonProperty("pitLast")]
        public bool PitLast { get; set; }

        [JsonProperty("pitInside")]
        public bool PitInside { get; set; }
    }
}
