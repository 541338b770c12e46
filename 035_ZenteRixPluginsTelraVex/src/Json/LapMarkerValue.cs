namespace ZenteRix.Plugins.TelraVex.Json
{
    using Newtonsoft.Json;

    /// <summary>
    /// The values of a line crossing: the vehicle's and the leader's lap, the flag and the loop
    /// crossed; TimeOfDay is the local "yyyy-MM-dd HH:mm:ss[.fff]" time of the crossing.
    /// </summary>
    internal class LapMarkerValue
    {
        [JsonProperty("lap")]
        public int Lap { get; set; }

        [JsonProperty("leaderLap")]
        public int LeaderLap { get; set; }

        [JsonProperty("flag")]
        public int Flag { get; set; }

        [JsonProperty("timeOfDay")]
        public string TimeOfDay { get; set; }

        [JsonProperty("loop")]
        public LoopInfo Loop { get; set; }
    }
}
