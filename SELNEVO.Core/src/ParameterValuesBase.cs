namespace SELNEVO.Core
{
    /// <summary>
    /// Parallel arrays of samples: value, timestamp (nanoseconds) and status at each index. The
    /// arrays may be longer than <see cref="SampleCount"/>; only the first SampleCount entries hold
    /// samples.
    /// </summary>
    public abstract class ParameterValuesBase
    {
        public double[] Data { get; set; }

        public long[] Timestamp { get; set; }

        public DataStatusType[] DataStatus { get; set; }

        public int SampleCount { get; set; }
    }
}
