namespace ZenteRix.Api
{
    /// <summary>
    /// How parameter data is read: raw samples, filtered, resampled, averaged, or chosen by the data.
    /// </summary>
    public enum SampleMode
    {
        Auto,
        Raw,
        Filtered,
        Resampled,
        Hybrid,
        Average,
        Last
    }
}
