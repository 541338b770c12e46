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
        Unknown = 5
    }
}
