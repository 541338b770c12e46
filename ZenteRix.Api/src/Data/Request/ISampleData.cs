namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// Samples of a parameter: values with their times.
    /// </summary>
    public interface ISampleData
    {
        double[] Data { get; }

        /// <summary>
        /// The number of samples in <see cref="Data"/>.
        /// </summary>
        int SampleCount { get; }

        long[] Timestamps { get; }

        SELNEVO.Core.DataStatusType[] DataStatus { get; }
    }
}
