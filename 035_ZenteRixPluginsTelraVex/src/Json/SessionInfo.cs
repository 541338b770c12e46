/*
 * JSON shape of the session details nested in a message: car, event, run, people and series, each
 * named from ConstantValues.
 */
namespace ZenteRix.Plugins.TelraVex.Json
{
    using Constants;
    using Newtonsoft.Json;
    using Types;

    internal class SessionInfo
    {
        [JsonProperty(ConstantValues.AMBBraffordProperty)]
        public string AMBBraffordSerial { get; set; }

        [JsonProperty(ConstantValues.CarModelnameProperty)]
        public string CarModel { get; set; }

        /// <summary>
        /// CarNumber, CurrentRun and Series are nullable, so an absent or null JSON value stays
        /// null instead of becoming 0 or the enum's zero member.
        /// </summary>
        [JsonProperty(ConstantValues.CarNumberProperty)]
        public int? CarNumber { get; set; }

        [JsonProperty(ConstantValues.CurrentEventProperty)]
        public string CurrentEvent { get; set; }

        [JsonProperty(ConstantValues.CurrentRunProperty)]
        public RunType? CurrentRun { get; set; }

        [JsonProperty(ConstantValues.DriverProperty)]
        public string Driver { get; set; }

        [JsonProperty(ConstantValues.OwnerProperty)]
        public string Owner { get; set; }

        [JsonProperty(ConstantValues.CrewChiefProperty)]
        public string CrewChief { get; set; }

        [JsonProperty(ConstantValues.MakeAndModelProperty)]
        public string MakeAndModel { get; set; }

        [JsonProperty(ConstantValues.EngineProperty)]
        public string EngineModel { get; set; }

        /// <summary>
        /// This uses the same JSON name constant as the header's Source, one level deeper.
        /// </summary>
        [JsonProperty(ConstantValues.SourceProperty)]
        public string Source { get; set; }

        [JsonProperty(ConstantValues.SeriesProperty)]
        public SeriesType? Series { get; set; }
    }
}
