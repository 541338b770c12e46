namespace ZenteRix.Api.Data
{
    /// <summary>
    /// What started a lap.
    /// </summary>
    public enum TriggerSource : short
    {
        PitStraight = 0,
        PitLane = 1,
        Default = 2,
        Start = 3,
        End = 4,
        Unknown = 5,

        /// <summary>
        /// A lap the recorded data marked by default, not a trigger at the pit straight, pit lane, start or end
        /// (the waveform display's name).
        /// </summary>
        Live = Default
    }
}
