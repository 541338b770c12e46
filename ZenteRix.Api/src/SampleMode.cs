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
        RawDataSample,

        /// <summary>
        /// At each time, the sample there or the value interpolated between the samples around it.
        /// </summary>
        ActualOrInterpolate,

        /// <summary>
        /// Samples at times kept in step with the lap marks (a fixed-rate grid from a lap's start): the sample at each
        /// time or the value interpolated there, as <see cref="ActualOrInterpolate"/>.
        /// </summary>
        LapMarkSync = ActualOrInterpolate,

        /// <summary>
        /// At each time, the value the data holds there (held between samples).
        /// </summary>
        Smooth,

        /// <summary>
        /// The largest sample within each time's interval.
        /// </summary>
        Max,

        /// <summary>
        /// At each time, the value the data holds there, not interpolated.
        /// </summary>
        SmoothNoInterpolate,

        /// <summary>
        /// The first sample within each time's interval, else the previous value.
        /// </summary>
        ActualOrPrevious,

        /// <summary>
        /// The sample at each time, else the previous value.
        /// </summary>
        ActualForOrPrevious,

        /// <summary>
        /// The waveform's reading: each parameter drawn within its distribution band, its values over each interval
        /// read as samples.
        /// </summary>
        Distribution,

        /// <summary>
        /// The first level of the interval statistics (the envelope of each interval); a cursor reads its maxima.
        /// </summary>
        StatisticsL1,

        /// <summary>
        /// A summary of the range (no values to draw a trace from).
        /// </summary>
        Summary
    }
}
