namespace ZenteRix.Plugins.TelraVex.Json
{
    using Newtonsoft.Json;

    /// <summary>
    /// The session numbers that telemetric, heartbeat and line-crossing messages carry in their
    /// info object: series and run type (as the numbers of SeriesType and RunType), race and run.
    /// </summary>
    internal class MessageSessionInfo
    {
        [JsonProperty("seriesId_t")]
        public int SeriesId { get; set; }

        [JsonProperty("runType_t")]
        public int RunType { get; set; }

        [JsonProperty("raceId_t")]
        public int RaceId { get; set; }

        [JsonProperty("runId_t")]
        public int RunId { get; set; }
    }
}
