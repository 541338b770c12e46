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
        Last,

        /// <summary>
        /// The samples of the range the scene pans over.
        /// </summary>
        ScenePanning,

        /// <summary>
        /// Values interpolated over the window shown.
        /// </summary>
        WindowInterpolate,

        /// <summary>
        /// The mean of the samples around each time.
        /// </summary>
        Mean,

        /// <summary>
        /// The raw samples as stored.
        /// </summary>
        RawDataSample
    }
}
