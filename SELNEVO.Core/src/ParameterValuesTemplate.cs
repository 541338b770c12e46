namespace SELNEVO.Core
{
    /// <summary>
    /// Caller-owned arrays that a read fills instead of allocating new ones.
    /// </summary>
    public class ParameterValuesTemplate
    {
        public double[] Data { get; set; }

        public long[] Timestamp { get; set; }

        public DataStatusType[] DataStatus { get; set; }
    }
}
