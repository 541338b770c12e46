namespace ZenteRix.Plugins.TelraVex.Json
{
    using Newtonsoft.Json;

    /// <summary>
    /// The values of a heartbeat message; TimeOfDay is the local "yyyy-MM-dd HH:mm:ss[.fff]" time
    /// it was sent.
    /// </summary>
    internal class HeartbeatValue
    {
        [JsonProperty("flag")]
        public int Flag { get; set; }

        [JsonProperty("leaderLap")]
        public int LeaderLap { get; set; }

        [JsonProperty("elapsedTime")]
        public double ElapsedTime { get; set; }

        [JsonProperty("totalEntries")]
        public int TotalEntries { get; set; }

        [JsonProperty("activeEntries")]
        public int ActiveEntries { get; set; }

        [JsonProperty("lapsRemaining")]
        public int LapsRemaining { get; set; }

        [JsonProperty("timeRemaining")]
        public double TimeRemaining { get; set; }

        [JsonProperty("timeOfDay")]
        public string TimeOfDay { get; set; }
    }
}
